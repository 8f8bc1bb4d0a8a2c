/*
 * Builds the pre-match versus screen. Setup stores the opponent's profile and team in PlayerPrefs
 * and rebuilds both shirt carousels from the kits sorted by index. If the host's kit matches the
 * opponent's, Setup first moves the host to another owned kit, then selects the starting shirts.
 * Scrolling my carousel runs OnScrollChane, which saves an owned kit through
 * gameData.UpdateProfile and redraws only on a valid reply. Update counts down editTime seconds,
 * then starts LoadMatch once.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TMPro;

public class VSPage : MonoBehaviour
{
    public DropDownMessage dropDown;

    public GameData gameData;

    public GameObject loading;


    public Image timer;
    public TextMeshProUGUI timeText;
    public float editTime = 20;

    public GameObject formation;

    public ShowTeamMembersList oTeamList;

    public TextMeshProUGUI myTeamNameText;
    public TextMeshProUGUI oTeamNameText;

    public Transform myShirtsRoot;
    public Transform oShirtsRoot;

    public VSShirtItem emptyShirtItem;
    public VSShirtItem shirtItem;

    public ScrollSnap myShirtScroll;
    public ScrollSnap oShirtScroll;

    public Image myCapitainBody;
    public Image myCapitainBodyHead;

    public Image oCapitainBody;
    public Image oCapitainBodyHead;

    public Transform myShirtTarget;
    public Transform oShirtTarget;

    List<VSShirtItem> myShirts;
    List<VSShirtItem> oShirts;

    float spendedTime = 0f;


    ProfileM oProfileM;

    List<KitDataM> sortedKits;

    int lastPage;
    public void Setup(ProfileM oProfile)
    {
        oProfileM = oProfile;
        enabled = true;
        oTeamList.Setup(oProfile.team.membersData.Values.ToArray());

        myTeamNameText.text = gameData.myProfile.teamName;
        oTeamNameText.text = oProfile.teamName;

        // Removing before adding keeps a single handler when Setup runs more than once.
        myShirtScroll.onPageChange -= OnScrollChane;
        myShirtScroll.onPageChange += OnScrollChane;

        // JsonUtility cannot serialize a bare array, so the members are wrapped in SaveTmsM.
        UnityEngine.PlayerPrefs.SetString("matchOponent", JsonUtility.ToJson(oProfile));

        var tms = oProfile.team.membersData.Values.ToArray();
        var data = JsonUtility.ToJson(new SaveTmsM() { members = tms });
        UnityEngine.PlayerPrefs.SetString("matchOponentTms", data);

        myShirts = new List<VSShirtItem>();
        oShirts = new List<VSShirtItem>();

        // A kit's position in this index order is its kit number: it indexes sortedKits, myShirts,
        // oShirts and ownedKits, and is the page passed to ChangePage.
        var orderdKits = (from key in gameData.kits
                          orderby key.Value.index
                          select new { keyItem = key.Key, valueItem = key.Value }).ToDictionary(x => x.keyItem, x => x.valueItem);

        sortedKits = orderdKits.Values.ToList();

        int index = 0;
        // Destroy is deferred to the end of the frame, so old items still exist while the new ones
        // are added.
        foreach (var item in myShirtsRoot.GetComponentsInChildren<VSShirtItem>(true))
            Destroy(item.gameObject);

        foreach (var item in oShirtsRoot.GetComponentsInChildren<VSShirtItem>(true))
            Destroy(item.gameObject);

        // Empty items pad each end of the carousel but stay out of myShirts, so myShirts[k] is kit
        // k.
        var fShirt = Instantiate(emptyShirtItem, myShirtsRoot);
        fShirt.fadeEffect.target = myShirtTarget;
        foreach (var item in orderdKits)
        {
            var newShirt = Instantiate(shirtItem, myShirtsRoot);

            bool isLoked = true;
            // A shirt is locked unless its kit number is among the owned kits.
            if (gameData.myProfile.ownedKits.Contains(index))
                isLoked = false;

            newShirt.Setup(item.Value.shirt, isLoked);
            newShirt.fadeEffect.target = myShirtTarget;
            index++;
            myShirts.Add(newShirt);
        }
        var lShirt = Instantiate(emptyShirtItem, myShirtsRoot);
        lShirt.fadeEffect.target = myShirtTarget;

        index = 0;
        var ofShirt = Instantiate(emptyShirtItem, oShirtsRoot);
        ofShirt.fadeEffect.target = oShirtTarget;
        foreach (var item in orderdKits)
        {
            var newShirt = Instantiate(shirtItem, oShirtsRoot);

            // Opponent shirts are only shown, so none is drawn locked.
            bool isLoked = false;

            newShirt.Setup(item.Value.shirt, isLoked);
            newShirt.fadeEffect.target = oShirtTarget;
            index++;
            oShirts.Add(newShirt);
        }
        var olShirt = Instantiate(emptyShirtItem, oShirtsRoot);
        olShirt.fadeEffect.target = oShirtTarget;

        if (gameData.myProfile.kit == oProfileM.kit && gameData.iAmHost)
        {
            loading.SetActive(true);
            var ownedKits = gameData.myProfile.ownedKits;
            var kitIndex = 0;
            print(ownedKits[kitIndex].ToString() + " - " + oProfileM.kit.ToString());
            int tries = 0;
            // This takes the first owned kit that differs from the opponent's and assumes at least
            // one owned kit. With owned {3,5} and opponent 3 it picks 5; with owned {3} the tries
            // limit stops it on 3.
            while (ownedKits[kitIndex] == oProfileM.kit && tries < ownedKits.Length)
            {
                tries++;
                kitIndex++;
                if (kitIndex >= gameData.myProfile.ownedKits.Length)
                    kitIndex = 0;
            }
            gameData.myProfile.kit = ownedKits[kitIndex];
            // The reply is not checked, so the starting shirts are selected either way.
            gameData.UpdateProfile((valid) =>
            {
                loading.SetActive(false);
                StartCoroutine(SelectStartShirt());
            });
        }
        else
            StartCoroutine(SelectStartShirt());
    }

    IEnumerator SelectStartShirt()
    {
        // Two end-of-frame waits let Setup's deferred Destroy calls finish before the carousels
        // are paged.
        yield return new WaitForEndOfFrame();
        yield return new WaitForEndOfFrame();
        ChangeMyKit(gameData.myProfile.kit);
        myShirtScroll.ChangePage(gameData.myProfile.kit);
        // Recording the start page makes the page-change event for this page return early in
        // OnScrollChane.
        lastPage = gameData.myProfile.kit;

        ChangeOKit(oProfileM.kit);
        oShirtScroll.ChangePage(oProfileM.kit);
    }

    void ChangeMyKit(int kit)
    {
        myCapitainBody.sprite = sortedKits[kit].body;

        // captain is used as a position among the team's member values, and that member's head
        // image is loaded from a URL.
        Utility.SetImageSpriteByURL(myCapitainBodyHead, gameData.myProfile.team.membersData.Values.ToArray()[gameData.myProfile.captain].teamMemberData.mainStaticParams[4]);

        // Clearing every shirt before selecting one leaves exactly one highlighted.
        for (int i = 0; i < myShirts.Count; i++)
            myShirts[i].DeSelect();

        myShirts[kit].Select();
    }

    void ChangeOKit(int kit)
    {
        oCapitainBody.sprite = sortedKits[kit].body;
        Utility.SetImageSpriteByURL(oCapitainBodyHead, oProfileM.team.membersData.Values.ToArray()[oProfileM.captain].teamMemberData.mainStaticParams[4]);




        for (int i = 0; i < oShirts.Count; i++)
            oShirts[i].DeSelect();

        oShirts[kit].Select();
    }

    public void OnScrollChane(int page)
    {
        if (gameData.myProfile.kit == page)
            return;

        // This skips a page already handled. lastPage is updated even when the kit is then
        // refused.
        if (page == lastPage)
            return;

        lastPage = page;

        print("OnScrollChane: " + page);

        if (gameData.myProfile.ownedKits.Contains(page))
        {
            // Only the host is kept from matching the opponent, as in Setup.
            if (page == oProfileM.kit && gameData.iAmHost)
            {
                dropDown.AddMassage("You cant use kits that are similar to your opponnent!", "");
                return;
            }

            loading.SetActive(true);
            // The kit is set before the reply and restored from lastKit if the update is invalid.
            int lastKit = gameData.myProfile.kit;

            gameData.myProfile.kit = page;
            gameData.UpdateProfile((valid) =>
            {
                loading.SetActive(false);
                if (valid)//final check!
                {
                    ChangeMyKit(page);
                }
                else
                {
                    gameData.myProfile.kit = lastKit;
                    dropDown.AddMassage("Error while changing kit!", "");
                }

            });
        }
        else
        {
            dropDown.AddMassage("You dont have this kit!", "");
        }
    }

    IEnumerator WaitForChangeSimilarShirt()
    {
        yield return new WaitForSeconds(1);
    }

    private void Update()
    {
        spendedTime += Time.deltaTime;
        if (spendedTime < editTime)
        {
            // With editTime 20 and spendedTime 5.3, the fill is 0.735 and the text shows 15.
            timer.fillAmount = 1f - (spendedTime / editTime);

            timeText.text = (editTime - (int)spendedTime).ToString();
        }
        else
        {
            timeText.text = "0";
            MainMenuManager.Instance.connectLoading.SetActive(true);

            // Started once: the coroutine goes on while this is disabled, and Setup enables it again.
            enabled = false;
            StartCoroutine(LoadMatch());
        }
    }

    IEnumerator LoadMatch()
    {
        yield return new WaitForSeconds(0.2f);

        MainMenuManager.Instance.GoToMatch();
    }

    public void GoToFormation()
    {
        formation.gameObject.SetActive(true);
    }
}

/// <summary>
/// Wrapper that lets JsonUtility write the opponent's member array.
/// </summary>
[System.Serializable]
public class SaveTmsM
{
    public TeamMemberM[] members;
}
