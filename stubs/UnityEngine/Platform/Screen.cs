// Stand-in of UnityEngine.Screen: the phone's screen size in pixels (portrait 1080x1920 unless the host sets another).
namespace UnityEngine
{
    public static class Screen
    {
        // Settable by the host or a test (Unity's are read-only; see also SetResolution).
        public static int width { get; set; } = 1080;
        public static int height { get; set; } = 1920;
        public static float dpi { get; set; } = 440f;
        public static bool fullScreen { get; set; } = true;

        public static void SetResolution(int width, int height, bool fullscreen) {
            Screen.width = width;
            Screen.height = height;
            fullScreen = fullscreen;
        }
    }
}
