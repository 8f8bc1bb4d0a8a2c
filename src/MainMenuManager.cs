/*
 * Runs the main menu scene: it makes sure a NetworkController exists, wires the socket events for
 * login, matchmaking and resuming a game, and moves between menu pages. A server "register" leads,
 * after a short wait, to a guest or saved-id login. OnSuccessLogin then opens Home, releases
 * queued Firebase jobs and fires the onSuccessLogin delegate. A match search answer opens the VS
 * page with the opponent's team, and a game state switches to the Match scene. Handlers go on the
 * shared socket with Off before On, so scene reloads do not stack duplicates, and OnDestroy or
 * GoToMatch take them off.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;


using UnityEngine.SceneManagement;
using SocketIO;
using System;
using FentavelAR.Profile;
using peldaNix.SellCards;

using PeldaNix;

/// <summary>
/// Shape of the "matchTeamData" payload; JsonUtility fills these fields by name, and each team
/// array runs parallel to that player's member id list.
/// </summary>
[Serializable]
public class MatchDataM
{
    public TeamMemberM[] teamData1;
    public TeamMemberM[] teamData2;
    public ProfileM player1;
    public ProfileM player2;
}
public class MainMenuManager : UiManager<MainMenuManager>
{
    public GameData gameData;
    public Canvas mainCanvas;
    public SingInPage signInPage;
    public HomePage homePage;
    public GameObject connectLoading;
    public TopHeader header;
    public GameObject matchBg;
    public VSPage vsPage;
    public LoginManager loginManager;
    public PromotionManager promotionManager;
    public GameObject loadingPage;
    /// <summary>
    /// Static, so it survives scene reloads and tells a return to the menu apart from the first
    /// launch.
    /// </summary>
    static bool loadedOnce;
    public NetworkController networkInstance;
    public NetworkController networkControllerPrefab;
    public DailyCoinPage dailyCoinPage;
    public SellCardsPanel sellPage;
    
    /// <summary>
    /// Callbacks run at the end of OnSuccessLogin; Awake adds the reserved after-first-load
    /// actions.
    /// </summary>
    public Action onSuccessLogin;

    private void Awake()
    {
        onSuccessLogin += AfterFirstSceneLoadReserveActions.RunActions;
        // Reuses a persistent controller from an earlier load; the prefab is instantiated only
        // when none is found.
        networkInstance = FindObjectOfType<NetworkController>();
        if (networkInstance == null)
        {
            networkInstance = Instantiate(networkControllerPrefab);
        }
    }
    public void Start()
    {
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
        UpdateHandler.Instance.CheckForUpdate();

        FirebaseManager.InitInstance();

        print("start");
        // On a return to this scene Home is shown directly instead of waiting for the login flow.
        if (loadedOnce)
        {
            GoToPage("Home");
        }
        loadedOnce = true;

        if (gameData.myProfile != null)
        {
            header.SetData();
        }

        // OnDestroy removes these handlers when this scene goes, as the connection outlives it.
        SocketReference.Off("register", OnConnected);
        SocketReference.On("register", OnConnected);

        SocketReference.Off("matchTeamData", SearchResponse);
        SocketReference.On("matchTeamData", SearchResponse);

        SocketReference.Off("gameState", GetGameState);
        SocketReference.On("gameState", GetGameState);

        SocketReference.On("noMatchTeamFound", NoMatchFound);

        SocketReference.Off("userIsInGame", ShowUserInMatchPopup);
        SocketReference.On("userIsInGame", ShowUserInMatchPopup);

        SocketReference.Off("continueGameResponse", OnContinueGameResponse);
        SocketReference.On("continueGameResponse", OnContinueGameResponse);


        // Shares the socket with other code through the GameData asset.
        gameData.socketReference = SocketReference;
    }

    void OnDestroy()
    {
        // None when the connection was destroyed first; its handlers went with it.
        SocketIOComponent socket = SocketReference;
        if (socket == null)
            return;
        socket.Off("register", OnConnected);
        socket.Off("matchTeamData", SearchResponse);
        socket.Off("gameState", GetGameState);
        socket.Off("noMatchTeamFound", NoMatchFound);
        socket.Off("userIsInGame", ShowUserInMatchPopup);
        socket.Off("continueGameResponse", OnContinueGameResponse);
        socket.Off("killGameResponse", OnKillGameResponse);
        socket.Off("signInResponse", signInPage.signInSuccess);
        socket.Off("teamData", OnGetTMsData);
    }

    void OnContinueGameResponse(SocketIOEvent data)
    {
        bool valid = false;
        // A missing field leaves valid false, which is handled as a room that no longer exists.
        data.data.GetField(ref valid, "valid");
        if (valid == false)
        {
            loadingPage.SetActive(false);
            popup.Setup("room is not exists any more");
        }
        else
        {
            SceneManager.LoadScene("Match");
        }
    }

    void ShowUserInMatchPopup(SocketIOEvent obj)
    {
        // This listener is removed again in OnKillGameResponse after the first response; Off first,
        // as the continue path leaves it.
        SocketReference.Off("killGameResponse", OnKillGameResponse);
        SocketReference.On("killGameResponse", OnKillGameResponse);
        // The first callback resumes the match and the second gives it up; both show loading until
        // the server answers.
        popup.Setup("you are still in match, continue or loose?", () =>
        {
            SocketReference.Emit("continueGame");
            loadingPage.SetActive(true);
        }, () =>
        {
            SocketReference.Emit("killGame");
            loadingPage.SetActive(true);
            });
    }

    private void OnKillGameResponse(SocketIOEvent obj)
    {
        loadingPage.SetActive(false);
        SocketReference.Off("killGameResponse", OnKillGameResponse);
    }

    void NoMatchFound(SocketIOEvent obj)
    {
        GoToPage("GameModePage");
        popup.Setup("no user found, please try again");
    }

    IEnumerator StartChangeProfilePanel()
    {
        yield return new WaitForSeconds(1);
        // Waits a second after login, then asks for a team name while the name is still the "-"
        // placeholder.
        if (gameData.myProfile.teamName == "-")
        {
            profile.EditTeamName();
        }
    }

    public void SearchResponse(SocketIOEvent socketIOEvent)
    {
        GoToPage("VsPage");

        MatchDataM matchData = JsonUtility.FromJson<MatchDataM>(socketIOEvent.data.ToString());
        ProfileM otherPlayer = null;
        TeamMemberM[] otherTeam = null;
        //get data of other player from my data
        if (matchData.player1._id == gameData.myProfile._id)
        {
            otherPlayer = matchData.player2;
            otherTeam = matchData.teamData2;
            gameData.iAmHost = true;
        }
        else
        {
            otherPlayer = matchData.player1;
            otherTeam = matchData.teamData1;
            gameData.iAmHost = false;
        }
        //build dictionary based on members of tm
        otherPlayer.team.membersData = new Dictionary<string, TeamMemberM>();
        // Pairs each team entry with the member id at the same index, and a repeated id keeps its
        // first entry. For members ["a","b","a"] and teams [X,Y,Z] the map becomes a→X, b→Y.
        for (int i = 0; i < otherTeam.Length; i++)
        {
            if (!otherPlayer.team.membersData.ContainsKey(otherPlayer.team.members[i]))
            {
                otherPlayer.team.membersData.Add(otherPlayer.team.members[i], otherTeam[i]);
            }
        }
        vsPage.Setup(otherPlayer);
    }
    public void GetGameState(SocketIOEvent socketIOEvent)
    {
        GoToMatch();
    }

    public void OnSuccessLogin()
    {
        print("logged in successfully");
        // Releases any Firebase token send queued before login.
        FirebaseManager.Instance.AllowToCommunicateWithServer = true;
        GoToPage("Home");
        header.gameObject.SetActive(true);
        loadingPage.SetActive(false);
        header.SetData();

        if (gameData.myProfile.teamName == "-")
        {
            StartCoroutine(StartChangeProfilePanel());
        }

        if(onSuccessLogin != null)
        onSuccessLogin();
    }

    public void GoToSearchPage()
    {
        GoToPage("SearchMatchPage");
        header.gameObject.SetActive(false);
    }

    public void GoToMatch()
    {
        // These are removed before the scene change so their callbacks do not fire for a menu that
        // is being unloaded.
        SocketReference.Off("register", OnConnected);
        SocketReference.Off("matchTeamData", SearchResponse);
        SocketReference.Off("gameState", GetGameState);
        SceneManager.LoadScene("Match");
    }

    public void GoToHomeFromMatch()
    {
        header.gameObject.SetActive(true);
    }

    void OnGetTMsData(SocketIOEvent socketIOEvent)
    {
        print(socketIOEvent.data);
    }

    void OnConnected(SocketIOEvent eve)
    {
        StartCoroutine(OnConnectedCourotine());
    }

    IEnumerator OnConnectedCourotine()
    {
        // The sign-in and team data handlers are attached after this delay and before the login
        // request, so the response has a listener.
        yield return new WaitForSeconds(.8f);
        // Off first: "register" comes again after a reconnect.
        SocketReference.Off("signInResponse", signInPage.signInSuccess);
        SocketReference.On("signInResponse", signInPage.signInSuccess);
        yield return new WaitForEndOfFrame();
        SocketReference.Off("teamData", OnGetTMsData);
        SocketReference.On("teamData", OnGetTMsData);
        string playerId = PlayerPrefs.GetString("playerID");
        mainCanvas.worldCamera = Camera.main;
        print("connected: " + SocketReference.IsConnected);
        // PlayerPrefs returns an empty string when no id was saved, which means a first run and a
        // guest login; otherwise the saved id logs back in.
        if (playerId == "")
        {
            connectLoading.SetActive(false);
            signInPage.LoginAsGuest();
        }
        else
        {
            signInPage.LoginWithID(playerId);
        }
    }
}
