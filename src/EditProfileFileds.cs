using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System;

/// <summary>
/// Single-line text editor dialog; the title doubles as the field type handed back to the callback.
/// </summary>
public class EditProfileFileds : MonoBehaviour
{
    public DropDownMessage dropDownMessage;
    public TextMeshProUGUI titleText;
    public TMP_InputField inputField;
    private Action<string, string> thisCallBack;
    private string type;

    public void Setup(string defaultName, string title, Action<string, string> callBack)
    {
        titleText.text = title;
        inputField.text = defaultName;
        gameObject.SetActive(true);
        thisCallBack = callBack;
        this.type = title;
    }

    public void Confirm()
    {
        // Empty input and input shorter than 3 characters keep the dialog open and show a message
        // instead.
        if (inputField.text == "")
        {
            dropDownMessage.AddMassage("Please fill input!");
            return;
        }

        if (inputField.text.Length < 3)
        {
            dropDownMessage.AddMassage("Input must have at least 3 character!");
            return;
        }

        gameObject.SetActive(false);

        thisCallBack.Invoke(type, inputField.text);
    }

    public void Close()
    {
        gameObject.SetActive(false);
        // Cancelling reports two empty strings, so callers have to treat an empty type as cancel.
        thisCallBack("", "");
    }
}
