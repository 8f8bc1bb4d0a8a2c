/*
 * Runs the club scene, where each building is a camera target: it starts on the stadium, moves the
 * orbit camera to a tapped building and opens that building's panel from the title button.
 * needToGoBack is cleared while the camera moves and set again once the title has shown. Both
 * building clicks and the zoom-out return check it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using FentavelAR.Profile;

public class MyClubManager : UiManager<MyClubManager>
{
    public Animation buildingsTitleAnim;
    public TopHeader gameHeader;
    public MobilemaxCamera cameraController;
    public TMP_Text pagesTitle;
    public Button pageTitleButton;
    public MyClubCameraTarget stadiumTarget;

    [HideInInspector]
    public bool needToGoBack;
    public MyClubCameraTarget currentTarget;

    public TopHeader header;
    public LoginManager loginManager;
    public PromotionManager promotionManager;

    [SerializeField]
    GameObject commingSoonMessage;
    void Start()
    {
        GoToPage("Home");
        gameHeader.UpdateCoin(true);
        gameHeader.UpdateEnergy(true);
        currentTarget = stadiumTarget;
        cameraController.target = currentTarget;
        cameraController.minDistance = currentTarget.minDistance;
        cameraController.maxDistance = currentTarget.maxDistance;
        StartCoroutine(OpenTitle());
        gameHeader.SetData();
    }

    public void GoToHomePage()
    {
        GoToPage("Loading");
        SceneManager.LoadScene("MainMenu");
    }


    public void OnBuildingClick(MyClubCameraTarget target)
    {
        if (currentTarget == target)
        {
            return;
        }
        // Blocks further clicks and the zoom-out return until OpenTitle finishes, 1.5 s later.
        needToGoBack = false;
        currentTarget = target;
        buildingsTitleAnim.Play("MyClubCloseText");
        cameraController.minDistance = target.minDistance;
        cameraController.maxDistance = target.maxDistance;
        cameraController.distance = target.maxDistance;
        StartCoroutine(OpenTitle());
        // The offset is taken from the old target before it is replaced, so the camera glides from
        // the old position.
        cameraController.targetOffset = target.transform.position - cameraController.target.transform.position;
        cameraController.target = target;

        print("cameraController.targetOffset: " + cameraController.targetOffset);
    }
    IEnumerator OpenTitle()
    {
        print("OpenTitle");
        yield return new WaitForSeconds(1);
        pagesTitle.text = currentTarget.title;
        buildingsTitleAnim.Play("MyClubOpenText");
        yield return new WaitForSeconds(0.5f);
        needToGoBack = true;
    }
    public void UI_PageTitleButtonClick()
    {
        if(currentTarget == null)
        {
            return;
        }
        // A target without a panel name shows the coming-soon message instead of a page.
        if(string.IsNullOrWhiteSpace(currentTarget.panelTitle))
        {
            commingSoonMessage.SetActive(true);
        }
        else
        {
            GoToPage(currentTarget.panelTitle);
        }
    }
}
