/*
 * Shows one team member as a card and runs its purchase. Setup fills the labels from the model,
 * shows either the "GK" or the normal stat containers, picks a background sprite from the card
 * key, and enables the buy button only when the profile's coin covers the price. UI_BuyThisItem
 * asks for confirmation through the popup, then sets the buying flag and emits "buyThisTm" with
 * the model as JSON. OnBuyItemResponse stays registered for the card's whole lifetime and acts
 * only while that flag is set. On failure it shows the reason and refreshes the card; on success
 * it updates the profile, header and team, then opens the promotion page.
 */
using SocketIO;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

public class ShowTeamMember : MonoBehaviour
{
    public TextMeshProUGUI totalScore;

    //static stats
    public TextMeshProUGUI position;
    public TextMeshProUGUI lastName;
    public TextMeshProUGUI pac;
    public TextMeshProUGUI dri;
    public TextMeshProUGUI sho;
    public TextMeshProUGUI def;
    public TextMeshProUGUI pas;
    public TextMeshProUGUI phy;
    public TextMeshProUGUI fullName;
    

    //static stats 2
    public TextMeshProUGUI position2;
    public TextMeshProUGUI foot;
    
    
    //detailed stats
    public TextMeshProUGUI pace;
    public TextMeshProUGUI dribbling;
    public TextMeshProUGUI shooting;
    public TextMeshProUGUI defending;
    public TextMeshProUGUI passing;
    public TextMeshProUGUI physicality;
    
    
    public Image tmPhoto;
    
    

    [SerializeField] 
    private TextMeshProUGUI priceText;
    [SerializeField] 
    private Button buyButton;
    [SerializeField] 
    private Image bacgroundContainer;
    
    
    public GameObject gkStaticsContainer;
    public GameObject normalMemeberStaticsContainer;
    public GameObject gkStaticsContainer2;
    public GameObject normalMemeberStaticsContainer2;
    /// <summary>
    /// Set by Setup and read later by SetBackground, HaveEnoughCoinToBuy and the purchase request,
    /// so Setup must run before any of them.
    /// </summary>
    public TeamMemberM model;
    // Set while this card's purchase waits for its answer; other cards hear the same event.
    bool buying;

    private void Start()
    {
        // Registered once per card on Start and removed in OnDestroy: the connection outlives the
        // scene.
        MainMenuManager.Instance.SocketReference.On("buyThisTmResponse", OnBuyItemResponse); 
    }

    void OnDestroy()
    {
        MainMenuManager.Instance.SocketReference.Off("buyThisTmResponse", OnBuyItemResponse);
    }
    
    /// <summary>
    /// Safe to call again on the same card: OnBuyItemResponse calls it after a refused purchase to
    /// redraw the card and recompute the button.
    /// </summary>
    public void Setup(TeamMemberM teamMember)
    {
        model = teamMember;
        lastName.text = teamMember.teamMemberData.mainStaticParams[1].ToString();
        totalScore.text = MainMenuManager.Instance.gameData.CalculateTMTotalScore(teamMember).ToString();
        position.text = teamMember.teamMemberData.mainStaticParams[8].ToString();
        // Exact string match on the shown position. Any other text, including lower-case "gk",
        // counts as a normal member.
        var isGK = position.text=="GK";
        SwitchGkContainers(isGK);
        position2.text = teamMember.teamMemberData.mainStaticParams[8].ToString();

        foot.text = teamMember.teamMemberData.mainStaticParams[9].ToString();



        fullName.text = teamMember.teamMemberData.mainStaticParams[0].ToString() + " " +
                        teamMember.teamMemberData.mainStaticParams[1].ToString();

        Utility.SetImageSpriteByURL(tmPhoto, teamMember.teamMemberData.mainStaticParams[4]);

       // Each stat is the template value in teamMemberData plus this instance's own value at the
       // same index, e.g. 70 + 5 shows 75. The compact labels and the detailed labels then get the
       // same six numbers.
       int pacValue= teamMember.teamMemberData.defaultPlayersStats.staticParams[0]+ teamMember.defaultPlayersStats.staticParams[0];
       int driValue= teamMember.teamMemberData.defaultPlayersStats.staticParams[23]+ teamMember.defaultPlayersStats.staticParams[23];
       int shotValue= teamMember.teamMemberData.defaultPlayersStats.staticParams[3]+ teamMember.defaultPlayersStats.staticParams[3];
       int defValue= teamMember.teamMemberData.defaultPlayersStats.staticParams[25]+ teamMember.defaultPlayersStats.staticParams[25];
       int pasValue= teamMember.teamMemberData.defaultPlayersStats.staticParams[11]+ teamMember.defaultPlayersStats.staticParams[11];
       int phyValue= teamMember.teamMemberData.defaultPlayersStats.staticParams[30]+ teamMember.defaultPlayersStats.staticParams[30];
       
       
        pac.text = pacValue.ToString();
        dri.text = driValue.ToString();
        sho.text = shotValue.ToString();
        def.text = defValue.ToString();
        pas.text = pasValue.ToString();
        phy.text =phyValue.ToString();
        
        pace.text = pacValue.ToString();
        dribbling.text = driValue.ToString();
        shooting.text = shotValue.ToString();
        defending.text = defValue.ToString();
        passing.text = pasValue.ToString();
        physicality.text = phyValue.ToString();
        
        
            
        priceText.text = teamMember.teamMemberData.mainStaticParams[2];
        // The button state is recomputed on every Setup from the price string at index 2, the same
        // string shown in priceText.
        buyButton.interactable = HaveEnoughCoinToBuy();
        SetBackground();
    }

    /// <summary>
    /// The card key is upper-cased before lookup, so "gold" and "Gold" both find "GOLD". An unknown
    /// key falls back to "NORMAL", which must exist in cards or the indexer throws.
    /// </summary>
    void SetBackground()
    {
        GameData gameData = MainMenuManager.Instance.gameData;
        Sprite backgroundSprite;
        if (gameData.cards.ContainsKey(model.teamMemberData.mainStaticParams[3].ToUpper()))
        {
            backgroundSprite = gameData.cards[model.teamMemberData.mainStaticParams[3].ToUpper()];
        }
        else
        {
            backgroundSprite = gameData.cards["NORMAL"];
        }
        bacgroundContainer.sprite = backgroundSprite;
    } 
    
    bool HaveEnoughCoinToBuy()
    {
        // ulong.Parse throws if the price text is not a non-negative whole number.
        var cost = ulong.Parse(model.teamMemberData.mainStaticParams[2]);
       // An equal amount is enough: 100 coins can buy a price of 100.
       return  MainMenuManager.Instance.gameData.myProfile.coin >= cost;
    }

    /// <summary>
    /// The two container pairs are always set to opposite states, so exactly one set of each pair
    /// is visible.
    /// </summary>
    void SwitchGkContainers(bool isGK)
    {
        gkStaticsContainer.SetActive(isGK);
        normalMemeberStaticsContainer .SetActive(!isGK);
        gkStaticsContainer2.SetActive(isGK);
        normalMemeberStaticsContainer2.SetActive(!isGK);
    }

    public void UI_BuyThisItem()
    {
        // Disabled first to stop repeated taps while the popup is open. On the not-enough-coin
        // path it stays off, and the popup's second callback recomputes it.
        buyButton.interactable = false;
        if (!HaveEnoughCoinToBuy())
        {
            MainMenuManager.Instance.popup.Setup("you dont have enough money to buy this");
            return;
        }

        MainMenuManager.Instance.popup.Setup("Are you sure to buy this player?", () =>
        {
            MainMenuManager.Instance.loadingPage.SetActive(true);
            // Set before Emit so that this card's handler recognises the answer as its own.
            buying = true;
            
            var data = JsonUtility.ToJson(model);
            MainMenuManager.Instance.SocketReference.Emit("buyThisTm",new JSONObject(data));
        },()=>buyButton.interactable=HaveEnoughCoinToBuy());

    }

    /// <summary>
    /// Every card subscribed on the socket receives each answer, so the buying flag picks out the
    /// one card that asked.
    /// </summary>
    private void OnBuyItemResponse(SocketIOEvent data)
    {
        if (!buying)
            return;
        buying = false;
        MainMenuManager.Instance.loadingPage.SetActive(false);
        // The event payload is turned back into text and matched field by field to
        // BuyTeamMemberResponseModel.
        var response = JsonUtility.FromJson<BuyTeamMemberResponseModel>(data.data.ToString());
        if(!response.valid)
        {
            MainMenuManager.Instance.popup.Setup(response.reason);
            Setup(model);
            return;
        }
     
        // The profile is stored before the header refresh so that the header reads the new coin
        // value. The member is then added under the code returned by the server.
        MainMenuManager.Instance.gameData.SetProfileData(response.profile);
        MainMenuManager.Instance.header.SetData();
        MainMenuManager.Instance.gameData.AddTeamMemebr(response.playerCode,model);
        MainMenuManager.Instance.GoToPage("promotion");
        MainMenuManager.Instance.promotionManager.ShowPlayerPromotion(model.teamMemberData);
    }
}
/// <summary>
/// When valid is false only reason is used; otherwise profile and playerCode carry the result.
/// </summary>
[System.Serializable]
public class BuyTeamMemberResponseModel
{
    public bool valid;
    public string reason;
    public ProfileM profile;
    public string playerCode;
}
