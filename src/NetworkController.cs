using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Singleton that lasts across scenes and decides which connection object is active.
/// </summary>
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

    public static NetworkController Instance;

    public bool IsTest
    {
        get { return isTest; }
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
        // isLocal is forced to false, replacing the inspector value. So exactly one of remote or
        // test is active, chosen by isTest.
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
        // The header's test flag is set before any header reads it.
        TopHeader.onTestServer = isTest || isLocal;
    }
}
