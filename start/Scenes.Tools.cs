// The developer tools and widgets that no scene holds, added to the active scene by the start's
// "add NAME [VALUE]" line (and by the tests), with the inspector fields they need as their scene held them.
using System.Linq;
using FentavelAR.Profile;
using UnityEngine;

public static partial class Scenes
{
    /// <summary>Puts the game's script NAME on a new object in the active scene; null for no such script.
    /// VALUE is the inspector value that a tool takes: CheckParentRefrralCodeSocket's refCode.</summary>
    public static MonoBehaviour AddTool(string name, string value = "")
    {
        var type = typeof(Dummy).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(MonoBehaviour).IsAssignableFrom(t));
        if (type == null) return null;
        var go = Node(name, null, false);
        var t = go.transform;
        var tool = (MonoBehaviour)go.AddComponent(type);
        switch (tool)
        {
            case CheckParentRefrralCodeSocket _:
                Set(tool, "refCode", value);
                break;
            case CrashTest _:
                Set(tool, "gameResultPanel", InScenes<GameResultPanel>() ?? MakeResultPanel(t));
                break;
            case SocketTeseter tester:
                Set(tester, "loading", Node("Loading", t, false));
                Set(tester, "gameData", gameData);
                Set(tester, "loginButton", Button("Login", t, tester.UI_login));
                Set(tester, "loginManager", InScenes<LoginManager>());
                Set(tester, "sellLastPlayerButton", Button("SellLastPlayer", t, tester.UI_SellLastPlayer));
                break;
            case TeamMemberViewHolder row:
                Set(row, "numberText", Label("Number", t));
                Set(row, "nameText", Label("Name", t));
                Set(row, "normalColor", Color.white);
                Set(row, "highlightColor", new Color(1, 0.8f, 0));
                Set(row, "disabledColor", new Color(0.5f, 0.5f, 0.5f));
                go.AddComponent<UnityEngine.UI.Button>().onClick.AddListener(row.UI_OnClick);
                break;
            case ReverseSwitch _:
                Set(tool, "target", Node("Target", null));
                break;
        }
        go.SetActive(true);
        return tool;
    }

    /// <summary>The first T in the loaded scenes, inactive ones too.</summary>
    static T InScenes<T>() where T : Component => Engine.Roots().SelectMany(r => r.transform.GetComponentsInChildren<T>(true)).FirstOrDefault();
}
