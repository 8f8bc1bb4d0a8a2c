/*
 * Row for one team member in a list. Setup stores the model, shows the number and a name made of
 * the first two static parameters joined by a space, and hands the row itself to the callback on
 * click. Select and DeSelect show or hide the highlight container.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class CellTMRow : MonoBehaviour
{
    public TextMeshProUGUI numberText;
    public TextMeshProUGUI NameText;
    public Button button;
    public GameObject selectContainer;
    public TeamMemberM model;
    public void Setup(int number, TeamMemberM teamMember, System.Action<CellTMRow> callBack)
    {
        model = teamMember;
        button.onClick.AddListener(() =>
        {
            callBack.Invoke(this);
        });
        numberText.text = number.ToString();
        NameText.text = teamMember.teamMemberData.mainStaticParams[0] + " " + teamMember.teamMemberData.mainStaticParams[1];
    }
    public void Select()
    {
        selectContainer.SetActive(true);
    }
    public void DeSelect()
    {
        selectContainer.SetActive(false);
    }
}
