/*
 * Data shapes for the login reply and player profile, read and written with JsonUtility, plus
 * division and kit data.
 */
using System;
using System.Collections.Generic;
using Sirenix.OdinInspector;
using UnityEngine;
using Sirenix.Serialization;

[System.Serializable]
public class LoginResoponseM
{
	public ProfileM results;
	public GameModeM[] gameModes;
	public List<TeamMemberM> teamMembersData;
	public string botNews;
}

[System.Serializable]
public class ProfileM
{
	public string _id;
	public string phoneNumber;
	public string email;
	public ulong coin;
	public int health;
	public int energy;
	public int gem;
	public int avatar;
	public int kit;
	public int teamLogo;
	public uint point;
	public string ownerName;
	public string teamName;
	public string state;
	public string city;
	public float fanRate;
	public int[] ownedKits;
	public int[] ownedTeamLogos;
	public int captain;
	public string[] ownedManagementCards;
	public UpgradeM[] upgrades;
	public StadiumM stadium;
	public TeamM team;

	public string userFireBaseId;
	public string ownRefrralCode;
	public string parentRefrralCode;


	/// <summary>
	/// A profile counts as guest only when both phone number and email are blank.
	/// </summary>
	public bool isGuest => string.IsNullOrWhiteSpace(this.phoneNumber) && string.IsNullOrWhiteSpace(this.email);
}

[System.Serializable]
public class StadiumM
{
	public string capacity;
	public int grid;
	public int standColor;
}

[System.Serializable]
public class TeamM
{
	/// <summary>
	/// JsonUtility does not read or write dictionaries, so this is built by GameData.SetProfileData
	/// rather than from JSON.
	/// </summary>
	public Dictionary<string, TeamMemberM> membersData;
	public string formation;
	public List<string> members;
}

[System.Serializable]
public class UpgradeM
{
	public string code;
	public int level;
}

[System.Serializable]
public class TeamMemberM
{
	public string _id;
	/// <summary>
	/// GameData matches members on the top-level mainStaticParams[0] but reads score and image URL
	/// from the nested teamMemberData.
	/// </summary>
	public TeamMemberIntArrayM defaultPlayersStats;
	public string[] mainStaticParams;
	public string playerCode;
	public TeamMemberDataM teamMemberData;
}

[System.Serializable]
public class TeamMemberDataM
{
	public string _id;
	public TeamMemberIntArrayM defaultPlayersStats;
	public string[] mainStaticParams;
	public string playerCode;
}

[System.Serializable]
public class TeamMemberIntArrayM
{
	public int[] staticParams;
}

[System.Serializable]
public class GameModeM
{
	public string type;
	public int coin;
}

[System.Serializable]
public class ProfileUpdateResponseM
{
	public bool valid;
}

[System.Serializable]
public class UpdateProfileM
{
	public ProfileM newProfile;
}

[System.Serializable]
public class DivisionDataM
{
	public int index;
	public int min;
	public int max;
}

[System.Serializable]
public class KitDataM
{
	public int index;
	/// <summary>
	/// Holds Unity asset references, so it is filled through GameData.kits in the inspector rather
	/// than from server JSON.
	/// </summary>
	public Sprite body;
	public Sprite shirt;
	public Texture texture;
}
