using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace FentavelAR.Profile
{
    /// <summary>
    /// Fills the "promotion" page with a player just bought.
    /// </summary>
    public class PromotionManager : MonoBehaviour
    {
        [SerializeField] GameData gameData;
        [SerializeField] TextMeshProUGUI nameText, positionText, totalScoreText;
        [SerializeField] Image cardBg, photo;

        public void ShowPlayerPromotion(TeamMemberDataM member)
        {
            string[] p = member.mainStaticParams;
            nameText.text = p[0] + " " + p[1];
            positionText.text = p[8];
            totalScoreText.text = p[10];
            // Unknown card types fall back to "NORMAL", as on TMCardsUi.
            string type = p[3].ToUpper();
            cardBg.sprite = gameData.cards.ContainsKey(type) ? gameData.cards[type] : gameData.cards["NORMAL"];
            Utility.SetImageSpriteByURL(photo, p[4]);
        }
    }
}
