/*
 * Tile for one game mode that shows its image and cost and reports its mode index when clicked.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class GameModeItem : MonoBehaviour
{
    public Button button;
    public Image image;
    public TextMeshProUGUI coinText;
    public void Setup(Sprite imageType, int coin, int modeIndex, System.Action<int> callBack)
    {
        image.sprite = imageType;
        // A cost of zero hides the coin label instead of showing 0.
        if (coin != 0)
            coinText.text = coin.ToString();
        else
            coinText.gameObject.SetActive(false);
        button.onClick.AddListener(() =>
        {
            callBack.Invoke(modeIndex);
        });
    }
}
