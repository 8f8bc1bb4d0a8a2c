/*
 * A list of card rows built on the OSA recycling adapter. Row models are kept in data, and OSA
 * requests a views holder as each row comes into view, filling it from data by index. Init
 * replaces the whole list, while InsetItems appends rows at the end.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Com.TheFallenGames.OSA.Core;
using Com.TheFallenGames.OSA.CustomParams;
using UnityEngine;
using PeldaNix.ServerCommunication;
using UnityEngine.UI;


namespace peldaNix.YourCards
{
    public class YourCardMainScroller : OSA<BaseParamsWithPrefab, CardsViewHolder>
    {

        #region Implementation

        List<YourCardsRowModel> data;

        /// <summary>
        /// Left empty and the base Start is not called, so the adapter is set up only through Init
        /// or InsetItems.
        /// </summary>
        protected override void Start()
        {
        }

        public void Init(List<YourCardsRowModel> data)
        {
            if (!IsInitialized)
                Init();

            // The caller's list is kept by reference, so later InsetItems calls add to that same
            // list.
            this.data = data;
            // Tell the adapter to refresh, completely recycling existing views
            ResetItems(data.Count, false, false);
        }

        public void InsetItems(List<YourCardsRowModel> data)
        {
            if (IsInitialized)
            {
                this.data.AddRange(data);
                // New rows go at the current end, after the rows from Init. For example, 3 player
                // rows plus 2 staff rows are inserted at index 3 with a count of 2.
                InsertItems(GetItemsCount(), data.Count, false, true);
            }
            else
            {
                
                Init();
                this.data = data;
                ResetItems(data.Count, false, false);
            }
        }
        #endregion

        #region OSA implementation

        protected override CardsViewHolder CreateViewsHolder(int itemIndex)
        {
            var instance = new CardsViewHolder();
            instance.Init(_Params.ItemPrefab, _Params.Content, itemIndex);

            return instance;
        }

        protected override void UpdateViewsHolder(CardsViewHolder newOrRecycled)
        {
            // Skips an index beyond the data, so a holder is never bound to a missing row.
            if (newOrRecycled.ItemIndex >= data.Count)
            {
                return;
            }

            var model = data[newOrRecycled.ItemIndex];
            
            newOrRecycled.SetData(model);
        }

        #endregion
    }
}
