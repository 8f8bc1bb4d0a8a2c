using UnityEngine;
using Xunit;

/// <summary>The message widgets of MainMenu, driven through their public calls.</summary>
public class MessageTests
{
    [Fact]
    public void PopupYesNoOkAndBlockedBack()
    {
        using var game = Game.SignedIn();
        var popup = Game.Menu.popup;
        int yes = 0, no = 0;
        // Two callbacks give the two-button layout; either button closes the popup after running
        // its own callback.
        popup.Setup("sure?", () => yes++, () => no++);
        Assert.True(popup.twoColumRoot.activeSelf);
        Assert.False(popup.oneColumRoot.activeSelf);
        popup.yesButton.onClick.Invoke();
        Assert.Equal((1, 0), (yes, no));
        Assert.False(popup.gameObject.activeSelf);

        popup.Setup("sure?", () => yes++, () => no++);
        popup.cancelButton.onClick.Invoke();
        Assert.Equal((1, 1), (yes, no));

        popup.Setup("only ok");
        Assert.True(popup.oneColumRoot.activeSelf);
        Assert.Equal("only ok", popup.titleText.text);
        popup.okButton.onClick.Invoke();
        Assert.False(popup.gameObject.activeSelf);

        bool acted = false;
        // A popup with an action ignores Escape and the close button; only ok runs the action and
        // closes it.
        popup.PopupWithAction("must act", () => acted = true);
        Input.PressKey(KeyCode.Escape);
        game.Run(0.2f);
        popup.CloseButtonClick();
        Assert.True(popup.gameObject.activeSelf);
        popup.okButton.onClick.Invoke();
        Assert.True(acted);
        Assert.False(popup.gameObject.activeSelf);
    }

    [Fact]
    public void LoadingPanelClosesAfterHalfASecond()
    {
        using var game = Game.SignedIn();
        var panel = Resources<LoadingPanel>();
        panel.Open("Wait");
        Assert.Equal("Wait", panel.loadingText.text);
        // Close waits half a second: the panel is still open at 0.4 s and closed by 0.6 s.
        panel.Close();
        game.Run(0.4f);
        Assert.True(panel.gameObject.activeSelf);
        game.Run(0.2f);
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void ConfrimPanelRunsOnlyTheLatestActionOnYes()
    {
        using var game = Game.SignedIn();
        var panel = Resources<ConfrimPanel>();
        int first = 0, second = 0;
        panel.Show(() => first++);
        panel.NoButton();
        Assert.False(panel.gameObject.activeSelf);
        // A second Show replaces the first action, so yes runs only the latest; no closes the
        // panel without running any.
        panel.Show(() => first++);
        panel.Show(() => second++);
        panel.YesButton();
        Assert.Equal((0, 1), (first, second));
        Assert.False(panel.gameObject.activeSelf);
    }

    [Fact]
    public void DropDownMessageShowsQueuedMessagesInTurn()
    {
        using var game = Game.SignedIn();
        var drop = DropDownMessage.Instance;
        var texts = drop.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true);
        bool firstShown = false;
        // Messages queue; each stays about two seconds, and the callback of the first runs when it
        // ends, before the second is shown.
        drop.AddMassage("one", "first", () => firstShown = true);
        drop.AddMassage("two");
        Assert.Equal("one", texts[0].text);
        Assert.Equal("first", texts[1].text);
        game.Run(2.1f);
        Assert.True(firstShown);
        Assert.Equal("two", texts[0].text);
        game.Run(2.1f);
        Assert.False(texts[0].gameObject.activeInHierarchy);
    }

    /// <summary>Scene objects that start inactive, as Unity's Resources.FindObjectsOfTypeAll finds them.</summary>
    static T Resources<T>() where T : Component => Game.Menu.mainCanvas.GetComponentsInChildren<T>(true)[0];
}
