// Stand-in of UnityEngine.SceneManagement: loading a scene drops the current scene's objects (not DontDestroyOnLoad ones) and asks the host (EngineHost.SceneBuilder) to build the new one.
using System;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single = 0, Additive = 1 }

    public struct Scene
    {
        readonly string m_Name;
        internal Scene(string name) { m_Name = name; }
        public string name => m_Name ?? "";
        public bool isLoaded => !string.IsNullOrEmpty(m_Name);
        public bool IsValid() => !string.IsNullOrEmpty(m_Name);
        public int buildIndex => -1;
        public GameObject[] GetRootGameObjects()
        {
            bool ddol = m_Name == "DontDestroyOnLoad";
            return Engine.LiveRoots().Where(g => g.m_DontDestroyOnLoad == ddol).ToArray();
        }
        public override string ToString() => name;
    }

    public static class SceneManager
    {
        internal static string s_ActiveScene = "";

        public static Scene GetActiveScene() => new Scene(s_ActiveScene);

        public static void LoadScene(string sceneName) => LoadScene(sceneName, LoadSceneMode.Single);
        // Inside a frame the load happens at the frame's end (Unity: "in the next frame"); called from outside a frame it happens at once.
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            if (Engine.InFrame) Engine.EndOfFrameWork += () => Load(sceneName, mode);
            else Load(sceneName, mode);
        }

        // Loads over a few frames: progress 0.3, 0.6, 0.9; waits at 0.9 while allowSceneActivation is false, then builds the scene.
        public static AsyncOperation LoadSceneAsync(string sceneName) => LoadSceneAsync(sceneName, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            return new AsyncOperation(op =>
            {
                if (op.m_Progress < 0.9f) { op.m_Progress = Math.Min(0.9f, op.m_Progress + 0.3f); return false; }
                if (!op.allowSceneActivation) return false;
                Load(sceneName, mode);
                return true;
            });
        }

        internal static void Load(string sceneName, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
            {
                foreach (GameObject root in Engine.LiveRoots())
                    if (!root.m_DontDestroyOnLoad) Engine.DestroyNow(root);
                s_ActiveScene = sceneName;
                Time.s_LevelLoadTime = Time.s_Time;
            }
            if (EngineHost.SceneBuilder == null) { Debug.LogWarning($"No SceneBuilder: scene '{sceneName}' is empty"); return; }
            Engine.BuildScene(() => EngineHost.SceneBuilder(sceneName));
        }
    }
}
