using Newtonsoft.Json.Linq;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using FentavelAR.Profile;
using Firebase.Messaging;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

/// <summary>Profile, Google login, referral code, daily coin reward and leaderboard.</summary>
public class AccountTests
{
    [Fact]
    public void ProfileFromHeaderEditsTeamNameAndPicksOwnedImages()
    {
        using var game = Game.SignedIn();
        game.Run(1.2f); // the new guest's team-name editor has opened
        var (data, header, profile, popup) = (Game.Menu.gameData, Game.Menu.header, Game.Menu.profile, Game.Menu.popup);
        Click(header, "Profile");
        Assert.True(profile.gameObject.activeSelf);
        Assert.Equal(data.myProfile.ownRefrralCode, Label(profile, "ReferralCode"));
        // Searches inactive objects too, so the editor is found before it has ever opened.
        var edit = Resources<EditProfileFileds>();
        Click(profile, "EditTeamName");
        edit.inputField.text = "Lions";
        edit.Confirm();
        Assert.True(game.Until(() => header.nameText.text == "Lions" && Label(profile, "TeamName") == "Lions"));
        Click(profile, "EditTeamName");
        edit.inputField.text = "Tigers";
        // Closing drops the typed "Tigers"; only Confirm writes the name.
        edit.Close();
        game.Run(0.3f);
        Assert.Equal(("Lions", "Lions"), (data.myProfile.teamName, Label(profile, "TeamName")));

        var select = Resources<SelectProfileImage>();
        Click(profile, "SelectAvatar");
        var items = Items(game, select);
        // All eight avatars are open, while of the four logos the last two are locked.
        Assert.Equal(8, items.Length);
        Assert.DoesNotContain(items, i => i.thisIsLock);
        Press(items[3]);
        Assert.True(game.Until(() => header.avatar.sprite == data.avatars[3] && Picture(profile, "Avatar") == data.avatars[3]));

        Click(profile, "SelectLogo");
        items = Items(game, select);
        Assert.Equal(new[] { false, false, true, true }, items.Select(i => i.thisIsLock));
        Press(items[2]);
        // A locked item asks before leaving; Yes goes to the Shop and closes the picker.
        Assert.Equal("This item is lock! \n Do you want to go shop?", popup.titleText.text);
        popup.yesButton.onClick.Invoke();
        Assert.True(Game.Menu.uiPages["Shop"].activeSelf);
        Assert.False(select.gameObject.activeSelf);

        Click(header, "Profile");
        Click(profile, "SelectLogo");
        // Closing the picker must also leave no popup behind.
        Click(select, "Close");
        game.Run(0.3f);
        Assert.False(select.gameObject.activeSelf || popup.gameObject.activeSelf);
        Click(profile, "SelectLogo");
        Press(Items(game, select)[1]);
        Assert.True(game.Until(() => data.myProfile.teamLogo == 1 && Picture(profile, "Logo") == data.logos[1]));
    }

    [Fact]
    public void GoogleLoginOfAGuestBindsTheEmailAndSendsTheTypedCode()
    {
        using var game = Game.SignedIn(google: "me@mail.example");
        var data = Game.Menu.gameData;
        string id = data.myProfile._id, code = data.myProfile.ownRefrralCode;
        // Another guest's referral code is typed before signing in with Google.
        Click(OpenLogin(Guest(game.Url)["ownRefrralCode"].ToString()), "GoogleSignIn");
        // 5200 is the starting 5000 plus 200 for the accepted code.
        Assert.True(game.Until(() => Game.Menu.uiPages["Home"].activeSelf && data.myProfile.coin == 5200));
        // Same account as before: the id and own code stay, and only the email is bound.
        Assert.Equal(("me@mail.example", code, id), (data.myProfile.email, data.myProfile.ownRefrralCode, PlayerPrefs.GetString("playerID")));
        Assert.True(game.Until(() => Game.Menu.header.coinText.text == Utility.AbbrevateNumber(5200)));
    }

    [Fact]
    public void GoogleLoginToAnotherAccountReloadsAndSignsInAsIt()
    {
        using var game = Game.SignedIn(google: "other@mail.example");
        // That email is already bound to another guest, so sign-in switches to that account.
        string otherId = Guest(game.Url, email: "other@mail.example")["_id"].ToString();
        var (menu, data, network) = (Game.Menu, Game.Menu.gameData, Game.Menu.networkInstance);
        Click(OpenLogin(data.myProfile.ownRefrralCode), "GoogleSignIn");
        // The old menu compares equal to null once destroyed, which shows the main menu was
        // rebuilt.
        Assert.True(game.Until(() => menu == null && Game.Menu != null && Game.Menu.popup.titleText.text == "referral code accepted"));
        Assert.True(network == null && Game.Menu.networkInstance != null);
        Assert.Equal((otherId, otherId, "other@mail.example", 5200UL),
            (PlayerPrefs.GetString("playerID"), data.myProfile._id, data.myProfile.email, data.myProfile.coin));
    }

    [Fact]
    public void GoogleLoginCanceledOrRefusedSaysSoFromTheMainThread()
    {
        using var game = Game.SignedIn();
        var (popup, data) = (Game.Menu.popup, Game.Menu.gameData);
        var login = OpenLogin("");
        Click(login, "GoogleSignIn");
        // No frames are stepped while sleeping, so the popup must wait for the main thread.
        Thread.Sleep(300);
        Assert.False(popup.gameObject.activeSelf);
        Assert.True(game.Until(() => popup.gameObject.activeSelf));
        Assert.Equal("google sign in canceled by you", popup.titleText.text);
        Assert.True(login.gameObject.activeSelf);
        popup.okButton.onClick.Invoke();

        // A null account is taken as a canceled sign-in; this one binds its email.
        Engine.GoogleAccount = "first@mail.example";
        Click(login, "GoogleSignIn");
        Assert.True(game.Until(() => Game.Menu.uiPages["Home"].activeSelf && data.myProfile.email == "first@mail.example"));
        // A second Google account for the same guest is refused, and the first email stays.
        Engine.GoogleAccount = "second@mail.example";
        Game.Menu.GoToPage("LoginManager");
        Click(login, "GoogleSignIn");
        Assert.True(game.Until(() => popup.gameObject.activeSelf));
        Assert.Equal("there was problem when sigining in on server, please try again", popup.titleText.text);
        Assert.Equal("first@mail.example", data.myProfile.email);
    }

    [Fact]
    public void ReferralCodeIsSetOnceToAnotherPlayersCode()
    {
        using var game = Game.SignedIn();
        string friend = Guest(game.Url)["ownRefrralCode"].ToString();
        var data = Game.Menu.gameData;
        var answers = new List<(bool, string)>();
        void Send(string code) => data.SetParentReferralCode(code, (valid, reason) => answers.Add((valid, reason)));
        // Whitespace alone is answered at once, with no round trip.
        Send(" ");
        Assert.Equal((false, "empty code"), answers.Single()); // at once: nothing was sent
        Send("12");
        Send(friend);
        Assert.True(game.Until(() => answers.Count == 3));
        Send(friend);
        Assert.True(game.Until(() => answers.Count == 4));
        Assert.Equal(new[] { (false, "unknown code"), (true, ""), (false, "you set code once") }, answers.Skip(1));
        // One accepted code only: 5000 plus 200.
        Assert.Equal(5200UL, data.myProfile.coin);
        Assert.True(game.Until(() => Game.Menu.header.coinText.text == Utility.AbbrevateNumber(5200)));
    }

    [Fact]
    public void DailyCoinPushIsClaimedOnce()
    {
        using var game = Game.SignedIn();
        var (page, data) = (Game.Menu.dailyCoinPage, Game.Menu.gameData);
        Assert.True(game.Until(() => page.gameObject.activeSelf));
        Assert.Equal("100", page.GetComponentsInChildren<Text>()[0].text);
        // The token is read so the same push can be replayed.
        string token = (string)typeof(DailyCoinPage).GetField("token", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(page);
        page.UI_CalimReward();
        Assert.True(game.Until(() => !page.gameObject.activeSelf && Game.Menu.header.coinText.text == Utility.AbbrevateNumber(5100)));
        // Replaying the same token closes the page but pays nothing: the coin stays at 5100.
        page.Init("100", token);
        page.UI_CalimReward();
        Assert.True(game.Until(() => !page.gameObject.activeSelf));
        Assert.Equal(5100UL, data.myProfile.coin);
    }

    [Fact]
    public void PushOfAnotherTypeIsLoggedAndOutsideMainMenuDropped()
    {
        using var game = Game.SignedIn();
        var page = Game.Menu.dailyCoinPage;
        Assert.True(game.Until(() => page.gameObject.activeSelf));
        page.UI_Close();
        game.Run(1.1f);
        Push(("type", "news"));
        Assert.True(game.Logged("data type not defined"));
        Assert.False(page.gameObject.activeSelf);
        Game.Find<HomePage>().GoToMyClub();
        Assert.True(game.Until(() => SceneManager.GetActiveScene().name == "MyClub"));
        // Nothing is asserted; the push must only be dropped without throwing.
        Push(("type", "coinReward"), ("amount", "5"), ("token", "t"));
    }

    [Fact]
    public void LeaderboardPlacesMyRowAmongTheTopTenOrLast()
    {
        // With 11 other guests there are 12 players, so the own row (12th) comes after the top
        // ten.
        using (var game = StartedAfter(11))
        {
            var rows = Board(game, "12");
            Assert.Equal(11, rows.Length);
            Assert.Equal("MyRow", rows[10].name);
            Assert.Equal("-,1,150,,1,12,1,12,1,12", Texts(rows[0]));
            Assert.Equal("-,12,150,,12,12,12,12,12,12", Texts(rows[10]));
        }
        using (var game = StartedAfter(2))
        {
            // Last of the rows: its duplicate, the last row, is hidden and the own row follows it.
            var rows = Board(game, "3");
            Assert.Equal("MyRow", rows[3].name);
            Assert.Equal(new[] { true, true, false, true }, rows.Select(r => r.gameObject.activeSelf));
            // A fourth player joins; the rows already built are reused and one is added.
            Guest(game.Url);
            Game.Menu.GoToPage("Home");
            var again = Board(game, "4");
            Assert.Equal(rows, again.Take(4));
            Assert.Equal(new[] { true, true, false, true, true }, again.Select(r => r.gameObject.activeSelf));
            Assert.Equal("-,3,150,,3,4,3,4,3,4", Texts(again[3]));
        }
    }

    /// <summary>
    /// The other guests sign in before the game starts, so they rank ahead of it.
    /// </summary>
    static Game StartedAfter(int guests)
    {
        var game = new Game(start: false);
        Guest(game.Url, guests);
        Engine.LoadFirstScene();
        game.Until(() => Game.Menu != null && Game.Menu.uiPages["Home"].activeSelf && Game.Menu.gameData.myProfile != null);
        return game;
    }

    /// <summary>Opens the leaderboard from Home and waits for the reply whose totals are given.</summary>
    static LeaderBoardRaw[] Board(Game game, string total)
    {
        Click(Game.Menu.homePage, "Leaderboard");
        var page = Game.Menu.uiPages["Leaderboard"].transform;
        // The total at the end of the own row shows the reply for this player count has arrived.
        Assert.True(game.Until(() => Texts(page.GetComponentsInChildren<LeaderBoardRaw>(true).First(r => r.name == "MyRow")).EndsWith("," + total)));
        return page.GetComponentsInChildren<LeaderBoardRaw>(true);
    }

    static string Texts(LeaderBoardRaw row) => string.Join(",", row.GetComponentsInChildren<Text>(true).Select(t => t.text));

    static LoginManager OpenLogin(string code)
    {
        Click(Game.Menu.header, "Profile");
        Game.Menu.profile.GetComponentsInChildren<Button>().First(b => b.name == "Login").onClick.Invoke(); // shown to a guest
        Assert.True(Game.Menu.loginManager.gameObject.activeSelf);
        Game.Menu.loginManager.GetComponentsInChildren<TMP_InputField>()[0].text = code;
        return Game.Menu.loginManager;
    }

    static ProfileImageItem[] Items(Game game, SelectProfileImage select)
    {
        // One frame lets the picker build its items.
        game.Run(Game.Frame);
        return select.root.GetComponentsInChildren<ProfileImageItem>();
    }

    /// <summary>
    /// Inactive buttons count too.
    /// </summary>
    static void Click(Component root, string name) => root.GetComponentsInChildren<Button>(true).First(b => b.name == name).onClick.Invoke();
    static void Press(Component item) => item.GetComponent<Button>().onClick.Invoke();
    static Sprite Picture(Component root, string name) => root.GetComponentsInChildren<Image>(true).First(i => i.name == name).sprite;
    static string Label(Component root, string name) => root.GetComponentsInChildren<TextMeshProUGUI>(true).First(t => t.name == name).text;
    static T Resources<T>() where T : Component => Game.Menu.mainCanvas.GetComponentsInChildren<T>(true)[0];

    /// <summary>A data message raised as the push service raises it.</summary>
    static void Push(params (string key, string value)[] data)
    {
        var message = new FirebaseMessage();
        typeof(FirebaseMessage).GetProperty("Data").SetValue(message, data.ToDictionary(d => d.key, d => d.value));
        var args = new MessageReceivedEventArgs();
        typeof(MessageReceivedEventArgs).GetProperty("Message").SetValue(args, message);
        ((System.EventHandler<MessageReceivedEventArgs>)typeof(FirebaseMessaging).GetField("messageReceived", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))(null, args);
    }

    /// <summary>Guests of another device; the last one's profile, bound to the email if given.</summary>
    static JObject Guest(string url, int count = 1, string email = null)
    {
        using var bot = new Bot(url);
        // Starts at 1 because the Bot's constructor already signed in once; an empty id makes a
        // new guest each time.
        for (int i = 1; i < count; i++) bot.Emit("signInPlayer", new { deviceId = "bot", id = "" });
        // The count-th reply is the last guest's.
        var profile = (JObject)bot.Wait("signInResponse", count)["results"];
        if (email != null)
        {
            bot.Emit("verifyEmail", new { email, token = "t" });
            Assert.True((bool)bot.Wait("verifyEmailResult")["valid"]);
        }
        return profile;
    }
}
