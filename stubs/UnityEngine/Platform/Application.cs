// Stand-in of UnityEngine.Application: the app runs as the Android player; its folders live under the data folder chosen by APP_DATA_DIR.
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Application
    {
        private static readonly object sync = new object();
        private static readonly List<string> openedURLs = new List<string>();

        // The data folder: APP_DATA_DIR, or <system temp>/arbook-data. Read on each use, so a test or
        // the Player may switch it (PlayerPrefs and SystemInfo follow).
        internal static string DataRoot {
            get {
                string dir = Environment.GetEnvironmentVariable("APP_DATA_DIR");
                if (string.IsNullOrEmpty(dir)) dir = Path.Combine(Path.GetTempPath(), "arbook-data");
                return Path.GetFullPath(dir);
            }
        }

        private static string Folder(string name) {
            string path = Path.Combine(DataRoot, name);
            Directory.CreateDirectory(path);
            return path;
        }

        public static string persistentDataPath { get { return Folder("persistent"); } }
        public static string streamingAssetsPath { get { return Folder("streaming"); } }
        public static string temporaryCachePath { get { return Folder("cache"); } }

        public static RuntimePlatform platform { get { return RuntimePlatform.Android; } }
        public static bool isEditor { get { return false; } }
        public static bool isMobilePlatform { get { return true; } }
        public static bool isPlaying { get { return true; } }

        // The Android package name (the WeChat bridge lives in com.lordano.edu.wxapi).
        public static string identifier { get { return "com.lordano.edu"; } }
        public static string version { get { return "1.0.0"; } }

        // Settable so a test can take the network away (Unity's is read-only; it follows the device).
        public static NetworkReachability internetReachability { get; set; } = NetworkReachability.ReachableViaLocalAreaNetwork;

        public static void OpenURL(string url) {
            lock (sync) openedURLs.Add(url);
            Console.Error.WriteLine("[Application.OpenURL] " + url);
        }

        // Every URL given to OpenURL so far (the host or a test reads it).
        public static List<string> OpenedURLs {
            get { lock (sync) return new List<string>(openedURLs); }
        }

        public static void ClearOpenedURLs() {
            lock (sync) openedURLs.Clear();
        }

        public static void Quit() {
            Console.Error.WriteLine("[Application.Quit]");
            EngineHost.QuitRequested = true;
        }
    }
}
