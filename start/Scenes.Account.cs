// MainMenu's account part: the leaderboard page (reached from Home) with its row prefab and own row.
// Profile, LoginManager, DailyCoinPage and the header's profile button are in Scenes.cs.
using UnityEngine;

public static partial class Scenes
{
    static partial void AddAccount()
    {
        var m = menu;
        Button("Leaderboard", m.homePage.transform, () => m.GoToPage("Leaderboard"));

        // The own row stands first; the rows of the board follow it.
        var board = Page("Leaderboard").AddComponent<LeaderBoardPage>();
        var content = Node("Content", board.transform).transform;
        Set(board, "contentsTransform", content);
        Set(board, "myRow", BoardRow("MyRow", content));
        Set(board, "prefab", Engine.MakeAsset(() => BoardRow("LeaderBoardRaw", null)));
        Button("Back", board.transform, m.UI_Back);
    }

    static LeaderBoardRaw BoardRow(string name, Transform parent)
    {
        var row = Add<LeaderBoardRaw>(name, parent);
        foreach (var viewer in new[] { "nameViewer", "mainPointViewer", "divPointViewer", "countryPointViewer", "cityPointViewer" })
        {
            var item = Add<LeaderBoardItem>(viewer, row.transform);
            Set(item, "mainTextHolder", Text("Main", item.transform));
            Set(item, "subTextHolder", Text("Sub", item.transform));
            Set(row, viewer, item);
        }
        return row;
    }
}
