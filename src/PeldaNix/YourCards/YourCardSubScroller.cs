/*
 * Shows one row's cards as a nested OSA list inside a main scroller row. Init sets the row title,
 * builds one SubScrollerModel per player or staff member, and resets the item count. Each views
 * holder it creates gets the default staff sprite and the click handler, and tapping a card opens
 * the sell page for that card.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;
using UnityEngine.UI;

namespace peldaNix.YourCards
{
    public class YourCardSubScroller : OSA<BaseParamsWithPrefab, CardsItemViewHolder>
    {
        [SerializeField]
        Text title = default;
        [SerializeField]
        Sprite defaultStaffSprite;

        List<SubScrollerModel> data;
        protected override void Start()
        {

        }

        /// <summary>
        /// Tell the adapter to refresh, completely recycling existing views, or create the number of views and holders required if it's the first time
        /// </summary>
        /// <param name="model"></param>
        public void Init(YourCardsRowModel model)
        {
            // A title of exactly 100 is shown as Diamond. The row model itself is changed, so it
            // stays Diamond when the row is bound again.
            if (model.title == "100")
            {
                model.title = "Diamond";
            }
            title.text = model.title;
            // The adapter is initialized once; a recycled row only resets its items.
            if (!IsInitialized)
                Init();
            InitData(model);
            // Tell the adapter to refresh, completely recycling existing views
            ResetItems(data.Count, false, false);
        }

        private void InitData(YourCardsRowModel model)
        {
            if (data != null)
            {
                data.Clear();
            }

            // Reads the list that matches isPlayer, which is the only list YourCardsRowModel
            // creates.
            data = model.isPlayer ? model.teamMembers.Select(t => new SubScrollerModel(t)).ToList() : model.staffMembers.Select(s => new SubScrollerModel(s)).ToList();
        }

        #region OSA implementation

        protected override CardsItemViewHolder CreateViewsHolder(int itemIndex)
        {
            var instance = new CardsItemViewHolder();
            instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);

            // Dependencies are set once per holder, at creation, while content is set on every
            // bind.
            instance.SetDepndencies(defaultStaffSprite, OnCardSelect);

            return instance;
        }

        private void OnCardSelect(SubScrollerModel member)
        {
            // The sell page is set up before navigation, so it already shows the chosen card.
            MainMenuManager.Instance.sellPage.Init(defaultStaffSprite , member);
            MainMenuManager.Instance.GoToPage("sellPage");
        }

        protected override void UpdateViewsHolder(CardsItemViewHolder newOrRecycled)
        {
            if (newOrRecycled.ItemIndex >= data.Count)
            {
                return;
            }
            var model = data[newOrRecycled.ItemIndex];
            newOrRecycled.SetContent(model);
        }
        #endregion
    }
}
