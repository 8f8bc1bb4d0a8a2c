/*
 * Drives a reusable modal popup. Setup shows a yes/no layout when a callback is given and a single
 * OK button otherwise. PopupWithAction shows OK only and blocks background closing until OK is
 * pressed. Both entry points activate the object and restart the fitter coroutine so the layout
 * resizes to the new title.
 */
using System;
using System.Collections;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class Popup : MonoBehaviour
{
    public GameObject oneColumRoot;
    public GameObject twoColumRoot;
    public TextMeshProUGUI titleText;
    public Button yesButton;
    public Button cancelButton;
    public Button okButton;   
    public ContentSizeFitter contentSizeFitter;

    private bool blockBackgroundBack = false;
    private Action disAgreeAction;
    public void Setup(string title = "ARE YOU SHURE? ", Action callBack = null, Action disAgreeAction = null)
    {
        blockBackgroundBack = false;
        this.disAgreeAction = disAgreeAction;
        gameObject.SetActive(true);
        StartCoroutine(ResetContentSizeFitter());
        titleText.text = title;
        // A callback selects the two-column yes layout; without one, the single OK button just
        // closes the popup.
        bool isYesNo = callBack != null;
        SwitchButtons(isYesNo);
        if (callBack != null)
        {            
            SetYesButtonListener(callBack);
        }
        else
        {
            SetOkButtonListener();
        }
    }

    public void PopupWithAction(string title, Action callBack)
    {
        // CloseButtonClick is ignored until OK is pressed, because the OK listener clears this
        // flag.
        blockBackgroundBack = true;
        gameObject.SetActive(true);
        StartCoroutine(ResetContentSizeFitter());
        titleText.text = title;
        SwitchButtons(false);        
        SetOkButtonListener(callBack);
    }

    private void SetOkButtonListener(Action callBack = null)
    {
        // Removing earlier listeners means a reused popup fires only the latest callback.
        okButton.onClick.RemoveAllListeners();
        okButton.onClick.AddListener(() =>
        {
            blockBackgroundBack = false;
            gameObject.SetActive(false);
            if (callBack != null)
            {
                callBack();
            }
        });
    }

    private void SetYesButtonListener(Action positiveAction)
    {
        yesButton.onClick.RemoveAllListeners();
        yesButton.onClick.AddListener(() =>
        {
            gameObject.SetActive(false);
            positiveAction();
        });
    }

    private void SwitchButtons(bool showTwoColumn)
    {
        if (showTwoColumn)
        {
            twoColumRoot.SetActive(true);
            oneColumRoot.SetActive(false);
        }
        else
        {
            twoColumRoot.SetActive(false);
            oneColumRoot.SetActive(true);
        }
    }

    private IEnumerator ResetContentSizeFitter()
    {
        // Disabling the fitter, forcing a canvas rebuild, then re-enabling it after the frame ends
        // makes it recompute its size for the new title text.
        contentSizeFitter.enabled = false;
        Canvas.ForceUpdateCanvases();
        yield return new WaitForEndOfFrame();
        contentSizeFitter.enabled = true;
    }

    /// <summary>
    /// Closes without a choice and runs the disagree action, unless PopupWithAction is blocking.
    /// </summary>
    public void CloseButtonClick()
    {
        if (blockBackgroundBack)
        {
            return;
        }

        gameObject.SetActive(false);
        disAgreeAction?.Invoke();
    }
}
