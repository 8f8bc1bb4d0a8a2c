using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One row in the formation list; thisFormation has to be set beforehand and must match a key in
/// FormationPage.formationPoses.
/// </summary>
public class FormationListRow : MonoBehaviour
{
    public TextMeshProUGUI formationText;
    public TextMeshProUGUI numberText;
    public Button button;
    public GameObject selectContainer;
    public string thisFormation;

    public void Setup(int number , Action<string> onClick)
    {
        // Old listeners are cleared so repeated Setup calls do not stack click handlers.
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(()=>{
            onClick(thisFormation);
        });

        formationText.text = thisFormation;
        numberText.text = number.ToString();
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
