/*
 * Holds one row of the main scroller and passes the row model to the YourCardSubScroller found on
 * the row's root.
 */
using Com.TheFallenGames.OSA.Core;
using UnityEngine;

namespace peldaNix.YourCards
{
    public class CardsViewHolder : BaseItemViewsHolder
    {
        YourCardSubScroller child;
        public override void CollectViews()
        {
            base.CollectViews();
            child = root.GetComponent<YourCardSubScroller>();
        }

        internal void SetData(YourCardsRowModel model)
        {
            child.Init(model);
        }
    }
}
