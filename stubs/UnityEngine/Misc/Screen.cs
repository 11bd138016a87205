// Stand-in for Unity's Screen: a fixed-size display whose size the host or a test sets with Screen.SetSize.
namespace UnityEngine
{
    public enum ScreenOrientation { Unknown = 0, Portrait = 1, PortraitUpsideDown = 2, LandscapeLeft = 3, LandscapeRight = 4, AutoRotation = 5, Landscape = 3 }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static float dpi { get; set; } = 160f;
        public static bool fullScreen { get; set; } = true;
        public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;
        public static int sleepTimeout { get; set; } = -2;

        /// <summary>Host/test API: the size in pixels of the pretend display.</summary>
        public static void SetSize(int pixelWidth, int pixelHeight)
        {
            width = pixelWidth;
            height = pixelHeight;
        }

        public static void SetResolution(int width, int height, bool fullscreen)
        {
            SetSize(width, height);
            fullScreen = fullscreen;
        }
    }
}
