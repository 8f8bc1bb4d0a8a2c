/*
 * One titled row of cards. The constructor creates only the list that matches isPlayer, so the
 * other list stays null and readers must check isPlayer first.
 */
using System.Collections.Generic;
using UnityEngine;

namespace peldaNix.YourCards
{
    public class YourCardsRowModel
    {
        public bool isPlayer;
        public string title;
        public List<TeamMemberM> teamMembers;
        public List<StaffMemberM> staffMembers;


        public YourCardsRowModel(string title, bool isPlayer)
        {
            this.title = title;
            this.isPlayer = isPlayer;
            if (isPlayer)
            {
                teamMembers = new List<TeamMemberM>();
            }
            else
            {
                staffMembers = new List<StaffMemberM>();
            }
        }
    }
}
