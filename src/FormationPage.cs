using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using Sirenix.OdinInspector;
using SocketIO;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Formation screen that shows team members on the pitch, previews a chosen formation and sends it
/// to the server.
/// </summary>
public class FormationPage : SerializedMonoBehaviour
{
    public Dictionary<string, FormationPos> formationPoses;
    public List<FormationTm> groundTeamMembers;
    public List<FormationListRow> formationListRows;
    public TextMeshProUGUI currentFormationText;
    public GameObject currentPosRoot;
    public FormationPos currentPos;
    public AllTeamMembersPage allTeamsObj;

    [SerializeField] Button setFormationButton;

    SocketIOComponent socket;
    GameData gameData;
    Popup popup;
    string formation;
    Dictionary<string, TeamMemberM> memberDatas;

    /// <summary>
    /// Whichever manager owns the active scene supplies the game data and socket.
    /// </summary>
    void Awake()
    {
        if(SceneManager.GetActiveScene().name == "MainMenu")
            gameData = MainMenuManager.Instance.gameData;
        else
            gameData = MyClubManager.Instance.gameHeader.gameData;
    }
    void Start()
    {
        if(SceneManager.GetActiveScene().name == "MainMenu")
        {
            socket = MainMenuManager.Instance.SocketReference;
            popup = MainMenuManager.Instance.popup;
        }
        else
        {
            socket = MyClubManager.Instance.SocketReference;
            popup = MyClubManager.Instance.popup;
        }
        socket.On("changeTeamFormationResponse", OnChangeTeamFormationResponse);
        // Redraws the pitch when the all-team-members page is disabled.
        allTeamsObj.onDisable += SetUp;
    }
    void OnEnable()
    {
        allTeamsObj.gameObject.SetActive(true);
        // memberDatas is filled only here, so the SetUp handler depends on OnEnable having run
        // first.
        memberDatas = gameData.myProfile.team.membersData;
        SetUp();
    }
    void OnDisable()
    {
        StopAllCoroutines();
    }
    // The connection outlives this scene, so its handler goes with it.
    void OnDestroy()
    {
        if (socket != null)
            socket.Off("changeTeamFormationResponse", OnChangeTeamFormationResponse);
    }
    void SetUp()
    {
        if(gameData == null)
        {
            if(SceneManager.GetActiveScene().name == "MainMenu")
                gameData = MainMenuManager.Instance.gameData;
            else
                gameData = MyClubManager.Instance.gameHeader.gameData;
        }

        formation = gameData.myProfile.team.formation;
        var ids = gameData.myProfile.team.members;

        Setup(ids, formation);
    }

    /// <summary>
    /// Needs at least as many ids as ground members, and every id must be a key of memberDatas.
    /// </summary>
    public void Setup(List<string> teamIds, string formation)
    {
        for (int i = 0; i < groundTeamMembers.Count; i++)
        {
            groundTeamMembers[i].Setup(memberDatas[teamIds[i]], OnGroundTmClick);
        }

        for (int i = 0; i < formationListRows.Count; i++)
            formationListRows[i].Setup(i + 1, SetFormation);

        SetFormation(formation);
    }
    /// <summary>
    /// The first press brings back the team members page; only a press while it is already open
    /// leaves the screen.
    /// </summary>
    public void CloseFormation()
    {
        if(!allTeamsObj.gameObject.activeSelf)
        {
            allTeamsObj.gameObject.SetActive(true);
            return;
        }         
        if(SceneManager.GetActiveScene().name == "MainMenu")
            MainMenuManager.Instance.GoToPage("GameModePage");
        else
            MyClubManager.Instance.GoToPage("stadiumPage");    
    }
    public void SetFormation(string formation)
    {
        // The apply button is enabled only when the choice differs from the saved formation.
        setFormationButton.interactable = (gameData.myProfile.team.formation != formation);
        currentFormationText.text = formation;
        FormationListRow currentRow = null;
        for (int i = 0; i < formationListRows.Count; i++)
        {
            if (formationListRows[i].thisFormation == formation)
                currentRow = formationListRows[i];
        }

        // The previous layout is destroyed before its replacement is created, so there is only one
        // at a time.
        if (currentPos != null)
            Destroy(currentPos.gameObject);
        // The formation must be a key of formationPoses, and that layout needs at least as many
        // positions as ground members.
        currentPos = Instantiate(formationPoses[formation], currentPosRoot.transform);

        for (int i = 0; i < groundTeamMembers.Count; i++)
            groundTeamMembers[i].transform.DOMove(currentPos.posiotions[i].position, .5f);
        for (int i = 0; i < formationListRows.Count; i++)
            formationListRows[i].DeSelect();

        // Throws if no row carries this formation.
        currentRow.Select();
        // From here on, formation holds the previewed choice, and a valid server response saves
        // this value.
        this.formation = formation;
    }

    /// <summary>
    /// Puts members on their exact slots once the 0.5s tweens should have ended.
    /// </summary>
    IEnumerator DoubleCheckTheGroundTeamMembers()
    {
        yield return new WaitForSeconds(.6f);
        for(int i = 0 ; i < groundTeamMembers.Count ; i++)
        {
            if(groundTeamMembers[i].transform.position != currentPos.posiotions[i].position)
                groundTeamMembers[i].transform.position = currentPos.posiotions[i].position;
        }
    }

    public void UI_ApplyFormation()
    {
        setFormationButton.interactable = false;
        SetFormationOnServer(formation);
    }

    void SetFormationOnServer(string formation)
    {
        var data = new Dictionary<string, string>();
        data.Add("formation", formation);
        socket.Emit("changeTeamFormation", new JSONObject(data));
    }
    void OnChangeTeamFormationResponse(SocketIOEvent data)
    {
        bool result = false;
        data.data.GetField(ref result, "valid");
        if (result)
        {
            // The profile formation is only updated after the server accepts the change.
            gameData.myProfile.team.formation = formation;
            allTeamsObj.gameObject.SetActive(true);
        }
        else
        {
            popup.Setup("formation did not changed , please try again");
        }
        // The button stays enabled after a rejection so the player can send the request again.
        setFormationButton.interactable = !result;
        print("data changed with results: " + result);
    }

    void OnGroundTmClick(FormationTm formationTm)
    {
        for (int i = 0; i < groundTeamMembers.Count; i++)
            groundTeamMembers[i].DeSelect();
        formationTm.Select();
    }
}
