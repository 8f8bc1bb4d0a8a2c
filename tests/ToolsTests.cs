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
    static FieldInfo Field(object target, string name) =>
        target.GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
    static void Set(object target, string name, object value) => Field(target, name).SetValue(target, value);
    public static T Get<T>(object target, string name) => (T)Field(target, name).GetValue(target);

    // Its inspector fields set before it wakes.
    static T Tool<T>(params (string, object)[] fields) where T : Component
    {
        var go = new GameObject(typeof(T).Name);
        go.SetActive(false);
        var tool = go.AddComponent<T>();
        foreach (var (name, value) in fields) Set(tool, name, value);
        go.SetActive(true);
        return tool;
    }

    static void Press(Game game, KeyCode key) { Input.PressKey(key); game.Run(Game.Frame); }

    static void Reload(Game game)
    {
        var menu = Game.Menu;
        Press(game, KeyCode.Space);
        Assert.True(game.Until(() => Game.Menu != null && Game.Menu != menu));
    }

    [Fact]
    public void CheckParentRefrralCodeSocketPrintsTheAnswer()
    {
        using var game = Game.SignedIn();
        Tool<CheckParentRefrralCodeSocket>(("refCode", Game.Menu.gameData.myProfile.ownRefrralCode));
        Press(game, KeyCode.Space);
        Assert.True(game.Until(() => game.Logged("this is your own code")));
    }

    [Fact]
    public void CrashTestShowsTheResultPanelAndThrows()
    {
        using var game = Game.SignedIn();
        var match = new GameObject().AddComponent<MatchManager>();
        match.gameData = Game.Menu.gameData;
        var labels = typeof(GameResultPanel).GetFields(BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
            .ToDictionary(f => f.Name, f => new GameObject().AddComponent<TextMeshProUGUI>());
        var panel = Tool<GameResultPanel>(labels.Select(l => (l.Key, (object)l.Value)).ToArray());
        panel.gameObject.SetActive(false);
        var tool = Tool<CrashTest>(("gameResultPanel", panel));
        Assert.True(game.Until(() => game.Logged("fireabse appId: 1:") && game.Logged("firebase token copied")));
        Press(game, KeyCode.Space);
        Assert.True(!match.gameObject.activeSelf && panel.gameObject.activeSelf);
        Assert.Equal(("YOU WIN", "5 - 2", "500"), (labels["titleText"].text, labels["scoreText"].text, labels["entryText"].text));
        Assert.Throws<Exception>(tool.SendCrach);
    }

    [Fact]
    public void DefaultPlayersImageCheckerTriesEveryLinkAndWritesTheResults()
    {
        using var game = Game.SignedIn();
        Tool<DefaultPlayersImageChecker>();
        Press(game, KeyCode.Space);
        Assert.True(game.Until(() => game.Logged("all players count: ")));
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
        Button login = new GameObject().AddComponent<Button>(), sell = new GameObject().AddComponent<Button>();
        var (loading, data) = (new GameObject(), Game.Menu.gameData);
        var tester = Tool<SocketTeseter>(("loading", loading), ("gameData", data), ("loginButton", login),
            ("loginManager", Game.Menu.loginManager), ("sellLastPlayerButton", sell));
        Assert.True(game.Until(() => !sell.interactable && login.interactable));
        tester.UI_login();
        Game.Menu.loginManager.UI_GoogleSignIn();
        Assert.True(game.Until(() => sell.interactable && !login.interactable));

        var code = data.myProfile.team.membersData.First(m => m.Value.teamMemberData.mainStaticParams[3] != "Normal").Key;
        tester.UI_SellLastPlayer();
        Assert.True(loading.activeSelf && !sell.interactable);
        Assert.True(game.Until(() => !data.myProfile.team.membersData.ContainsKey(code) && sell.interactable && !loading.activeSelf));
    }

    [Fact]
    public void TestAfterLoadJobsRunsItsQueueAfterSignIn()
    {
        using var game = new Game();
        Assert.True(game.Until(() => Game.Menu != null));
        var first = Tool<TestAfterLoadJobs>();
        game.Run(0.2f);
        Assert.False(game.Logged("all Actions dequeued"));
        Assert.True(game.Until(() => game.Logged("all Actions dequeued") && Game.Menu.gameData.myProfile != null));
        Assert.Equal("heyyyyyyyyy, you are logged in", Game.Menu.popup.titleText.text);
        Assert.False(game.Logged("this action is saved"));
        Reload(game);
        var second = Tool<TestAfterLoadJobs>();
        Assert.True(game.Until(() => Get<int>(second, "count") > 0) && game.Logged("this action is saved"));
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
        Assert.True(game.Until(() => codes.Count == 2001, 30));
        game.Run(0.5f);
        Assert.True(codes.Count == 2001 && !game.Logged("same key"));
    }

    [Fact]
    public void WidgetsThroughTheirPublicCalls()
    {
        Engine.Reset();
        Engine.RegisterScene("Widgets", () => { });
        Engine.LoadFirstScene();
        try
        {
            Color normal = Color.white, highlight = new Color(1, 1, 0), disabled = default;
            TextMeshProUGUI name = new GameObject().AddComponent<TextMeshProUGUI>(), number = new GameObject().AddComponent<TextMeshProUGUI>();
            var row = Tool<TeamMemberViewHolder>(("nameText", name), ("numberText", number),
                ("normalColor", normal), ("highlightColor", highlight), ("disabledColor", disabled));
            int clicked = -1;
            row.SetUp(2, "Ali", i => clicked = i);
            row.UI_OnClick();
            Assert.Equal(("3", "Ali", normal, 2), (number.text, name.text, name.color, clicked));
            row.Disable();
            clicked = -1;
            row.UI_OnClick();
            Assert.Equal((-1, disabled), (clicked, name.color));
            row.SetHighlight();
            row.UI_OnClick();
            Assert.Equal((2, highlight), (clicked, name.color));
            typeof(TeamMemberViewHolder).GetMethod("ResetIndex", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(row, new object[] { 5 });
            row.UI_OnClick();
            Assert.Equal(("6", normal, 5), (number.text, name.color, clicked));

            var target = new GameObject();
            var reverse = Tool<ReverseSwitch>(("target", target));
            Assert.False(target.activeSelf);
            reverse.gameObject.SetActive(false);
            Assert.True(target.activeSelf);
            reverse.gameObject.SetActive(true);
            reverse.enabled = false;
            Assert.True(target.activeSelf);

            var fade = new GameObject().AddComponent<FadeEffect>();
            (fade.target, fade.scaleSpeed) = (target.transform, 2);
            target.transform.position = new Vector3(0, 0, 0.5f);
            Engine.Step(Game.Frame);
            Assert.Equal(0.75f, fade.transform.localScale.x, 4);
            target.transform.position = new Vector3(0, 3, 4);
            Engine.Step(Game.Frame);
            Assert.Equal(-1.5f, fade.transform.localScale.z, 4);
        }
        finally { Engine.Reset(); }
    }
}
