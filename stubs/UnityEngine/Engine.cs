// Stand-in for the Unity engine's player loop: messages by reflection, coroutines, Invoke, scene
// loading and the host's controls (frames, keys, clicks, app pause). The engine's own API, not Unity's.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken, started;

        public Coroutine StartCoroutine(IEnumerator routine) => Engine.Start(this, routine, null);

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo m = Engine.FindMethod(GetType(), methodName);
            return Engine.Start(this, (IEnumerator)m.Invoke(this, null), methodName);
        }

        public void StopCoroutine(string methodName) => Engine.Stop(r => r.owner == this && r.name == methodName);
        public void StopAllCoroutines() => Engine.Stop(r => r.owner == this);
        public void Invoke(string methodName, float time) => Engine.invokes.Add((this, methodName, Time.time + time));
        public void CancelInvoke(string methodName) => Engine.invokes.RemoveAll(i => i.owner == this && i.method == methodName);
        public void CancelInvoke() => Engine.invokes.RemoveAll(i => i.owner == this);
    }

    public class YieldInstruction { }

    public sealed class Coroutine : YieldInstruction
    {
        internal MonoBehaviour owner;
        internal string name;
        internal readonly Stack<IEnumerator> stack = new Stack<IEnumerator>();
        internal object wait;
        internal int frame;
        internal bool done;
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;
        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForEndOfFrame : YieldInstruction { }

    public abstract class CustomYieldInstruction : IEnumerator
    {
        public abstract bool keepWaiting { get; }
        public object Current => null;
        public bool MoveNext() => keepWaiting;
        public void Reset() { }
    }

    /// <summary>
    /// This has none of Unity's isDone or progress; a coroutine that yields one resumes on the next
    /// frame, as it would with null.
    /// </summary>
    public class AsyncOperation : YieldInstruction { }

    public static class Engine
    {
        static readonly List<GameObject> objects = new List<GameObject>();
        static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float at)> invokes = new List<(MonoBehaviour, string, float)>();
        static readonly Dictionary<(Type, string), MethodInfo> methods = new Dictionary<(Type, string), MethodInfo>();
        static readonly Dictionary<int, (string name, Action build)> scenes = new Dictionary<int, (string, Action)>();
        static int? pendingScene;

        /// <summary>Seconds of real time that one frame takes.</summary>
        public static float Step = 0.02f;
        public static int FrameCount { get; private set; }
        /// <summary>What the scripts logged and the errors they raised, in order.</summary>
        public static readonly List<string> Log = new List<string>();
        public static readonly List<string> Errors = new List<string>();
        public static bool Quiet;

        public static void AddScene(int index, string name, Action build) => scenes[index] = (name, build);

        internal static int SceneIndex(string name) => scenes.First(s => s.Value.name == name).Key;
        internal static void RequestScene(int index) => pendingScene = index;

        /// <summary>Adds a script as a scene does: its inspector fields are set before Awake.</summary>
        public static T Attach<T>(GameObject go, Action<T> init = null) where T : Component =>
            (T)AddComponent(go, typeof(T), c => init?.Invoke((T)c));

        internal static void Register(GameObject go) => objects.Add(go);
        internal static IEnumerable<GameObject> AllObjects() => objects.Where(g => g).ToList();

        static IEnumerable<MonoBehaviour> Behaviours(GameObject root) =>
            Subtree(root.transform).SelectMany(t => t.gameObject.components).OfType<MonoBehaviour>().Where(m => m).ToList();

        static IEnumerable<Transform> Subtree(Transform t) => new[] { t }.Concat(t.Children.SelectMany(Subtree));

        static IEnumerable<MonoBehaviour> Live() =>
            AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<MonoBehaviour>()
                .Where(m => m && m.enabled && m.awoken).ToList();

        internal static List<Behaviour> LiveBehaviours(GameObject root) =>
            Behaviours(root).Where(m => m.gameObject.activeInHierarchy && m.enabled && m.awoken).Cast<Behaviour>().ToList();

        internal static Component AddComponent(GameObject go, Type type, Action<Component> init)
        {
            Component c = (Component)Activator.CreateInstance(type, true);
            c.Attach(go);
            go.components.Add(c);
            init?.Invoke(c);
            if (c is MonoBehaviour mb && go.activeInHierarchy) Wake(mb);
            return c;
        }

        static void Wake(MonoBehaviour mb)
        {
            mb.awoken = true;
            Call(mb, "Awake");
            if (mb.enabled && mb) Call(mb, "OnEnable");
        }

        internal static void Activated(GameObject go)
        {
            foreach (MonoBehaviour mb in Behaviours(go).Where(m => m.gameObject.activeInHierarchy))
            {
                if (!mb.awoken) Wake(mb);
                else if (mb.enabled) Call(mb, "OnEnable");
            }
        }

        internal static void Deactivated(List<Behaviour> wereLive)
        {
            foreach (MonoBehaviour mb in wereLive.Cast<MonoBehaviour>().Where(m => !m.gameObject.activeInHierarchy))
            {
                Stop(r => r.owner == mb);
                Call(mb, "OnDisable");
            }
        }

        internal static void DestroyObject(GameObject go)
        {
            if (!go) return;
            List<Behaviour> live = LiveBehaviours(go);
            List<MonoBehaviour> all = Behaviours(go).ToList();
            foreach (MonoBehaviour mb in live) Call(mb, "OnDisable");
            foreach (MonoBehaviour mb in all.Where(m => m.awoken)) Call(mb, "OnDestroy");
            foreach (Transform t in Subtree(go.transform).ToList())
            {
                t.gameObject.destroyed = true;
                t.gameObject.components.ForEach(c => c.destroyed = true);
            }
            Stop(r => all.Contains(r.owner));
            invokes.RemoveAll(i => all.Contains(i.owner));
        }

        internal static MethodInfo FindMethod(Type type, string name)
        {
            if (methods.TryGetValue((type, name), out MethodInfo m)) return m;
            for (Type t = type; t != null && m == null; t = t.BaseType)
                m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
            return methods[(type, name)] = m;
        }

        /// <summary>Calls a message on one script; true when the script has it.</summary>
        internal static bool Call(MonoBehaviour mb, string name, params object[] args)
        {
            MethodInfo m = FindMethod(mb.GetType(), name);
            if (m == null) return false;
            object[] pass = m.GetParameters().Length == 0 ? null : new[] { args.Length > 0 ? args[0] : null };
            try
            {
                object result = m.Invoke(mb, pass);
                if (result is IEnumerator e) Start(mb, e, null);
            }
            catch (TargetInvocationException ex) { Debug.LogError(ex.InnerException.ToString()); }
            return true;
        }

        internal static bool Send(GameObject go, string name, object value)
        {
            bool any = false;
            if (!go.activeInHierarchy) return false;
            foreach (MonoBehaviour mb in go.components.OfType<MonoBehaviour>().Where(m => m).ToList())
                any |= Call(mb, name, value);
            return any;
        }

        static void Broadcast(string name, params object[] args)
        {
            foreach (MonoBehaviour mb in Live()) Call(mb, name, args);
        }

        internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string name)
        {
            Coroutine c = new Coroutine { owner = owner, name = name };
            c.stack.Push(routine);
            routines.Add(c);
            Advance(c);
            return c;
        }

        internal static void Stop(Predicate<Coroutine> which)
        {
            foreach (Coroutine c in routines.Where(r => which(r))) c.done = true;
        }

        static void Advance(Coroutine c)
        {
            c.frame = FrameCount;
            c.wait = null;
            while (!c.done && c.stack.Count > 0)
            {
                IEnumerator top = c.stack.Peek();
                bool more;
                try { more = top.MoveNext(); }
                catch (Exception ex) { Debug.LogError(ex.ToString()); c.done = true; break; }
                if (c.done) break;
                if (!more) { c.stack.Pop(); continue; }
                object y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { c.stack.Push(nested); continue; }
                c.wait = y is WaitForSeconds w ? (object)(Time.time + w.seconds) : y;
                return;
            }
            c.done = true;
        }

        static bool Ready(Coroutine c)
        {
            if (c.frame == FrameCount) return false;
            switch (c.wait)
            {
                case float until: return Time.time >= until;
                case Coroutine other: return other.done;
                case CustomYieldInstruction custom: return !custom.keepWaiting;
                case WaitForEndOfFrame _: return false;
                default: return true;
            }
        }

        static void RunRoutines(bool endOfFrame)
        {
            foreach (Coroutine c in routines.ToList())
                if (!c.done && c.owner && (endOfFrame ? c.wait is WaitForEndOfFrame : Ready(c))) Advance(c);
            routines.RemoveAll(c => c.done || !c.owner);
        }

        /// <summary>Runs one frame, then moves time on by Step.</summary>
        public static void Frame()
        {
            if (pendingScene.HasValue) LoadScene(pendingScene.Value);
            foreach (MonoBehaviour mb in Live().Where(m => !m.started))
            {
                mb.started = true;
                Call(mb, "Start");
            }
            if (Time.timeScale > 0)
            {
                // Unity runs FixedUpdate zero or more times per frame on a fixed timestep; here it
                // runs exactly once per frame, and the 2D step uses Time.deltaTime.
                foreach (MonoBehaviour mb in Live()) Call(mb, "FixedUpdate");
                Physics2D.Simulate(Time.deltaTime);
            }
            foreach (MonoBehaviour mb in Live().Where(m => m.started)) Call(mb, "Update");
            foreach (Animation a in AllObjects().Where(g => g.activeInHierarchy).SelectMany(g => g.components).OfType<Animation>().ToList())
                a.Advance(Time.deltaTime);
            RunRoutines(false);
            foreach (var due in invokes.Where(i => Time.time >= i.at).ToList())
            {
                invokes.Remove(due);
                // Where Unity logs an error for a method it can't find, nothing happens here.
                if (due.owner) Call(due.owner, due.method);
            }
            Broadcast("OnGUI");
            RunRoutines(true);
            FrameCount++;
            Time.Advance(Step);
            Input.EndFrame();
        }

        public static void RunFrames(int count)
        {
            for (int i = 0; i < count; i++) Frame();
        }

        public static void RunSeconds(float seconds) => RunFrames((int)Math.Ceiling(seconds / Step));

        /// <summary>Runs frames until the condition holds; false when it never did.</summary>
        public static bool RunUntil(Func<bool> condition, int maxFrames = 2000, bool realTime = false)
        {
            for (int i = 0; i < maxFrames; i++)
            {
                if (condition()) return true;
                if (realTime) System.Threading.Thread.Sleep((int)(Step * 1000));
                Frame();
            }
            return condition();
        }

        static void LoadScene(int index)
        {
            pendingScene = null;
            foreach (GameObject go in AllObjects().Where(g => g.transform.parent == null && !g.keptAcrossScenes)) DestroyObject(go);
            objects.RemoveAll(g => !g);
            Application.loadedLevel = index;
            Application.loadedLevelName = scenes.TryGetValue(index, out var s) ? s.name : index.ToString();
            Debug.Log("[engine] scene " + index + " " + Application.loadedLevelName);
            s.build?.Invoke();
            SceneManager.Loaded(new Scene());
        }

        /// <summary>Loads a scene now, as the player's first scene.</summary>
        public static void Load(int index)
        {
            RequestScene(index);
            Frame();
        }

        public static void PressKey(KeyCode key) => Input.Press(key, true);
        public static void ReleaseKey(KeyCode key) => Input.Press(key, false);

        /// <summary>Presses and releases a key, one frame each.</summary>
        public static void TapKey(KeyCode key)
        {
            PressKey(key);
            Frame();
            ReleaseKey(key);
            Frame();
        }

        /// <summary>Presses and releases the mouse over a screen point, one frame each.</summary>
        public static void Click(Vector3 screenPoint, Vector3? releasePoint = null)
        {
            Input.mousePosition = screenPoint;
            Input.Mouse(true);
            Frame();
            Input.mousePosition = releasePoint ?? screenPoint;
            Input.Mouse(false);
            Frame();
        }

        public static void Click(GameObject target) => Click(Camera.main.WorldToScreenPoint(target.transform.position));

        /// <summary>The app goes to the background (true) or comes back (false).</summary>
        public static void SendPause(bool paused)
        {
            if (paused) Broadcast("OnApplicationFocus", false);
            Broadcast("OnApplicationPause", paused);
            if (!paused) Broadcast("OnApplicationFocus", true);
        }

        public static void SendQuit() => Broadcast("OnApplicationQuit");

        /// <summary>Clears every object, script state, time, input and (when fresh) the saved prefs.</summary>
        public static void Reset(bool freshSave = true)
        {
            foreach (GameObject go in AllObjects().Where(g => g.transform.parent == null)) DestroyObject(go);
            objects.Clear();
            routines.Clear();
            invokes.Clear();
            scenes.Clear();
            pendingScene = null;
            FrameCount = 0;
            Log.Clear();
            Errors.Clear();
            Time.Reset();
            Input.Reset();
            Screen.width = 1920;
            Screen.height = 1080;
            Application.Reset();
            AndroidJavaObject.Calls.Clear();
            SceneManager.Clear();
            Random.InitState(1);
            PlayerPrefs.Reload(freshSave);
        }
    }
}
