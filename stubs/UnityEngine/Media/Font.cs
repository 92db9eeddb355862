// Stand-in of UnityEngine.Font: a named font (no glyphs are rendered).
namespace UnityEngine
{
    public sealed class Font : Object
    {
        public Font() { }

        public Font(string name) { this.name = name; }

        public string[] fontNames { get; set; } = new string[0];
        public bool dynamic { get; private set; }
        public int fontSize { get; private set; }

        public static Font CreateDynamicFontFromOSFont(string fontname, int size) {
            return CreateDynamicFontFromOSFont(new string[] { fontname }, size);
        }

        public static Font CreateDynamicFontFromOSFont(string[] fontnames, int size) {
            Font f = new Font(fontnames != null && fontnames.Length > 0 ? fontnames[0] : "");
            f.fontNames = fontnames ?? new string[0];
            f.dynamic = true;
            f.fontSize = size;
            return f;
        }
    }
}
