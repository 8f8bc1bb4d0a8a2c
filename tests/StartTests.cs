using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Starting up: sign-in, the header, the update check, the first team name, pages, the network banner.</summary>
public class StartTests
{
    /// <summary>
    /// The menu is null while the scene loads, so the header is read through a null check.
    /// </summary>
    static TopHeader Header => Game.Menu?.header;

    [Fact]
    public void FirstStartSignsInAsGuestAndFillsHeaderThenNextStartIsTheSamePlayer()
    {
        using var game = new Game();
        var coins = new HashSet<string>();
        Assert.True(game.Until(() =>
        {
            // The coin text is sampled on every step; more than two distinct values show that it
            // counts up to 5K rather than jumping there.
            if (Header != null && Header.gameObject.activeSelf) coins.Add(Header.coinText.text);
            return Game.Menu != null && Game.Menu.uiPages["Home"].activeSelf && Header.coinText.text == "5K";
        }));
        var data = Game.Menu.gameData;
        var profile = data.myProfile;
        Assert.True(coins.Count > 2, "coins count up");
        Assert.True(game.Until(() => Header.energyText.text == "100"));
        // The name stays "-" until a team name is chosen.
        Assert.Equal("-", Header.nameText.text);
        Assert.Equal(profile.gem.ToString(), Header.gemText.text);
        Assert.Equal(profile.health.ToString(), Header.healthText.text);
        Assert.Same(data.avatars[profile.avatar], Header.avatar.sprite);
        Assert.Contains("stand-in league", Header.newsText.text);
        var images = Header.GetComponentsInChildren<UnityEngine.UI.Image>(true).ToDictionary(i => i.name);
        Assert.Same(data.divisions["Silver"], images["Current"].sprite);
        Assert.Same(data.divisions["Gold"], images["Next"].sprite);
        Assert.Equal("25 %", Header.GetComponentsInChildren<UnityEngine.UI.Text>(true)[0].text);
        // The slider animates toward 25 % and ends just above 0.25.
        Assert.True(game.Until(() => images["Slider"].fillAmount > 0.25f && images["Slider"].fillAmount < 0.26f));
        // The stored player id is what the next start uses to sign in as the same player.
        Assert.Equal(profile._id, PlayerPrefs.GetString("playerID"));
        Assert.False(Game.Menu.signInPage.gameObject.activeSelf);
        // A member missing from the list doesn't stop the profile from being set.
        var fresh = JsonUtility.FromJson<ProfileM>(JsonUtility.ToJson(profile));
        data.SetProfileData(fresh, new List<TeamMemberM>());
        Assert.Same(fresh, data.myProfile);

        game.Restart();
        Assert.True(game.Until(() => Game.Menu != null && Game.Menu.gameData.myProfile != null));
        Assert.Equal(profile._id, Game.Menu.gameData.myProfile._id);
    }

    [Fact]
    public void StoredIdFromAnotherDeviceAsksToLoginAgainAndSignsInAsGuest()
    {
        using var game = Game.SignedIn();
        string id = Game.Menu.gameData.myProfile._id;
        // A different data folder with the same stored id stands for another device; sign-in then
        // makes a new guest and asks to log in again.
        game.Restart(game.DataFolder + "-other");
        PlayerPrefs.SetString("playerID", id);
        Assert.True(game.Until(() => Game.Menu?.popup.gameObject.activeSelf == true && Game.Menu.gameData.myProfile != null));
        var popup = Game.Menu.popup;
        Assert.Equal("you logged in from other device, login again?", popup.titleText.text);
        Assert.NotEqual(id, Game.Menu.gameData.myProfile._id);
        popup.yesButton.onClick.Invoke();
        Assert.True(Game.Menu.uiPages["LoginManager"].activeSelf);
    }

    /// <summary>
    /// The JSON the server sends as update info; the latest and the latest working version decide
    /// between no popup, an offer and a forced update.
    /// </summary>
    static Dictionary<string, string> Update(string latest, string working) => new Dictionary<string, string>
    {
        ["UPDATE_INFO"] = "{\"latestVersion\":\"" + latest + "\",\"latestWorkingVersion\":\"" + working +
            "\",\"updateMessage\":\"new version\",\"forceUpdateMessage\":\"must update\",\"downloadLink\":\"http://127.0.0.1/get\"}",
    };

    [Fact]
    public void UpdateCheckIsQuietWhenUpToDateAndOffersTheDownloadWhenNewer()
    {
        // The game's own version is at least 1.0, so there is no popup and no update handler.
        using (var game = Game.SignedIn(serverSettings: Update("1.0", "0.9.9")))
        {
            game.Run(1);
            Assert.False(Game.Menu.popup.gameObject.activeSelf);
            Assert.Null(Game.Find<PeldaNix.UpdateHandler>());
        }
        using (var game = Game.SignedIn(serverSettings: Update("1.1-beta", "1.0")))
        {
            var popup = Game.Menu.popup;
            Assert.True(game.Until(() => popup.gameObject.activeSelf));
            Assert.Equal("new version", popup.titleText.text);
            popup.yesButton.onClick.Invoke();
            Assert.True(game.Logged("OpenURL: http://127.0.0.1/get"));
        }
    }

    [Fact]
    public void ForcedUpdateCannotBeClosedAndIsRememberedWhenServerIsUnreachable()
    {
        // A latest working version of 1.1 is above the game's version, which makes the update
        // forced.
        using var game = Game.SignedIn(serverSettings: Update("1.2", "1.1"));
        var popup = Game.Menu.popup;
        Assert.True(game.Until(() => popup.gameObject.activeSelf));
        Assert.Equal("must update", popup.titleText.text);
        Input.PressKey(KeyCode.Escape);
        game.Run(0.5f);
        Assert.True(popup.gameObject.activeSelf);
        popup.okButton.onClick.Invoke();
        Assert.True(popup.gameObject.activeSelf);
        Assert.True(game.Logged("OpenURL: http://127.0.0.1/get"));

        // The forced update is remembered locally, so with the server down a restart still shows
        // it; 15 s allows for the failed connection.
        game.StopServer();
        game.Restart();
        Assert.True(game.Until(() => Game.Menu != null && Game.Menu.popup.gameObject.activeSelf, 15));
        Assert.Equal("must update", Game.Menu.popup.titleText.text);
    }

    [Fact]
    public void NewGuestIsAskedForATeamNameThatMustHaveThreeLetters()
    {
        using var game = Game.SignedIn();
        var editor = Game.Find<EditProfileFileds>();
        Assert.Null(editor);
        // The team name editor appears about a second after signing in.
        game.Run(1.1f);
        editor = Game.Find<EditProfileFileds>();
        Assert.Equal("-", editor.inputField.text);
        var drop = DropDownMessage.Instance.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)[0];
        editor.inputField.text = "";
        editor.Confirm();
        Assert.Equal("Please fill input!", drop.text);
        editor.inputField.text = "ab";
        editor.Confirm();
        // Waits out the previous drop message so the second validation message is the one shown.
        game.Run(2.1f);
        Assert.Equal("Input must have at least 3 character!", drop.text);
        Assert.True(editor.gameObject.activeSelf);
        editor.inputField.text = "Lions";
        editor.Confirm();
        Assert.False(editor.gameObject.activeSelf);
        Assert.True(game.Until(() => Header.nameText.text == "Lions"));
    }

    [Fact]
    public void PagesStackAndGoBackWithPopupAndLoadingRules()
    {
        using var game = Game.SignedIn();
        var menu = Game.Menu;
        var popup = menu.popup;
        menu.GoToPage("Profile");
        Assert.True(menu.uiPages["Profile"].activeSelf);
        Assert.False(menu.uiPages["Home"].activeSelf);
        // lastPage keeps the page left behind; going back clears it to an empty string.
        Assert.Equal("Home", menu.lastPage);
        Input.PressKey(KeyCode.Escape);
        game.Run(0.1f);
        Assert.True(menu.uiPages["Home"].activeSelf);
        Assert.Equal("", menu.lastPage);

        menu.GoToPage("Shop");
        popup.Setup("open");
        // With a popup open, back closes only the popup and the page stays.
        menu.UI_Back();
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(menu.uiPages["Shop"].activeSelf);
        menu.UI_Back();
        Assert.True(menu.uiPages["Home"].activeSelf);

        menu.GoToPage("Loading");
        // Escape does nothing on the loading page; UI_Back(false) leaves it anyway.
        Input.PressKey(KeyCode.Escape);
        game.Run(0.1f);
        Assert.True(menu.uiPages["Loading"].activeSelf);
        menu.UI_Back(false);
        Assert.True(menu.uiPages["Home"].activeSelf);

        menu.homePage.OnNewsClick();
        Assert.Equal("There is no new news!", DropDownMessage.Instance.GetComponentsInChildren<TMPro.TextMeshProUGUI>(true)[0].text);
        menu.homePage.Exit();
        Assert.Equal("Do you want to exit game?", popup.titleText.text);
        Assert.False(Engine.QuitRequested);
        popup.yesButton.onClick.Invoke();
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void NetworkBannerShowsWhileTheConnectionIsLost()
    {
        using var game = Game.SignedIn();
        var banner = Game.Find<NetworkErrorViewer>().transform.GetChild(0).gameObject;
        Assert.False(banner.activeSelf);
        game.StopServer();
        // Reconnecting takes several tries, so the waits are long.
        Assert.True(game.Until(() => banner.activeSelf, 15));
        game.StartServer();
        Assert.True(game.Until(() => !banner.activeSelf, 20));
    }
}
