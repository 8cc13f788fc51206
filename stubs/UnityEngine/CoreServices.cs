// Stand-in for Unity's Application, Debug, PlayerPrefs and SceneManager: plain files, the console and the host's scene builders.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Application
    {
        // The setting: UNITY_PERSISTENT_DATA_PATH names the folder; without it, a folder under the temp dir.
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path)) path = Path.Combine(Path.GetTempPath(), "duck-pool-data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    public static class Debug
    {
        public static Action<string> LogHandler = Console.WriteLine; // host-side: where the game's log goes

        public static void Log(object message) => LogHandler?.Invoke(message?.ToString());
        public static void Log(object message, Object context) => Log(message);
        public static void LogError(object message) => LogHandler?.Invoke("Error: " + message);
        public static void LogError(object message, Object context) => LogError(message);
        public static void LogException(Exception exception) => LogHandler?.Invoke("Exception: " + exception);
    }

    // Kept as key=value lines in a file under persistentDataPath; each change is written through.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string loadedFrom;

        static EngineHostHook hook = new EngineHostHook(() => values = null);

        static string FilePath => Path.Combine(Application.persistentDataPath, "playerprefs.txt");

        static Dictionary<string, string> Values
        {
            get
            {
                if (values != null && loadedFrom == FilePath) return values;
                loadedFrom = FilePath;
                values = File.Exists(loadedFrom)
                    ? File.ReadAllLines(loadedFrom).Where(l => l.Contains('=')).ToDictionary(l => l.Substring(0, l.IndexOf('=')), l => l.Substring(l.IndexOf('=') + 1))
                    : new Dictionary<string, string>();
                return values;
            }
        }

        public static bool HasKey(string key) => Values.ContainsKey(key);
        public static int GetInt(string key, int defaultValue = 0) => Values.TryGetValue(key, out string v) && int.TryParse(v, out int i) ? i : defaultValue;
        public static void SetInt(string key, int value) => Set(key, value.ToString());

        static void Set(string key, string value)
        {
            Values[key] = value;
            Save();
        }

        public static void Save() => File.WriteAllLines(FilePath, Values.Select(p => p.Key + "=" + p.Value));
    }

    internal sealed class EngineHostHook
    {
        internal EngineHostHook(Action onReset) => EngineHost.Resetting += onReset;
    }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
    }

    public static class SceneManager
    {
        static string activeScene = "";
        static readonly EngineHostHook hook = new EngineHostHook(() => activeScene = "");

        public static Scene GetActiveScene() => new Scene { name = activeScene };

        public static void SetActiveSceneName(string sceneName) => activeScene = sceneName; // host-side: names the scene it builds

        // Loading a scene destroys the objects not kept by DontDestroyOnLoad, makes the new scene active and builds it.
        internal static void LoadSceneInternal(string sceneName, Action build)
        {
            foreach (GameObject go in GameObject.all.Where(g => g.transform.parent is null && !g.keepOnLoad).ToList())
                Object.DestroyImmediate(go);
            activeScene = sceneName;
            build?.Invoke();
        }
    }
}
