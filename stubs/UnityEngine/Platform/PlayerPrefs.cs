// Stand-in of UnityEngine.PlayerPrefs: int/float/string values kept in a JSON file under Application.persistentDataPath.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;
using System.Text.Json;

namespace UnityEngine
{
    public class PlayerPrefsException : Exception
    {
        public PlayerPrefsException(string error) : base(error) { }
    }

    public static class PlayerPrefs
    {
        private const string FileName = "playerprefs.json";
        /// <summary>
        /// The lock lets any thread read or write the values, while Unity allows PlayerPrefs calls
        /// only from the main thread.
        /// </summary>
        private static readonly object sync = new object();
        private static Dictionary<string, object> values;
        private static string loadedFrom;

        private static string FilePath { get { return Path.Combine(Application.persistentDataPath, FileName); } }

        // Drops what is in memory; the next use reads the file again (the host calls it on a "restart").
        public static void Reload() {
            lock (sync) {
                values = null;
                loadedFrom = null;
            }
        }

        // Loads lazily, and again whenever the data folder has changed.
        private static void Ensure() {
            string path = FilePath;
            if (values != null && loadedFrom == path) return;
            values = new Dictionary<string, object>();
            loadedFrom = path;
            if (!File.Exists(path)) return;
            try {
                using (JsonDocument doc = JsonDocument.Parse(File.ReadAllText(path, Encoding.UTF8))) {
                    foreach (JsonProperty p in doc.RootElement.EnumerateObject()) {
                        string type = p.Value.GetProperty("type").GetString();
                        JsonElement v = p.Value.GetProperty("value");
                        if (type == "int") values[p.Name] = v.GetInt32();
                        else if (type == "float") values[p.Name] = v.GetSingle();
                        else values[p.Name] = v.GetString();
                    }
                }
            } catch (Exception e) {
                Console.Error.WriteLine("[PlayerPrefs] cannot read " + path + ": " + e.Message);
            }
        }

        private static void Write() {
            using (MemoryStream ms = new MemoryStream()) {
                using (Utf8JsonWriter w = new Utf8JsonWriter(ms, new JsonWriterOptions { Indented = true })) {
                    w.WriteStartObject();
                    foreach (KeyValuePair<string, object> kv in values) {
                        w.WriteStartObject(kv.Key);
                        if (kv.Value is int) { w.WriteString("type", "int"); w.WriteNumber("value", (int)kv.Value); }
                        else if (kv.Value is float) { w.WriteString("type", "float"); w.WriteNumber("value", (float)kv.Value); }
                        else { w.WriteString("type", "string"); w.WriteString("value", (string)kv.Value); }
                        w.WriteEndObject();
                    }
                    w.WriteEndObject();
                }
                string tmp = loadedFrom + ".tmp";
                File.WriteAllBytes(tmp, ms.ToArray());
                File.Move(tmp, loadedFrom, true);
            }
        }

        private static void Set(string key, object value) {
            if (key == null) throw new ArgumentNullException("key");
            lock (sync) {
                Ensure();
                values[key] = value;
                Write();
            }
        }

        private static bool TryGet(string key, out object value) {
            lock (sync) {
                Ensure();
                return values.TryGetValue(key ?? "", out value);
            }
        }

        public static void SetInt(string key, int value) { Set(key, value); }
        public static void SetFloat(string key, float value) { Set(key, value); }
        public static void SetString(string key, string value) { Set(key, value ?? ""); }

        public static int GetInt(string key) { return GetInt(key, 0); }

        public static int GetInt(string key, int defaultValue) {
            object v;
            return TryGet(key, out v) && v is int ? (int)v : defaultValue;
        }

        public static float GetFloat(string key) { return GetFloat(key, 0f); }

        public static float GetFloat(string key, float defaultValue) {
            object v;
            return TryGet(key, out v) && v is float ? (float)v : defaultValue;
        }

        public static string GetString(string key) { return GetString(key, ""); }

        public static string GetString(string key, string defaultValue) {
            object v;
            return TryGet(key, out v) && v is string ? (string)v : defaultValue;
        }

        public static bool HasKey(string key) {
            object v;
            return TryGet(key, out v);
        }

        public static void DeleteKey(string key) {
            lock (sync) {
                Ensure();
                if (values.Remove(key ?? "")) Write();
            }
        }

        public static void DeleteAll() {
            lock (sync) {
                Ensure();
                values.Clear();
                Write();
            }
        }

        // Values are written on each change; Save only makes sure the file exists.
        public static void Save() {
            lock (sync) {
                Ensure();
                Write();
            }
        }
    }
}
