using System.Collections;
using System.Collections.Generic;
using SocketIO;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Daily reward dialog that asks the server to grant coins for the token passed to Init.
/// </summary>
public class DailyCoinPage : MonoBehaviour
{
    SocketIOComponent socket;
    string token;

    [SerializeField]Text coinText;
    [SerializeField]Animator animator;
    [SerializeField]Button button;

    void Start()
    {
        socket = MainMenuManager.Instance.SocketReference;
        // Registered once in Start, so the same handler serves every later Init of this page.
        socket.On("rewardCoinResponse",OnVerifyPushTokenResponse);
    }

    // The connection outlives this scene, so its handler goes with it.
    void OnDestroy()
    {
        if (socket != null)
            socket.Off("rewardCoinResponse",OnVerifyPushTokenResponse);
    }

    void OnEnable()
    {
        animator.SetTrigger("open");
    }

    /// <summary>
    /// The amount is shown only as text; the coin total that gets stored comes from the server
    /// response.
    /// </summary>
    public void Init(string amount , string token)
    {
        this.token = token;
        gameObject.SetActive(true);
        coinText.text = amount ;
        button.interactable = true;
    }

    public void UI_CalimReward()
    {
        // The button stays disabled until Init runs again, which blocks a second claim with the
        // same token.
        button.interactable = false;
        MainMenuManager.Instance.loadingPage.SetActive(true);
        RequestAddCoin();
    }

    public void UI_Close()
    {
        animator.SetTrigger("close");
        StartCoroutine(CloseAfterOneSecond());
    }
    
    /// <summary>
    /// The one-second wait gives the close animation time to play before the object is disabled.
    /// </summary>
    IEnumerator CloseAfterOneSecond()
    {
        yield return new WaitForSeconds(1);
        gameObject.SetActive(false);
    }

    void RequestAddCoin()
    {
        var data = new Dictionary<string, string>();
        data.Add("token",token);
        socket.Emit("rewardCoin",new JSONObject(data));
    }

    /// <summary>
    /// The dialog closes whatever the server answers; nothing is changed when valid is false.
    /// </summary>
    void OnVerifyPushTokenResponse(SocketIOEvent data)
    {
        MainMenuManager.Instance.loadingPage.SetActive(false);
        UI_Close();
        var Json = JsonUtility.FromJson<VerifyPushResponseJson>(data.data.ToString());
        if(!Json.valid)
            return;
        // The server value replaces the local coin total rather than adding to it, and zero leaves
        // the total untouched.
        if(Json.coin > 0)
        {
            MainMenuManager.Instance.gameData.myProfile.coin = Json.coin;
            MainMenuManager.Instance.header.UpdateCoin(false);
        }
    }
    [System.Serializable]
    private class VerifyPushResponseJson
    {
        public bool valid;
        public string reason;
        public ulong coin;
    }
}
