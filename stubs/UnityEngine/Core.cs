// Stand-in for the Unity engine: time, keys, the log, resources and scene loading.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Time
    {
        /// <summary>One frame is one fixed step.</summary>
        public static float deltaTime => 0.02f;
    }

    public enum KeyCode { B, Space, LeftArrow, RightArrow, DownArrow }
    public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }

    /// <summary>GetKeyDown and GetKeyUp are true in the first frame after the change, GetKey while held.</summary>
    public static class Input
    {
        private static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>(),
            nextDown = new HashSet<KeyCode>(), nextUp = new HashSet<KeyCode>();

        public static bool GetKey(KeyCode k) => held.Contains(k);
        public static bool GetKeyDown(KeyCode k) => down.Contains(k);
        public static bool GetKeyUp(KeyCode k) => up.Contains(k);

        internal static void Press(KeyCode k) { held.Add(k); nextDown.Add(k); }
        internal static void Release(KeyCode k) { held.Remove(k); nextUp.Add(k); }
        internal static void Reset()
        {
            foreach (HashSet<KeyCode> keys in new[] { held, down, up, nextDown, nextUp }) keys.Clear();
        }
        internal static void NextFrame()
        {
            (down, nextDown) = (nextDown, down);
            (up, nextUp) = (nextUp, up);
            nextDown.Clear();
            nextUp.Clear();
        }
    }

    /// <summary>Writes to the file that UNITY_LOG names, as Unity's player log; nowhere when it is unset.</summary>
    public static class Debug
    {
        private static string path;
        private static StreamWriter writer;

        public static void Log(object message)
        {
            string p = Environment.GetEnvironmentVariable("UNITY_LOG");
            if (p != path)
            {
                writer?.Dispose();
                writer = string.IsNullOrEmpty(p) ? null : new StreamWriter(p, true) { AutoFlush = true };
                path = p;
            }
            writer?.WriteLine(message);
        }

        public static void LogError(object message) => Log(message);
    }

    public class TextAsset : Object
    {
        public string text { get; }
        public TextAsset(string text) { this.text = text; }
    }

    /// <summary>Text files under Resources/ beside the program, the prefabs that the start registered, and
    /// blank placeholders for sprites and clips, named after the path's last segment.</summary>
    public static class Resources
    {
        private static readonly Dictionary<string, Object> assets = new Dictionary<string, Object>();

        public static Object Load(string path) => Load<Object>(path);

        public static T Load<T>(string path) where T : Object
        {
            if (path.StartsWith("Prefabs/")) return Engine.prefabs.GetValueOrDefault(path.Substring(8)) as T;
            string file = Path.Combine(AppContext.BaseDirectory, "Resources", path + ".txt");
            if (typeof(T).IsAssignableFrom(typeof(TextAsset)) && File.Exists(file)) return new TextAsset(File.ReadAllText(file)) as T;
            if (typeof(T) != typeof(Sprite) && typeof(T) != typeof(AudioClip)) return null;
            if (!assets.TryGetValue(path, out Object a))
            {
                a = (Object)Activator.CreateInstance(typeof(T));
                a.name = Path.GetFileName(path);
                assets[path] = a;
            }
            return (T)a;
        }
    }

    public class AsyncOperation
    {
        internal readonly string sceneName;
        internal AsyncOperation(string sceneName) { this.sceneName = sceneName; }
        public bool allowSceneActivation { get; set; } = true;
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>The scene is built at the end of the frame in which activation is allowed.</summary>
    public static class SceneManager
    {
        public static AsyncOperation LoadSceneAsync(string sceneName) => Engine.loading = new AsyncOperation(sceneName);
    }
}
