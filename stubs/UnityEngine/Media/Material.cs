// Stand-in of UnityEngine.Material: a shader and the named properties set on it.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        private readonly Dictionary<string, Texture> textures = new Dictionary<string, Texture>();
        private readonly Dictionary<string, Color> colors = new Dictionary<string, Color>();
        private int m_RenderQueue = -1;

        public Material(Shader shader) {
            this.shader = shader;
            name = shader != null ? shader.name : "";
        }

        public Material(Material source) {
            name = source.name;
            shader = source.shader;
            m_RenderQueue = source.m_RenderQueue;
            foreach (KeyValuePair<string, float> kv in source.floats) floats[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Texture> kv in source.textures) textures[kv.Key] = kv.Value;
            foreach (KeyValuePair<string, Color> kv in source.colors) colors[kv.Key] = kv.Value;
        }

        public Shader shader { get; set; }

        // -1 means "the shader's queue", as in Unity.
        public int renderQueue {
            get { return m_RenderQueue >= 0 ? m_RenderQueue : (shader != null ? shader.renderQueue : 2000); }
            set { m_RenderQueue = value; }
        }

        public Texture mainTexture { get { return GetTexture("_MainTex"); } set { SetTexture("_MainTex", value); } }
        public Color color { get { return GetColor("_Color"); } set { SetColor("_Color", value); } }

        public void SetFloat(string name, float value) { floats[name] = value; }
        public float GetFloat(string name) { float v; return floats.TryGetValue(name, out v) ? v : 0f; }
        public void SetInt(string name, int value) { floats[name] = value; }
        public int GetInt(string name) { return (int)GetFloat(name); }
        public void SetTexture(string name, Texture value) { textures[name] = value; }
        public Texture GetTexture(string name) { Texture v; return textures.TryGetValue(name, out v) ? v : null; }
        public void SetColor(string name, Color value) { colors[name] = value; }
        public Color GetColor(string name) { Color v; return colors.TryGetValue(name, out v) ? v : new Color(1f, 1f, 1f, 1f); }

        /// <summary>
        /// Only names set on this material count here, while Unity asks the shader, so a property
        /// that the shader declares but nothing has set gives false in this stub.
        /// </summary>
        public bool HasProperty(string name) {
            return floats.ContainsKey(name) || textures.ContainsKey(name) || colors.ContainsKey(name);
        }
    }
}
