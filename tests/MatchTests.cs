using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using Project.Networking;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using UI = UnityEngine.UI;

/// <summary>Matchmaking, VS page and match scene; the opponent is a plain socket.io client.</summary>
public class MatchTests
{
    static Game game;

    static Game Start(params string[] pairs)
    {
        // Defaults keep the VS page long and the picks short; pairs given to Start override them
        // by key.
        var all = new Dictionary<string, string> { ["VS_TIME_MS"] = "60000", ["PICK_TIME_MS"] = "700", ["ROUND_GAP_MS"] = "100", ["ROUNDS"] = "2" };
        // Pairs are read as key, value; an odd count would index past the end.
        for (int i = 0; i < pairs.Length; i += 2) all[pairs[i]] = pairs[i + 1];
        return game = Game.SignedIn(serverSettings: all);
    }

    static void Until(Func<bool> condition) => Assert.True(game.Until(condition));
    static MainMenuManager Menu => Game.Menu;
    static bool Shown(string page) => Menu.uiPages[page].activeSelf;
    static void Tap(UI.Button button) => button.onClick.Invoke();
    static bool InMatch() => SceneManager.GetActiveScene().name == "Match";
    static string Dropped() => DropDownMessage.Instance.GetComponentsInChildren<TextMeshProUGUI>(true)[0].text;

    static GameModeItem[] OpenModes()
    {
        Menu.GoToPage("GameModePage");
        game.Run(0.1f);
        return Game.Find<GameModePage>().itemsRoot.GetComponentsInChildren<GameModeItem>(true);
    }

    /// <summary>The game and the bot meet; who searched first hosts.</summary>
    static VSPage Pair(Bot bot, bool gameHosts, int mode = 1)
    {
        var modes = OpenModes();
        foreach (bool gameTurn in new[] { gameHosts, !gameHosts })
        {
            if (gameTurn) Tap(modes[mode].button);
            else bot.Emit("startMatch", new { modeIndex = mode });
            game.Run(0.1f);
            // Real time between the two searches lets the first reach the server before the
            // second, which decides the host.
            Thread.Sleep(300);
        }
        // Team data reaching the bot shows that the server paired both sides, not just that the
        // page opened.
        Until(() => Shown("VsPage") && bot.All("matchTeamData").Any());
        return Menu.vsPage;
    }

    /// <summary>Quits and starts again, still in the match.</summary>
    static void Restart()
    {
        game.Restart();
        // The restart rebuilds the menu, so Menu is null until the new scene is up.
        Until(() => Menu != null && Menu.popup.gameObject.activeSelf);
        Assert.Equal("you are still in match, continue or loose?", Menu.popup.titleText.text);
    }

    [Fact]
    public void GameModesShowPricesCheckCoinsAndSearchOrFindNobody()
    {
        // A one second match wait makes a lone search give up quickly with "no user found".
        using var _ = Start("MATCH_WAIT_MS", "1000");
        using var bot = new Bot(game.Url);
        // Back from the club, the manager of the first visit must not answer as well.
        Game.Find<HomePage>().GoToMyClub();
        Until(() => MyClubManager.Instance != null);
        MyClubManager.Instance.GoToHomePage();
        Until(() => Menu != null && Shown("Home"));
        // Counts every opening of the mode page, so a stale manager from the first visit opening
        // it too would make the count two.
        int Opened() => game.Log.Count(l => l.Contains("open page: GameModePage"));
        var modes = OpenModes();
        Assert.Equal(new[] { "classic", "free", "pro" }.Select(t => Game.Find<GameModePage>().gameModeImages[t]), modes.Select(i => i.image.sprite));
        Assert.Equal(("100", false, "500"), (modes[0].coinText.text, modes[1].coinText.gameObject.activeSelf, modes[2].coinText.text));

        var (popup, profile) = (Menu.popup, Menu.gameData.myProfile);
        // Zero coins is refused even for mode 1, whose price text is hidden; 200 is below the 500
        // of mode 2.
        foreach (var (coin, mode) in new[] { (0UL, 1), (200UL, 2) })
        {
            profile.coin = coin;
            Tap(modes[mode].button);
            Assert.Equal("YOU DONT HAVE ENOUGHE COIN!", popup.titleText.text);
        }
        profile.coin = 5000;
        Tap(popup.okButton);

        int opened = Opened();
        Tap(modes[1].button);
        // Searching hides the header and any popup.
        Assert.Equal((true, false, false), (Shown("SearchMatchPage"), popup.gameObject.activeSelf, Menu.header.gameObject.activeSelf));
        Until(() => Shown("GameModePage"));
        Assert.Equal(("no user found, please try again", opened + 1), (popup.titleText.text, Opened()));

        // The bot already waits in mode 0, so only the cancelled confirmation keeps the game from
        // pairing.
        bot.Emit("startMatch", new { modeIndex = 0 });
        Tap(modes[0].button);
        Assert.Equal("ARE YOU SHURE?", popup.titleText.text);
        Tap(popup.cancelButton);
        // With a condition that never holds, this only runs the game for half a second.
        game.Until(() => false, 0.5f);
        Assert.Equal((0, true), (bot.All("matchTeamData").Length, Shown("GameModePage")));
        Tap(modes[0].button);
        Tap(popup.yesButton);
        Assert.True(Shown("SearchMatchPage"));
        bot.Emit("startMatch", new { modeIndex = 0 });
        Until(() => bot.All("matchTeamData").Any());
    }

    [Fact]
    public void VsPageShowsBothTeamsAndCountsDownToTheMatch()
    {
        using var _ = Start();
        using var bot = new Bot(game.Url);
        bot.Profile["teamName"] = "Bot FC";
        bot.Emit("updateProfile", new { newProfile = bot.Profile });
        bot.Wait("updateProfileResponse");

        var vs = Pair(bot, true);
        // A large edit time keeps the VS countdown from ending during the checks.
        vs.editTime = 1000;
        var data = Menu.gameData;
        var (mine, theirs) = (vs.myShirtsRoot.GetComponentsInChildren<VSShirtItem>(true), vs.oShirtsRoot.GetComponentsInChildren<VSShirtItem>(true));
        // Each shirt becomes S if selected, L if locked, then a separator, so the whole scroll
        // fits one string.
        string Marks(VSShirtItem[] shirts) => string.Concat(shirts.Select(s => (s.select.activeSelf ? "S" : "") + (s.lockIcon.activeSelf ? "L" : "") + "|"));
        // Both wore kit 0; the host takes its other kit, 1. The end shirts are blank.
        Until(() => !vs.loading.activeSelf && mine[2].select.activeSelf);
        Assert.Equal((true, 1), (data.iAmHost, data.myProfile.kit));
        // Shirt item k+1 holds kit k: the host has kit 1 selected with kits 2 and 3 locked, and
        // the opponent shows kit 0.
        Assert.Equal(("||S|L|L||", "|S|||||"), (Marks(mine), Marks(theirs)));
        Assert.Equal((data.kits["kit1"].body, data.kits["kit0"].body), (vs.myCapitainBody.sprite, vs.oCapitainBody.sprite));
        var team = data.myProfile.team;
        // Field 4 of the captain's static params names the head sprite; both starter teams share
        // the same captain.
        string head = team.membersData[team.members[data.myProfile.captain]].teamMemberData.mainStaticParams[4];
        Until(() => vs.myCapitainBodyHead.sprite.name == head && vs.oCapitainBodyHead.sprite.name == head);

        Assert.Equal((data.myProfile.teamName, "Bot FC"), (vs.myTeamNameText.text, vs.oTeamNameText.text));
        Assert.Equal((13, "Mehdi Rezaei"), (vs.oTeamList.rows.Count, vs.oTeamList.rows[0].NameText.text));

        // A purchase from the team list; the opponent's card beside its list stays out of it.
        vs.GoToFormation();
        game.Run(0.1f);
        var list = vs.formation.transform.GetComponentsInChildren<ShowTeamMembersList>()[0];
        Tap(list.rows[7].button);
        Tap(list.showTeamMember.GetComponentsInChildren<UI.Button>().First(b => b.name == "Buy"));
        Tap(Menu.popup.yesButton);
        Until(() => Shown("promotion"));
        var bought = data.myProfile.team;
        // The bought member is appended at the end of the team and is the same model object the
        // row showed.
        Assert.Same(list.rows[7].model, bought.membersData[bought.members.Last()]);
        Menu.UI_Back();

        // Page 0 is kit 0, which the opponent wears, so the host is refused it.
        vs.myShirtScroll.ChangePage(0);
        Assert.Equal("You cant use kits that are similar to your opponnent!", Dropped());

        // One second of play removes one or two from the shown seconds, allowing for rounding.
        int left = int.Parse(vs.timeText.text);
        game.Run(1);
        Assert.InRange(left - int.Parse(vs.timeText.text), 1, 2);
        // Below a second of edit time the text reads 0 and the connect loading shows before the
        // match scene loads.
        vs.editTime = 0.5f;
        game.Run(0.1f);
        Assert.Equal(("0", true), (vs.timeText.text, Menu.connectLoading.activeSelf));
        Until(InMatch);
    }

    [Fact]
    public void KitSwipesAsGuestNeedOwnedKitsAndValidUpdates()
    {
        using var _ = Start();
        using var bot = new Bot(game.Url);
        var vs = Pair(bot, false);
        vs.editTime = 1000;
        var profile = Menu.gameData.myProfile;
        var mine = vs.myShirtsRoot.GetComponentsInChildren<VSShirtItem>(true);
        // As guest the game keeps kit 0, item 1.
        Until(() => mine[1].select.activeSelf);

        vs.myShirtScroll.ChangePage(2);
        Assert.Equal("You dont have this kit!", Dropped());
        // Lets the drop message run out so the next one is shown at once.
        game.Run(2.1f);

        // Owning kit 3 passes the client check, but the server refuses the change; the kit stays 0
        // and the selection returns to it.
        profile.ownedKits = new[] { 0, 1, 3 };
        vs.myShirtScroll.ChangePage(3);
        Until(() => !vs.loading.activeSelf);
        Assert.Equal(("Error while changing kit!", 0, true), (Dropped(), profile.kit, mine[1].select.activeSelf));

        // Kit 0 is the opponent's, allowed to the guest.
        foreach (int kit in new[] { 1, 0 })
        {
            vs.myShirtScroll.ChangePage(kit);
            Until(() => !vs.loading.activeSelf && mine[kit + 1].select.activeSelf);
            Assert.Equal((kit, Menu.gameData.kits["kit" + kit].body), (profile.kit, vs.myCapitainBody.sprite));
        }
    }

    [Fact]
    public void StillInMatchAtSignInContinuesOrFindsItOverOrLoses()
    {
        // A two second reconnect time lets the forfeit arrive quickly after quitting.
        using var _ = Start("RECONNECT_MS", "2000");
        using (var bot = new Bot(game.Url))
        {
            Pair(bot, true);
            Restart();
            Tap(Menu.popup.yesButton);
            Assert.True(Menu.loadingPage.activeSelf);
            Until(InMatch);

            Restart();
            // A forfeit ends 3 - 0 for the side that stayed, team 2 here.
            var result = bot.Wait("gameResult");
            Assert.Equal((0, 3), ((int)result["team1Goals"], (int)result["team2Goals"]));
            // Continuing after the forfeit finds no room, and the loading page is closed again.
            Tap(Menu.popup.yesButton);
            Until(() => Menu.popup.titleText.text == "room is not exists any more");
            Assert.False(Menu.loadingPage.activeSelf);
        }
        // The first bot is disposed, so a fresh one pairs for the cancel case.
        using var bot2 = new Bot(game.Url);
        Pair(bot2, true);
        Restart();
        // Cancel means losing: loading shows until the server ends the match and the bot gets the
        // result.
        Tap(Menu.popup.cancelButton);
        Assert.True(Menu.loadingPage.activeSelf);
        Until(() => !Menu.loadingPage.activeSelf);
        bot2.Wait("gameResult");
    }

    /// <summary>A server round: positioning, goals, missed; team 1, team 2.</summary>
    static int[] Score(int t1, int t2) => new[] { t1 / 10, t2 / 10, t1 > t2 ? 1 : 0, t2 > t1 ? 1 : 0, t1 > t2 ? 0 : 1, t2 > t1 ? 0 : 1 };

    [Fact]
    public void MatchDealsPicksPlaysSoundsAndShowsTheResult()
    {
        using var _ = Start("VS_TIME_MS", "1500", "ROUNDS", "3", "PICK_TIME_MS", "2500");
        using var bot = new Bot(game.Url);
        Pair(bot, false, 2).editTime = 0.5f;
        var offers = new List<int[]>();
        Game.Find<NetworkClient>().On("selectMatchTM", e => offers.Add(JsonUtility.FromJson<SelectMatchTmsM>(e.data.ToString()).tmIndexes));
        Until(InMatch);
        var m = Game.Find<MatchManager>();
        var (cards, data, result) = (m.matchSelect.cards, m.gameData, m.gameResultPanel);
        var team = data.myProfile.team;
        var expected = new int[6];
        for (int round = 0; round < 3; round++)
        {
            Until(() => offers.Count > round);
            // The cards shown are the team members at the indexes the server offered, in order.
            Assert.Equal(offers[round].Select(i => team.membersData[team.members[i]]), cards.Select(c => c.model));
            // Team 2 here; both are starter teams. Picks changing card 0's result show the index sent.
            int Total(int i) => data.CalculateTMTotalScore(team.membersData[team.members[i]]);
            var mine = offers[round].Select(Total).ToArray();
            var theirs = bot.Wait("selectMatchTM", round + 1)["tmIndexes"].Select(i => Total((int)i)).ToArray();
            // Score gives each side a tenth of its total as positioning, a goal to the higher
            // total and a miss to the other; a tie is two misses. Score(75, 72) is {7, 7, 1, 0, 0,
            // 1}. Only picks whose round result differs from card 0's can show which index was
            // sent; winning picks come first.
            var (pick, botPick) = (from k in new[] { 1, 2 } from b in new[] { 0, 1, 2 }
                                   where !Score(theirs[b], mine[k]).SequenceEqual(Score(theirs[b], mine[0]))
                                   orderby mine[k] > theirs[b] descending select (k, b)).FirstOrDefault();
            // With no such pick the default tuple gives card 0, which is moved to card 1 so the
            // check still differs from the default index.
            pick = Math.Max(pick, 1);
            int other = (pick + 1) % 3;
            bot.Emit("selectMatchTM", new { tmIndex = botPick });
            game.Run(0.5f);
            Assert.Equal("4", m.matchSelect.timerText.text);
            // The pick is tapped first; the later tap on another card must not take the selection.
            foreach (int card in new[] { pick, other }) Tap(cards[card].GetComponent<UI.Button>());
            game.Run(0.6f);
            Assert.Equal((1.2f, 0f), (cards[pick].transform.localScale.x, cards[other].transform.localScale.x));
            // The bot is team 1 and the game team 2, so the bot's total comes first in Score.
            expected = expected.Zip(Score(theirs[botPick], mine[pick]), (a, b) => a + b).ToArray();
            // Five seconds covers the rest of the pick time and the round gap.
            game.Run(5);
            Assert.Equal(0, cards[pick].transform.localScale.x);
            bot.Wait("gameState", round + 1);
        }
        Until(() => result.gameObject.activeSelf);
        var s = JsonUtility.FromJson<GameState>(bot.Wait("gameResult").ToString());
        Assert.Equal(expected, new[] { s.team1Positioning, s.team2Positioning, s.team1Goals, s.team2Goals, s.team1ShotMissed, s.team2ShotMissed });
        // The game is team 2, so it wins when team 2 scores more.
        string title = s.team2Goals > s.team1Goals ? "YOU WIN" : s.team2Goals == s.team1Goals ? "DRAW" : "YOU LOSE";
        Assert.Equal(new[] { title, s.team1Goals + " - " + s.team2Goals, "500" }, result.GetComponentsInChildren<TextMeshProUGUI>(true).Take(3).Select(t => t.text));
        game.Run(2);
        int Played(string clip) => Game.Find<AudioSource>().played.Count(c => c.name == clip);
        // The start cue, happy or missed each round, the start cue thrice as the end sound.
        Assert.Equal((s.team2Goals, s.team2ShotMissed, 4), (Played("happy"), Played("missed"), Played("shoot")));

        Tap(result.GetComponentsInChildren<UI.Button>()[0]);
        Until(() => Menu != null && Shown("Home"));
    }

    [Fact]
    public void GameStateInMenuLoadsMatchWhereOpponentWarningDrainsAndHides()
    {
        // The 2.5 s reconnect time sets the warning countdown; fill is the remaining time over 2.5
        // s, about 1.3 / 2.5 = 0.52 after 1.2 s and 0.3 / 2.5 = 0.12 a second later.
        using var _ = Start("VS_TIME_MS", "300", "ROUND_GAP_MS", "1000", "RECONNECT_MS", "2500", "ROUNDS", "3");
        var bot = new Bot(game.Url);
        Pair(bot, true).editTime = 1000;
        Until(InMatch);
        var panel = Game.Find<MatchManager>().oponentDisconnectWarningPanel;
        var (text, bar) = (panel.GetComponentsInChildren<UI.Text>(true)[0], panel.GetComponentsInChildren<UI.Image>(true)[0]);
        bot.Dispose();
        Until(() => panel.gameObject.activeSelf);
        foreach (var (seconds, label, fill) in new[] { (1.2f, "1.5", 0.52f), (1, "0.5", 0.12f), (0.5f, "0", 0f) })
        {
            game.Run(seconds);
            Assert.Equal(label, text.text);
            Assert.InRange(bar.fillAmount, fill - 0.03f, fill + 0.02f);
        }
        // Reconnecting with the same profile id lets the server treat it as the same player.
        var back = new Bot(game.Url, (string)bot.Profile["_id"]);
        back.Emit("continueGame", new { });
        back.Wait("gameState");
        Until(() => !panel.gameObject.activeSelf);
        // Leaving again: a fresh countdown.
        back.Dispose();
        Until(() => panel.gameObject.activeSelf);
        game.Run(1.2f);
        Assert.Equal("1.5", text.text);
    }
}
