using Firebase.Messaging;
using UnityEngine;

/// <summary>
/// Developer test tool that sets up Firebase messaging and fills the result panel from a fixed game
/// state.
/// </summary>
public class CrashTest : MonoBehaviour
{
    [SerializeField] GameResultPanel gameResultPanel;
    void Start()
    {
        InitFirebase();

        void printFloat(float v)
        {
            print(v + " => " + (int)v);
        }
        // Casting to int truncates toward zero, so 9.75 and 9.9999 both print 9.
        printFloat(9.75f);
        printFloat(9.15f);
        printFloat(9.005f);
        printFloat(9.9999f);
        printFloat(9);
    }

    void FirebaseMessaging_MessageReceived(object sender, MessageReceivedEventArgs e)
    {
        print("firebase message Received");
        print("raw data: " + e.Message.RawData);
        print("data" + HelperMethods.ObjToJson(e.Message.Data));
    }

    void FirebaseMessaging_TokenReceived(object sender, TokenReceivedEventArgs e)
    {
        print("firebase token recived: " + e.Token);
        // The token is copied to the clipboard so it can be pasted into a push test tool by hand.
        UniClipboard.SetText(e.Token);
        print("firebase token copied to your clipboard");
    }
    private void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
            Test();

    }

    void Test()
    {
        // The match manager is switched off and host is set to true so the result panel can be
        // shown without a live match.
        MatchManager.Instance.gameObject.SetActive(false);
        MatchManager.Instance.gameData.iAmHost = true;
        gameResultPanel.gameObject.SetActive(true);
        var gState = new GameState()
        {
            entry = 500,
            team1Goals = 5,
            team2Goals = 2,
            team1Positioning = 10,
            team1ShotMissed = 4,
            team1ShotOnTarget = 6,
            team2Positioning = 11,
            team2ShotMissed = 5,
            team2ShotOnTarget = 6
        };
        gameResultPanel.Setup(gState);
    }

    public void SendCrach()
    {
        throw new System.Exception("firebase do you here me????");
    }
    private void InitFirebase()
    {
        // ContinueWith may run off the main thread, so only printing and event subscription happen
        // here.
        Firebase.FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
        {
            var dependencyStatus = task.Result;
            // Messaging handlers are attached only when dependencies are available; otherwise no
            // token or message events arrive.
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                print("firebase initialized successfuly");
                Firebase.FirebaseApp app = Firebase.FirebaseApp.DefaultInstance;
                print("fireabse appId: " + app.Options.AppId);
                FirebaseMessaging.TokenReceived += FirebaseMessaging_TokenReceived;
                FirebaseMessaging.MessageReceived += FirebaseMessaging_MessageReceived;
            }
            else
            {
                UnityEngine.Debug.LogError(System.String.Format(
                  "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
            }
        });
    }
}
