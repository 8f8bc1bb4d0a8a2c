using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Project.Networking;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>The developer tools, added to a running game and driven by their keys; the widgets.</summary>
public class ToolsTests
{
    /// <summary>
    /// The lookup uses the runtime type, so private fields declared on a base type are not found. A
    /// missing name makes Get throw.
    /// </summary>
    static FieldInfo Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    public static T Get<T>(object target, string name) => (T)Field(target, name).GetValue(target);
    static T Tool<T>() where T : MonoBehaviour => (T)Scenes.AddTool(typeof(T).Name);

    static void Press(Game game, KeyCode key) { Input.PressKey(key); game.Run(Game.Frame); }

    static void Reload(Game game)
    {
        var menu = Game.Menu;
        Press(game, KeyCode.Space);
        // The menu must be a new instance, because the old one would still satisfy a plain null
        // check.
        Assert.True(game.Until(() => Game.Menu != null && Game.Menu != menu));
    }

    [Fact]
    public void CheckParentRefrralCodeSocketPrintsTheAnswer()
    {
        using var game = Game.SignedIn();
        Scenes.AddTool(nameof(CheckParentRefrralCodeSocket), Game.Menu.gameData.myProfile.ownRefrralCode);
        Press(game, KeyCode.Space);
        Assert.True(game.Until(() => game.Logged("this is your own code")));
    }

    [Fact]
    public void CrashTestShowsTheResultPanelAndThrows()
    {
        using var game = Game.SignedIn();
        var match = new GameObject().AddComponent<MatchManager>();
        match.gameData = Game.Menu.gameData;
        var tool = Tool<CrashTest>();
        var panel = Get<GameResultPanel>(tool, "gameResultPanel");
        string Shown(string label) => Get<TextMeshProUGUI>(panel, label).text;
        // The log texts are matched exactly as they are written.
        Assert.True(game.Until(() => game.Logged("fireabse appId: 1:") && game.Logged("firebase token copied")));
        Press(game, KeyCode.Space);
        Assert.True(!match.gameObject.activeSelf && panel.gameObject.activeSelf);
        Assert.Equal(("YOU WIN", "5 - 2", "500"), (Shown("titleText"), Shown("scoreText"), Shown("entryText")));
        // Assert.Throws matches the exact type, so SendCrach must throw Exception itself and not a
        // subclass.
        Assert.Throws<Exception>(tool.SendCrach);
    }

    [Fact]
    public void DefaultPlayersImageCheckerTriesEveryLinkAndWritesTheResults()
    {
        using var game = Game.SignedIn();
        Tool<DefaultPlayersImageChecker>();
        Press(game, KeyCode.Space);
        Assert.True(game.Until(() => game.Logged("all players count: ")));
        // "all players count: " is 19 characters long, so Substring(19) leaves only the number,
        // e.g. "all players count: 40" gives 40.
        int count = int.Parse(game.Log.First(l => l.StartsWith("all players count: ")).Substring(19));
        Assert.True(game.Until(() => game.Log.Count(l => l.EndsWith(" downloaded")) == count));
        Press(game, KeyCode.P);
        string[] Lines(string file) => File.ReadAllLines(Path.Combine(game.DataFolder, file));
        Assert.Equal((count, 0), (Lines("messages.txt").Length, Lines("errors.txt").Length));
    }

    [Fact]
    public void DummyReconnectsAndKillsTheGame()
    {
        using var game = Game.SignedIn();
        var (socket, id) = (Game.Find<NetworkClient>(), Game.Menu.gameData.myProfile._id);
        Tool<Dummy>();
        Reload(game);
        Assert.True(game.Until(() => game.Log.Count(l => l == "logged in successfully") == 2));
        var again = Game.Find<NetworkClient>();
        // The client found before the reload must compare null. The new one must be connected
        // under the same profile id.
        Assert.True(socket == null && again.IsConnected && id == Game.Menu.gameData.myProfile._id);
        bool killed = false;
        again.On("killGameResponse", _ => killed = true);
        Press(game, KeyCode.K);
        Assert.True(game.Until(() => killed));
    }

    [Fact]
    public void SocketTeseterSignsInLogsInAndSells()
    {
        using var game = Game.SignedIn(google: "coach@mail.example");
        Tool<Dummy>();
        Reload(game);
        var tester = Tool<SocketTeseter>();
        var (login, sell, loading, data) = (Get<Button>(tester, "loginButton"), Get<Button>(tester, "sellLastPlayerButton"), Get<GameObject>(tester, "loading"), Game.Menu.gameData);
        Assert.True(game.Until(() => !sell.interactable && login.interactable));
        login.onClick.Invoke();
        Game.Menu.loginManager.UI_GoogleSignIn();
        Assert.True(game.Until(() => sell.interactable && !login.interactable));

        // Take the key before selling so the test can check that this member is removed from both
        // collections.
        var code = data.myProfile.team.membersData.First(m => m.Value.teamMemberData.mainStaticParams[3] != "Normal").Key;
        sell.onClick.Invoke();
        // Loading shows and sell turns off at once, before any reply arrives.
        Assert.True(loading.activeSelf && !sell.interactable);
        Assert.True(game.Until(() => !data.myProfile.team.membersData.ContainsKey(code) && !data.myProfile.team.members.Contains(code) && sell.interactable && !loading.activeSelf));
    }

    [Fact]
    public void TestAfterLoadJobsRunsItsQueueAfterSignIn()
    {
        using var game = new Game();
        Assert.True(game.Until(() => Game.Menu != null));
        var first = Tool<TestAfterLoadJobs>();
        game.Run(0.2f);
        // After 0.2 seconds the queue must not have run yet, because it waits for sign-in to
        // finish.
        Assert.False(game.Logged("all Actions dequeued"));
        Assert.True(game.Until(() => game.Logged("all Actions dequeued") && Game.Menu.gameData.myProfile != null));
        Assert.Equal("heyyyyyyyyy, you are logged in", Game.Menu.popup.titleText.text);
        Assert.False(game.Logged("this action is saved"));
        Reload(game);
        var second = Tool<TestAfterLoadJobs>();
        Assert.True(game.Until(() => Get<int>(second, "count") > 0) && game.Logged("this action is saved"));
        // The count carries across the reload, so the second instance must read exactly one more
        // than the first.
        Assert.Equal(Get<int>(first, "count") + 1, Get<int>(second, "count"));
    }

    [Fact]
    public void TestRefCodeTruthGetsANewCodeForEveryRequest()
    {
        using var game = Game.SignedIn();
        var codes = Get<Dictionary<int, string>>(Tool<TestRefCodeTruth>(), "dic");
        game.Run(Game.Frame);
        Press(game, KeyCode.Keypad7);
        Assert.True(game.Until(() => codes.Count == 1));
        Press(game, KeyCode.Space);
        game.Run(Game.Frame);
        Press(game, KeyCode.Escape);
        // Keypad7 gave one code, and Space then Escape must bring the total to 2001, that is 2000
        // more, within a 30 second limit.
        Assert.True(game.Until(() => codes.Count == 2001, 30));
        // The extra half second lets any late replies land, so the count must stay at 2001 with no
        // repeated code.
        game.Run(0.5f);
        Assert.True(codes.Count == 2001 && !game.Logged("same key"));
    }

    [Fact]
    public void WidgetsThroughTheirPublicCalls()
    {
        // Clear engine state so nothing from earlier tests leaks into this one.
        Engine.Reset();
        Engine.RegisterScene("Widgets", () => { });
        Engine.LoadFirstScene();
        try
        {
            var row = Tool<TeamMemberViewHolder>();
            var (name, number) = (Get<TextMeshProUGUI>(row, "nameText"), Get<TextMeshProUGUI>(row, "numberText"));
            var (normal, highlight, disabled) = (Get<Color>(row, "normalColor"), Get<Color>(row, "highlightColor"), Get<Color>(row, "disabledColor"));
            int clicked = -1;
            row.SetUp(2, "Ali", i => clicked = i);
            row.UI_OnClick();
            // The number shown is the index plus one: index 2 shows "3", and later ResetIndex(5)
            // shows "6".
            Assert.Equal(("3", "Ali", normal, 2), (number.text, name.text, name.color, clicked));
            row.Disable();
            // Reset first so a value left from the last click cannot pass the check.
            clicked = -1;
            row.UI_OnClick();
            // A disabled row ignores clicks.
            Assert.Equal((-1, disabled), (clicked, name.color));
            row.SetHighlight();
            row.UI_OnClick();
            // Highlighting makes the row clickable again.
            Assert.Equal((2, highlight), (clicked, name.color));
            typeof(TeamMemberViewHolder).GetMethod("ResetIndex", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(row, new object[] { 5 });
            row.UI_OnClick();
            Assert.Equal(("6", normal, 5), (number.text, name.color, clicked));

            var reverse = Tool<ReverseSwitch>();
            var target = Get<GameObject>(reverse, "target");
            Assert.False(target.activeSelf);
            reverse.gameObject.SetActive(false);
            Assert.True(target.activeSelf);
            reverse.gameObject.SetActive(true);
            // Turning off only the component also makes the target active.
            reverse.enabled = false;
            Assert.True(target.activeSelf);

            var fade = new GameObject().AddComponent<FadeEffect>();
            (fade.target, fade.scaleSpeed) = (target.transform, 2);
            target.transform.position = new Vector3(0, 0, 0.5f);
            Engine.Step(Game.Frame);
            Assert.Equal(0.75f, fade.transform.localScale.x, 4);
            target.transform.position = new Vector3(0, 3, 4);
            Engine.Step(Game.Frame);
            Assert.Equal(0f, fade.transform.localScale.z, 4);
        }
        finally { Engine.Reset(); }
    }
}
