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
        // canvas and pages are shared builder state and are replaced here, so MyClub's pages go
        // into a set of their own.
        canvas = clubCanvas.transform;
        pages = new Dictionary<string, GameObject>();
        var club = Add<MyClubManager>("MyClubManager", null);
        club.uiPages = pages;
        club.cameraController = cam;
        club.popup = MakePopup(canvas);

        var buildings = Node("Buildings", null).transform;
        // Each building gets its own min and max distance: stadium 30 to 80, academy 15 to 40,
        // museum 10 to 30.
        var stadium = club.stadiumTarget = ClubBuilding("Stadium", buildings, Vector3.zero, 30, 80, "stadiumPage");
        ClubBuilding("Academy", buildings, new Vector3(60, 0, 20), 15, 40, "academyPage");
        // The museum has no panel, so its panelTitle is empty.
        ClubBuilding("Museum", buildings, new Vector3(-50, 0, 30), 10, 30, "");
        cam.target = stadium;
        cam.transform.rotation = Quaternion.Euler(35, 0, 0);
        // This places the camera 60 units back along its 35-degree downward view, inside the
        // stadium's 30 to 80 range.
        cam.transform.position = stadium.transform.position - cam.transform.forward * 60;

        var home = Page("Home").transform;
        Button("Back", home, club.GoToHomePage);
        club.buildingsTitleAnim = Add<Animation>("BuildingTitle", home);
        club.pagesTitle = Label("Title", club.buildingsTitleAnim.transform);
        club.pageTitleButton = Button("TitleButton", club.buildingsTitleAnim.transform, club.UI_PageTitleButtonClick);
        // Starts inactive, and Close only hides it again.
        var soon = Node("CommingSoon", home, false);
        Label("Message", soon.transform).text = "Coming soon";
        Button("Close", soon.transform, () => soon.SetActive(false));
        Set(club, "commingSoonMessage", soon);
        Page("Loading");

        var stadiumPage = Page("stadiumPage").transform;
        Button("Formation", stadiumPage, () => club.GoToPage("FormationPage"));
        Button("Back", stadiumPage, club.UI_Back);
        Button("Back", Page("academyPage").transform, club.UI_Back);
        MakeFormationPage("FormationPage");

        // One header object serves as both gameHeader and header.
        club.gameHeader = club.header = MakeHeader(canvas);
        club.profile = MakeProfile(MakeDropDown());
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
}
