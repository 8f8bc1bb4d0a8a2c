/*
 * Builds one row per team member under root, numbers the rows from 1, and forwards the selected
 * row's model to the detail card. When itsMyTeam is set, enabling the object rebuilds the list
 * from the profile. That list takes the team's member keys in order and looks each one up in
 * membersData; a key missing there throws.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public class ShowTeamMembersList : MonoBehaviour
{
    public Transform root;
    public CellTMRow row;
    public ShowTeamMember showTeamMember;
    public List<CellTMRow> rows = new List<CellTMRow>();

    public bool itsMyTeam = false;

    private void OnEnable()
    {
        if (itsMyTeam)
        {
            Dictionary<string, TeamMemberM> membersData =
                MainMenuManager.Instance.gameData.myProfile.team.membersData;
            List<TeamMemberM> tmms = MainMenuManager.Instance.gameData.myProfile.team.members.Select(item =>
                membersData[item]).ToList();
            Setup(tmms.ToArray());
        }
    }

    public void Setup(TeamMemberM[] teamMembers)
    {
        // The true argument also finds inactive rows, so hidden rows from an earlier build are
        // removed as well.
        foreach (CellTMRow cell in root.GetComponentsInChildren<CellTMRow>(true))
        {
            Destroy(cell.gameObject);
        }

        rows = new List<CellTMRow>();

        for (int i = 0; i < teamMembers.Length; i++)
        {
            CellTMRow thisCell = Instantiate(row, root);
            thisCell.Setup(i + 1, teamMembers[i], OnTMSelect);
            rows.Add(thisCell);
        }

        if (rows.Count > 0)
            OnTMSelect(rows[0]);
    }

    /// <summary>
    /// Every row is deselected before the chosen one is selected, so at most one row shows as
    /// selected. The detail card is optional.
    /// </summary>
    private void OnTMSelect(CellTMRow thisCell)
    {
        foreach (var item in rows)
        {
            item.DeSelect();
        }

        thisCell.Select();
        if (showTeamMember)
            showTeamMember.Setup(thisCell.model);
    }
}
