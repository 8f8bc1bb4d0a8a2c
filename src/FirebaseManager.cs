/*
 * Keeps one persistent object that starts Firebase Cloud Messaging, sends the device's messaging
 * token to the game server and turns coin-reward pushes into the daily coin page. A token that
 * arrives before login is held in a queue of jobs, and setting AllowToCommunicateWithServer runs
 * those jobs in order. Token sends and reward pages both go through MainMenuManager.Instance, so
 * that object must exist when they run.
 */
using Firebase;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Messaging;
using System;
using SocketIO;
using UnityEngine.SceneManagement;

public class FirebaseManager : MonoBehaviour
{
    /// <summary>
    /// Deferred token sends, filled by the token handler while talking to the server is not yet
    /// allowed.
    /// </summary>
    Queue<Action> socketJobs = new Queue<Action>();
    JSONObject.Type data;
    bool allowToCommunicateWithServer;
    public bool AllowToCommunicateWithServer
    {
        set
        {
            allowToCommunicateWithServer = value;
            // Any assignment, true or false, runs and empties the queue; MainMenuManager sets it
            // true once login succeeds.
            if (socketJobs.Count > 0)
            {
                while (socketJobs.Count > 0)
                {
                    socketJobs.Dequeue()();
                }
            }
        }
    }
    public static FirebaseManager Instance;
    void Awake()
    {
        // A second copy destroys itself so that the first one keeps receiving events, for example
        // when a scene holding a copy is reloaded.
        if (Instance != null)
        {
            Debug.LogWarning("there are two instaces of firebaseManager in the scene");
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
    }

    void Start()
    {
        InitFirebase();
    }
    void InitFirebase()
    {
        print("initializing firebase");
        
        // Handlers are attached only when the dependencies report Available; otherwise this class
        // gets no token or message events.
        FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task => {
            var dependencyStatus = task.Result;
            if (dependencyStatus == Firebase.DependencyStatus.Available)
            {
                FirebaseApp app = FirebaseApp.DefaultInstance;
                FirebaseMessaging.TokenReceived += FirebaseMessaging_TokenReceived;
                FirebaseMessaging.MessageReceived += FirebaseMessaging_MessageReceived;
            }
            else
            {
                UnityEngine.Debug.LogError(System.String.Format(
                    "Could not resolve all Firebase dependencies: {0}", dependencyStatus));
                // Firebase Unity SDK is not safe to use here.
            }
        }
        );
    }
    /// <summary>
    /// The new component's Awake sets Instance, so later calls return early.
    /// </summary>
    internal static void InitInstance()
    {
        if (Instance != null)
        {
            return;
        }
        GameObject gameobject = new GameObject("firebaseManager");
        gameobject.AddComponent<FirebaseManager>();
    }
    string messageToken;
    private void FirebaseMessaging_TokenReceived(object sender, TokenReceivedEventArgs e)
    {
        print("token recived");
        messageToken = e.Token;
        if (allowToCommunicateWithServer)
        {
            SendToken(e.Token);
            return;
        }
        // The lambda captures the token from this event, so a later token queues a second send
        // rather than replacing the first.
        socketJobs.Enqueue(()=> {
            SendToken(e.Token);
        });
    }

    private void SendToken(string messageToken)
    {
        // The server reads the token from the "fireBaseId" key of the "setFirebaseId" event.
        Dictionary<string, string> data = new Dictionary<string, string>();
        data.Add("fireBaseId", messageToken);
        MainMenuManager.Instance.SocketReference.Emit("setFirebaseId", new JSONObject(data));
        print("messageToken:" + messageToken);
    }

    void FirebaseMessaging_MessageReceived(object sender, MessageReceivedEventArgs e)
    {
        // Pushes that arrive while another scene is active are dropped, since the reward page
        // lives in the main menu.
        if (SceneManager.GetActiveScene().name != "MainMenu")
        {
            return;
        }
        var message = e.Message.Data;
        string type;
        // Only "coinReward" is handled; it needs "amount" and "token" entries, which are passed as
        // strings to the page.
        if (message != null && message.TryGetValue("type", out type) && type == "coinReward")
        {
            string amount = message["amount"];
            string token = message["token"];
            MainMenuManager.Instance.dailyCoinPage.Init(amount, token);
        }
        else
        {
            Debug.LogWarning("data type not defined");
        }
    }
}
