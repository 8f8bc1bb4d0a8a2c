/*
 * Counts down a wait given in milliseconds, draining a fill image and showing the remaining
 * seconds every frame.
 */
using UnityEngine;
using UnityEngine.UI;

public class OponentDisconnectWarningPanel : MonoBehaviour
{
    [SerializeField] private Text timerText;
    [SerializeField] private Image progressImage;

    private float spendedTime;
    private float waitTime;

    public void Init(int time)
    {
        waitTime = time / 1000f;
        spendedTime = 0;
    }

    void Update()
    {
        spendedTime += Time.deltaTime;

        if (spendedTime < waitTime)
        {
            progressImage.fillAmount = 1f - spendedTime / waitTime;
            // At 1.3 s of 5 s, the cast truncates elapsed time to 1, so the text shows 4 while the
            // fill is 0.74.
            timerText.text = (waitTime - (int)spendedTime).ToString();
        }
        else
        {
            timerText.text = "0";
        }
    }
}
