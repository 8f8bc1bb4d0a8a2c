using System;

/// <summary>
/// Modal yes/no dialog; only the callback from the latest Show is kept, so calling Show again
/// replaces the earlier one.
/// </summary>
public class ConfrimPanel : Singleton<ConfrimPanel>
{
    Action onClick;
    public void Show(Action callback)
    {
        gameObject.SetActive(true);
        onClick = callback;
    }
    public void YesButton()
    {
        gameObject.SetActive(false);
        // The panel is hidden before the callback runs, so the callback can open it again with a
        // new action.
        onClick();
    }
    public void NoButton()
    {
        gameObject.SetActive(false);
    }
}
