/*
 * Test harness for the socket connection. On start it finds the network client and subscribes to
 * register and sell responses; after a register event it signs in with the stored player id. The
 * sign-in reply fills the shared GameData and decides whether the login button or the sell button
 * is usable. Selling emits the first non-Normal member's card id, and a valid reply removes that
 * id from both member collections.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Project.Networking;
using SocketIO;
using System.Collections;

public class SocketTeseter : MonoBehaviour
{
    private SocketIOComponent SocketReference;
    [SerializeField] GameObject loading;
    [SerializeField] GameData gameData;
    [SerializeField] Button loginButton;
    [SerializeField] FentavelAR.Profile.LoginManager loginManager;
    [SerializeField] Button sellLastPlayerButton;

    private void Start()
    {
        // NetworkClient is used as the SocketIOComponent; every later On, Off and Emit call goes
        // through this reference.
        SocketReference = FindObjectOfType<NetworkClient>();

        SocketReference.On("register", OnConnected);
        SocketReference.On("sellThisTmRespone", OnSellResponse);
    }
    public void UI_login()
    {
        loginManager.Init(OnLoginResponse, SocketReference, gameData);
        loginManager.gameObject.SetActive(true);
    }

    private void OnLoginResponse(bool success)
    {
        print("loged in " + (success ? "success" : "UNSUCCESS"));
        // Login and sell buttons are kept in opposite states.
        sellLastPlayerButton.interactable = success;
        loginButton.interactable = !success;
    }

    public void UI_SellLastPlayer()
    {
        // Members whose parameter 3 is exactly "Normal" (case-sensitive) are excluded; the first
        // remaining entry in the dictionary's enumeration order is sold.
        List<KeyValuePair<string, TeamMemberM>> player = gameData.myProfile.team.membersData.Where(m => m.Value.teamMemberData.mainStaticParams[3] != "Normal").ToList();
        if (player.Count <= 0)
        {
            Debug.LogWarning("has no player for sale");
            return;
        }
        // The button stays disabled and the loading view stays visible until OnSellResponse runs.
        sellLastPlayerButton.interactable = false;
        Dictionary<string, string> dict = new Dictionary<string, string>();
        dict.Add("cardId", player[0].Key);
        SocketReference.Emit("sellThisTm", new JSONObject(dict));
        loading.SetActive(true);
    }

    private void OnSellResponse(SocketIOEvent data)
    {
        loading.SetActive(false);
        sellLastPlayerButton.interactable = true;
        bool valid = false;
        data.data.GetField(ref valid, "valid");
        if (!valid)
        {
            string reason = "";
            data.data.GetField(ref reason, "reason");
            Debug.LogWarning("reason was false with reason: " + reason);
            return;
        }
        string tmId = "";
        data.data.GetField(ref tmId, "cardId");
        if (String.IsNullOrWhiteSpace(tmId))
        {
            Debug.LogWarning("cardId wa empty");
            return;
        }
        // Both collections are keyed by card id and are pruned together.
        gameData.myProfile.team.membersData.Remove(tmId);
        gameData.myProfile.team.members.Remove(tmId);
    }

    private void OnConnected(SocketIOEvent eve)
    {
        StartCoroutine(OnConnectedCourotine());
    }

    IEnumerator OnConnectedCourotine()
    {
        yield return new WaitForSeconds(0.8f);
        // The response handler is registered before signInPlayer is emitted, so the reply cannot
        // arrive unhandled; Off first, so a later "register" doesn't add it again.
        SocketReference.Off("signInResponse", OnSiginInResponse);
        SocketReference.On("signInResponse", OnSiginInResponse);
        yield return new WaitForEndOfFrame();
        print("connected: " + SocketReference.IsConnected);
        RequestLogin();
    }

    private void RequestLogin()
    {
        // With no stored id, PlayerPrefs returns an empty string; OnSiginInResponse saves the id
        // from the reply for the next sign-in.
        string id = PlayerPrefs.GetString("playerID");
        LoginM login = new LoginM() { deviceId = SystemInfo.deviceUniqueIdentifier, id = id };
        SocketReference.Emit("signInPlayer", new JSONObject(JsonUtility.ToJson(login)));
    }

    private void OnSiginInResponse(SocketIOEvent socketIOEvent)
    {
        LoginResoponseM data = JsonUtility.FromJson<LoginResoponseM>(socketIOEvent.data.ToString());
        gameData.SetProfileData(data.results, data.teamMembersData);
        gameData.gameModes = data.gameModes;
        NetworkClient.ClientID = data.results._id;
        PlayerPrefs.SetString("playerID", NetworkClient.ClientID);
        loading.SetActive(false);
        // Login is needed only when both phone number and email are blank; for example, an email
        // alone enables selling.
        var loginNeeded = string.IsNullOrWhiteSpace(gameData.myProfile.phoneNumber) && string.IsNullOrWhiteSpace(gameData.myProfile.email);
        loginButton.interactable = loginNeeded;
        sellLastPlayerButton.interactable = !loginNeeded;
    }
}
