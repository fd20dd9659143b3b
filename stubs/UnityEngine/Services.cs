// Stand-in for the Unity engine's services: Application, Time, Input, Screen, PlayerPrefs, Debug,
// Resources, GUI, the Android bridge (a host that is not here: calls are recorded and logged),
// WWW (a real HTTP GET) and SceneManager.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public enum KeyCode { None, Space, Escape, Q }

    public struct Touch
    {
        public Vector2 position;
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time { get; private set; }
        public static float deltaTime => Engine.Step * timeScale;
        public static float realtimeSinceStartup { get; private set; }

        internal static void Advance(float step)
        {
            time += step * timeScale;
            realtimeSinceStartup += step;
        }

        internal static void Reset()
        {
            timeScale = 1;
            time = realtimeSinceStartup = 0;
        }
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static bool mouseHeld, mouseDown, mouseUp;

        public static Vector3 mousePosition { get; set; }
        /// <summary>
        /// Touch input is never reported, and GetTouch returns the mouse position for any index,
        /// where Unity throws for an index out of range.
        /// </summary>
        public static int touchCount => 0;
        public static Touch GetTouch(int index) => new Touch { position = mousePosition };
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => up.Contains(key);
        /// <summary>
        /// Only button 0 is tracked; every other button reads as not pressed.
        /// </summary>
        public static bool GetMouseButton(int button) => button == 0 && mouseHeld;
        public static bool GetMouseButtonDown(int button) => button == 0 && mouseDown;
        public static bool GetMouseButtonUp(int button) => button == 0 && mouseUp;

        internal static void Press(KeyCode key, bool pressed)
        {
            if (pressed) { held.Add(key); down.Add(key); }
            else { held.Remove(key); up.Add(key); }
        }

        internal static void Mouse(bool pressed)
        {
            mouseHeld = pressed;
            if (pressed) mouseDown = true; else mouseUp = true;
        }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            mouseDown = mouseUp = false;
        }

        internal static void Reset()
        {
            EndFrame();
            held.Clear();
            mouseHeld = false;
            mousePosition = Vector3.zero;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// These are fixed, writable fields in this stub; Unity's Screen.width and height are
        /// read-only and report the real screen.
        /// </summary>
        public static int width = 1920, height = 1080;
    }

    public static class Application
    {
        public static int loadedLevel { get; internal set; } = -1;
        public static string loadedLevelName { get; internal set; } = string.Empty;
        /// <summary>Every address the scripts opened, in order.</summary>
        public static readonly List<string> OpenedUrls = new List<string>();

        public static void LoadLevel(int index) => Engine.RequestScene(index);
        public static void LoadLevel(string name) => Engine.RequestScene(Engine.SceneIndex(name));

        public static AsyncOperation LoadLevelAsync(int index)
        {
            LoadLevel(index);
            return new AsyncOperation();
        }

        public static void OpenURL(string url)
        {
            OpenedUrls.Add(url);
            Debug.Log("[engine] open " + url);
        }

        /// <summary>
        /// Only a log line is written and nothing stops, unlike Unity's player, which quits.
        /// </summary>
        public static void Quit() => Debug.Log("[engine] quit");

        internal static void Reset()
        {
            loadedLevel = -1;
            loadedLevelName = string.Empty;
            OpenedUrls.Clear();
        }
    }

    public static class Debug
    {
        public static void Log(object message) => Write(message?.ToString(), Console.Out);
        public static void LogWarning(object message, Object context = null) => Write(message?.ToString(), Console.Out);

        public static void LogError(object message)
        {
            Engine.Errors.Add(message?.ToString());
            Write(message?.ToString(), Console.Error);
        }

        static void Write(string text, TextWriter to)
        {
            Engine.Log.Add(text);
            if (!Engine.Quiet) to.WriteLine(text);
        }
    }

    /// <summary>Values live in memory; Save writes them to a file so that they outlive a restart.</summary>
    public static class PlayerPrefs
    {
        /// <summary>Where Save writes; set by the host before the first use.</summary>
        public static string FilePath = "PlayerPrefs.txt";
        static Dictionary<string, object> values;

        static Dictionary<string, object> Values => values ?? (values = Read());

        static Dictionary<string, object> Read()
        {
            Dictionary<string, object> read = new Dictionary<string, object>();
            if (!File.Exists(FilePath)) return read;
            foreach (string[] f in File.ReadAllLines(FilePath).Select(l => l.Split('\t')).Where(f => f.Length == 3))
            {
                string v = Uri.UnescapeDataString(f[2]);
                read[Uri.UnescapeDataString(f[1])] = f[0] == "i" ? int.Parse(v) : f[0] == "f" ? float.Parse(v, System.Globalization.CultureInfo.InvariantCulture) : (object)v;
            }
            return read;
        }

        internal static void Reload(bool fresh)
        {
            if (fresh && File.Exists(FilePath)) File.Delete(FilePath);
            values = null;
        }

        public static void SetInt(string key, int value) => Values[key] = value;
        public static void SetFloat(string key, float value) => Values[key] = value;
        public static void SetString(string key, string value) => Values[key] = value;
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out object v) && v is int i ? i : defaultValue;
        public static float GetFloat(string key, float defaultValue = 0) => Values.TryGetValue(key, out object v) && v is float f ? f : defaultValue;
        public static string GetString(string key, string defaultValue = "") => Values.TryGetValue(key, out object v) && v is string s ? s : defaultValue;
        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static void DeleteKey(string key) => Values.Remove(key);

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p =>
            (p.Value is int ? "i" : p.Value is float ? "f" : "s") + "\t" + Uri.EscapeDataString(p.Key) + "\t"
            + Uri.EscapeDataString(Convert.ToString(p.Value, System.Globalization.CultureInfo.InvariantCulture))));
    }

    /// <summary>Loads text files from the Resources folder beside the program.</summary>
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object => Load(path) as T;

        public static Object Load(string path)
        {
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            return File.Exists(file) ? new TextAsset { name = path, text = File.ReadAllText(file) } : null;
        }

        /// <summary>
        /// Nothing is unloaded; a new AsyncOperation is returned without any work behind it.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets() => new AsyncOperation();
    }

    public class GUIContent
    {
        public static readonly GUIContent none = new GUIContent();
    }

    public static class GUI
    {
        public static Matrix4x4 matrix = Matrix4x4.identity;
        /// <summary>
        /// Label and Box draw nothing in this stub.
        /// </summary>
        public static void Label(Rect position, string text) { }
        public static void Box(Rect position, GUIContent content) { }
    }

    /// <summary>The Android player is not here: each Call is recorded and logged.</summary>
    public class AndroidJavaObject : IDisposable
    {
        public static readonly List<(string method, object[] args)> Calls = new List<(string, object[])>();

        public void Call(string methodName, params object[] args)
        {
            Calls.Add((methodName, args));
            Debug.Log("[android] " + methodName + "(" + string.Join(", ", args) + ")");
        }

        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        /// <summary>
        /// The class name is ignored, and GetStatic returns a new object whatever the field name.
        /// </summary>
        public AndroidJavaClass(string className) { }
        public T GetStatic<T>(string fieldName) where T : AndroidJavaObject, new() => new T();
    }

    /// <summary>A real HTTP GET (HttpClient, which honours the http_proxy setting).</summary>
    public class WWW : CustomYieldInstruction
    {
        readonly Task<string> request;

        public WWW(string url)
        {
            request = new HttpClient { Timeout = TimeSpan.FromSeconds(10) }.GetStringAsync(url);
        }

        public string error => request.IsFaulted ? request.Exception.GetBaseException().Message : request.IsCanceled ? "timed out" : null;
        public override bool keepWaiting => !request.IsCompleted;
    }
}

namespace UnityEngine.SceneManagement
{
    public struct Scene { }

    public enum LoadSceneMode { Single }

    public static class SceneManager
    {
        public static event Action<Scene, LoadSceneMode> sceneLoaded;
        internal static void Loaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);
        internal static void Clear() => sceneLoaded = null;
    }
}
