// Matchmaking pages of MainMenu (game modes, search, VS page) and the "Match" scene.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;

public static partial class Scenes
{
    static partial void AddMatchmaking()
    {
        var modes = Page("GameModePage").AddComponent<GameModePage>();
        modes.itemsRoot = Node("Items", modes.transform).transform;
        modes.gameModeImages = new[] { "classic", "free", "pro" }.ToDictionary(t => t, t => Blank("mode-" + t));
        modes.gameModeItem = Engine.MakeAsset(() =>
        {
            var item = Add<GameModeItem>("GameModeItem", null);
            item.button = item.gameObject.AddComponent<Button>();
            item.image = Picture("Image", item.transform);
            item.coinText = Label("Coin", item.transform);
            return item;
        });

        Label("Searching", Page("SearchMatchPage").transform).text = "SEARCHING...";

        var vs = menu.vsPage = Page("VsPage").AddComponent<VSPage>();
        var t = vs.transform;
        vs.gameData = gameData;
        // Takes the first DropDownMessage under the canvas, inactive ones included; if none is
        // built before this point, the index throws.
        vs.dropDown = canvas.GetComponentsInChildren<DropDownMessage>(true)[0];
        // Starts inactive.
        vs.loading = Node("Loading", t, false);
        vs.timer = Picture("Timer", t);
        vs.timeText = Label("Time", t);
        vs.myTeamNameText = Label("MyTeamName", t);
        vs.oTeamNameText = Label("OTeamName", t);
        vs.myCapitainBody = Picture("MyCaptainBody", t);
        vs.myCapitainBodyHead = Picture("MyCaptainHead", t);
        vs.oCapitainBody = Picture("OCaptainBody", t);
        vs.oCapitainBodyHead = Picture("OCaptainHead", t);
        vs.myShirtScroll = Add<ScrollSnap>("MyShirts", t);
        vs.myShirtsRoot = Node("Content", vs.myShirtScroll.transform).transform;
        vs.myShirtTarget = Node("Target", vs.myShirtScroll.transform).transform;
        vs.oShirtScroll = Add<ScrollSnap>("OShirts", t);
        vs.oShirtsRoot = Node("Content", vs.oShirtScroll.transform).transform;
        vs.oShirtTarget = Node("Target", vs.oShirtScroll.transform).transform;
        vs.shirtItem = Engine.MakeAsset(() => MakeShirt("VSShirtItem"));
        vs.emptyShirtItem = Engine.MakeAsset(() => MakeShirt("EmptyShirtItem"));
        Button("Formation", t, vs.GoToFormation);

        var list = vs.oTeamList = Add<ShowTeamMembersList>("OTeamList", t);
        list.root = Node("Rows", list.transform).transform;
        list.row = Engine.MakeAsset(() => Fill(Add<CellTMRow>("CellTMRow", null)));
    }

    static VSShirtItem MakeShirt(string name)
    {
        var shirt = Add<VSShirtItem>(name, null);
        shirt.image = Picture("Image", shirt.transform);
        shirt.select = Node("Selected", shirt.transform, false);
        shirt.lockIcon = Node("Lock", shirt.transform, false);
        shirt.fadeEffect = shirt.gameObject.AddComponent<FadeEffect>();
        return shirt;
    }

    // Match -----------------------------------------------------------------------------------

    static partial void BuildMatch()
    {
        Add<Camera>("Main Camera", null);
        var root = Add<Canvas>("Canvas", null).transform;
        var manager = Add<MatchManager>("MatchManager", null);
        manager.gameData = gameData;
        manager.popup = MakePopup(root);
        manager.uiPages = new Dictionary<string, GameObject>();

        var select = manager.matchSelect = Add<MatchSelect>("MatchSelect", root);
        var s = select.transform;
        select.gameData = gameData;
        select.timer = Node("Timer", s).transform;
        select.timerFill = Picture("Fill", select.timer);
        select.timerText = Label("Time", select.timer);
        select.chanceTitle = (RectTransform)Node("ChanceTitle", s).transform;
        select.chanceText = Label("Chance", select.chanceTitle);
        // Select passes i as a parameter, so each card calls OnCardClick with its own index: 0, 1
        // or 2.
        select.cards = Enumerable.Range(0, 3).Select(i => MakeCard(s, () => select.OnCardClick(i))).ToArray();

        var sound = Add<SoundManager>("SoundManager", null);
        // Each clip is one second of mono sound: 44100 samples at 44100 per second.
        AudioClip Clip(string name) => AudioClip.Create(name, 44100, 1, 44100, false);
        // Set assigns fields by name, so these strings must match SoundManager's field names
        // exactly.
        Set(sound, "happySounds", new List<AudioClip> { Clip("happy") });
        Set(sound, "missedSounds", new List<AudioClip> { Clip("missed") });
        Set(sound, "normalSounds", new List<AudioClip> { Clip("normal0"), Clip("normal1") });
        Set(sound, "sootClip", Clip("shoot"));

        // The warning starts inactive.
        var warning = manager.oponentDisconnectWarningPanel = Add<OponentDisconnectWarningPanel>("OponentDisconnectWarningPanel", root, false);
        Set(warning, "timerText", Text("Time", warning.transform));
        Set(warning, "progressImage", Picture("Progress", warning.transform));

        manager.gameResultPanel = MakeResultPanel(root);
    }

    static GameResultPanel MakeResultPanel(Transform parent)
    {
        var result = Add<GameResultPanel>("GameResultPanel", parent, false);
        // Each label is named after its field, so screen and click can find it by that name.
        foreach (var field in new[] { "titleText", "scoreText", "entryText", "team1ShotOnTargetText", "team1ShotMissedText",
            "team1PositioningText", "team2ShotOnTargetText", "team2ShotMissedText", "team2PositioningText" })
            Set(result, field, Label(field, result.transform));
        Button("BackToMenu", result.transform, result.UI_BackToMenu);
        return result;
    }

    static TMCardsUi MakeCard(Transform parent, UnityEngine.Events.UnityAction onClick)
    {
        var card = MakeCardUi("Card", parent);
        // Cards start at zero scale and stay invisible until something scales them up.
        card.transform.localScale = Vector3.zero;
        card.gameObject.AddComponent<Button>().onClick.AddListener(onClick);
        return card;
    }
}
