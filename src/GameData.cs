/*
 * Holds the player's profile, game modes, sprite lookups and kit and division data, and sends
 * profile and referral-code updates over the socket connection. SetProfileData builds the team's
 * member dictionary from login data, keyed by full member code and matched by its first three
 * characters, then stores the profile; AddTeamMemebr later adds to that same dictionary.
 * UpdateProfile and SetParentReferralCode each register a response handler before emitting, and
 * that handler passes the server's valid flag to the stored callback. Only one callback of each
 * kind is kept, so a new call replaces a pending one.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Sirenix.OdinInspector;
using Sirenix.Serialization;

public class GameData : SerializedMonoBehaviour
{
	/// <summary>
	/// NonSerialized keeps Unity's own serializer off these fields and OdinSerialize lets Odin
	/// store them instead, which is what lets the dictionaries below persist in the inspector.
	/// </summary>
	[NonSerialized, OdinSerialize, ShowInInspector]
	public ProfileM myProfile;
	[NonSerialized, OdinSerialize, ShowInInspector]
	public GameModeM[] gameModes;
	[NonSerialized, OdinSerialize, ShowInInspector]
	public Dictionary<int, Sprite> logos;
	[NonSerialized, OdinSerialize, ShowInInspector]
	public Dictionary<int, Sprite> avatars;
	[NonSerialized, OdinSerialize, ShowInInspector]
	public Dictionary<string, Sprite> divisions;
	[NonSerialized, OdinSerialize, ShowInInspector]
	public Dictionary<string, Sprite> cards;
	[NonSerialized, OdinSerialize, ShowInInspector]
	public Dictionary<string, DivisionDataM> divisionsData;
	[NonSerialized, OdinSerialize, ShowInInspector]
	public Dictionary<string, KitDataM> kits;
	/// <summary>
	/// Parses index 10 of the nested teamMemberData.mainStaticParams; it throws if that array has
	/// fewer than eleven entries or the value is not an integer.
	/// </summary>
	public int CalculateTMTotalScore(TeamMemberM teamMember)
	{
		return int.Parse(teamMember.teamMemberData.mainStaticParams[10]);
	}
	public SocketIO.SocketIOComponent socketReference;
	public ScoreParams[] defParams = new ScoreParams[]
	{
		ScoreParams.DEFENDING,
		ScoreParams.PHYSICALITY,
		ScoreParams.PASSING,
		ScoreParams.PACE,
		ScoreParams.DRIBLING,
		ScoreParams.SHOOTING
	};
	public string[] poses = new string[]
	{
		"GK",
		"LB",
		"CB",
		"CDM",
		"RB",
		"LM",
		"CM",
		"RM",
		"LW",
		"ST",
		"RW"
	};

	Action<bool> profileCallback;

	/// <summary>
	/// Sends the whole current myProfile wrapped in UpdateProfileM, and calling Off before On keeps
	/// exactly one OnProfileUpdate registration however many times this runs.
	/// </summary>
	public void UpdateProfile(Action<bool> callback)
	{
		this.profileCallback = callback;

		socketReference.Off("updateProfileResponse", OnProfileUpdate); // just to be sure
		socketReference.On("updateProfileResponse", OnProfileUpdate);

		socketReference.Emit("updateProfile", new JSONObject(JsonUtility.ToJson(
			new UpdateProfileM()
			{
				newProfile = myProfile,
			}
		)));
	}

	// Setting Profile Information
	public ProfileM matchOponent;
	public string botNewsText;
	public bool iAmHost;

	/// <summary>
	/// Sets the profile data.
	/// </summary>
	/// <param name="profile">Profile.</param>
	/// <param name="teamMembersData">Team members data.</param>
	public void SetProfileData(ProfileM profile, List<TeamMemberM> teamMembersData = null)
	{
		// With no list, the member dictionary is carried over from the current myProfile, which is
		// why myProfile is replaced only at the end; if there is none, the error is logged and the
		// new profile keeps whatever membersData it arrived with.
		if (teamMembersData == null)
		{
			if (myProfile?.team?.membersData != null)
			{
				profile.team.membersData = myProfile.team.membersData;
			}
			else
			{
				Debug.LogError("teamMemebrsData is empty");
			}
		}
		else
		{
			// Each member code maps to the entry whose top-level mainStaticParams[0] equals its
			// first three characters, e.g. "ABC12" matches "ABC"; an unmatched code still gets a
			// null value, a repeated code keeps its first entry, and codes shorter than three
			// characters throw.
			profile.team.membersData = new Dictionary<string, TeamMemberM>();
			// set team memebr data
			for (int i = 0; i < profile.team.members.Count; i++)
			{
				// creating the key
				string prefix = profile.team.members[i].Substring(0, 3);

				TeamMemberM tm = teamMembersData.Find(m => m.mainStaticParams[0] == prefix);
				if (!profile.team.membersData.ContainsKey(profile.team.members[i]))
				{
					profile.team.membersData.Add(profile.team.members[i], tm);
				}
				else
				{
					print("duplicate team data found" + profile.team.members[i]);
				}

				// A member with no match in the list has no images to fetch.
				if (tm != null)
					CatchPlayerImages(tm);
			}
		}
		myProfile = profile;
	}

	/// <summary>
	/// Requires myProfile.team.membersData to exist; a code already present is left unchanged and
	/// only a warning is logged.
	/// </summary>
	public void AddTeamMemebr(string playerCode, TeamMemberM memberData)
	{
		if (myProfile.team.membersData.ContainsKey(playerCode))
		{
			Debug.LogWarning("team members already contains this code: " + playerCode);
			return;
		}
		myProfile.team.membersData.Add(playerCode, memberData);
	}

	Action<SocketIO.SocketIOEvent> refCodeResponseHandler;

	public void SetParentReferralCode(string refCode, Action<bool, string> onRespond)
	{
		// Blank codes and a parent code that is already set are rejected through the callback
		// without contacting the server.
		if (string.IsNullOrWhiteSpace(refCode))
		{
			onRespond.Invoke(false, "empty code");
			return;
		}
		if (!string.IsNullOrWhiteSpace(myProfile.parentRefrralCode))
		{
			onRespond.Invoke(false, "you set code once");
			return;
		}

		// Each lambda captures its own onRespond, so the previous one is kept in the field to be
		// removed here; otherwise every earlier callback would fire on the next response.
		if (refCodeResponseHandler != null)
		{
			socketReference.Off("setParentRefrralCodeResponse", refCodeResponseHandler);
		}
		refCodeResponseHandler = socketData => OnSetRefrralCodeResponse(socketData, onRespond);
		socketReference.On("setParentRefrralCodeResponse", refCodeResponseHandler);

		socketReference.Emit("setParentRefrralCode", new JSONObject(new Dictionary<string, string>()
		{
			{ "referralCode", refCode }
		}));
	}

	/// <summary>
	/// On a valid reply the server's coin total replaces the local one and the header redraws; the
	/// callback gets valid and reason either way.
	/// </summary>
	void OnSetRefrralCodeResponse(SocketIO.SocketIOEvent data, Action<bool, string> onRespond)
	{
		RefCodeRespondJson respond = JsonUtility.FromJson<RefCodeRespondJson>(data.data.ToString());
		if (respond.valid)
		{
			myProfile.coin = respond.coin;
			TopHeader.Instance.UpdateCoin(false);
		}
		onRespond.Invoke(respond.valid, respond.reason);
	}

	/// <summary>
	/// The image URL is index 4 of the nested params; blank values, "-" and one fixed address are
	/// skipped, anything else goes to Utility.SetSpriteByURL.
	/// </summary>
	void CatchPlayerImages(TeamMemberM teamMemberM)
	{
		string url = teamMemberM.teamMemberData.mainStaticParams[4];
		if (string.IsNullOrWhiteSpace(url) || url == "-" || url == "http://google.com")
		{
			return;
		}
		Utility.SetSpriteByURL(url, null, false);
	}

	/// <summary>
	/// Relies on UpdateProfile having set profileCallback; the callback runs before the header
	/// refresh.
	/// </summary>
	void OnProfileUpdate(SocketIO.SocketIOEvent socketIOEvent)
	{
		ProfileUpdateResponseM respond = JsonUtility.FromJson<ProfileUpdateResponseM>(socketIOEvent.data.ToString());
		profileCallback.Invoke(respond.valid);
		if (respond.valid)
		{
			FindObjectOfType<TopHeader>().SetData();
		}
	}

	/// <summary>
	/// JsonUtility fills only public fields whose names match the reply's keys.
	/// </summary>
	[Serializable]
	class RefCodeRespondJson
	{
		public bool valid;
		public string reason;
		public ulong coin;
	}
}
