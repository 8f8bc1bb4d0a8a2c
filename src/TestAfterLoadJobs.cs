using System;
using System.Collections;
using System.Collections.Generic;
using SocketIO;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Test that waits until login, runs queued actions, then queues one more that runs after the next
/// load.
/// </summary>
public class TestAfterLoadJobs : MonoBehaviour
{
    SocketIOComponent socket;

    IEnumerator Start()
    {
        // Waits frame by frame until the manager exists and a profile has been loaded.
        while (MainMenuManager.Instance == null)
        {
            print("waiting for mainMenuManager");
            yield return null;
        }
        while (MainMenuManager.Instance.gameData.myProfile == null)
            yield return null;

        MainMenuManager.Instance.popup.Setup("heyyyyyyyyy, you are logged in");

        // Runs one queued action per frame.
        while(actions.Count > 0)
        {
            actions.Dequeue()();
            yield return null;
        }
        socket = MainMenuManager.Instance.SocketReference;

        print("all Actions dequeued");

        actions.Enqueue(() =>
        {
            Debug.LogWarning("<color=red> this action is saved");
        });

        // Count is static, so count records how many times Start has finished since the domain
        // loaded.
        count = ++Count;
    }

    void Update()
    {
        // The socket is known only once Start has seen the login.
        if(Input.GetKeyUp(KeyCode.Space) && socket != null)
        {
            socket.Close();
            Destroy(socket.GetComponentInParent<NetworkController>().gameObject);
            SceneManager.LoadScene(0);
        }
    }

    [SerializeField] int count;
    /// <summary>
    /// Static, so the queue lasts across scene reloads and destroyed instances.
    /// </summary>
    static Queue<Action> actions = new Queue<Action>();

    static int Count = 0;
}
