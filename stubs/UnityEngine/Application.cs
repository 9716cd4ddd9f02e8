// A plain stand-in for the Unity engine: saved preferences, scene loading and quitting.
using System.Globalization;

namespace UnityEngine
{
    /// <summary>Kept in memory, written as key=value lines to path on Save and at quit, read back at the next launch.</summary>
    public static class PlayerPrefs
    {
        public static string path = "PlayerPrefs.txt";
        internal static Dictionary<string, string> data;

        static Dictionary<string, string> Data => data ??= File.Exists(path)
            ? File.ReadAllLines(path).Select(l => l.Split('=', 2)).ToDictionary(p => p[0], p => p[1])
            : new();

        public static int GetInt(string key) => Data.TryGetValue(key, out var v) ? int.Parse(v, CultureInfo.InvariantCulture) : 0;
        public static float GetFloat(string key, float defaultValue) => Data.TryGetValue(key, out var v) ? float.Parse(v, CultureInfo.InvariantCulture) : defaultValue;
        public static void SetInt(string key, int value) => Data[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void SetFloat(string key, float value) => Data[key] = value.ToString(CultureInfo.InvariantCulture);
        public static void DeleteKey(string key) => Data.Remove(key);
        public static void Save() => File.WriteAllLines(path, Data.Select(p => p.Key + "=" + p.Value));
    }

    public static class Application
    {
        /// <summary>Calls OnApplicationQuit on the scripts and writes PlayerPrefs.</summary>
        public static void Quit()
        {
            foreach (var b in Object.FindObjectsOfType<MonoBehaviour>())
                Engine.Call(b, "OnApplicationQuit");
            PlayerPrefs.Save();
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> builders = new();
        internal static string pending;
        /// <summary>The name of the scene loaded last.</summary>
        public static string current;

        /// <summary>Registers the host's builder of a scene's objects under the scene's name.</summary>
        public static void Register(string name, Action build) => builders[name] = build;

        /// <summary>At the end of the frame, every root object not kept by DontDestroyOnLoad goes and the scene is built.</summary>
        public static void LoadScene(string sceneName) => pending = sceneName;
    }
}
