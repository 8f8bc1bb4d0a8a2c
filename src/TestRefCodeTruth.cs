using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Project.Networking;
using SocketIO;

/// <summary>
/// Load test that sends "test" every frame from 1000 coroutines until Escape is pressed.
/// </summary>
public class TestRefCodeTruth : MonoBehaviour
{
    NetworkClient socket;
    bool sendRequest = false;
    void Start()
    {
        socket = FindObjectOfType<NetworkClient>();
        socket.On("testResponse",HandleRespond);
    }

    void Update()
    {
        if(Input.GetKeyUp(KeyCode.Space))
        {
            StartSendingRequests();
        }
        if(Input.GetKeyUp(KeyCode.Escape))
        {
            sendRequest = false;
        }
        if(Input.GetKeyUp(KeyCode.Keypad7))
        {
            socket.Emit("test");
        }
    }

    void StartSendingRequests()
    {
        sendRequest = true;
        // Each Space press adds 1000 more senders on top of any still running.
        for (int i = 0; i < 1000; i++)
        {
            StartCoroutine(Request());
        }
    }
    IEnumerator Request()
    {
        while (sendRequest)
        {
            socket.Emit("test");
            yield return null;
        }
    }

    void HandleRespond(SocketIOEvent data)
    {
        int code = -1;
        data.data.GetField(ref code, "code");
        // Add throws on a repeated code, so a response code that arrives twice raises an
        // exception.
        dic.Add(code , "");
    }
    Dictionary<int, string> dic = new Dictionary<int, string>();
}
