using System.Collections.Generic;
using System.Linq;
using peldaNix.YourCards;
using SocketIO;
using UnityEngine;

namespace peldaNix.SellCards
{
    /// <summary>
    /// Sell page for one of Your Cards. A sale the server accepts removes the card from the profile,
    /// adds its price to the coins and goes back.
    /// </summary>
    public class SellCardsPanel : MonoBehaviour
    {
        [SerializeField] TMCardsUi card = default;
        [SerializeField] KeyValueTextViewer nameViewer = default, typeViewer = default, priceViewer = default;

        SubScrollerModel member;
        SocketIOComponent socket;

        void Start()
        {
            socket = MainMenuManager.Instance.SocketReference;
            // These handlers are removed by the same methods in OnDestroy, so each live panel
            // holds exactly one pair.
            socket.On("sellThisTmRespone", OnSellPlayerResponse);
            socket.On("sellThisStaffCardResponse", OnSellStaffResponse);
        }

        void OnDestroy()
        {
            // The socket outlives the scene.
            if (socket == null)
                return;
            socket.Off("sellThisTmRespone", OnSellPlayerResponse);
            socket.Off("sellThisStaffCardResponse", OnSellStaffResponse);
        }

        public void Init(Sprite defaultStaffSprite, SubScrollerModel member)
        {
            this.member = member;
            if (member.isPlayer)
            {
                string[] p = member.teamMember.teamMemberData.mainStaticParams;
                card.Setup(member.teamMember);
                nameViewer.Init("Name", p[0] + " " + p[1]);
                typeViewer.Init("Type", p[3]);
                priceViewer.Init("Price", p[2]);
            }
            else
            {
                string[] p = member.staffModel.staffData.mainStaticParams;
                card.Setup(defaultStaffSprite, p[1]);
                nameViewer.Init("Title", p[0]);
                typeViewer.Init("Type", "Staff");
                priceViewer.Init("Value", p[7]);
            }
        }

        public void UI_Sell()
        {
            MainMenuManager manager = MainMenuManager.Instance;
            var payload = new Dictionary<string, string>();
            // A player's code is its key in membersData.
            if (member.isPlayer)
                payload.Add("cardId", manager.gameData.myProfile.team.membersData.First(m => m.Value == member.teamMember).Key);
            else
                payload.Add("staffCode", member.staffModel.code);
            // ReadResponse hides the loading page for both outcomes.
            manager.loadingPage.SetActive(true);
            socket.Emit(member.isPlayer ? "sellThisTm" : "sellThisStaffCard", new JSONObject(payload));
        }

        void OnSellPlayerResponse(SocketIOEvent data)
        {
            string cardId = ReadResponse(data, "cardId");
            TeamM team = MainMenuManager.Instance.gameData.myProfile.team;
            TeamMemberM sold;
            // A refusal, or an id no longer in the team (such as a repeated response), changes
            // nothing and keeps the page open.
            if (cardId == null || !team.membersData.TryGetValue(cardId, out sold))
                return;
            team.membersData.Remove(cardId);
            team.members.Remove(cardId);
            // The price comes from the removed member's params, index 2, the same value shown as
            // Price.
            OnSold(sold.teamMemberData.mainStaticParams[2]);
        }

        void OnSellStaffResponse(SocketIOEvent data)
        {
            string staffCode = ReadResponse(data, "staffCode");
            ProfileM profile = MainMenuManager.Instance.gameData.myProfile;
            // A copy, because the profile holds an array; Remove drops only the first match, so
            // one sale removes one of several equal codes.
            List<string> owned = new List<string>(profile.ownedManagementCards);
            if (staffCode == null || !owned.Remove(staffCode))
                return;
            profile.ownedManagementCards = owned.ToArray();
            // The sale price is read from the panel's own member, index 7, the same value shown as
            // Value.
            OnSold(member.staffModel.staffData.mainStaticParams[7]);
        }

        /// <summary>
        /// The sold card's code, or null once a refusal's reason is shown.
        /// </summary>
        string ReadResponse(SocketIOEvent data, string codeField)
        {
            MainMenuManager manager = MainMenuManager.Instance;
            manager.loadingPage.SetActive(false);
            bool valid = false;
            string text = "";
            // valid starts false and text empty before the reads; valid then decides whether the
            // text is the code or the refusal's reason.
            data.data.GetField(ref valid, "valid");
            data.data.GetField(ref text, valid ? codeField : "reason");
            if (valid)
                return text;
            manager.popup.Setup(text);
            return null;
        }

        void OnSold(string price)
        {
            MainMenuManager manager = MainMenuManager.Instance;
            // The card is already removed before this parse; ulong.Parse throws on text that is
            // not a non-negative whole number.
            manager.gameData.myProfile.coin += ulong.Parse(price);
            manager.header.UpdateCoin();
            // Reached only after an accepted sale; a refusal leaves the sell page open behind the
            // popup.
            manager.UI_Back();
        }
    }
}
