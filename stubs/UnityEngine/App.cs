// Stand-in for Unity 4's Application, Time, Screen, Debug and WWW.
using System;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        static string _persistent = Path.Combine(Path.GetTempPath(), "M3dp-persistent");

        /// Settable by the host (stand-in only setter).
        public static string persistentDataPath { get { return _persistent; } set { _persistent = value; } }
        /// The first existing StreamingAssets folder beside a Resources root (Assets/StreamingAssets for
        /// Assets/Resources), else the one beside the last root.
        public static string streamingAssetsPath
        {
            get
            {
                string last = null;
                foreach (string r in Resources.Roots)
                {
                    string parent = Path.GetDirectoryName(Path.GetFullPath(r).TrimEnd('/', '\\'));
                    if (parent == null) continue;
                    last = Path.Combine(parent, "StreamingAssets");
                    if (Directory.Exists(last)) return last;
                }
                return last ?? Path.Combine(AppContext.BaseDirectory, "StreamingAssets");
            }
        }
        /// Always WindowsPlayer.
        public static RuntimePlatform platform { get; } = RuntimePlatform.WindowsPlayer;

        public static void OpenURL(string url)
        {
            Console.WriteLine("OpenURL: " + url);
        }
    }

    public static class Time
    {
        internal static float _time, _delta;
        public static float time { get { return _time; } }
        public static float deltaTime { get { return _delta; } }
        /// Simulated: equals Time.time (frames are stepped at a fixed 1/30 s), so runs are repeatable.
        public static float realtimeSinceStartup { get { return _time; } }
    }

    public static class Screen
    {
        /// Set by the host (stand-in only setter); default 1280x720.
        public static int width { get; set; } = 1280;
        public static int height { get; set; } = 720;
    }

    public static class Debug
    {
        public static void Log(object message) { Console.WriteLine(message ?? "Null"); }
        public static void LogWarning(object message) { Console.WriteLine("Warning: " + message); }
        public static void LogError(object message) { Console.WriteLine("Error: " + message); }
        public static void DrawLine(Vector3 start, Vector3 end) { }
        public static void DrawLine(Vector3 start, Vector3 end, Color color) { }
        public static void DrawRay(Vector3 start, Vector3 dir, Color color) { }
    }

    /// Loads a local file (file:// address or plain path) at once; a .png gives a texture with the file's size.
    public sealed class WWW : IDisposable
    {
        Texture2D _texture;
        string _error;

        public WWW(string url)
        {
            string path = url;
            if (path.StartsWith("file://", StringComparison.OrdinalIgnoreCase))
            {
                path = Uri.UnescapeDataString(path.Substring(7));
                if (path.StartsWith("/") && path.Length > 2 && path[2] == ':') path = path.Substring(1); // file:///C:/...
            }
            if (path.Contains("://")) { _error = "Unsupported URL"; return; }
            if (!File.Exists(path)) { _error = "Couldn't open file " + path; return; }
            try
            {
                _texture = Texture2D.FromPngFile(path);
            }
            catch (Exception e) { _error = e.Message; }
        }

        public bool isDone { get { return true; } }
        public string error { get { return _error; } }
        public Texture2D texture { get { return _texture; } }
        public Texture2D textureNonReadable { get { return _texture; } }
        public void Dispose() { }
    }
}
