// Stand-in of UnityEngine.Resources: a GameObject comes from the layout `<Resources>/<path>.prefab`, a sound from `<path>.wav|mp3|ogg`; other art asked for by path is a blank placeholder
// (so is a material shipped as `<path>.mat`, also when asked for untyped).
using System;
using System.Collections.Generic;
using System.IO;

namespace UnityEngine
{
    public static class Resources
    {
        static readonly Dictionary<string, Object> s_Cache = new Dictionary<string, Object>();

        // APP_RESOURCES_DIR, else the Resources folder beside the running program
        internal static string Root
        {
            get
            {
                string dir = Environment.GetEnvironmentVariable("APP_RESOURCES_DIR");
                return string.IsNullOrEmpty(dir) ? Path.Combine(AppContext.BaseDirectory, "Resources") : dir;
            }
        }

        public static Object Load(string path) => Load(path, typeof(Object));
        public static T Load<T>(string path) where T : Object => Load(path, typeof(T)) as T;

        public static Object Load(string path, Type systemTypeInstance)
        {
            if (path == null) return null;
            Type type = systemTypeInstance ?? typeof(Object);
            path = path.Replace('\\', '/').Trim('/');
            if (type == typeof(Object) && File.Exists(Path.Combine(Root, path + ".mat"))) type = typeof(Material);
            if (type == typeof(Object) || type == typeof(GameObject) || typeof(Component).IsAssignableFrom(type))
            {
                GameObject prefab = LoadPrefab(path);
                if (prefab == null) return null;
                if (typeof(Component).IsAssignableFrom(type)) return prefab.GetComponent(type);
                return prefab;
            }
            string key = type.FullName + ":" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && cached) return cached;
            Object asset = type == typeof(AudioClip) ? LoadAudio(path) : Placeholder(type);
            if (asset == null) return null;
            asset.name = Path.GetFileName(path);
            s_Cache[key] = asset;
            return asset;
        }

        static GameObject LoadPrefab(string path)
        {
            string key = "prefab:" + path;
            if (s_Cache.TryGetValue(key, out Object cached) && cached) return (GameObject)cached;
            string file = Path.Combine(Root, path + ".prefab");
            if (!File.Exists(file)) return null;
            GameObject go = PrefabLayout.Parse(File.ReadAllText(file), file);
            if (go == null) return null;
            go.name = Path.GetFileName(path);
            s_Cache[key] = go;
            return go;
        }

        // A shipped sound (<path>.wav/.mp3/.ogg), its length read from the file; else the blank clip
        static Object LoadAudio(string path)
        {
            foreach (string ext in new[] { ".wav", ".mp3", ".ogg" })
            {
                string file = Path.Combine(Root, path + ext);
                if (File.Exists(file)) return AudioClip.FromFileData(File.ReadAllBytes(file), Path.GetFileName(path));
            }
            return Placeholder(typeof(AudioClip));
        }

        /// <summary>
        /// A path with no file still gives a blank asset for these types, and any other type gives
        /// null; Unity's Resources.Load gives null whenever nothing is at the path.
        /// </summary>
        static Object Placeholder(Type type)
        {
            if (type == typeof(Sprite)) return Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), new Vector2(0.5f, 0.5f));   // a sprite always has its texture
            if (type == typeof(Texture2D) || type == typeof(Texture)) return new Texture2D(1, 1);
            if (type == typeof(AudioClip)) return new AudioClip();
            if (type == typeof(Shader)) return new Shader();
            if (type == typeof(Material)) return new Material(new Shader());
            return null;
        }

        /// <summary>
        /// Here this only empties the load cache, so later loads build fresh assets; Unity unloads
        /// the assets that nothing references.
        /// </summary>
        public static AsyncOperation UnloadUnusedAssets()
        {
            s_Cache.Clear();
            return AsyncOperation.Done();
        }

        internal static void Reset() => s_Cache.Clear();
    }
}
