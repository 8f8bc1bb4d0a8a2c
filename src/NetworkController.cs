/*
 * Keeps one persistent object that picks which connection object is active and which REST base
 * link is used: local, test or remote.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class NetworkController : MonoBehaviour
{
    [SerializeField]
    bool isLocal = false;

    [SerializeField]
    bool isTest = false;

    [SerializeField]
    GameObject localConection;

    [SerializeField]
    GameObject remoteConnection;

    [SerializeField]
    GameObject testConnection;

    // REST base link of each connection, beside its socket url.
    [SerializeField]
    string localRestLink;

    [SerializeField]
    string remoteRestLink = "http://203.0.113.11:3002/api/v1/";

    [SerializeField]
    string testRestLink = "http://203.0.113.10:3002/api/v1/";

    public static NetworkController Instance;

    public bool IsTest
    {
        get { return isTest; }
    }

    public string RestLink
    {
        // Local wins over test; when neither is set, the remote link is used.
        get { return isLocal ? localRestLink : isTest ? testRestLink : remoteRestLink; }
    }

    private void Awake()
    {
        if (Instance != null)
        {
            Debug.LogWarning("there are two instances of NetworkController in the scene");
            Destroy(gameObject);
            return;
        }
        Instance = this;
        DontDestroyOnLoad(gameObject);
        // Overrides the serialised value, so the local connection and link are not used at
        // runtime.
        isLocal = false;
        localConection.SetActive(isLocal);
        if (isLocal)
        {
            remoteConnection.SetActive(false);
            testConnection.SetActive(false);
        }
        else
        {
            remoteConnection.SetActive(!isTest);
            testConnection.SetActive(isTest);
        }
        // Lets the header mark a server that is not the remote one.
        TopHeader.onTestServer = isTest || isLocal;
    }
}
