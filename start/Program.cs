// The start: sets the stand-ins from the environment, builds the scenes and runs frames in real
// time. Each typed line presses a key for one frame ("Escape", "Space", "K") or calls a public
// method on the active component of a type ("HomePage.OnNewsClick", "MainMenuManager.GoToPage Home").
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Linq;
using System.Threading;
using UnityEngine;

static class Program
{
    static void Main()
    {
        Engine.ServerUrl = Setting("SERVER_URL", "http://127.0.0.1:3002");
        Engine.DataFolder = Setting("DATA_FOLDER", "data");
        Engine.GoogleAccount = Setting("GOOGLE_ACCOUNT", null);
        Engine.Version = Setting("APP_VERSION", "1.0");
        Scenes.Register();
        Engine.LoadFirstScene();
        Console.CancelKeyPress += (_, e) =>
        {
            e.Cancel = true;
            Application.Quit();
        };

        var lines = new ConcurrentQueue<string>();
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
        var parts = line.Split(' ', 2);
        var call = parts[0].Split('.');
        if (call.Length == 1)
        {
            if (Enum.TryParse(line, true, out KeyCode key)) Input.PressKey(key);
            else Console.WriteLine("unknown key: " + line);
            return;
        }
        var type = typeof(MainMenuManager).Assembly.GetTypes().FirstOrDefault(t => t.Name == call[0]);
        var target = type == null ? null : typeof(UnityEngine.Object).GetMethod("FindObjectOfType").MakeGenericMethod(type).Invoke(null, null);
        int argCount = parts.Length - 1;
        var method = type?.GetMethods().FirstOrDefault(m => m.Name == call[1] && m.GetParameters().Count(p => !p.IsOptional) <= argCount && m.GetParameters().Length >= argCount);
        if (target == null || method == null)
        {
            Console.WriteLine("no active " + call[0] + " with a public " + call[1]);
            return;
        }
        var args = method.GetParameters().Select((p, i) => i < argCount ? Convert.ChangeType(parts[1], p.ParameterType) : p.DefaultValue).ToArray();
        try { method.Invoke(target, args); }
        catch (Exception e) { Console.WriteLine(e.GetBaseException()); }
    }
}
