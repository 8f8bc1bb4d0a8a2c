// Stand-in for Unity's runtime services: Time (game time), Input (set by the host), Debug (console),
// Application, PlayerPrefs and the device id (kept in the data folder), Screen, JsonUtility (Unity's
// field rules over Newtonsoft.Json), and the plain components Camera, Canvas, Animation, Animator,
// AudioSource with their assets (no rendering or sound: they remember what was played).
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static float timeScale { get; set; } = 1;
        internal static void Advance(float realDelta) { deltaTime = realDelta * timeScale; time += deltaTime; }
        internal static void Reset() { deltaTime = time = 0; timeScale = 1; }
    }

    public enum KeyCode
    {
        None, Space, Escape, Return, Backspace, Tab, UpArrow, DownArrow, LeftArrow, RightArrow,
        A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9
    }
    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public struct Touch
    {
        public Vector2 position, deltaPosition;
        public TouchPhase phase;
    }

    /// <summary>The host presses keys (down and up within one frame), holds mouse buttons and sets touches.</summary>
    public static class Input
    {
        static readonly HashSet<KeyCode> pressed = new HashSet<KeyCode>(), thisFrame = new HashSet<KeyCode>();
        static readonly HashSet<int> held = new HashSet<int>(), heldBefore = new HashSet<int>();
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;

        public static void PressKey(KeyCode key) { lock (pressed) pressed.Add(key); }
        public static void SetMouseButton(int button, bool down) { if (down) held.Add(button); else held.Remove(button); }
        /// <summary>
        /// GetKeyUp is true on the same frame as GetKeyDown, since a host press is down and up
        /// within one frame; Unity reports it only on the frame the key is released.
        /// </summary>
        public static bool GetKeyUp(KeyCode key) => thisFrame.Contains(key);
        public static bool GetKeyDown(KeyCode key) => thisFrame.Contains(key);
        public static int touchCount => touches.Length;
        public static Touch GetTouch(int index) => touches[index];
        public static bool GetMouseButton(int button) => held.Contains(button);
        public static bool GetMouseButtonDown(int button) => held.Contains(button) && !heldBefore.Contains(button);

        internal static void NextFrame()
        {
            thisFrame.Clear();
            lock (pressed) { thisFrame.UnionWith(pressed); pressed.Clear(); }
            heldBefore.Clear();
            heldBefore.UnionWith(held);
        }
        internal static void Reset()
        {
            lock (pressed) pressed.Clear();
            thisFrame.Clear();
            held.Clear();
            touches = new Touch[0];
        }
    }

    public static class Debug
    {
        /// <summary>Every line logged, with its kind ("Log", "Warning", "Error", "Exception").</summary>
        public static event Action<string, string> logged;
        public static void Log(object message) => Write("Log", message);
        public static void LogWarning(object message) => Write("Warning", message);
        public static void LogError(object message) => Write("Error", message);
        public static void LogException(Exception exception) => Write("Exception", exception);
        static void Write(string kind, object message)
        {
            string text = message?.ToString() ?? "Null";
            Console.WriteLine(kind == "Log" ? text : kind + ": " + text);
            logged?.Invoke(kind, text);
        }
    }

    public enum RuntimePlatform { LinuxPlayer, Android, IPhonePlayer, WindowsPlayer }

    public static class Application
    {
        public static string version => Engine.Version;
        public static RuntimePlatform platform => RuntimePlatform.LinuxPlayer;
        public static string dataPath => Engine.DataFolder;
        /// <summary>Ends the host's frame loop.</summary>
        public static void Quit() => Engine.QuitRequested = true;
        /// <summary>
        /// Only logs the URL, unlike Unity, which opens it in the browser.
        /// </summary>
        public static void OpenURL(string url) => Debug.Log("OpenURL: " + url);
    }

    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string FilePath => Path.Combine(Engine.DataFolder, "playerprefs.json");
        static Dictionary<string, string> Values => values ??= File.Exists(FilePath)
            ? JsonConvert.DeserializeObject<Dictionary<string, string>>(File.ReadAllText(FilePath))
            : new Dictionary<string, string>();

        public static void SetString(string key, string value) => Values[key] = value;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out var v) ? v : defaultValue;
        public static void Save()
        {
            Directory.CreateDirectory(Engine.DataFolder);
            File.WriteAllText(FilePath, JsonConvert.SerializeObject(Values));
        }
        /// <summary>Forgets unsaved values and reads the data folder again.</summary>
        internal static void Reload() => values = null;
    }

    public static class SystemInfo
    {
        /// <summary>Made once per data folder.</summary>
        public static string deviceUniqueIdentifier
        {
            get
            {
                string path = Path.Combine(Engine.DataFolder, "device-id");
                if (!File.Exists(path))
                {
                    Directory.CreateDirectory(Engine.DataFolder);
                    File.WriteAllText(path, Guid.NewGuid().ToString("N"));
                }
                return File.ReadAllText(path).Trim();
            }
        }
    }

    public static class SleepTimeout
    {
        public const int NeverSleep = -1;
        public const int SystemSetting = -2;
    }
    public static class Screen
    {
        public static int sleepTimeout { get; set; } = SleepTimeout.SystemSetting;
    }

    /// <summary>Unity's rules: public and [SerializeField] fields only; no properties, no dictionaries.</summary>
    public static class JsonUtility
    {
        static readonly JsonSerializerSettings settings = new JsonSerializerSettings { ContractResolver = new FieldsOnly() };
        public static string ToJson(object obj, bool prettyPrint = false) => JsonConvert.SerializeObject(obj, prettyPrint ? Formatting.Indented : Formatting.None, settings);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json, settings);

        class FieldsOnly : DefaultContractResolver
        {
            protected override List<MemberInfo> GetSerializableMembers(Type type) => type
                .GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .Where(f => !f.IsDefined(typeof(NonSerializedAttribute)) && (f.IsPublic || f.IsDefined(typeof(SerializeField)))
                    && !typeof(IDictionary).IsAssignableFrom(f.FieldType) && !typeof(Object).IsAssignableFrom(f.FieldType)
                    && !typeof(Delegate).IsAssignableFrom(f.FieldType))
                .Cast<MemberInfo>().ToList();
            protected override JsonProperty CreateProperty(MemberInfo member, MemberSerialization memberSerialization)
            {
                var p = base.CreateProperty(member, memberSerialization);
                p.Readable = p.Writable = true;
                return p;
            }
        }
    }

    public class Camera : Behaviour
    {
        /// <summary>
        /// Any Camera in the scene, unlike Unity, which returns the first enabled camera tagged
        /// MainCamera.
        /// </summary>
        public static Camera main => Object.FindObjectOfType<Camera>();
    }

    public class Canvas : Behaviour
    {
        public Camera worldCamera;
        /// <summary>
        /// Does nothing here; Unity rebuilds the layout of every canvas.
        /// </summary>
        public static void ForceUpdateCanvases() { }
    }

    public class Animation : Behaviour
    {
        public List<string> played = new List<string>();
        /// <summary>
        /// Always true, unlike Unity, which returns false when no clip of that name can be played.
        /// </summary>
        public bool Play(string animation) { played.Add(animation); return true; }
    }

    public class Animator : Behaviour
    {
        public List<string> triggers = new List<string>();
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    /// <summary>Plays for the clip's length in game time; remembers every clip played.</summary>
    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public List<AudioClip> played = new List<AudioClip>();
        float playingUntil = -1;
        public bool isPlaying => Time.time < playingUntil;
        public void Play()
        {
            if (clip == null) return;
            played.Add(clip);
            playingUntil = Time.time + clip.length;
        }
        public void Stop() => playingUntil = -1;
        public void PlayOneShot(AudioClip oneShot) { if (oneShot != null) played.Add(oneShot); }
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
    }

    /// <summary>Keeps the downloaded bytes; nothing is decoded or drawn.</summary>
    public class Texture2D : Texture
    {
        public byte[] bytes;
        public Texture2D(int width, int height) { this.width = width; this.height = height; }
    }

    public class Sprite : Object
    {
        public Texture2D texture { get; private set; }
        public Rect rect { get; private set; }
        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot) => new Sprite { texture = texture, rect = rect, name = texture?.name };
    }

    public class WWWForm { }
}
