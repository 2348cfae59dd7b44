// Stand-in for Unity's platform classes: Screen, Input, Time, Application, PlayerPrefs, Resources,
// Debug, audio, the phone's movie player and Android bridge, and WWW/WWWForm. Values that a device
// would give are set by the host (EngineHost); http(s) goes to EngineHost.Network, offline when none.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public enum ScreenOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, AutoRotation, Landscape = LandscapeLeft }
    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }

    public static class Screen
    {
        public static int width = 720, height = 1280;
        public static ScreenOrientation orientation;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
        public static DeviceOrientation deviceOrientation;
        public static bool simulateMouseWithTouches;
        public static bool GetMouseButtonUp(int button) { return button == 0 && EngineHost.mouseUp; }
    }

    public static class Time
    {
        public static float timeScale = 1;
        public static float time;
        public static float deltaTime { get { return EngineHost.FrameTime * timeScale; } }
    }

    public static class Application
    {
        public static int loadedLevel;
        public static readonly string persistentDataPath = Directory.CreateDirectory(Path.Combine(Path.GetTempPath(), "persistent-" + Environment.ProcessId)).FullName;
        public static void LoadLevel(int index) { EngineHost.pendingLevel = index; }
        public static void OpenURL(string url) { Debug.Log("OpenURL " + url); }
    }

    /// <summary>Kept in memory for the run.</summary>
    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, int> ints = new Dictionary<string, int>();
        public static void SetInt(string key, int value) { ints[key] = value; }
        public static int GetInt(string key, int defaultValue = 0) { return ints.TryGetValue(key, out int v) ? v : defaultValue; }
        public static bool HasKey(string key) { return ints.ContainsKey(key); }
        public static void Save() { }
        public static void DeleteAll() { ints.Clear(); }
    }

    public class TextAsset : Object
    {
        public string text { get; private set; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Reads text assets from src/Assets/Resources, found from the program's folder up.</summary>
    public static class Resources
    {
        public static Object Load(string path)
        {
            for (DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory); dir != null; dir = dir.Parent)
            {
                string folder = Path.Combine(dir.FullName, "src", "Assets", "Resources", Path.GetDirectoryName(path));
                if (!Directory.Exists(folder)) continue;
                string file = Directory.GetFiles(folder).FirstOrDefault(f => Path.GetFileNameWithoutExtension(f) == Path.GetFileName(path));
                return file == null ? null : new TextAsset(File.ReadAllText(file)) { name = Path.GetFileName(path) };
            }
            return null;
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            string line = message == null ? "Null" : message.ToString();
            EngineHost.Log.Add(line);
            Console.WriteLine(line);
        }
    }

    public class UnityException : Exception
    {
        public UnityException(string message) : base(message) { }
    }

    public class Event { }

    public sealed class WaitForEndOfFrame { }

    public class AudioClip : Object { }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public bool isPlaying { get; private set; }
        public void Play() { isPlaying = true; }
        public void Stop() { isPlaying = false; }
    }

    /// <summary>The phone's movie player: it logs the movie played.</summary>
    public static class Handheld
    {
        public static void PlayFullScreenMovie(string path) { Debug.Log("PlayFullScreenMovie " + path); }
    }

    /// <summary>Keeps the calls made on it; an intent keeps its action, type and extras.</summary>
    public class AndroidJavaObject
    {
        public readonly string className;
        public readonly List<string> calls = new List<string>();
        public string action, type, text;
        public readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public AndroidJavaObject(string className, params object[] args) { this.className = className; }

        public void Call(string methodName, params object[] args)
        {
            calls.Add(methodName + "(" + string.Join(", ", args) + ")");
            if (methodName == "setAction") action = (string)args[0];
            else if (methodName == "setType") type = (string)args[0];
            else if (methodName == "putExtra") extras[(string)args[0]] = args[1].ToString();
            else if (methodName == "startActivity")
            {
                AndroidJavaObject intent = (AndroidJavaObject)args[0];
                EngineHost.Activities.Add(intent);
                Debug.Log("startActivity " + intent.action + " " + intent.type + " " + string.Join(" ", intent.extras.Select(e => e.Key + "=" + e.Value)));
            }
        }

        public T Call<T>(string methodName, params object[] args)
        {
            Call(methodName, args);
            return this is T self ? self : default(T);
        }

        public override string ToString() { return text ?? className; }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }

        public T GetStatic<T>(string fieldName)
        {
            calls.Add(fieldName);
            object value;
            if (fieldName.StartsWith("ACTION_")) value = "android.intent.action." + fieldName.Substring(7);
            else if (fieldName.StartsWith("EXTRA_")) value = "android.intent.extra." + fieldName.Substring(6);
            else value = new AndroidJavaObject(fieldName);
            return (T)value;
        }

        public T CallStatic<T>(string methodName, params object[] args)
        {
            calls.Add(methodName + "(" + string.Join(", ", args) + ")");
            return (T)(object)new AndroidJavaObject(className) { text = string.Join(", ", args) };
        }
    }

    public class WWWForm
    {
        internal readonly Dictionary<string, string> fields = new Dictionary<string, string>();
        public void AddField(string fieldName, string value) { fields[fieldName] = value; }
        public void AddField(string fieldName, int value) { fields[fieldName] = value.ToString(); }
    }

    /// <summary>file:// reads the file; http(s) asks EngineHost.Network, and fails with none.</summary>
    public class WWW
    {
        public readonly string url;
        public string error;
        public byte[] bytes = new byte[0];
        public bool isDone { get { return true; } }
        public string text { get { return Encoding.UTF8.GetString(bytes); } }

        public WWW(string url) : this(url, null) { }

        public WWW(string url, WWWForm form)
        {
            this.url = url;
            byte[] answer = null;
            try
            {
                if (url.StartsWith("file://")) answer = File.ReadAllBytes(url.Substring(7));
                else if (EngineHost.Network != null) answer = EngineHost.Network(url, form ?? new WWWForm());
            }
            catch (IOException e) { error = e.Message; }
            if (answer != null) bytes = answer;
            else if (error == null) error = EngineHost.Network == null ? "Cannot resolve destination host" : "404 Not Found";
        }

        public void LoadImageIntoTexture(Texture2D texture) { texture.LoadImage(bytes); }
    }
}
