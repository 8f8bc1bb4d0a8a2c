using System;
using UnityEngine;
using Xunit;

/// <summary>The club scene, entered from Home.</summary>
public class ClubTests
{
    static MyClubManager Enter(Game game)
    {
        Game.Menu.homePage.GoToMyClub();
        // Loading shows at once, before the club scene exists.
        Assert.True(Game.Menu.uiPages["Loading"].activeSelf);
        Assert.True(game.Until(() => MyClubManager.Instance != null));
        // One more frame so the club has started.
        game.Run(Game.Frame);
        return MyClubManager.Instance;
    }

    /// <summary>
    /// Index 1 is the academy and 2 the museum, as the titles below show.
    /// </summary>
    static MyClubCameraTarget Building(MyClubManager club, int index) =>
        club.stadiumTarget.transform.parent.GetComponentsInChildren<MyClubCameraTarget>()[index];

    static void Click(Game game, MyClubCameraTarget target, float hold = 0.2f)
    {
        // A hold of 0.2 s counts as a click, while 0.6 s does not.
        target.OnMouseDown();
        game.Run(hold);
        target.OnMouseUp();
    }

    static void Touch(Game game, float x, float dx, float dy = 0)
    {
        var moved = new Touch { position = new Vector2(x, 0), deltaPosition = new Vector2(dx, dy), phase = TouchPhase.Moved };
        // A single touch is a swipe; two touches are a pinch, with the first at the origin.
        Input.touches = x == 0 ? new[] { moved } : new[] { new Touch(), moved };
        game.Run(Game.Frame);
        Input.touches = new Touch[0];
    }

    static float Distance(MyClubManager club, MyClubCameraTarget target) =>
        Vector3.Distance(club.cameraController.transform.position, target.transform.position);

    [Fact]
    public void ClubFromHomeTitleFormationAndBack()
    {
        using var game = Game.SignedIn();
        var club = Enter(game);
        var profile = Scenes.gameData.myProfile;
        Assert.Same(club.header, club.gameHeader);
        Assert.Equal((profile.teamName, Utility.AbbrevateNumber(profile.coin)), (club.header.nameText.text, club.header.coinText.text));
        var cam = club.cameraController;
        Assert.True(club.uiPages["Home"].activeSelf && cam.target == club.stadiumTarget);
        Assert.Equal((30f, 80f), (cam.minDistance, cam.maxDistance));

        // The title appears between 0.9 s and 1.1 s after entering.
        game.Run(0.9f);
        Assert.Equal("", club.pagesTitle.text);
        game.Run(0.2f);
        Assert.Equal(("Stadium", "MyClubOpenText"), (club.pagesTitle.text, club.buildingsTitleAnim.played[0]));
        Click(game, Building(club, 1));
        Assert.Same(club.stadiumTarget, club.currentTarget);

        club.pageTitleButton.onClick.Invoke();
        var stadiumPage = club.uiPages["stadiumPage"];
        stadiumPage.transform.GetComponentsInChildren<UnityEngine.UI.Button>()[0].onClick.Invoke();
        var formation = club.uiPages["FormationPage"].GetComponent<FormationPage>();
        game.Run(0.6f);
        Assert.Equal(profile.team.formation, formation.currentFormationText.text);
        formation.allTeamsObj.UI_Close();
        formation.CloseFormation();
        // The first CloseFormation after closing the teams list still leaves both open; it takes a
        // second call.
        Assert.True(formation.allTeamsObj.gameObject.activeSelf && formation.gameObject.activeSelf);
        formation.CloseFormation();
        Assert.True(stadiumPage.activeSelf && !formation.gameObject.activeSelf);

        club.GoToHomePage();
        Assert.True(club.uiPages["Loading"].activeSelf);
        Assert.True(game.Until(() => Game.Menu != null && Game.Menu.uiPages["Home"].activeSelf));
    }

    [Fact]
    public void BuildingClicksSwipeAndPinch()
    {
        using var game = Game.SignedIn();
        var club = Enter(game);
        var cam = club.cameraController;
        MyClubCameraTarget stadium = club.stadiumTarget, academy = Building(club, 1);
        game.Run(1.6f);

        // A huge upward swipe clamps the pitch at 80 degrees, while dx 300 turns the heading by
        // about 3 degrees.
        Touch(game, 0, 300, -20000);
        game.Run(3);
        var forward = cam.transform.forward;
        Assert.InRange(Math.Asin(-forward.y) * 180 / Math.PI, 79, 80.01);
        Assert.InRange(Math.Atan2(forward.x, forward.z) * 180 / Math.PI, 2.9, 3.1);

        Click(game, academy, 0.6f);
        Assert.Same(stadium, club.currentTarget);
        Click(game, academy);
        Assert.Equal((academy, 15f, 40f), (club.currentTarget, cam.minDistance, cam.maxDistance));
        Assert.Contains("MyClubCloseText", club.buildingsTitleAnim.played);
        game.Run(Game.Frame);
        // Right after the click the camera is still far away; it reaches the academy's 40 over 1.5
        // s.
        Assert.True(Distance(club, academy) > 50);
        game.Run(1.5f);
        Assert.Equal("Academy", club.pagesTitle.text);
        Assert.InRange(Distance(club, academy), 39.5, 40.5);

        // Three pinches zoom in to the academy's minimum of 15.
        for (int i = 0; i < 3; i++) Touch(game, 1000, 500);
        game.Run(2);
        Assert.InRange(Distance(club, academy), 14.5, 15.5);
        club.pageTitleButton.onClick.Invoke();
        Assert.True(club.uiPages["academyPage"].activeSelf);
        club.UI_Back();

        // A wide pinch out returns to the stadium and its 30 to 80 range.
        Touch(game, 3000, -2000);
        game.Run(0.2f);
        Assert.Equal((stadium, 30f, 80f), (club.currentTarget, cam.minDistance, cam.maxDistance));

        game.Run(1.6f);
        Click(game, Building(club, 2));
        game.Run(1.6f);
        Assert.Equal("Museum", club.pagesTitle.text);
        var soon = ToolsTests.Get<GameObject>(club, "commingSoonMessage");
        Assert.False(soon.activeSelf);
        club.pageTitleButton.onClick.Invoke();
        // The museum has no page: the coming-soon message shows and Home stays.
        Assert.True(soon.activeSelf && club.uiPages["Home"].activeSelf);
    }
}
