/*
 * List entry for a team member that shows a 1-based number and a name, and tints the name for
 * normal, highlight or disabled states. Clicks forward its index only when it is not disabled.
 */
using TMPro;
using UnityEngine;

public class TeamMemberViewHolder : MonoBehaviour
{
    private enum ViewType { highlight, normal, disable }
    /// <summary>
    /// Starting as disable, which matches interactable's false default, lets the first SetNormal
    /// from SetUp apply its color.
    /// </summary>
    private ViewType currentType = ViewType.disable;

    [SerializeField] TextMeshProUGUI nameText;
    [SerializeField] TextMeshProUGUI numberText;
    [SerializeField] Color normalColor, highlightColor, disabledColor;
    int index;
    System.Action<int> onClick;
    bool interactable;
    public void SetUp(int index, string playername, System.Action<int> onClick)
    {
        this.index = index;
        this.onClick = onClick;
        // The index is 0-based and shown 1-based: index 0 displays 1.
        numberText.text = (index + 1).ToString();
        nameText.text = playername + "";
        SetNormal();
    }
    public void UI_OnClick()
    {
        if (interactable)
            onClick.Invoke(index);
    }

    public void SetHighlight()
    {
        ChangeStatus(ViewType.highlight);
    }

    public void SetNormal()
    {
        ChangeStatus(ViewType.normal);
    }

    public void Disable()
    {
        ChangeStatus(ViewType.disable);
    }

    private void ChangeStatus(ViewType type)
    {
        // Repeating the current state returns early, so the color and interactable change only on
        // an actual transition.
        if (currentType == type) return;

        Color tColor;
        switch (type)
        {
            case ViewType.normal:
                tColor = normalColor;
                break;
            case ViewType.highlight:
                tColor = highlightColor;
                break;
            case ViewType.disable:
                tColor = disabledColor;
                break;
            default:
                tColor = normalColor;
                Debug.LogError("color type not implemented");
                break;
        }
        nameText.color = tColor;

        interactable = type != ViewType.disable;
        currentType = type;
    }

    /// <summary>
    /// Renumbers the entry and returns it to the normal state, keeping its name and click handler.
    /// </summary>
    internal void ResetIndex(int index)
    {
        this.index = index;
        numberText.text = (index + 1).ToString();
        SetNormal();
    }
}
