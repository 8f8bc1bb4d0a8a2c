// The start: sets the stand-ins from the environment, builds the scenes and runs frames in real
// time. Each typed line presses a key for one frame ("Escape", "Space", "K"), calls a public
// method on the active component of a type ("HomePage.OnNewsClick", "MainMenuManager.GoToPage Home"),
// or is the player's eyes and hands: screen [NAME], click NAME [N], type NAME TEXT, swipe DX DY,
// pinch D, add NAME [VALUE] (see README).
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Threading;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

static class Program
{
    static void Main()
    {
        // A setting falls back when its variable is unset or empty; GOOGLE_ACCOUNT has no fallback
        // and stays null.
        Engine.ServerUrl = Setting("SERVER_URL", "http://127.0.0.1:3002");
        Engine.DataFolder = Setting("DATA_FOLDER", "data");
        Engine.GoogleAccount = Setting("GOOGLE_ACCOUNT", null);
        Engine.Version = Setting("APP_VERSION", "1.0");
        Scenes.Register();
        Engine.LoadFirstScene();
        // Cancelling keeps the process alive, so Ctrl+C becomes a quit request through
        // Application.Quit.
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            Application.Quit();
        };

        var lines = new ConcurrentQueue<string>();
        // Console.ReadLine blocks, so reading runs on a background thread that does not hold the
        // process open; the queue hands lines to the main loop.
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) lines.Enqueue(line);
        }) { IsBackground = true }.Start();

        var clock = Stopwatch.StartNew();
        double last = 0;
        while (!Engine.QuitRequested)
        {
            while (lines.TryDequeue(out var line)) Command(line.Trim());
            double now = clock.Elapsed.TotalSeconds;
            Engine.Step((float)(now - last));
            // Touches last exactly one frame: swipe and pinch set them, and they are cleared after
            // the step.
            Input.touches = new Touch[0];
            last = now;
            Thread.Sleep(15);
        }
        Engine.Shutdown();
    }

    static string Setting(string name, string fallback)
    {
        string value = Environment.GetEnvironmentVariable(name);
        return string.IsNullOrEmpty(value) ? fallback : value;
    }

    static void Command(string line)
    {
        if (line == "") return;
        // At most two parts: the first word is the command, and the rest keeps its spaces for
        // typed text.
        var parts = line.Split(' ', 2);
        string rest = parts.Length > 1 ? parts[1] : "";
        try
        {
            switch (parts[0])
            {
                case "screen": ShowScreen(rest); return;
                case "click": Click(rest.Split(' ')); return;
                case "type": TypeInto(rest.Split(' ', 2)); return;
                case "swipe":
                    // float.Parse follows the current culture's decimal separator.
                    var d = rest.Split(' ').Select(float.Parse).ToArray();
                    Input.touches = new[] { Finger(300, 300, d[0], d[1]) };
                    return;
                case "pinch":
                    // Each finger moves half the distance: pinch 100 moves them from x 200 and 400
                    // to 150 and 450.
                    float apart = float.Parse(rest) / 2;
                    Input.touches = new[] { Finger(200, 300, -apart, 0), Finger(400, 300, apart, 0) };
                    return;
                case "add":
                    var tool = rest.Split(' ', 2);
                    Console.WriteLine(Scenes.AddTool(tool[0], tool.Length > 1 ? tool[1] : "") == null ? "no tool " + tool[0] : "added " + rest);
                    return;
            }
            Call(line, parts);
        }
        catch (Exception e) { Console.WriteLine(e.GetBaseException()); }
    }

    static void Call(string line, string[] parts)
    {
        var call = parts[0].Split('.');
        if (call.Length == 1)
        {
            if (Enum.TryParse(line, true, out KeyCode key)) Input.PressKey(key);
            else Console.WriteLine("unknown key: " + line);
            return;
        }
        // Searches the game and engine assemblies for a Component type with that short name; the
        // first match wins.
        var type = new[] { typeof(MainMenuManager).Assembly, typeof(Engine).Assembly }.SelectMany(a => a.GetTypes())
            .FirstOrDefault(t => t.Name == call[0] && typeof(Component).IsAssignableFrom(t));
        var target = type == null ? null : typeof(UnityEngine.Object).GetMethod("FindObjectOfType").MakeGenericMethod(type).Invoke(null, null);
        int argCount = parts.Length - 1;
        // argCount is 0 or 1, because the line is split in two at most; an overload fits if it has
        // room for that count and needs no more. The first fitting overload wins.
        var method = type?.GetMethods().FirstOrDefault(m => m.Name == call[1] && m.GetParameters().Count(p => !p.IsOptional) <= argCount && m.GetParameters().Length >= argCount);
        if (target == null || method == null)
        {
            Console.WriteLine("no active " + call[0] + " with a public " + call[1]);
            return;
        }
        // The whole rest of the line is one argument converted to the parameter's type, and
        // omitted parameters take their defaults: "GoToPage Home" passes "Home".
        var args = method.GetParameters().Select((p, i) => i < argCount ? Convert.ChangeType(parts[1], p.ParameterType) : p.DefaultValue).ToArray();
        method.Invoke(target, args);
    }

    // The player's eyes and hands ------------------------------------------------------------------

    /// <summary>The active objects under go (itself first) in scene order, with their depth.</summary>
    static IEnumerable<(GameObject go, int depth)> Shown(GameObject go, int depth = 0)
    {
        // An inactive object hides its whole subtree.
        if (!go.activeSelf) yield break;
        yield return (go, depth);
        for (int i = 0; i < go.transform.childCount; i++)
            foreach (var shown in Shown(go.transform.GetChild(i).gameObject, depth + 1)) yield return shown;
    }

    /// <summary>
    /// ToList takes a snapshot, so a click that changes the tree does not disturb the walk.
    /// </summary>
    static IEnumerable<GameObject> Named(string name) => Engine.Roots().SelectMany(r => Shown(r)).Select(s => s.go).Where(go => go.name == name).ToList();

    static void ShowScreen(string name)
    {
        var tops = name == "" ? Engine.Roots() : Named(name);
        foreach (var (go, depth) in tops.SelectMany(top => Shown(top)))
            Console.WriteLine(new string(' ', depth * 2) + string.Join(" ", go.GetComponents<Component>().Select(Shows).Where(s => s != null).Prepend(go.name)));
        Console.WriteLine("-- end of screen");
    }

    static string Shows(Component c) => c switch
    {
        Transform _ => null,
        TMP_Text t => "\"" + t.text + "\"",
        Text t => "\"" + t.text + "\"",
        TMP_InputField f => "[input \"" + f.text + "\"]",
        Button b => b.interactable ? "[button]" : "[button off]",
        Image i => "<" + (i.sprite == null ? "none" : i.sprite.name) + ">" + (i.fillAmount < 1 ? " fill " + i.fillAmount.ToString("0.##", CultureInfo.InvariantCulture) : ""),
        _ => c.GetType().Name,
    };

    /// <summary>A tap on the N-th active button of the objects named so; else a short mouse click on the object.</summary>
    static void Click(string[] args)
    {
        var named = Named(args[0]);
        int n = args.Length > 1 ? int.Parse(args[1]) : 0;
        // Disabled Button components are skipped; a non-interactable one still counts and is
        // reported as off.
        var buttons = named.SelectMany(go => go.GetComponents<Button>()).Where(b => b.enabled).ToList();
        if (n < buttons.Count)
        {
            if (buttons[n].interactable) buttons[n].onClick.Invoke();
            else Console.WriteLine("the button " + args[0] + " is off");
            return;
        }
        var mouse = named.SelectMany(go => go.GetComponents<MonoBehaviour>()).Where(b => Message(b, "OnMouseDown") != null || Message(b, "OnMouseUp") != null).ToList();
        // When any enabled button exists, the index must land on one; mouse handlers are tried
        // only for names with no enabled buttons.
        if (buttons.Count > 0 || mouse.Count == 0)
        {
            Console.WriteLine("nothing to click named " + args[0] + (args.Length > 1 ? " " + n : ""));
            return;
        }
        // Every OnMouseDown runs before any OnMouseUp, as one press and release.
        foreach (var message in new[] { "OnMouseDown", "OnMouseUp" })
            foreach (var b in mouse) Message(b, message)?.Invoke(b, null);
    }

    static MethodInfo Message(MonoBehaviour b, string name) => b.GetType().GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);

    static void TypeInto(string[] args)
    {
        var field = Named(args[0]).Select(go => go.GetComponent<TMP_InputField>()).FirstOrDefault(f => f != null);
        if (field == null) Console.WriteLine("no input field named " + args[0]);
        else field.text = args.Length > 1 ? args[1] : "";
    }

    /// <summary>A finger moved by (dx, dy) to (x, y) + (dx, dy), for one frame (the loop clears the touches).</summary>
    static Touch Finger(float x, float y, float dx, float dy) =>
        new Touch { phase = TouchPhase.Moved, position = new Vector2(x + dx, y + dy), deltaPosition = new Vector2(dx, dy) };
}
