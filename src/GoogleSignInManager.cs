/*
 * Runs Google sign-in and links the result with the game server. Awake takes the popup, socket,
 * page navigation and GameData from MainMenuManager in the MainMenu scene, otherwise from
 * MyClubManager, and subscribes to verifyEmailResult. Init stores the finish callback and referral
 * code and opens Google sign-in; success emits verifyEmail with the email and ID token. The
 * server's reply either reloads the game under a new player ID or records the email and referral
 * code, and every path other than the reload reports to onFinish.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Threading.Tasks;
using Google;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class GoogleSignInManager : MonoBehaviour
{
	Action<bool> onFinish;
	string refCode;

	Google.GoogleSignInConfiguration configuration;

	SocketIO.SocketIOComponent socket;

	private string webClientId = "YOUR_GOOGLE_WEB_CLIENT_ID.apps.googleusercontent.com";
	Action<string> goToPage;

	private static GoogleSignInManager instance;
	/// <summary>
	/// AddComponent runs Awake at once, so the scene's manager singletons must already exist on
	/// first access.
	/// </summary>
	public static GoogleSignInManager Instance
	{
		get
		{
			if (instance == null)
			{
				instance = new GameObject("googleSignInManager").AddComponent<GoogleSignInManager>();
			}
			return instance;
		}
	}

	Popup popup;
	void Awake()
	{
		if (SceneManager.GetActiveScene().name == "MainMenu")
		{
			this.popup = MainMenuManager.Instance.popup;
			this.socket = MainMenuManager.Instance.SocketReference;
			this.goToPage = MainMenuManager.Instance.GoToPage;
			this.gameData = MainMenuManager.Instance.gameData;
		}
		else
		{
			this.popup = MyClubManager.Instance.popup;
			this.socket = MyClubManager.Instance.SocketReference;
			this.goToPage = MyClubManager.Instance.GoToPage;
			this.gameData = MyClubManager.Instance.profile.gameData;
		}

		this.configuration = new Google.GoogleSignInConfiguration
		{
			WebClientId = webClientId,
			RequestEmail = true,
			RequestIdToken = true,
		};

		socket.On("verifyEmailResult", OnVerifyEmailRespond);
	}
	public void Init(Action<bool> onFinish, string refCode)
	{
		this.onFinish = onFinish;
		this.refCode = refCode;

		this.ShowSignInPopup();
	}
	string email;
	void MockGoogleSignIn()
	{
		email = "test2@mail.example";
		socket.Emit("verifyEmail", new JSONObject(new Dictionary<string, string>()
		{
			{"email", email},
			{"token", "testToken"}
		}));
	}
	/// <summary>
	/// Used for a faulted sign-in: after half a second it shows the message, reports failure and
	/// deactivates this object.
	/// </summary>
	IEnumerator CloseAfterWhile(string message)
	{
		yield return new WaitForSeconds(0.5f);
		this.popup.Setup(message);
		this.onFinish.Invoke(false);
		this.gameObject.SetActive(false);
	}
	private void ShowSignInPopup()
	{
		// The configuration must be set before SignIn; UseGameSignIn off and RequestIdToken on
		// yield an email and an ID token.
		Google.GoogleSignIn.Configuration = configuration;
		Google.GoogleSignIn.Configuration.UseGameSignIn = false;
		Google.GoogleSignIn.Configuration.RequestIdToken = true;
		// The continuation runs on Unity's main thread, where this is called.
		GoogleSignIn.DefaultInstance.SignIn().ContinueWith(OnAuthenticationFinished, TaskScheduler.FromCurrentSynchronizationContext());
	}
	internal void OnAuthenticationFinished(Task<GoogleSignInUser> task)
	{
		if (task.IsFaulted)
		{
			StartCoroutine(CloseAfterWhile("there was error sign in with google"));
			return;
		}
		else if (task.IsCanceled)
		{
			print("google login canceld");
			this.popup.Setup("google sign in canceled by you");
			this.onFinish.Invoke(false);
			this.gameObject.SetActive(false);
			return;
		}

		// Kept so OnVerifyEmailRespond can write it to the profile.
		this.email = task.Result.Email;
		socket.Emit("verifyEmail", new JSONObject(new Dictionary<string, string>()
		{
			{"email", task.Result.Email},
			{"token", task.Result.IdToken},
		}));
	}

	GameData gameData;
	private void OnVerifyEmailRespond(SocketIO.SocketIOEvent data)
	{
		print("got verify email respons");
		print(email);
		// valid starts false before being read from the reply.
		bool valid = false;
		string reason = "";
		data.data.GetField(ref valid, "valid");
		data.data.GetField(ref reason, "reason");


		if (!valid)
		{
			popup.Setup("there was problem when sigining in on server, please try again");
			this.onFinish.Invoke(false);
			gameObject.SetActive(false);
			return;
		}

		string playerId = "";
		data.data.GetField(ref playerId, "_id");
		string oldID = PlayerPrefs.GetString("playerID");
		// Compared with the ID stored at sign-in; a different one makes the app reload with a new
		// connection and request the referral code after the first scene loads.
		if (playerId != oldID)
		{
			print("restarting the network");
			// replace with new one to make senceOneNetwork create new connection with new info
			PlayerPrefs.SetString("playerID", playerId);
			PlayerPrefs.Save();

			socket.Close();
			AfterFirstSceneLoadReserveActions.AddAction(() => {
				AfterFirstSceneLoadReserveActions.RequestRefCode(this.refCode);
			});
			Destroy(socket.GetComponentInParent<NetworkController>().gameObject);
			SceneManager.LoadScene(0);
			return;
		}

		// Read as an integer, default -1, and stored as a string.
		int ownRefCode = -1;
		data.data.GetField(ref ownRefCode, "ownRefrralCode");
		gameData.myProfile.ownRefrralCode = ownRefCode.ToString();
		print("refCode: " + ownRefCode);

		gameData.myProfile.email = this.email;
		// The referral outcome is ignored: onFinish gets true and this object is destroyed either
		// way, and at once when refCode is blank.
		gameData.SetParentReferralCode(refCode, (bool _, string __) =>
		{
			this.onFinish.Invoke(true);
			Destroy(this.gameObject);
		});
	}
	void OnDestroy()
	{
		socket.Off("verifyEmailResult", OnVerifyEmailRespond);
	}
}
