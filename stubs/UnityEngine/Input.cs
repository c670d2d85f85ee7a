// Plain stand-in for the Unity engine: keyboard/mouse input fed by the host, cursor and cameras.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Only a few of Unity's KeyCode members.
    /// </summary>
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
        Mouse0 = 323, Mouse1, Mouse2
    }

    public static class Input
    {
        static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), up = new HashSet<KeyCode>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static HashSet<string> buttonsDown = new HashSet<string>(), buttonsUp = new HashSet<string>();
        static Vector3 mouse = Center, lastMouse = Center;
        static Vector2 scroll;

        static Vector3 Center { get { return new Vector3(Screen.width / 2f, Screen.height / 2f, 0f); } }

        public static Vector3 mousePosition { get { return mouse; } }
        public static Vector2 mouseScrollDelta { get { return scroll; } }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetKeyUp(KeyCode key) { return up.Contains(key); }
        public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
        public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }

        /// <summary>
        /// True only for a name the host pressed this frame; Unity binds buttons to keys in its
        /// input settings and throws for an undefined name.
        /// </summary>
        public static bool GetButtonDown(string buttonName) { return buttonsDown.Contains(buttonName); }

        // Mouse axes are this frame's movement (pixels * 0.1) unless the host set them; the key axes add the host's value.
        public static float GetAxis(string axisName)
        {
            float set;
            bool explicitly = axes.TryGetValue(axisName, out set);
            switch (axisName)
            {
                case "Mouse X": return explicitly ? set : (mouse.x - lastMouse.x) * 0.1f;
                case "Mouse Y": return explicitly ? set : (mouse.y - lastMouse.y) * 0.1f;
                case "Mouse ScrollWheel": return explicitly ? set : scroll.y * 0.1f;
                case "Horizontal": return Mathf.Clamp(set + Keys(KeyCode.D, KeyCode.RightArrow, KeyCode.A, KeyCode.LeftArrow), -1f, 1f);
                case "Vertical": return Mathf.Clamp(set + Keys(KeyCode.W, KeyCode.UpArrow, KeyCode.S, KeyCode.DownArrow), -1f, 1f);
                default: return set;
            }
        }

        static float Keys(KeyCode pos, KeyCode pos2, KeyCode neg, KeyCode neg2)
        {
            return (GetKey(pos) || GetKey(pos2) ? 1f : 0f) - (GetKey(neg) || GetKey(neg2) ? 1f : 0f);
        }

        internal static void PressKey(KeyCode key) { if (held.Add(key)) down.Add(key); }
        internal static void ReleaseKey(KeyCode key) { if (held.Remove(key)) up.Add(key); }
        internal static void PressMouse(int button) { PressKey(KeyCode.Mouse0 + button); }
        internal static void ReleaseMouse(int button) { ReleaseKey(KeyCode.Mouse0 + button); }
        internal static void SetAxis(string axisName, float value) { axes[axisName] = value; }
        internal static void PressButton(string buttonName) { buttonsDown.Add(buttonName); }
        internal static void SetMousePosition(Vector2 position) { mouse = position; }
        internal static void SetScroll(float y) { scroll = new Vector2(0f, y); }

        internal static void EndFrame()
        {
            down.Clear();
            up.Clear();
            buttonsUp = buttonsDown;
            buttonsDown = new HashSet<string>();
            scroll = Vector2.zero;
            axes.Remove("Mouse X");
            axes.Remove("Mouse Y");
            axes.Remove("Mouse ScrollWheel");
            lastMouse = mouse;
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            up.Clear();
            axes.Clear();
            buttonsDown.Clear();
            buttonsUp.Clear();
            mouse = lastMouse = Center;
            scroll = Vector2.zero;
        }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        internal static Texture2D current;
        internal static Vector2 hotspot;

        /// <summary>
        /// Only stores the texture and hotspot; cursorMode is ignored, and nothing changes on
        /// screen.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
        {
            current = texture;
            Cursor.hotspot = hotspot;
        }
    }

    public class Camera : Behaviour
    {
        static readonly List<Camera> cameras = new List<Camera>();

        public static Camera main
        {
            get { return cameras.Find(c => c.enabled && c.gameObject.activeInHierarchy && c.gameObject.tag == "MainCamera"); }
        }
        /// <summary>
        /// Always null here; in Unity it is the camera rendering during render callbacks.
        /// </summary>
        public static Camera current { get { return null; } }

        public float fieldOfView { get; set; } = 60f;
        internal float nearClipPlane { get; set; } = 0.3f;
        public RenderTexture targetTexture { get; internal set; }

        int pixelWidth { get { return targetTexture != null && targetTexture.width > 0 ? targetTexture.width : Screen.width; } }
        int pixelHeight { get { return targetTexture != null && targetTexture.height > 0 ? targetTexture.height : Screen.height; } }
        internal float aspect { get { return (float)pixelWidth / pixelHeight; } }
        float TanHalfFov { get { return Mathf.Tan(fieldOfView * 0.5f * Mathf.Deg2Rad); } }

        internal override void OnCreatedInternal() { base.OnCreatedInternal(); cameras.Add(this); }
        internal override void OnDestroyedInternal() { base.OnDestroyedInternal(); cameras.Remove(this); }

        // Screen origin bottom-left, z = distance along the camera's forward.
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 p = Quaternion.Inverse(transform.rotation) * (position - transform.position);
            float h = p.z * TanHalfFov, w = h * aspect;
            return new Vector3((0.5f + 0.5f * p.x / w) * pixelWidth, (0.5f + 0.5f * p.y / h) * pixelHeight, p.z);
        }

        internal Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float h = position.z * TanHalfFov, w = h * aspect;
            var local = new Vector3((position.x / pixelWidth * 2f - 1f) * w, (position.y / pixelHeight * 2f - 1f) * h, position.z);
            return transform.position + transform.rotation * local;
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            Vector3 origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane));
            return new Ray(origin, origin - transform.position);
        }
    }
}
