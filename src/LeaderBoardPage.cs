/*
 * Requests the top ten of a leaderboard each time the page is enabled and fills reusable rows from
 * the reply. Awake subscribes on the main menu's socket; InitList grows the row pool only as
 * needed, then places the player's own row at the end or in place of their entry in the top list.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardPage : MonoBehaviour
{
	List<LeaderBoardRaw> loadedItems = new List<LeaderBoardRaw>();
	[SerializeField] LeaderBoardRaw prefab;
	[SerializeField] Transform contentsTransform;
	[SerializeField] LeaderBoardRaw myRow;
	SocketIO.SocketIOComponent socket;

	private void Awake()
	{
		socket = MainMenuManager.Instance.SocketReference;
		socket.On("getScoreBoardResponse", OnScoreBoardRespond);
	}
	// The connection outlives this scene, so its handler goes with it.
	void OnDestroy()
	{
		socket.Off("getScoreBoardResponse", OnScoreBoardRespond);
	}
	private void OnEnable()
	{
		RequestData("point");
	}

	public void RequestData(string type)
	{
		socket.Emit("getScoreBoard", new JSONObject(
			new Dictionary<string, string>()
			{
				{ "type", type},
				{ "amount", "10" }
			}
		));
	}

	void OnScoreBoardRespond(SocketIO.SocketIOEvent data)
	{
		InitList(JsonUtility.FromJson<LeaderRespondModel>(data.data.ToString()));
	}

	private void InitList(LeaderRespondModel leaderBoardModel)
	{
		for (int i = 0; i < leaderBoardModel.top.Count; i++)
		{
			LeaderBoardSubItem item = leaderBoardModel.top[i];

			// Rows are created only when the pool is shorter than the reply; existing ones are
			// reused.
			if (loadedItems.Count <= i)
			{
				loadedItems.Add(Instantiate(prefab, contentsTransform));
			}
			loadedItems[i].Init(item, leaderBoardModel.allCityMembers, leaderBoardModel.allDivisionMembers, leaderBoardModel.allCountryMembers);
		}

		myRow.Init(leaderBoardModel.myStatics, leaderBoardModel.allCityMembers, leaderBoardModel.allDivisionMembers, leaderBoardModel.allCountryMembers);
		var myRank = leaderBoardModel.myStatics.pointRank;

		// pointRank is 1-based: rank 3 of 10 hides loadedItems[2] and moves myRow to sibling index
		// 3, while rank 15 puts it last.
		if (myRank > leaderBoardModel.top.Count)
		{
			myRow.transform.SetAsLastSibling();
		}
		else
		{
			loadedItems[myRank - 1].gameObject.SetActive(false);
			myRow.transform.SetSiblingIndex(myRank);
		}
	}
}

/// <summary>
/// The member totals arrive as strings and are shown beside each rank.
/// </summary>
[Serializable]
public class LeaderRespondModel
{
	public string allDivisionMembers;
	public string allCityMembers;
	public string allCountryMembers;
	public LeaderBoardSubItem myStatics;
	public List<LeaderBoardSubItem> top;
}

[Serializable]
public class LeaderBoardSubItem
{
	public string teamName;
	public string point;

	public int cityRank;
	public int divisionRank;
	public int countryRank;
	public int pointRank;
}
