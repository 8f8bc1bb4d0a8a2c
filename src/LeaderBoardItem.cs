/*
 * Shows a main and a sub text, both upper-cased.
 */
using UnityEngine;
using UnityEngine.UI;

public class LeaderBoardItem : MonoBehaviour
{
	[SerializeField] Text mainTextHolder;
    [SerializeField] Text subTextHolder;

    public void Init(string mainText, string subText)
    {
		mainTextHolder.text = mainText.ToUpper();
		subTextHolder.text = subText.ToUpper();
	}
}
