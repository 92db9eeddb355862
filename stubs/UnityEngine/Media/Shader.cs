// Stand-in of UnityEngine.Shader: a named shader placeholder (nothing is rendered).
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        // Used by Find and by Resources' placeholders.
        internal Shader() { }

        internal Shader(string shaderName) { name = shaderName; }

        public int renderQueue { get; internal set; } = 2000;

        public static Shader Find(string name) {
            return new Shader(name);
        }
    }
}
