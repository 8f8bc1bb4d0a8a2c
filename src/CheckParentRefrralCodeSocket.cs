using System.Collections.Generic;
using UnityEngine;
using Project.Networking;
using SocketIO;

/// <summary>
/// Debug tool that sends refCode as a parent referral code when Space is pressed and prints the
/// reply.
/// </summary>
public class CheckParentRefrralCodeSocket : MonoBehaviour
{
    NetworkClient socket;
    [SerializeField]string refCode;
    void Start()
    {
        socket = FindObjectOfType<NetworkClient>();
        socket.On("setParentRefrralCodeResponse",HandleRespond);
    }

    void Update()
    {
         if(Input.GetKeyUp(KeyCode.Space))
        {
            var data = new Dictionary<string , string>();
            data.Add("referralCode" , refCode);
            socket.Emit("setParentRefrralCode",new JSONObject(data));
        }
    }

    void HandleRespond(SocketIOEvent data)
    {
        // Passing true prints the reply in formatted form.
        print(data.data.ToString(true));
    }

}
