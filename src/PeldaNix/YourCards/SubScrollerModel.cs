/*
 * Wraps one card for the sub scroller. Each constructor fills either the staff reference or the
 * player reference, and isPlayer says which one is set.
 */
namespace peldaNix.YourCards
{
    public class SubScrollerModel
    {
        public bool isPlayer;
        public StaffMemberM staffModel;
        public TeamMemberM teamMember;

        public SubScrollerModel(StaffMemberM staffModel)
        {
            this.staffModel = staffModel;
            isPlayer = false;
        }

        public SubScrollerModel(TeamMemberM playerModel)
        {
            this.teamMember = playerModel;
            isPlayer = true;
        }
    }
}
