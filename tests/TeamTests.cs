using System.Linq;
using FentavelAR.Profile;
using peldaNix.SellCards;
using peldaNix.YourCards;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>Formation, team list and player card, buying, your cards and selling, from Home.</summary>
public class TeamTests
{
    static ProfileM Profile => Game.Menu.gameData.myProfile;
    static Popup Popup => Game.Menu.popup;
    /// <summary>
    /// Includes inactive children, since many panels start hidden.
    /// </summary>
    static T Named<T>(Component parent, string name) where T : Component => parent.GetComponentsInChildren<T>(true).First(b => b.name == name);
    static Button ButtonIn(Component parent, string name) => Named<Button>(parent, name);
    static void Click(Component parent, string name) => ButtonIn(parent, name).onClick.Invoke();
    static bool Shown(string page) => Game.Menu.uiPages[page].activeSelf;

    static FormationPage OpenFormation(Game game)
    {
        Click(Game.Menu.homePage, "Formation");
        game.Run(0.1f);
        return Game.Find<FormationPage>();
    }

    [Fact]
    public void FormationShowsTheTeamPreviewsAndApplies()
    {
        using var game = Game.SignedIn();
        var page = OpenFormation(game);
        Assert.True(page.allTeamsObj.gameObject.activeSelf);
        // The team preview opens first; closing it animates for about half a second.
        Click(page.allTeamsObj, "Close");
        game.Run(0.6f);
        var first = page.currentPos;
        Assert.Equal("4-4-2", page.currentFormationText.text);
        for (int i = 0; i < 11; i++)
            Assert.Equal(first.posiotions[i].position, page.groundTeamMembers[i].transform.position);
        Assert.Equal("Mehdi Rezaei", page.groundTeamMembers[0].NameText.text);
        var rows = page.formationListRows;
        Assert.Equal(new[] { "1", "2", "3" }, rows.Select(r => r.numberText.text));
        // The first row is 4-4-2, the team's formation, so it starts selected.
        Assert.Equal(new[] { true, false, false }, rows.Select(r => r.selectContainer.activeSelf));
        var apply = ButtonIn(page, "Apply");
        // Apply stays off until a formation other than the applied one is chosen.
        Assert.False(apply.interactable);

        rows[1].button.onClick.Invoke();
        Assert.Equal("4-3-3", page.currentFormationText.text);
        Assert.Equal(new[] { false, true, false }, rows.Select(r => r.selectContainer.activeSelf));
        Assert.True(apply.interactable);
        game.Run(0.6f);
        // Unity objects compare false once destroyed; the old position set is destroyed when the
        // formation changes.
        Assert.False(first);
        Assert.Equal(page.currentPos.posiotions[10].position, page.groundTeamMembers[10].transform.position);
        Assert.NotEqual(first.posiotions[10].position, page.currentPos.posiotions[10].position);

        // Selecting a second player on the field clears the first.
        page.groundTeamMembers[3].button.onClick.Invoke();
        page.groundTeamMembers[5].button.onClick.Invoke();
        Assert.Equal(5, page.groundTeamMembers.FindIndex(m => m.selectContainer.activeSelf));
        Assert.Single(page.groundTeamMembers, m => m.selectContainer.activeSelf);

        apply.onClick.Invoke();
        // Apply is off while the request runs and after it succeeds; the team preview opens again.
        Assert.False(apply.interactable);
        Assert.True(game.Until(() => Profile.team.formation == "4-3-3"));
        Assert.True(page.allTeamsObj.gameObject.activeSelf);
        Assert.False(apply.interactable);
    }

    [Fact]
    public void RefusedFormationKeepsApplyAndCloseFirstShowsTheTeam()
    {
        using var game = Game.SignedIn();
        var page = OpenFormation(game);
        page.allTeamsObj.UI_Close();
        var row = page.formationListRows[2];
        // An unknown formation name with borrowed positions is refused by the server, so Apply
        // stays on and the formation stays 4-4-2.
        row.thisFormation = "5-4-1";
        page.formationPoses["5-4-1"] = page.formationPoses["3-5-2"];
        row.button.onClick.Invoke();
        ButtonIn(page, "Apply").onClick.Invoke();
        Assert.True(game.Until(() => Popup.gameObject.activeSelf));
        Assert.Equal("formation did not changed , please try again", Popup.titleText.text);
        Assert.True(ButtonIn(page, "Apply").interactable);
        Assert.Equal("4-4-2", Profile.team.formation);
        Popup.okButton.onClick.Invoke();

        // The first Close opens the team preview; the second leaves the page and requests the mode
        // page.
        Click(page, "Close");
        Assert.True(page.allTeamsObj.gameObject.activeSelf);
        Assert.True(Shown("Formation"));
        Click(page, "Close");
        Assert.False(Shown("Formation"));
        Assert.True(game.Logged("requested to open page: GameModePage"));
    }

    [Fact]
    public void TeamListShowsMembersInOrderAndTheFirstOnTheCard()
    {
        using var game = Game.SignedIn();
        OpenFormation(game);
        var list = Game.Find<ShowTeamMembersList>();
        var names = Profile.team.members.Select(c => Profile.team.membersData[c].teamMemberData.mainStaticParams).Select(p => p[0] + " " + p[1]);
        Assert.Equal(names, list.rows.Select(r => r.NameText.text));
        // Rows are numbered 1 to 13 in team order, with only the first selected.
        Assert.Equal(Enumerable.Range(1, 13).Select(i => i.ToString()), list.rows.Select(r => r.numberText.text));
        Assert.Equal(new[] { 0 }, Enumerable.Range(0, 13).Where(i => list.rows[i].selectContainer.activeSelf));
        var card = list.showTeamMember;
        Assert.Equal(("Mehdi Rezaei", "72", "GK", "Right"), (card.fullName.text, card.totalScore.text, card.position.text, card.foot.text));
        Assert.Equal(new[] { "76", "76", "78", "70", "77", "72" }, new[] { card.pac, card.dri, card.sho, card.def, card.pas, card.phy }.Select(t => t.text));
        // The first member is a goalkeeper, so the goalkeeper stats show instead of the field
        // player stats.
        Assert.True(card.gkStaticsContainer.activeSelf && card.gkStaticsContainer2.activeSelf);
        Assert.False(card.normalMemeberStaticsContainer.activeSelf);
        Assert.Equal("900", Named<TMPro.TextMeshProUGUI>(card, "priceText").text);
        Assert.Same(Game.Menu.gameData.cards["NORMAL"], Named<Image>(card, "bacgroundContainer").sprite);
        Assert.True(ButtonIn(card, "Buy").interactable);
    }

    [Fact]
    public void CardAddsOwnStatsPicksBackgroundAndGatesBuyOnCoins()
    {
        using var game = Game.SignedIn();
        OpenFormation(game);
        var list = Game.Find<ShowTeamMembersList>();
        var card = list.showTeamMember;
        var background = Named<Image>(card, "bacgroundContainer");
        var gold = list.rows[7];
        // The card shows default plus own stats: a default first stat of 5 makes both pace texts
        // 81.
        gold.model.defaultPlayersStats.staticParams[0] = 5;
        gold.button.onClick.Invoke();
        Assert.Equal(new[] { false, true }, new[] { card.gkStaticsContainer, card.normalMemeberStaticsContainer }.Select(c => c.activeSelf));
        Assert.Equal(("81", "81"), (card.pac.text, card.pace.text));
        Assert.Same(Game.Menu.gameData.cards["GOLD"], background.sprite);
        Assert.True(ButtonIn(card, "Buy").interactable);

        // This row's card type picks the "100" background, and Buy is off at the starting coins.
        list.rows[10].button.onClick.Invoke();
        Assert.Same(Game.Menu.gameData.cards["100"], background.sprite);
        Assert.False(ButtonIn(card, "Buy").interactable);

        // A type without its own background falls back to NORMAL; 2999 coins is one short of the
        // 3000 price, so Buy is off.
        gold.model.teamMemberData.mainStaticParams[3] = "Bronze";
        Profile.coin = 2999;
        gold.button.onClick.Invoke();
        Assert.Same(Game.Menu.gameData.cards["NORMAL"], background.sprite);
        Assert.False(ButtonIn(card, "Buy").interactable);
        // Only the last clicked row stays selected.
        Assert.Equal(new[] { 7 }, Enumerable.Range(0, 13).Where(i => list.rows[i].selectContainer.activeSelf));
    }

    [Fact]
    public void BuyingAPlayerAddsItAndShowsThePromotion()
    {
        using var game = Game.SignedIn();
        OpenFormation(game);
        // Back from the club, the card of the first visit must not answer the purchase.
        Game.Menu.homePage.GoToMyClub();
        Assert.True(game.Until(() => MyClubManager.Instance != null));
        MyClubManager.Instance.GoToHomePage();
        Assert.True(game.Until(() => Game.Menu != null && Shown("Home")));
        OpenFormation(game);
        var list = Game.Find<ShowTeamMembersList>();
        list.rows[7].button.onClick.Invoke();
        Click(list.showTeamMember, "Buy");
        Assert.Equal("Are you sure to buy this player?", Popup.titleText.text);
        Popup.yesButton.onClick.Invoke();
        Assert.True(game.Until(() => Shown("promotion")));
        // 5000 starting coins less the 3000 price leaves 2000, shown as 2K.
        Assert.Equal(2000UL, Profile.coin);
        string code = Profile.team.members.Last();
        Assert.StartsWith("DVG", code);
        Assert.Same(list.rows[7].model, Profile.team.membersData[code]);
        Assert.Equal("Davood Ghasemi", Named<TMPro.TextMeshProUGUI>(Game.Menu.promotionManager, "nameText").text);
        Assert.True(game.Until(() => Game.Menu.header.coinText.text == "2K"));
    }

    [Fact]
    public void BuyingRefusalsAndCancel()
    {
        using var game = Game.SignedIn();
        OpenFormation(game);
        var list = Game.Find<ShowTeamMembersList>();
        var buy = ButtonIn(list.showTeamMember, "Buy");
        list.rows[7].button.onClick.Invoke();
        // Buy is off while the confirmation is open and comes back on cancel.
        buy.onClick.Invoke();
        Assert.False(buy.interactable);
        Popup.cancelButton.onClick.Invoke();
        Assert.True(buy.interactable);

        // Too few coins is refused on the client with a one-button popup, before any request.
        Profile.coin = 100;
        buy.onClick.Invoke();
        Assert.Equal("you dont have enough money to buy this", Popup.titleText.text);
        Assert.True(Popup.oneColumRoot.activeSelf);
        Popup.okButton.onClick.Invoke();

        // Plenty of coins passes the client check, but the server refuses; Buy comes back on and
        // the team keeps its 13 members.
        Profile.coin = 100000;
        list.rows[10].button.onClick.Invoke();
        buy.onClick.Invoke();
        Popup.yesButton.onClick.Invoke();
        Assert.False(buy.interactable);
        Assert.True(game.Until(() => Popup.gameObject.activeSelf));
        Assert.Equal("not enough coins", Popup.titleText.text);
        Assert.True(buy.interactable);
        Assert.False(Shown("promotion"));
        Assert.Equal(13, Profile.team.membersData.Count);
    }

    static Text ValueText => Named<Text>(Game.Menu.uiPages["YourCards"].transform, "allValueText");
    static YourCardSubScroller[] Rows(Game game)
    {
        // The value first reads 14K, then 14.8K once the list has loaded; the failure message
        // carries the text last seen.
        Assert.True(game.Until(() => ValueText.text == "14.8K Fentavel Coin" && !Game.Menu.loadingPage.activeSelf), ValueText.text);
        game.Run(0.1f);
        return Game.Find<YourCardMainScroller>().GetComponentsInChildren<YourCardSubScroller>();
    }

    static string Title(Component row) => row.GetComponentsInChildren<Text>()[0].text;

    [Fact]
    public void YourCardsShowsValueRowsAndOpensSellPage()
    {
        using var game = Game.SignedIn();
        Click(Game.Menu.homePage, "YourCards");
        // Before the list arrives the value is rounded down to 14K.
        Assert.Equal("14K Fentavel Coin", ValueText.text);
        var rows = Rows(game);
        Assert.Equal(new[] { "Gold", "Diamond", "Coach", "Doctor" }, rows.Select(Title));
        Assert.All(rows, r => Assert.Single(r.GetComponentsInChildren<TMCardsUi>()));
        Assert.Equal("Sadeghi", rows[1].GetComponentsInChildren<TMCardsUi>()[0].lastName.text);
        rows[1].GetComponentsInChildren<Button>()[0].onClick.Invoke();
        Assert.True(Shown("sellPage"));
        var values = Game.Menu.sellPage.GetComponentsInChildren<Text>().Select(t => t.text).ToArray();
        Assert.Equal(new[] { "Name", "Parsa Sadeghi", "Type", "100", "Price", "6000" }, values);
    }

    [Fact]
    public void YourCardsRetriesAFailedListAndShowsTheEmptyPopup()
    {
        using var game = Game.SignedIn();
        string id = Profile._id;
        // A wrong id makes the list request fail and offers a retry; the id is restored before yes
        // so the retry succeeds.
        Profile._id = "nobody";
        Click(Game.Menu.homePage, "YourCards");
        Assert.True(game.Until(() => Popup.gameObject.activeSelf));
        Assert.Equal("problem getting list, try again?", Popup.titleText.text);
        Profile._id = id;
        Popup.yesButton.onClick.Invoke();
        Rows(game);

        Game.Menu.GoToPage("Home");
        // With no staff cards and no bought members the list is empty, and the value is just the
        // 5000 coins.
        Profile.ownedManagementCards = new string[0];
        foreach (var code in Profile.team.members.Where(c => c.StartsWith("DVG") || c.StartsWith("PRS")))
            Profile.team.membersData.Remove(code);
        Click(Game.Menu.homePage, "YourCards");
        Assert.True(Named<Transform>(Game.Menu.uiPages["YourCards"].transform, "noItemPopup").gameObject.activeSelf);
        Assert.Null(Game.Find<YourCardMainScroller>());
        Assert.Equal("5K Fentavel Coin", ValueText.text);
        Assert.False(Game.Menu.loadingPage.activeSelf);
    }

    [Fact]
    public void SellingPlayersAndStaffUpdatesCoinsAndShowsRefusals()
    {
        using var game = Game.SignedIn();
        Click(Game.Menu.homePage, "YourCards");
        var rows = Rows(game);
        // Member 10 is the card shown in row 1.
        string prs = Profile.team.members[10];
        rows[1].GetComponentsInChildren<Button>()[0].onClick.Invoke();
        game.Run(0.1f);
        Click(Game.Menu.sellPage, "Sell");
        Assert.True(game.Until(() => Shown("YourCards")));
        // Selling the 6000 card takes the coins from 5000 to 11000.
        Assert.Equal(11000UL, Profile.coin);
        Assert.DoesNotContain(prs, Profile.team.members);
        Assert.False(Profile.team.membersData.ContainsKey(prs));
        Assert.True(game.Until(() => Game.Menu.header.coinText.text == "11K"));

        rows = Rows(game);
        Assert.Equal(new[] { "Gold", "Coach", "Doctor" }, rows.Select(Title));
        rows[1].GetComponentsInChildren<Button>()[0].onClick.Invoke();
        Assert.Equal("Coach", Game.Menu.sellPage.GetComponentsInChildren<Text>()[1].text);
        Click(Game.Menu.sellPage, "Sell");
        // Selling the coach card adds 500 and leaves a single staff card.
        Assert.True(game.Until(() => Profile.coin == 11500UL && Shown("YourCards")));
        Assert.Single(Profile.ownedManagementCards);

        // Selling the same card again is refused by the server, and the coins stay at 11500.
        Game.Menu.sellPage.UI_Sell();
        Assert.True(game.Until(() => Popup.gameObject.activeSelf));
        Assert.Equal("you do not own this card", Popup.titleText.text);
        Assert.Equal(11500UL, Profile.coin);
        Assert.False(Game.Menu.loadingPage.activeSelf);
    }
}
