using System;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

/// <summary>
/// One team member on the pitch; clicking it passes itself to the page so only it stays selected.
/// </summary>
public class FormationTm : MonoBehaviour
{
    public Button button;
    public TextMeshProUGUI NameText;
    public GameObject selectContainer;
    public TeamMemberM model;

    public void Setup(TeamMemberM teamMember, Action<FormationTm> onClick)
    {
        button.onClick.RemoveAllListeners();
        button.onClick.AddListener(() =>
        {
            onClick(this);
        });

        model = teamMember;
        // Needs at least two entries in mainStaticParams; the first two are joined with a space
        // for the label.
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
