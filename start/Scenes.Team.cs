// MainMenu's team pages: the formation page with the team list and player card, the card beside the
// VS page's opponent list, "promotion", the your-cards page with its scrollers and "sellPage".
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Com.TheFallenGames.OSA.CustomParams;
using FentavelAR.Profile;
using peldaNix;
using peldaNix.SellCards;
using peldaNix.YourCards;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public static partial class Scenes
{
    /// <summary>The server stand-in's formation names (stubs/server/data.json).</summary>
    static readonly string[] formations = { "4-4-2", "4-3-3", "3-5-2" };

    /// <summary>A formation page: ground members, a row and a layout per formation, and its team page.</summary>
    static FormationPage MakeFormationPage(string name)
    {
        var formation = Page(name).AddComponent<FormationPage>();
        var t = formation.transform;
        formation.formationPoses = formations.ToDictionary(f => f, MakeLayout);
        var pitch = Node("Pitch", t).transform;
        // Eleven members match every layout: the keeper plus 4+4+2, 4+3+3 or 3+5+2, each of which
        // sums to 10.
        formation.groundTeamMembers = Enumerable.Range(0, 11).Select(i => Fill(Add<FormationTm>("Member" + i, pitch))).ToList();
        var list = Node("Formations", t).transform;
        formation.formationListRows = formations.Select(f =>
        {
            var row = Fill(Add<FormationListRow>(f, list));
            row.thisFormation = f;
            return row;
        }).ToList();
        formation.currentFormationText = Label("CurrentFormation", t);
        formation.currentPosRoot = Node("CurrentPos", t);
        Set(formation, "setFormationButton", Button("Apply", t, formation.UI_ApplyFormation));
        Button("Close", t, formation.CloseFormation);

        var team = formation.allTeamsObj = Add<AllTeamMembersPage>("AllTeamMembers", t);
        Button("Close", team.transform, team.UI_Close);
        return formation;
    }

    static partial void AddTeam()
    {
        var m = menu;
        // This page is named "Formation" in MainMenu and "FormationPage" in MyClub, and GoToPage
        // calls must use the scene's own name.
        var formation = MakeFormationPage("Formation");
        var team = formation.allTeamsObj;
        var teamList = Add<ShowTeamMembersList>("List", team.transform);
        teamList.itsMyTeam = true;
        teamList.root = Node("Rows", teamList.transform).transform;
        teamList.row = Engine.MakeAsset(() => Fill(Add<CellTMRow>("CellTMRow", null)));
        teamList.showTeamMember = MakePlayerCard(team.transform);

        var vs = menu.vsPage;
        // The VS page exists only if matchmaking was built first; otherwise its links are skipped.
        if (vs != null)
        {
            vs.formation = formation.gameObject;
            if (vs.oTeamList != null)
                vs.oTeamList.showTeamMember = MakePlayerCard(vs.oTeamList.transform.parent);
        }

        menu.promotionManager = Fill(Page("promotion").AddComponent<PromotionManager>());
        Button("Ok", menu.promotionManager.transform, m.UI_Back);

        var cards = Page("YourCards").AddComponent<YourCardPage>();
        var scroller = Add<YourCardMainScroller>("Rows", cards.transform);
        Set(scroller, "_Params", new BaseParamsWithPrefab { Content = Content(scroller), ItemPrefab = Engine.MakeAsset(MakeCardRow) });
        Set(cards, "mainScroller", scroller);
        Fill(cards);
        Button("Back", cards.transform, cards.UI_Back);

        var sell = menu.sellPage = Page("sellPage").AddComponent<SellCardsPanel>();
        Set(sell, "card", MakeCardUi("Card", sell.transform));
        foreach (var viewer in new[] { "nameViewer", "typeViewer", "priceViewer" })
            Set(sell, viewer, Fill(Add<KeyValueTextViewer>(viewer, sell.transform, false)));
        Button("Sell", sell.transform, sell.UI_Sell);
        Button("Back", sell.transform, m.UI_Back);

        var home = menu.homePage.transform;
        Button("Formation", home, () => m.GoToPage("Formation"));
        Button("YourCards", home, () => m.GoToPage("YourCards"));
        // The GameModePage gets a Formation link only when matchmaking has added that page.
        if (pages.TryGetValue("GameModePage", out var modes))
            Button("Formation", modes.transform, () => m.GoToPage("Formation"));
    }

    /// <summary>Fills the unset inspector fields of the usual widget types with blank widgets named after them.</summary>
    static T Fill<T>(T c, Transform parent = null) where T : Component
    {
        // Without a parent, the widgets go under the component's own object.
        parent = parent ?? c.transform;
        foreach (var f in c.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
        {
            // Only null fields that Unity would serialize are filled, meaning public ones or those
            // marked SerializeField; value-type fields box to non-null and are never touched.
            if (f.GetValue(c) != null || !(f.IsPublic || f.IsDefined(typeof(SerializeField), true))) continue;
            var type = f.FieldType;
            // Any other type stays null; GameObjects are added inactive, and GameData is the
            // shared instance.
            object value = type == typeof(TextMeshProUGUI) ? Label(f.Name, parent)
                : type == typeof(Text) ? Text(f.Name, parent)
                : type == typeof(Image) ? Picture(f.Name, parent)
                : type == typeof(Button) ? Add<Button>(f.Name, parent)
                : type == typeof(GameObject) ? Node(f.Name, parent, false)
                : type == typeof(Sprite) ? Blank(f.Name)
                : type == typeof(GameData) ? gameData : (object)null;
            if (value != null) f.SetValue(c, value);
        }
        return c;
    }

    static RectTransform Content(Component scroller) => (RectTransform)Node("Content", scroller.transform).transform;

    /// <summary>A formation's layout prefab: the keeper, then each line of the name spread across.</summary>
    static FormationPos MakeLayout(string formation) => Engine.MakeAsset(() =>
    {
        var layout = Add<FormationPos>(formation, null);
        layout.posiotions = new List<Transform> { Node("GK", layout.transform).transform };
        // The name's numbers are the lines in order: "4-3-3" gives lines of 4, 3 and 3, which
        // makes eleven positions with the keeper.
        var lines = formation.Split('-').Select(int.Parse).ToArray();
        for (int l = 0; l < lines.Length; l++)
            for (int j = 0; j < lines[l]; j++)
            {
                // Names start at P1 because the keeper already holds index 0.
                var p = Node("P" + layout.posiotions.Count, layout.transform).transform;
                // Each line is centred on x 0 with 100 between players and 150 between lines: a
                // line of 4 gives x -150, -50, 50 and 150, and the first line sits at y 150.
                p.localPosition = new Vector3((j - (lines[l] - 1) / 2f) * 100, (l + 1) * 150, 0);
                layout.posiotions.Add(p);
            }
        return layout;
    });

    static ShowTeamMember MakePlayerCard(Transform parent)
    {
        var card = Add<ShowTeamMember>("PlayerCard", parent);
        // The buy button is set before Fill, so Fill keeps it instead of adding a blank Button
        // with no listener.
        Set(card, "buyButton", Button("Buy", card.transform, card.UI_BuyThisItem));
        return Fill(card);
    }

    static TMCardsUi MakeCardUi(string name, Transform parent)
    {
        var card = Add<TMCardsUi>(name, parent);
        card.cardBg = Picture("CardBg", card.transform);
        card.animContainer = (RectTransform)Node("Member", card.transform).transform;
        // cardBg and animContainer are set first so Fill keeps them; the blank widgets go under
        // animContainer, not the card root.
        return Fill(card, card.animContainer);
    }

    /// <summary>Your-cards row prefab: a titled sub scroller of card items (TMCardsUi + Button).</summary>
    static RectTransform MakeCardRow()
    {
        var row = Add<YourCardSubScroller>("CardRow", null);
        var item = MakeCardUi("CardItem", null);
        item.gameObject.AddComponent<Button>();
        Set(row, "_Params", new BaseParamsWithPrefab { Content = Content(row), ItemPrefab = (RectTransform)item.transform });
        return (RectTransform)Fill(row).transform;
    }
}
