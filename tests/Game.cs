// Test helper: starts the server stand-in on a free port and the game through the start's scenes,
// and steps frames (game time runs faster than real time) until a condition holds.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using UnityEngine;
using Xunit;
using Debug = UnityEngine.Debug;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class Game : IDisposable
{
    /// <summary>
    /// One step of game time; Run rounds up to whole steps, so Run(0.3f) is about 6 steps.
    /// </summary>
    public const float Frame = 0.05f;
    public readonly string Url;
    public string DataFolder;
    readonly int port;
    Process server;
    public readonly List<string> Log = new List<string>();

    public Game(string dataFolder = null, string google = null, Dictionary<string, string> serverSettings = null, bool start = true)
    {
        port = FreePort();
        Url = "http://127.0.0.1:" + port;
        server = StartServer(port, serverSettings);
        DataFolder = dataFolder ?? Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Engine.Reset();
        Engine.ServerUrl = Url;
        Engine.DataFolder = DataFolder;
        Engine.GoogleAccount = google;
        Engine.Version = "1.0";
        // Debug.logged is static, so Dispose must unsubscribe.
        Debug.logged += OnLog;
        Scenes.Register();
        if (start) Engine.LoadFirstScene();
    }

    void OnLog(string kind, string text) { lock (Log) Log.Add(text); }
    public bool Logged(string text) { lock (Log) return Log.Any(l => l.Contains(text)); }

    static int FreePort()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        int port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    static Process StartServer(int port, Dictionary<string, string> settings)
    {
        var dir = AppContext.BaseDirectory;
        while (!Directory.Exists(Path.Combine(dir, "stubs", "server"))) dir = Path.GetDirectoryName(dir);
        var info = new ProcessStartInfo("node", "server.js") { WorkingDirectory = Path.Combine(dir, "stubs", "server"), RedirectStandardOutput = true };
        info.Environment["PORT"] = port.ToString();
        foreach (var s in settings ?? new Dictionary<string, string>()) info.Environment[s.Key] = s.Value;
        var process = Process.Start(info);
        string line;
        // The game must not start before the server accepts connections.
        while ((line = process.StandardOutput.ReadLine()) != null && !line.StartsWith("listening on")) { }
        // Keeps draining the redirected output so the server never blocks on a full pipe.
        System.Threading.Tasks.Task.Run(() => process.StandardOutput.ReadToEnd());
        return process;
    }

    /// <summary>Steps frames until the condition holds; false after the real-time limit.</summary>
    public bool Until(Func<bool> condition, float realSeconds = 20)
    {
        var clock = Stopwatch.StartNew();
        while (clock.Elapsed.TotalSeconds < realSeconds)
        {
            if (condition()) return true;
            Engine.Step(Frame);
            // Game time runs ahead of real time; the short sleep gives socket replies time to
            // arrive.
            System.Threading.Thread.Sleep(2);
        }
        // One last check after the time limit.
        return condition();
    }

    /// <summary>Runs the given game time.</summary>
    public void Run(float gameSeconds)
    {
        for (float t = 0; t < gameSeconds; t += Frame) Engine.Step(Frame);
    }

    /// <summary>A new launch of the game: prefs saved as on quit, scenes rebuilt, scene 0 loaded.</summary>
    public void Restart(string dataFolder = null)
    {
        PlayerPrefs.Save();
        Engine.Reset();
        Engine.DataFolder = DataFolder = dataFolder ?? DataFolder;
        Scenes.Register();
        Engine.LoadFirstScene();
    }

    public void StopServer() => server.Kill();
    public void StartServer(Dictionary<string, string> settings = null) => server = StartServer(port, settings);

    public static T Find<T>() where T : UnityEngine.Object => UnityEngine.Object.FindObjectOfType<T>();
    public static MainMenuManager Menu => MainMenuManager.Instance;

    /// <summary>Starts and waits for the guest sign-in that ends on Home.</summary>
    public static Game SignedIn(string dataFolder = null, string google = null, Dictionary<string, string> serverSettings = null)
    {
        var game = new Game(dataFolder, google, serverSettings);
        Assert.True(game.Until(() => Menu != null && Menu.uiPages["Home"].activeSelf && Menu.gameData.myProfile != null), "no sign-in");
        return game;
    }

    public void Dispose()
    {
        Debug.logged -= OnLog;
        Engine.Reset();
        // StopServer may already have killed it.
        try { server.Kill(); } catch (InvalidOperationException) { }
        server.Dispose();
    }
}

/// <summary>Another player (a plain socket.io client): signs in (new or as the id given) and keeps what arrives.</summary>
public sealed class Bot : IDisposable
{
    readonly SocketIOClient.SocketIO socket;
    readonly List<(string name, JObject data)> events = new();
    public readonly JObject Profile;

    public Bot(string url, string id = "")
    {
        socket = new(url, new() { Transport = SocketIOClient.Transport.TransportProtocol.WebSocket, Reconnection = false });
        // Arrives on socket threads, hence the lock.
        socket.OnAny((name, r) => { lock (events) events.Add((name, JObject.Parse(r.GetValue(0).GetRawText()))); });
        Task.Run(socket.ConnectAsync).Wait();
        // ConnectAsync can return before connecting.
        for (int i = 0; i < 500 && !socket.Connected; i++) Thread.Sleep(10);
        // An empty id signs in as a new guest.
        Emit("signInPlayer", new { deviceId = "bot", id });
        Profile = (JObject)Wait("signInResponse")["results"];
    }

    public void Emit(string ev, object data) => Task.Run(() => socket.EmitAsync(ev, JsonConvert.SerializeObject(data))).Wait();
    public JObject[] All(string name) { lock (events) return events.Where(e => e.name == name).Select(e => e.data).ToArray(); }
    public JObject Wait(string name, int count = 1)
    {
        // Waits at most 5 s (500 × 10 ms); if too few events came, the index below throws.
        for (int i = 0; i < 500 && All(name).Length < count; i++) Thread.Sleep(10);
        return All(name)[count - 1];
    }
    public void Dispose() => Task.Run(socket.DisconnectAsync).Wait();
}
