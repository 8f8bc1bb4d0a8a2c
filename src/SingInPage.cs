/*
 * Sends signInPlayer with the device identifier and a player ID, empty for a guest, and handles
 * the reply in signInSuccess. A valid false reply, reported as a login from another device, starts
 * a guest sign-in, prepares the login manager and offers to open it. Otherwise the reply fills
 * GameData through SetProfileData, stores the player ID in NetworkClient and PlayerPrefs, and
 * hands over to MainMenuManager.
 */
using UnityEngine;
using UnityEngine.UI;
using SocketIO;

public class SingInPage : MonoBehaviour
{
	public Button loginButton;
	public GameObject loading;
	public Animation errorAnim;

	public void LoginWithID(string playerId)
	{
		print("login with id: " + playerId);
		MainMenuManager.Instance.SocketReference.Emit(
			"signInPlayer",
			new JSONObject(JsonUtility.ToJson(
				new LoginM()
				{
					deviceId = SystemInfo.deviceUniqueIdentifier,
					id = playerId,
				}
			))
		);
	}

	public void LoginAsGuest()
	{
		loginButton.interactable = false;
		loading.SetActive(true);
		MainMenuManager.Instance.SocketReference.Emit(
			"signInPlayer",
			new JSONObject(JsonUtility.ToJson(
				new LoginM()
				{
					deviceId = SystemInfo.deviceUniqueIdentifier,
					id = "",
				}
			))
		);
	}

	public void signInSuccess(SocketIOEvent socketIOEvent)
	{
		// A reply with no valid field is treated as a success.
		if (socketIOEvent.data.HasField("valid"))
		{
			bool isValid = false;
			socketIOEvent.data.GetField(ref isValid, "valid");
			if (!isValid)
			{
				this.LoginAsGuest();

				MainMenuManager.Instance.loginManager.Init(null,
				   MainMenuManager.Instance.SocketReference,
				   MainMenuManager.Instance.gameData
				);

				MainMenuManager.Instance.popup.Setup(
					"you logged in from other device, login again?",
					() => MainMenuManager.Instance.GoToPage("LoginManager")
				);
				return;
			}
		}
		print(socketIOEvent.data.ToString(true));

		LoginResoponseM loginInfo = JsonUtility.FromJson<LoginResoponseM>(socketIOEvent.data.ToString());

		// The team members list is passed so SetProfileData rebuilds the member dictionary before
		// OnSuccessLogin.
		MainMenuManager.Instance.gameData.SetProfileData(loginInfo.results, loginInfo.teamMembersData);

		MainMenuManager.Instance.gameData.gameModes = loginInfo.gameModes;
		Project.Networking.NetworkClient.ClientID = loginInfo.results._id;
		// GoogleSignInManager compares its verified player ID with this stored value.
		PlayerPrefs.SetString("playerID", Project.Networking.NetworkClient.ClientID);
		MainMenuManager.Instance.gameData.botNewsText = loginInfo.botNews;
		MainMenuManager.Instance.OnSuccessLogin();
		this.gameObject.SetActive(false);
	}

}

[System.Serializable]
public class LoginM
{
	public string deviceId;
	public string id;
}
