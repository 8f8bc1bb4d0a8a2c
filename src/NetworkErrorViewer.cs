/*
 * Shows the child object while the socket connection is lost and hides it again once "connect" or
 * "open" arrives.
 */
using SocketIO;
using System.Collections.Generic;
using UnityEngine;
using System;
using System.Collections;

public class NetworkErrorViewer : MonoBehaviour
{
    Queue<Action> actions = new Queue<Action>();
    [SerializeField]
    GameObject child;
    SocketIOComponent socketReference;
    bool isConnected;
    void Start()
    {
        child.SetActive(false);
        socketReference = FindObjectOfType<Project.Networking.NetworkClient>();
        socketReference.On("error", OnError);
        socketReference.On("connect", connected);
        socketReference.On("open", connected);
    }

    private void OnError(SocketIOEvent obj)
    {
        isConnected = false;
        // The coroutine is started from Update rather than inside the socket callback.
        actions.Enqueue(()=> {
            StartCoroutine(CheckForNetworkConnect());
        });
    }

    private void connected(SocketIOEvent obj)
    {
        isConnected = true;

    }

    private void Update()
    {
        if(actions.Count > 0)
        {
            while (actions.Count > 0)
            {
                actions.Dequeue()();
            }
        }
    }

    IEnumerator CheckForNetworkConnect()
    {
        if(!child.activeSelf)
        {
            child.SetActive(true);
        }
        // Each error starts its own wait, and all of them end on the next connect.
        while (!isConnected)
        {
            yield return null;
        }
        child.SetActive(false);
    }
}
