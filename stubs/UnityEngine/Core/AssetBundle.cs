// Stand-in of UnityEngine.AssetBundle: a bundle file holds prefab layouts, each after a line `#asset NAME`; loads finish on the next frame.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;

namespace UnityEngine
{
    public class AssetBundle : Object
    {
        static readonly Dictionary<string, AssetBundle> s_Loaded = new Dictionary<string, AssetBundle>();
        readonly Dictionary<string, List<string>> m_Layouts;
        readonly Dictionary<string, GameObject> m_Assets = new Dictionary<string, GameObject>();
        string m_Path;

        AssetBundle(Dictionary<string, List<string>> layouts) { m_Layouts = layouts; }

        public static AssetBundle LoadFromFile(string path)
        {
            if (path == null || !File.Exists(path)) { Debug.LogError("Unable to open archive file: " + path); return null; }
            string full = Path.GetFullPath(path);
            if (s_Loaded.ContainsKey(full)) { Debug.LogError($"The AssetBundle '{path}' can't be loaded because another AssetBundle with the same files is already loaded."); return null; }
            var bundle = new AssetBundle(PrefabLayout.SplitBundle(File.ReadAllText(path))) { m_Path = full };
            bundle.name = Path.GetFileName(path);
            s_Loaded[full] = bundle;
            return bundle;
        }
        public static AssetBundleCreateRequest LoadFromFileAsync(string path) => new AssetBundleCreateRequest(() => LoadFromFile(path));

        public static AssetBundle LoadFromMemory(byte[] binary)
        {
            if (binary == null) return null;
            return new AssetBundle(PrefabLayout.SplitBundle(Encoding.UTF8.GetString(binary))) { name = "memory" };
        }
        public static AssetBundleCreateRequest LoadFromMemoryAsync(byte[] binary) => new AssetBundleCreateRequest(() => LoadFromMemory(binary));

        public string[] GetAllAssetNames() => m_Layouts.Keys.ToArray();
        public bool Contains(string name) => Key(name) != null;

        string Key(string name)
        {
            if (name == null) return null;
            if (m_Layouts.ContainsKey(name)) return name;
            string stem = Path.GetFileNameWithoutExtension(name);
            return m_Layouts.Keys.FirstOrDefault(k => string.Equals(k, name, StringComparison.OrdinalIgnoreCase))
                ?? m_Layouts.Keys.FirstOrDefault(k => string.Equals(Path.GetFileNameWithoutExtension(k), stem, StringComparison.OrdinalIgnoreCase));
        }

        public Object LoadAsset(string name) => LoadAsset(name, typeof(Object));
        public T LoadAsset<T>(string name) where T : Object => LoadAsset(name, typeof(T)) as T;
        public Object LoadAsset(string name, Type type)
        {
            if (m_Destroyed) return null;
            string key = Key(name);
            if (key == null) return null;
            if (!m_Assets.TryGetValue(key, out GameObject go) || !go)
            {
                go = PrefabLayout.Parse(m_Layouts[key], name + " in " + this.name);
                if (go == null) return null;
                go.name = Path.GetFileNameWithoutExtension(key);
                m_Assets[key] = go;
            }
            if (typeof(Component).IsAssignableFrom(type)) return go.GetComponent(type);
            return type.IsInstanceOfType(go) ? go : null;
        }
        public AssetBundleRequest LoadAssetAsync(string name) => LoadAssetAsync(name, typeof(Object));
        public AssetBundleRequest LoadAssetAsync<T>(string name) => LoadAssetAsync(name, typeof(T));
        public AssetBundleRequest LoadAssetAsync(string name, Type type) => new AssetBundleRequest(() => LoadAsset(name, type));

        public void Unload(bool unloadAllLoadedObjects)
        {
            if (m_Path != null) s_Loaded.Remove(m_Path);
            if (unloadAllLoadedObjects)
                foreach (GameObject go in m_Assets.Values) Engine.DestroyNow(go);
            m_Assets.Clear();
            m_Destroyed = true;
        }

        internal static void Reset() => s_Loaded.Clear();
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        AssetBundle m_Bundle;
        /// <summary>
        /// The bundle is read synchronously while the request is built, so it is ready before the
        /// first yield. Unity loads it in the background.
        /// </summary>
        internal AssetBundleCreateRequest(Func<AssetBundle> load) : base(op => true) { m_Bundle = load(); }
        public AssetBundle assetBundle => m_Bundle;
    }

    public class AssetBundleRequest : AsyncOperation
    {
        Object m_Asset;
        /// <summary>
        /// The asset is loaded synchronously while the request is built. Unity loads it in the
        /// background.
        /// </summary>
        internal AssetBundleRequest(Func<Object> load) : base(op => true) { m_Asset = load(); }
        public Object asset => m_Asset;
        public Object[] allAssets => m_Asset == null ? new Object[0] : new[] { m_Asset };
    }
}
