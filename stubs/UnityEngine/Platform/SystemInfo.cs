// Stand-in of UnityEngine.SystemInfo: the Android phone's description; the unique id is kept per data folder.
using System;
using System.IO;

namespace UnityEngine
{
    public static class SystemInfo
    {
        private static readonly object sync = new object();

        public static string deviceModel { get { return "StandIn Phone SP-1"; } }
        public static string deviceName { get { return "<unknown>"; } }
        public static string operatingSystem { get { return "Android OS 8.1.0 / API-27"; } }

        // Made once per data folder (a new data folder is a new device) and kept in a file there.
        public static string deviceUniqueIdentifier {
            get {
                lock (sync) {
                    string root = Application.DataRoot;
                    Directory.CreateDirectory(root);
                    string path = Path.Combine(root, "device-id");
                    if (File.Exists(path)) {
                        string id = File.ReadAllText(path).Trim();
                        if (id.Length > 0) return id;
                    }
                    string made = Guid.NewGuid().ToString("N");
                    File.WriteAllText(path, made);
                    return made;
                }
            }
        }
    }
}
