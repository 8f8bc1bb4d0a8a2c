/*
 * Binds one card view inside a row's sub scroller. It finds the card UI and the Button on the
 * prefab root. It then shows either a player card or a staff card with the default sprite, and on
 * click passes the currently bound model to the callback.
 */
using Com.TheFallenGames.OSA.Core;
using UnityEngine;
using peldaNix.SellCards;
using UnityEngine.UI;


namespace peldaNix.YourCards
{
    public class CardsItemViewHolder : BaseItemViewsHolder
    {
        TMCardsUi child;
        Button button;
        SubScrollerModel member;
        System.Action<SubScrollerModel> onClick;
        Sprite defaultStaffSprite;

        public override void CollectViews()
        {
            base.CollectViews();
            child = root.GetComponent<TMCardsUi>();
            button = root.GetComponent<Button>();
        }

        public void SetDepndencies(Sprite defaultStaffSprite, System.Action<SubScrollerModel> onClick)
        {
            // Listeners are cleared first, so a repeated call leaves only one handler.
            button.onClick.RemoveAllListeners();
            button.onClick.AddListener(OnButtonClick);
            this.defaultStaffSprite = defaultStaffSprite;
            this.onClick = onClick;
        }

        private void OnButtonClick()
        {
            Debug.Log("card selected");
            // member is replaced on every SetContent, so a recycled view reports the item it
            // currently shows.
            onClick?.Invoke(member);
        }

        public void SetContent(SubScrollerModel member)
        {
            this.member = member;
            if (member.isPlayer)
            {
                child.Setup(member.teamMember);
            }
            else
            {
                child.Setup(defaultStaffSprite, member.staffModel.staffData.mainStaticParams[1]);
            }
        }
    }
}
