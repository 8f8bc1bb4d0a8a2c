using System.Collections;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using Project.Networking;
using SocketIO;
using UnityEngine;
using UnityEngine.Networking;

/// <summary>
/// Debug tool that fetches every default player and tries to download each image link; P saves the
/// results under the data path.
/// </summary>
public class DefaultPlayersImageChecker : MonoBehaviour
{
    [SerializeField] VSPage vsPage;
    SocketIOComponent socket;
    void Start()
    {
        socket = FindObjectOfType<NetworkClient>();
        socket.On("getAllDefaultPlayersResponse", OnGetAllDefaultPlayersResponse);
    }

    void Update()
    {
        if (Input.GetKeyUp(KeyCode.Space))
            RequestAllDefaultPlayers();

        if(Input.GetKeyUp(KeyCode.P))
        {
            File.WriteAllLines(Application.dataPath + "/errors.txt", errorLines.ToArray());
            File.WriteAllLines(Application.dataPath + "/messages.txt", messageLines.ToArray());
        }
    }

    void Test()
    {
        var req = new Dictionary<string, string>();
        var playerEx = MainMenuManager.Instance.gameData.myProfile.ownedManagementCards[0];
        req.Add("staffCode", "AHV33BE8E51E281FB4");
        MainMenuManager.Instance.SocketReference.Emit("sellThisStaffCard", new JSONObject(req));
    }

    void OpenVsPage()
    {
        vsPage.gameObject.SetActive(true);
        var profile = ObjectCopier.CloneJson(MainMenuManager.Instance.gameData.myProfile);
        vsPage.editTime = 1000;
        vsPage.Setup(profile);

    }

    void RequestAllDefaultPlayers()
    {
        socket.Emit("getAllDefaultPlayers");
    }

    void OnGetAllDefaultPlayersResponse(SocketIOEvent data)
    {
        var json = JsonUtility.FromJson<JsonObject>(data.data.ToString());

        print(string.Format("all players count: {0}", json.data.Count));
        foreach (var member in json.data)
        {
            // Falls back to the second name entry when the first is blank; the image link is entry
            // 4.
            var name = string.IsNullOrWhiteSpace(member.mainStaticParams[0]) ? member.mainStaticParams[1] : member.mainStaticParams[0];
            // Carriage returns left in the name are stripped before logging.
            if (name.EndsWith("\r"))
                name = name.Replace("\r", "");
            StartCoroutine(CheckImages(name, member.mainStaticParams[4]));
        }
    }

    IEnumerator CheckImages(string name, string imageLink)
    {
        // Links that do not start with "http" are logged as errors without any request.
        if (!imageLink.StartsWith("http"))
        {
            var s = "link for " + name + " is not ok: " + imageLink;
            Debug.LogWarning(s);
            Error(s);
            yield break;
        }
        using (var www = UnityWebRequest.Get(imageLink))
        {
            www.useHttpContinue = false;
            yield return www.SendWebRequest();
            if (www.isNetworkError || www.isHttpError)
            {
                var s = "error downloading " + name + " , with link " + imageLink + " , with error: " + www.error;
                Debug.LogWarning(s);
                Error(s);
            }
            else
            {
                var s = name + " downloaded";
                print(s);
                Message(s);
            }
        }
    }

    void Error(string message)
    {
        // Locks each list before adding a line.
        lock (errorLines)
            errorLines.Add(message);
    }

    void Message(string message)
    {
        lock (messageLines)
            messageLines.Add(message);
    }

    List<string> errorLines = new List<string>();
    List<string> messageLines = new List<string>();
    [System.Serializable]
    class JsonObject
    {
        public List<TeamMemberDataM> data;
    }


    /// <summary>
    /// Forwards validation to the base handler, so certificates are treated the same as with no
    /// handler at all.
    /// </summary>
    public class ForceAcceptAll : CertificateHandler
    {
        protected override bool ValidateCertificate(byte[] certificateData)
        {
            return base.ValidateCertificate(certificateData);
        }
    }
}
