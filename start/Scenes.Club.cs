// The "MyClub" scene: the club manager and its pages, the orbit camera over three buildings (the
// stadium, the academy and the museum, which has no panel), the header over the shared GameData.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

public static partial class Scenes
{
    static partial void BuildMyClub()
    {
        var cam = Add<Camera>("Main Camera", null).gameObject.AddComponent<MobilemaxCamera>();
        var clubCanvas = Add<Canvas>("Canvas", null);
        canvas = clubCanvas.transform;
        pages = new Dictionary<string, GameObject>();
        var club = Add<MyClubManager>("MyClubManager", null);
        club.uiPages = pages;
        club.cameraController = cam;
        club.popup = MakePopup(canvas);

        var buildings = Node("Buildings", null).transform;
        var stadium = club.stadiumTarget = ClubBuilding("Stadium", buildings, Vector3.zero, 30, 80, "stadiumPage");
        ClubBuilding("Academy", buildings, new Vector3(60, 0, 20), 15, 40, "academyPage");
        ClubBuilding("Museum", buildings, new Vector3(-50, 0, 30), 10, 30, "");
        cam.target = stadium;
        cam.transform.rotation = Quaternion.Euler(35, 0, 0);
        cam.transform.position = stadium.transform.position - cam.transform.forward * 60;

        var home = Page("Home").transform;
        Button("Back", home, club.GoToHomePage);
        club.buildingsTitleAnim = Add<Animation>("BuildingTitle", home);
        club.pagesTitle = Label("Title", club.buildingsTitleAnim.transform);
        club.pageTitleButton = Button("TitleButton", club.buildingsTitleAnim.transform, club.UI_PageTitleButtonClick);
        var soon = Node("CommingSoon", home, false);
        Label("Message", soon.transform).text = "Coming soon";
        Button("Close", soon.transform, () => soon.SetActive(false));
        Set(club, "commingSoonMessage", soon);
        Page("Loading");

        var stadiumPage = Page("stadiumPage").transform;
        Button("Formation", stadiumPage, () => club.GoToPage("FormationPage"));
        Button("Back", stadiumPage, club.UI_Back);
        Button("Back", Page("academyPage").transform, club.UI_Back);
        ClubFormationPage();

        club.gameHeader = club.header = MakeHeader(canvas);
        club.header.gameObject.SetActive(true);

        var drop = Add<DropDownMessage>("DropDownMessage", canvas);
        var dropPanel = Node("Panel", drop.transform, false);
        Set(drop, "panel", dropPanel);
        Set(drop, "messageText", Label("Message", dropPanel.transform));
        Set(drop, "titleText", Label("Title", dropPanel.transform));
        club.profile = MakeProfile(drop);
        club.loginManager = MakeLoginManager();
    }

    static MyClubCameraTarget ClubBuilding(string title, Transform parent, Vector3 position, int min, int max, string panel)
    {
        var target = Add<MyClubCameraTarget>(title, parent);
        target.transform.position = position;
        target.title = title;
        target.minDistance = min;
        target.maxDistance = max;
        target.panelTitle = panel;
        return target;
    }

    /// <summary>The formation page of the stadium: eleven members on the pitch, a row and a layout per formation.</summary>
    static void ClubFormationPage()
    {
        var page = Page("FormationPage").AddComponent<FormationPage>();
        var t = page.transform;
        page.currentFormationText = Label("Formation", t);
        page.currentPosRoot = Node("Layout", t);
        page.allTeamsObj = Add<AllTeamMembersPage>("AllTeamMembers", t);
        Button("Close", page.allTeamsObj.transform, page.allTeamsObj.UI_Close);
        Set(page, "setFormationButton", Button("Apply", t, page.UI_ApplyFormation));
        Button("Close", t, page.CloseFormation);
        page.groundTeamMembers = Enumerable.Range(0, 11).Select(i =>
        {
            var tm = Add<FormationTm>("Member" + i, t);
            tm.button = tm.gameObject.AddComponent<UnityEngine.UI.Button>();
            tm.NameText = Label("Name", tm.transform);
            tm.selectContainer = Node("Selected", tm.transform, false);
            return tm;
        }).ToList();
        string[] formations = { "4-4-2", "4-3-3", "3-5-2" };
        page.formationListRows = formations.Select(f =>
        {
            var row = Add<FormationListRow>(f, t);
            row.thisFormation = f;
            row.formationText = Label("Formation", row.transform);
            row.numberText = Label("Number", row.transform);
            row.button = row.gameObject.AddComponent<UnityEngine.UI.Button>();
            row.selectContainer = Node("Selected", row.transform, false);
            return row;
        }).ToList();
        page.formationPoses = formations.ToDictionary(f => f, f => Engine.MakeAsset(() =>
        {
            var pos = Add<FormationPos>(f, null);
            pos.posiotions = Enumerable.Range(0, 11).Select(i =>
            {
                var slot = Node("Slot" + i, pos.transform).transform;
                slot.localPosition = new Vector3(i % 4 * 100, i / 4 * 150, 0);
                return slot;
            }).ToList();
            return pos;
        }));
    }
}
