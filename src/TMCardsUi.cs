/*
 * Card view with two modes. Setup with a team member activates the animated container and fills in
 * the text fields, card frame, photo and six summed stats. Setup with a sprite and link hides that
 * container and shows an empty-slot background, downloading a remote one when the link starts with
 * http. The backgroundLink field ties late downloads to the latest empty-slot call.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class TMCardsUi : MonoBehaviour
{
    public GameData gameData;
    public TextMeshProUGUI totalScore;
    public TextMeshProUGUI position;
    public TextMeshProUGUI lastName;
    public TextMeshProUGUI foot;
    public TextMeshProUGUI country;
    public TextMeshProUGUI pac;
    public TextMeshProUGUI dri;
    public TextMeshProUGUI sho;
    public TextMeshProUGUI def;
    public TextMeshProUGUI pas;
    public TextMeshProUGUI phy;
    public Image tmPhoto;
    public Image cardBg;
    public GameObject emptyAvatar;
    public GameObject gkStaticsContainer;
    public GameObject normalMemeberStaticsContainer;
    public RectTransform animContainer;
    public Sprite defaultImage;

    public TeamMemberM model;

    string backgroundLink;

    public void Setup(TeamMemberM teamMember)
    {
        if (!animContainer.gameObject.activeSelf)
            animContainer.gameObject.SetActive(true);
        model = teamMember;
        lastName.text = teamMember.teamMemberData.mainStaticParams[1] + "";
        totalScore.text = gameData.CalculateTMTotalScore(teamMember) + "";
        position.text = teamMember.teamMemberData.mainStaticParams[8] + "";
        // Goalkeepers show the GK stats container; every other position shows the normal one.
        if (position.text == "GK")
        {
            gkStaticsContainer.SetActive(true);
            normalMemeberStaticsContainer.SetActive(false);
        }
        else
        {
            gkStaticsContainer.SetActive(false);
            normalMemeberStaticsContainer.SetActive(true);
        }
        country.text = teamMember.teamMemberData.mainStaticParams[5] + "";
        foot.text = teamMember.teamMemberData.mainStaticParams[9] + "";

        Sprite cardSprite;
        // The card type from parameter 3 is matched upper-cased, so "x" and "X" both pick key "X";
        // unknown types fall back to "NORMAL", which must exist in cards.
        if (gameData.cards.ContainsKey(teamMember.teamMemberData.mainStaticParams[3].ToUpper()))
            cardSprite = gameData.cards[teamMember.teamMemberData.mainStaticParams[3].ToUpper()];
        else
            cardSprite = gameData.cards["NORMAL"];

        cardBg.sprite = cardSprite;


        // LOAD PHOTO
        tmPhoto.sprite = defaultImage;
        // A photo link that is empty or equal to this fixed URL shows the empty avatar. Otherwise
        // the avatar hides at once, and the image stays disabled until the download callback
        // enables it.
        if (teamMember.teamMemberData.mainStaticParams[4] == "http://google.com" || string.IsNullOrEmpty(teamMember.teamMemberData.mainStaticParams[4]))
        {
            emptyAvatar.SetActive(true);
            tmPhoto.enabled = false;
        }
        else
        {
            Utility.SetImageSpriteByURL(tmPhoto, teamMember.teamMemberData.mainStaticParams[4],
            () =>
            {
                tmPhoto.enabled = true;
            });
            emptyAvatar.SetActive(false);
        }

        // Each shown stat adds the base value in teamMemberData to the member's own value at the
        // same index; for example, a base of 70 and a member value of 5 show 75.
        int pac = teamMember.teamMemberData.defaultPlayersStats.staticParams[0] + teamMember.defaultPlayersStats.staticParams[0];
        int dri = teamMember.teamMemberData.defaultPlayersStats.staticParams[23] + teamMember.defaultPlayersStats.staticParams[23];
        int sho = teamMember.teamMemberData.defaultPlayersStats.staticParams[3] + teamMember.defaultPlayersStats.staticParams[3];
        int def = teamMember.teamMemberData.defaultPlayersStats.staticParams[25] + teamMember.defaultPlayersStats.staticParams[25];
        int pas = teamMember.teamMemberData.defaultPlayersStats.staticParams[11] + teamMember.defaultPlayersStats.staticParams[11];
        int phy = teamMember.teamMemberData.defaultPlayersStats.staticParams[30] + teamMember.defaultPlayersStats.staticParams[30];
        this.pac.text = pac.ToString();
        this.dri.text = dri.ToString();
        this.sho.text = sho.ToString();
        this.def.text = def.ToString();
        this.pas.text = pas.ToString();
        this.phy.text = phy.ToString();

    }
    public void Setup(Sprite defaultSprite, string backgroundLink)
    {
        if (animContainer.gameObject.activeSelf)
            animContainer.gameObject.SetActive(false);
        cardBg.sprite = defaultSprite;
        this.backgroundLink = backgroundLink;
        // Empty or non-http links keep defaultSprite and start no download.
        if (string.IsNullOrWhiteSpace(backgroundLink) || !backgroundLink.StartsWith("http"))
        {
            return;
        }

        Utility.SetSpriteByURL(backgroundLink, (string link, Sprite pic) =>
        {
            // A download applies only if it matches the latest link and the card is still in
            // empty-slot mode. After calls with links A then B, A's late result is dropped, and
            // any result is dropped once the team-member Setup has run.
            if (link == this.backgroundLink && !animContainer.gameObject.activeSelf)
                cardBg.sprite = pic;
        });
    }
}
