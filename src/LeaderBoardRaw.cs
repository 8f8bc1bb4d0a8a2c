/*
 * Fills one leaderboard row: team name with point rank, points, and division, country and city
 * ranks each paired with the matching member total.
 */
using UnityEngine;

public class LeaderBoardRaw : MonoBehaviour
{
	[SerializeField] LeaderBoardItem nameViewer;
	[SerializeField] LeaderBoardItem mainPointViewer;
	[SerializeField] LeaderBoardItem divPointViewer;
	[SerializeField] LeaderBoardItem countryPointViewer;
	[SerializeField] LeaderBoardItem cityPointViewer;

	public void Init(LeaderBoardSubItem item, string allCityMembers, string allDivMembers, string allCountryMembers)
	{
		// Reactivates the row, since LeaderBoardPage hides the one the player's own row replaces.
		if (!gameObject.activeSelf)
		{
			this.gameObject.SetActive(true);
		}
		nameViewer.Init(item.teamName, item.pointRank.ToString());
		mainPointViewer.Init(item.point, "");
		divPointViewer.Init(item.divisionRank.ToString(), allDivMembers);
		countryPointViewer.Init(item.countryRank.ToString(), allCountryMembers);
		cityPointViewer.Init(item.cityRank.ToString(), allCityMembers);
 	}
}
