// Stand-in for the Unity engine's Input and Screen (not the real engine): no input device (no touches, keys or buttons); a 1280x720 screen.
namespace UnityEngine
{
    public enum TouchPhase { Moved = 1 }

    public struct Touch
    {
        public Vector2 position { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public TouchPhase phase { get; set; }
    }

    public enum KeyCode { None = 0, Escape = 27 }

    public static class Input
    {
        public static Vector3 mousePosition { get { return Vector3.zero; } }
        public static int touchCount { get { return 0; } }

        public static Touch GetTouch(int index)
        {
            throw new System.ArgumentException("Index out of bounds.");
        }

        public static bool GetKeyDown(KeyCode key) { return false; }
        public static bool GetKeyUp(KeyCode key) { return false; }
        public static float GetAxis(string axisName) { return 0f; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
        public int refreshRate { get; set; }

        public override string ToString() { return width + " x " + height + " @ " + refreshRate + "Hz"; }
    }

    public static class Screen
    {
        static int s_width = 1280, s_height = 720;

        public static int width { get { return s_width; } }
        public static int height { get { return s_height; } }
        /// <summary>
        /// Fixed at 96 here; Unity reports the display's own dpi, or 0 when it cannot tell.
        /// </summary>
        public static float dpi { get { return 96f; } }
        public static bool fullScreen { get; set; }

        public static Resolution currentResolution
        {
            get { return new Resolution { width = s_width, height = s_height, refreshRate = 60 }; }
        }

        /// <summary>
        /// Applied at once here, while Unity switches the resolution only once the current frame
        /// ends.
        /// </summary>
        public static void SetResolution(int width, int height, bool fullscreen)
        {
            s_width = width;
            s_height = height;
            fullScreen = fullscreen;
        }
    }
}
