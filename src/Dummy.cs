using Project.Networking;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Debug object that survives scene loads; Space closes the socket and reloads scene 0, K asks the
/// server to end the game.
/// </summary>
public class Dummy : MonoBehaviour
{
    void Start()
    {
        DontDestroyOnLoad(gameObject);
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
        {
            var socket = FindObjectOfType<SocketIOComponent>();
            socket.Close();
            // The network object is destroyed before the reload so the next load of scene 0 can
            // start a new one.
            Destroy(socket.GetComponentInParent<NetworkController>().gameObject);
            SceneManager.LoadScene(0);
        }
        if(Input.GetKeyUp(KeyCode.K))
        {
            var socket = FindObjectOfType<SocketIOComponent>();
            socket.Emit("killGame");
            print("requested to kill");
        }
    }
}
