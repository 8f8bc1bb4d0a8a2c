/*
 * Builds the page that lists the user's cards in grouped rows and shows their total worth. Each
 * time the page is enabled, it reads the profile from MainMenuManager, groups the non-Normal
 * players into rows and adds their value to the coin balance. It then hands the rows to the main
 * scroller. If staff cards are owned it requests them from the server, and the reply appends staff
 * rows after the player rows and adds their value to the total. The shared loading page is shown
 * at the start and hidden on every branch once the data has arrived or is found to be missing.
 */
using System.Collections.Generic;
using System.Linq;
using peldaNix.YourCards;
using UnityEngine;
using UnityEngine.UI;

namespace peldaNix
{
    public class YourCardPage : MonoBehaviour
    {
        [SerializeField]
        YourCardMainScroller mainScroller = default;
        [SerializeField]
        GameObject noItemPopup = default;
        [SerializeField]
        Text allValueText = default;

        /// <summary>
        /// Running total shown in allValueText. It is reassigned in OnEnable and raised again when
        /// staff data arrives.
        /// </summary>
        ulong allValue = 0;
        
        void Start()
        {
        }

        private void OnEnable()
        {
            MainMenuManager.Instance.loadingPage.SetActive(true);
            // Players whose static param at index 3 is Normal are left out of both the rows and
            // the value.
            var players = MainMenuManager.Instance.gameData.myProfile.team.membersData.Values.Where(t=> t.teamMemberData.mainStaticParams[3] != "Normal").ToList();
            allValue = CalculatePlayersValue(players) +
                       MainMenuManager.Instance.gameData.myProfile.coin;
            allValueText.text = $"{Utility.AbbrevateNumber(allValue)} Fentavel Coin";
            var isOwnedStaffExist = MainMenuManager.Instance.gameData.myProfile.ownedManagementCards.Length != 0;
            // With neither players nor owned staff cards, only the empty-state popup is shown and
            // no request is sent.
            if (!isOwnedStaffExist && players.Count == 0)
            {
                SwitchChilds(showMainScroller: false);
                MainMenuManager.Instance.loadingPage.SetActive(false);
            }
            else
            {
                SwitchChilds(showMainScroller: true);
                var playerRows = CreatePlayerRows(players);
                mainScroller.Init(playerRows);
                // The loading page stays up until OnRequestStaffRecived runs.
                if (isOwnedStaffExist)
                {
                    RequestStaffData();
                }
                else
                {
                    MainMenuManager.Instance.loadingPage.SetActive(false);
                }
            }
        }

        private void RequestStaffData()
        {
            PeldaNix.ServerCommunication.ServerCommunicator.Instance.GetStaffList(MainMenuManager.Instance.gameData.myProfile._id, OnRequestStaffRecived);
        }

        /// <summary>
        /// Hides the loading page first on both outcomes. On failure a popup offers to retry, which
        /// calls RequestStaffData again. On success the staff value is added to the total computed
        /// in OnEnable, and the staff rows are appended after the player rows.
        /// </summary>
        private void OnRequestStaffRecived(bool success, List<StaffMemberM> list)
        {
            MainMenuManager.Instance.loadingPage.SetActive(false);
            if (!success)
            {
                MainMenuManager.Instance.popup.Setup("problem getting list, try again?", RequestStaffData, null);
                return;
            }
            allValue += CalculateStaffsValue(list);
            allValueText.text = $"{Utility.AbbrevateNumber(allValue)} Fentavel Coin";
            var staffRows = CreateStaffRows(list);
            mainScroller.InsetItems(staffRows);
        }

        /// <summary>
        /// Groups staff into rows by static param index 0 and keeps first-seen order. For example,
        /// titles A, B, A give row A with two cards, then row B with one. CreatePlayerRows does the
        /// same for players, using index 3.
        /// </summary>
        private List<YourCardsRowModel> CreateStaffRows(List<StaffMemberM> staffs)
        {
            var rowList = new List<YourCardsRowModel>();

            foreach (var item in staffs)
            {
                var row = rowList.Find(r => r.title == item.staffData.mainStaticParams[0]);
                if (row == null)
                {
                    row = new YourCardsRowModel(item.staffData.mainStaticParams[0], false);
                    rowList.Add(row);
                }
                row.staffMembers.Add(item);
            }
            return rowList;
        }

        private List<YourCardsRowModel> CreatePlayerRows(List<TeamMemberM> players)
        {
            var rowList = new List<YourCardsRowModel>();

            foreach (var item in players)
            {
                var row = rowList.Find(r => r.title == item.teamMemberData.mainStaticParams[3]);
                if (row == null)
                {
                    row = new YourCardsRowModel(item.teamMemberData.mainStaticParams[3], true);
                    rowList.Add(row);
                }
                row.teamMembers.Add(item);
            }
            return rowList;
        }

        /// <summary>
        /// Keeps the scroller and the empty-state popup in opposite states, and calls SetActive
        /// only when a state actually changes.
        /// </summary>
        private void SwitchChilds(bool showMainScroller)
        {
            if (mainScroller.gameObject.activeSelf != showMainScroller)
            {
                mainScroller.gameObject.SetActive(showMainScroller);
            }

            if (noItemPopup.activeSelf == showMainScroller)
            {
                noItemPopup.SetActive(!showMainScroller);
            }
        }

        /// <summary>
        /// Sums static param index 2 of each player as a ulong; for example, 1500 and 250 give
        /// 1750. ulong.Parse throws on text that is not an unsigned whole number.
        /// </summary>
        ulong CalculatePlayersValue(List<TeamMemberM> players)
        {
            ulong value = 0;
            foreach (var player in players)
            {
                value += ulong.Parse(player.teamMemberData.mainStaticParams[2]);
            }
            print(value);
            return value;
        }

        /// <summary>
        /// Staff worth is read from static param index 7 and parsed the same way.
        /// </summary>
        ulong CalculateStaffsValue(List<StaffMemberM> staffs)
        {
            ulong value = 0;
            foreach (var staff in staffs)
            {
                value += ulong.Parse(staff.staffData.mainStaticParams[7]);
            }
            return value;
        }

        public void UI_Back()
        {
            MainMenuManager.Instance.UI_Back();
        }
    }
}
