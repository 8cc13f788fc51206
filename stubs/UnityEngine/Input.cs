// Stand-in for Unity's input, screen, quality and cursor settings: state the host sets, read by the game.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9, Escape = 27, Space = 32, E = 101, M = 109, P = 112, Y = 121, Mouse0 = 323, Mouse1
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> down = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 mouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);

        static Input() { EngineHost.Resetting += () => { down.Clear(); axes.Clear(); mouse = new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); }; }

        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        /// <summary>
        /// An axis name that was never set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis not defined in its input settings.
        /// </summary>
        public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
        public static Vector3 mousePosition { get { return mouse; } }

        // host-side: a press is "down" for the next frame.
        public static void PressKey(KeyCode key) { down.Add(key); }
        public static void PressMouseButton(int button) { down.Add(KeyCode.Mouse0 + button); }
        // host-side: an axis value ("Mouse X", "Mouse Y", "Mouse ScrollWheel", ...) is this frame's movement.
        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        public static void SetMousePosition(Vector3 position) { mouse = position; }

        internal static void EndFrame() { down.Clear(); axes.Clear(); }

        internal static void DispatchMouseDown()
        {
            if (!GetMouseButtonDown(0)) return;
            Camera cam = Camera.main;
            RaycastHit hit;
            if (cam != null && Physics.Raycast(cam.ScreenPointToRay(mouse), out hit))
                hit.collider.gameObject.SendMessage("OnMouseDown", null);
        }
    }

    public struct Resolution
    {
        public int width, height, refreshRate;
    }

    public static class Screen
    {
        static readonly Resolution desktop = new Resolution { width = 1920, height = 1080, refreshRate = 60 };
        public static int width = desktop.width, height = desktop.height;
        public static bool fullScreen = true;

        static Screen() { EngineHost.Resetting += () => { width = desktop.width; height = desktop.height; fullScreen = true; }; }

        // Windowed, this is the desktop's mode; full screen, the mode set.
        public static Resolution currentResolution { get { return fullScreen ? R(width, height) : desktop; } }
        public static Resolution[] resolutions
        {
            // Always these three fixed modes here, while Unity lists the modes the display
            // actually supports.
            get { return new[] { R(1280, 720), R(1600, 900), R(1920, 1080) }; }
        }
        static Resolution R(int w, int h) { return new Resolution { width = w, height = h, refreshRate = desktop.refreshRate }; }

        /// <summary>
        /// The new size applies at once here; in Unity the switch takes effect only after the
        /// current frame ends.
        /// </summary>
        public static void SetResolution(int w, int h, bool fullscreen) { width = w; height = h; fullScreen = fullscreen; }
    }

    public static class QualitySettings
    {
        public static int vSyncCount = 1;
        static QualitySettings() { EngineHost.Resetting += () => vSyncCount = 1; }
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static bool visible = true;
        public static CursorLockMode lockState;
        static Cursor() { EngineHost.Resetting += () => { visible = true; lockState = CursorLockMode.None; }; }
    }
}
