// Stand-in for Optimized ScrollView Adapter (OSA): ResetItems/InsertItems make one views holder per
// item from the item prefab under Content and call CreateViewsHolder, CollectViews and
// UpdateViewsHolder. No virtualisation: every item has its views.
using System;
using System.Collections.Generic;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;

namespace Com.TheFallenGames.OSA.CustomParams
{
    [Serializable]
    public class BaseParamsWithPrefab
    {
        public RectTransform Content;
        public RectTransform ItemPrefab;
    }
}

namespace Com.TheFallenGames.OSA.Core
{
    public abstract class BaseItemViewsHolder
    {
        public RectTransform root;
        public int ItemIndex;

        public virtual void CollectViews() { }

        public void Init(RectTransform rootPrefab, RectTransform parent, int itemIndex)
        {
            root = UnityEngine.Object.Instantiate(rootPrefab, parent);
            root.gameObject.SetActive(true);
            ItemIndex = itemIndex;
            CollectViews();
        }
    }

    public abstract class OSA<TParams, TItemViewsHolder> : MonoBehaviour
        where TParams : BaseParamsWithPrefab
        where TItemViewsHolder : BaseItemViewsHolder
    {
        [SerializeField] protected TParams _Params;
        [NonSerialized] readonly List<TItemViewsHolder> holders = new List<TItemViewsHolder>();

        public bool IsInitialized { get; private set; }
        protected virtual void Start() => Init();
        public virtual void Init() => IsInitialized = true;
        public int GetItemsCount() => holders.Count;

        public virtual void ResetItems(int itemsCount, bool contentPanEndEdgeStationary = false, bool keepVelocity = false)
        {
            foreach (var h in holders) Destroy(h.root.gameObject);
            holders.Clear();
            InsertItems(0, itemsCount, contentPanEndEdgeStationary, keepVelocity);
        }

        public virtual void InsertItems(int index, int itemsCount, bool contentPanEndEdgeStationary = false, bool keepVelocity = false)
        {
            for (int i = 0; i < itemsCount; i++) holders.Insert(index + i, CreateViewsHolder(index + i));
            for (int i = 0; i < holders.Count; i++)
            {
                holders[i].ItemIndex = i;
                holders[i].root.SetSiblingIndex(i);
                UpdateViewsHolder(holders[i]);
            }
        }

        protected abstract TItemViewsHolder CreateViewsHolder(int itemIndex);
        protected abstract void UpdateViewsHolder(TItemViewsHolder newOrRecycled);
    }
}
