// Stand-in for the Unity player: the host (the start or a test) registers a builder per scene,
// loads scene 0 and steps frames. A frame runs posted main-thread work, Start, Update, coroutines,
// tweens, LateUpdate and the end of the frame (WaitForEndOfFrame, Destroy, scene loads), calling
// the game's message methods by name as Unity does. Also holds the stand-ins' settings.
using System;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;

namespace UnityEngine
{
    public static class Engine
    {
        /// <summary>Settings: where the stand-ins reach the server and keep their data.</summary>
        public static string ServerUrl = "http://127.0.0.1:3002";
        public static string DataFolder = "data";
        public static string GoogleAccount;
        public static string Version = "1.0";
        public static bool QuitRequested { get; internal set; }

        internal sealed class SceneData
        {
            public string name;
            public int index;
            public bool live;
            public readonly List<GameObject> roots = new List<GameObject>();
        }

        static readonly List<(string name, Action build)> builders = new List<(string, Action)>();
        internal static readonly List<SceneData> loaded = new List<SceneData>();
        static readonly SceneData persistent = new SceneData { name = "DontDestroyOnLoad", index = -1, live = true };
        internal static SceneData active, building;
        static int assetDepth, frame, tick;
        internal static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(int index, bool additive, AsyncOperation op)> pendingLoads = new List<(int, bool, AsyncOperation)>();
        static readonly object nextFrame = new object();
        public static readonly MainThreadContext MainThread = new MainThreadContext();

        public static void RegisterScene(string name, Action build) => builders.Add((name, build));
        /// <summary>Objects made inside are assets/prefabs: no scene, no lifecycle, not found.</summary>
        public static T MakeAsset<T>(Func<T> make)
        {
            assetDepth++;
            try { return make(); } finally { assetDepth--; }
        }
        internal static SceneData SceneForNew() => assetDepth > 0 ? null : building ?? active;
        public static void Post(Action action) => MainThread.Post(_ => action(), null);

        internal static int SceneIndex(string name) => builders.FindIndex(b => b.name == name);
        internal static string SceneName(int index) => index >= 0 && index < builders.Count ? builders[index].name : null;
        internal static AsyncOperation QueueLoad(int index, bool additive)
        {
            var op = new AsyncOperation();
            pendingLoads.Add((index, additive, op));
            return op;
        }

        /// <summary>Loads scene 0 now, as the player does at launch.</summary>
        public static void LoadFirstScene() => Load(0, false, new AsyncOperation());

        public static void Step(float realDeltaTime)
        {
            SynchronizationContext.SetSynchronizationContext(MainThread);
            frame++;
            Time.Advance(realDeltaTime);
            Input.NextFrame();
            MainThread.Run();
            for (int pass = 0; pass < 10; pass++)
            {
                var toStart = Behaviours().Where(b => !b.started).ToList();
                if (toStart.Count == 0) break;
                foreach (var mb in toStart)
                {
                    if (!Runs(mb) || mb.started) continue;
                    mb.started = true;
                    if (Call(mb, "Start") is IEnumerator routine) StartCoroutine(mb, routine);
                }
            }
            foreach (var mb in Behaviours()) if (Runs(mb) && mb.started) Call(mb, "Update");
            RunCoroutines(false);
            DG.Tweening.DOTween.Update(Time.deltaTime);
            foreach (var mb in Behaviours()) if (Runs(mb) && mb.started) Call(mb, "LateUpdate");
            RunCoroutines(true);
            while (destroyQueue.Count > 0)
            {
                var list = destroyQueue.ToArray();
                destroyQueue.Clear();
                foreach (var o in list)
                {
                    // A queued Transform is skipped with no message. Unity refuses to destroy a
                    // Transform and logs an error.
                    if (o is GameObject go) DestroyNow(go);
                    else if (o is Component c && !(c is Transform)) DestroyComponent(c);
                }
            }
            var loads = pendingLoads.ToArray();
            pendingLoads.Clear();
            foreach (var l in loads) Load(l.index, l.additive, l.op);
        }

        /// <summary>What Unity does on quit: OnApplicationQuit everywhere, prefs saved.</summary>
        public static void Shutdown()
        {
            foreach (var mb in Behaviours()) Call(mb, "OnApplicationQuit");
            PlayerPrefs.Save();
        }

        /// <summary>Destroys every scene object and forgets scenes, time and input (for tests).</summary>
        public static void Reset()
        {
            foreach (var s in loaded.Append(persistent).ToList())
                foreach (var r in s.roots.ToArray()) DestroyNow(r);
            loaded.Clear();
            persistent.roots.Clear();
            active = building = null;
            destroyQueue.Clear();
            StopCoroutines(c => true);
            pendingLoads.Clear();
            builders.Clear();
            DG.Tweening.DOTween.Clear();
            MainThread.Clear();
            Time.Reset();
            Input.Reset();
            PlayerPrefs.Reload();
            QuitRequested = false;
        }

        static void Load(int index, bool additive, AsyncOperation op)
        {
            if (SceneName(index) == null)
            {
                Debug.LogError("Scene with build index " + index + " couldn't be loaded");
                return;
            }
            if (!additive)
            {
                foreach (var s in loaded.ToArray())
                    foreach (var r in s.roots.ToArray()) DestroyNow(r);
                loaded.Clear();
            }
            var scene = new SceneData { name = builders[index].name, index = index };
            building = scene;
            try { builders[index].build(); }
            catch (Exception e) { Debug.LogException(e); }
            finally { building = null; }
            loaded.Add(scene);
            if (!additive || active == null) active = scene;
            scene.live = true;
            foreach (var root in scene.roots.ToArray()) Activate(root);
            op.isDone = true;
        }

        /// <summary>The root objects of the loaded scenes, DontDestroyOnLoad ones last (for the host's screen).</summary>
        public static GameObject[] Roots() => loaded.Append(persistent).SelectMany(s => s.roots).ToArray();

        internal static IEnumerable<GameObject> LiveObjects(bool includeInactive)
        {
            var list = new List<GameObject>();
            void Walk(GameObject go)
            {
                if (go.destroyed || (!includeInactive && !go.activeSelf)) return;
                list.Add(go);
                foreach (var child in go.transform.children.ToArray()) Walk(child.gameObject);
            }
            foreach (var scene in loaded.Append(persistent).ToArray())
                foreach (var root in scene.roots.ToArray()) Walk(root);
            return list;
        }

        static List<MonoBehaviour> Behaviours() => LiveObjects(false).SelectMany(g => g.components.OfType<MonoBehaviour>()).Where(Runs).ToList();
        static bool Runs(MonoBehaviour mb) => !mb.destroyed && mb.enabledState && mb.gameObject.activeInHierarchy;

        internal static void HierarchyChanged(GameObject go, bool wasActive)
        {
            bool now = go.activeInHierarchy && go.IsLive;
            if (now && !wasActive) Activate(go);
            else if (!now && wasActive) Deactivate(go);
        }

        /// <summary>Awake (once) then OnEnable for each script, then the active children.</summary>
        internal static void Activate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                if (!go.IsLive || !go.activeInHierarchy) return;
                if (mb.destroyed) continue;
                if (!mb.awoken)
                {
                    mb.awoken = true;
                    Call(mb, "Awake");
                }
                if (mb.enabled && !mb.enabledState && go.activeInHierarchy && !mb.destroyed)
                {
                    mb.enabledState = true;
                    Call(mb, "OnEnable");
                }
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf && go.activeInHierarchy) Activate(child.gameObject);
        }

        internal static void Disable(MonoBehaviour mb)
        {
            if (!mb.enabledState) return;
            mb.enabledState = false;
            Call(mb, "OnDisable");
        }

        static void Deactivate(GameObject go)
        {
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToArray())
            {
                Disable(mb);
                StopCoroutines(c => c.owner == mb);
            }
            foreach (var child in go.transform.children.ToArray())
                if (child.gameObject.activeSelf) Deactivate(child.gameObject);
        }

        static void DestroyNow(GameObject go)
        {
            if (go.destroyed) return;
            if (go.activeInHierarchy && go.IsLive) Deactivate(go);
            var t = go.transform;
            if (t.parent != null) t.parent.children.Remove(t);
            else go.scene?.roots.Remove(go);
            DestroyTree(go);
        }

        static void DestroyTree(GameObject go)
        {
            foreach (var child in go.transform.children.ToArray()) DestroyTree(child.gameObject);
            foreach (var c in go.components.ToArray())
            {
                if (c is MonoBehaviour mb && mb.awoken) Call(mb, "OnDestroy");
                c.destroyed = true;
                StopCoroutines(co => co.owner == c);
            }
            go.destroyed = true;
        }

        static void DestroyComponent(Component c)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                Disable(mb);
                if (mb.awoken) Call(mb, "OnDestroy");
                StopCoroutines(co => co.owner == mb);
            }
            c.destroyed = true;
            c.gameObject.components.Remove(c);
        }

        internal static void DontDestroyOnLoad(Object obj)
        {
            // A child object takes its whole root along with it, and no warning is given. Unity
            // keeps only root objects and warns when it is given a child.
            var root = (obj as GameObject ?? ((Component)obj).gameObject).transform.root.gameObject;
            if (root.scene == null || root.scene == persistent) return;
            root.scene.roots.Remove(root);
            root.scene = persistent;
            persistent.roots.Add(root);
        }

        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        /// <summary>Calls a message method by name (any access, base classes too); exceptions are logged.</summary>
        internal static object Call(Component c, string name)
        {
            var key = (c.GetType(), name);
            if (!messages.TryGetValue(key, out var method))
            {
                for (var t = c.GetType(); t != null && method == null; t = t.BaseType)
                    method = t.GetMethod(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                messages[key] = method;
            }
            if (method == null) return null;
            try { return method.Invoke(c, null); }
            catch (TargetInvocationException e) { Debug.LogException(e.InnerException); return null; }
        }

        // Coroutines ------------------------------------------------------------------------

        internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            var co = new Coroutine { owner = owner };
            co.stack.Push(routine);
            coroutines.Add(co);
            Advance(co);
            return co;
        }

        internal static void StopCoroutines(Predicate<Coroutine> match)
        {
            foreach (var co in coroutines.Where(c => match(c))) co.done = true;
            coroutines.RemoveAll(match);
        }

        static void Advance(Coroutine co)
        {
            while (co.stack.Count > 0 && !co.done)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception e)
                {
                    Debug.LogException(e);
                    break;
                }
                if (!moved)
                {
                    co.stack.Pop();
                    continue;
                }
                if (top.Current is IEnumerator nested)
                {
                    co.stack.Push(nested);
                    continue;
                }
                co.waiting = top.Current ?? nextFrame;
                co.yieldedFrame = frame;
                co.yieldedTick = tick;
                if (top.Current is WaitForSeconds w) co.resumeAt = Time.time + w.seconds;
                return;
            }
            co.done = true;
            coroutines.Remove(co);
        }

        static void RunCoroutines(bool endOfFrame)
        {
            tick++;
            foreach (var co in coroutines.ToArray())
            {
                if (co.done) continue;
                bool ready;
                switch (co.waiting)
                {
                    case WaitForEndOfFrame _: ready = endOfFrame && co.yieldedTick < tick; break;
                    case WaitForSeconds _: ready = !endOfFrame && co.yieldedFrame < frame && Time.time >= co.resumeAt; break;
                    case Coroutine other: ready = !endOfFrame && other.done; break;
                    case AsyncOperation op: ready = !endOfFrame && op.isDone; break;
                    default: ready = !endOfFrame && co.yieldedFrame < frame; break;
                }
                if (ready) Advance(co);
            }
        }

        // Instantiate -------------------------------------------------------------------------

        /// <summary>Clones the whole hierarchy; references inside it point at the clones.</summary>
        internal static Object Clone(Object original, Transform parent)
        {
            var source = original as GameObject ?? ((Component)original).gameObject;
            var map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
            GameObject copy = MakeAsset(() => CloneTree(source, map));
            foreach (var pair in map.ToArray())
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
            copy.name = source.name + "(Clone)";
            // The source's local position, rotation and scale are kept. So a clone of a nested
            // object made without a parent lands at those local values in world space. Unity's
            // Instantiate puts such a clone at the original's world position and rotation.
            if (parent != null) copy.transform.SetParent(parent, false);
            else copy.transform.SetParent(null, false);
            return map[original];
        }

        static GameObject CloneTree(GameObject source, Dictionary<Object, Object> map)
        {
            var go = new GameObject(source.name);
            go.SetActive(source.activeSelf);
            var from = (RectTransform)source.transform;
            var to = (RectTransform)go.transform;
            to.localPosition = from.localPosition;
            to.localRotation = from.localRotation;
            to.localScale = from.localScale;
            to.sizeDelta = from.sizeDelta;
            map[source] = go;
            map[from] = to;
            foreach (var c in source.components.Skip(1).Where(c => !c.destroyed))
            {
                var clone = (Component)Activator.CreateInstance(c.GetType(), true);
                clone.gameObject = go;
                go.components.Add(clone);
                if (c is Behaviour b) ((Behaviour)clone).enabled = b.enabled;
                map[c] = clone;
            }
            foreach (var child in source.transform.children)
                CloneTree(child.gameObject, map).transform.SetParent(to, false);
            return go;
        }

        static readonly HashSet<Type> engineBases = new HashSet<Type> { typeof(Object), typeof(Component), typeof(Behaviour), typeof(MonoBehaviour) };

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map, int depth = 0)
        {
            for (var t = type; t != null && !engineBases.Contains(t) && t != typeof(object); t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    if (Serialized(f)) f.SetValue(to, CopyValue(f.GetValue(from), map, depth));
        }

        /// <summary>Unity's rule (public or [SerializeField], Odin's [OdinSerialize]); the stand-ins' own components keep all their state.</summary>
        static bool Serialized(FieldInfo f)
        {
            if (f.IsLiteral || typeof(Delegate).IsAssignableFrom(f.FieldType)) return false;
            bool odin = f.IsDefined(typeof(Sirenix.Serialization.OdinSerializeAttribute), true);
            if (f.IsDefined(typeof(NonSerializedAttribute)) && !odin) return false;
            if (f.DeclaringType.Assembly == typeof(Engine).Assembly) return true;
            return f.IsPublic || odin || f.IsDefined(typeof(SerializeField), true);
        }

        static object CopyValue(object value, Dictionary<Object, Object> map, int depth)
        {
            if (value == null) return null;
            if (value is Object o) return map.TryGetValue(o, out var mapped) ? mapped : o;
            var type = value.GetType();
            if (type.IsValueType || value is string) return value;
            if (value is UnityEngine.Events.UnityEventBase || depth > 10) return value is UnityEngine.Events.UnityEventBase ? Activator.CreateInstance(type) : value;
            if (value is Array array)
            {
                var copy = Array.CreateInstance(type.GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++) copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
                return copy;
            }
            if (value is IList list && type.IsGenericType)
            {
                var copy = (IList)Activator.CreateInstance(type);
                foreach (var item in list) copy.Add(CopyValue(item, map, depth + 1));
                return copy;
            }
            if (value is IDictionary dictionary)
            {
                var copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry e in dictionary) copy[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
                return copy;
            }
            if (!type.IsDefined(typeof(SerializableAttribute), false)) return value;
            var result = System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(type);
            CopyFields(value, result, type, map, depth + 1);
            return result;
        }
    }

    /// <summary>Unity's main-thread context: posted work runs at the next frame.</summary>
    public sealed class MainThreadContext : SynchronizationContext
    {
        readonly ConcurrentQueue<(SendOrPostCallback callback, object state)> queue = new ConcurrentQueue<(SendOrPostCallback, object)>();
        public override void Post(SendOrPostCallback d, object state) => queue.Enqueue((d, state));
        /// <summary>
        /// Send only queues the work and returns before it has run. Unity's main-thread context
        /// runs Send work at once when called on the main thread, and otherwise blocks until the
        /// work has run.
        /// </summary>
        public override void Send(SendOrPostCallback d, object state) => Post(d, state);
        public override SynchronizationContext CreateCopy() => this;
        internal void Clear() => queue.Clear();
        internal void Run()
        {
            for (int n = queue.Count; n > 0 && queue.TryDequeue(out var work); n--)
            {
                try { work.callback(work.state); }
                catch (Exception e) { Debug.LogException(e); }
            }
        }
    }
}
