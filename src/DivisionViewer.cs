using System.Collections;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Shows the player's division icons and how far the point total has come within the current
/// division's range.
/// </summary>
public class DivisionViewer : MonoBehaviour
{
    [SerializeField] Image divisionImage;
    [SerializeField] Image currentDivisionImage;
    [SerializeField] Image nextDivisionImage;
    [SerializeField] Image divisionSlider;
    [SerializeField] Text divisionProgressText;

    /// <summary>
    /// Returns the key of the first division whose min..max range holds the points, or "not ranked"
    /// when none matches.
    /// </summary>
    public string CalculateDivision(GameData gameData)
    {
        var points = gameData.myProfile.point;
        foreach (var divisionData in gameData.divisionsData)
        {
            if(points >= divisionData.Value.min && points <= divisionData.Value.max)
            {
                if(divisionImage != null)
                    divisionImage.sprite = gameData.divisions[divisionData.Key];
                currentDivisionImage.sprite = gameData.divisions[divisionData.Key];
                // Division indexes must run from 0 to Count-1 for the next-division lookup to find
                // an entry; the last division shows itself as next.
                if(divisionData.Value.index < gameData.divisionsData.Count-1)
                    nextDivisionImage.sprite = gameData.divisions[gameData.divisionsData.First(item=>item.Value.index == divisionData.Value.index+1).Key];
                else
                    nextDivisionImage.sprite = gameData.divisions[divisionData.Key];
                // Share of the division range reached, for example min 100, max 200, points 150
                // gives 0.5, shown as "50 %". Min equal to max gives a division by zero.
                var divisionPer = ((float)points - divisionData.Value.min)  / ((float)divisionData.Value.max - divisionData.Value.min);
                divisionProgressText.text = ((int)(divisionPer * 100)).ToString()  + " %"; 
                StartCoroutine(AnimateTheDivisionBackground(divisionPer));
                return divisionData.Key;
            }
        }
        return "not ranked";
    }

    IEnumerator AnimateTheDivisionBackground(float divisionPer)
    {
        // The fill only grows by 0.05 each frame, and the last line snaps it to the exact value.
        while(divisionSlider.fillAmount < divisionPer)
        {
            divisionSlider.fillAmount += 0.05f;
            yield return null;
        }
        divisionSlider.fillAmount = divisionPer;
    }

}
