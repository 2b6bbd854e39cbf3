// Stand-in for Unity's Input (mouse, keys, touches) and KeyCode: the device is driven by the input script between frames.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum TouchPhase { Began = 0, Moved = 1, Stationary = 2, Ended = 3, Canceled = 4 }
    public enum TouchType { Direct = 0, Indirect = 1, Stylus = 2 }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
        public Vector2 rawPosition { get; set; }
        public Vector2 deltaPosition { get; set; }
        public float deltaTime { get; set; }
        public int tapCount { get; set; }
        public TouchPhase phase { get; set; }
        public TouchType type { get; set; }
        public float pressure { get; set; }
        public float radius { get; set; }
    }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271,
        UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276, Insert = 277, Home = 278, End = 279, PageUp = 280, PageDown = 281,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
        RightShift = 303, LeftShift = 304, RightControl = 305, LeftControl = 306, RightAlt = 307, LeftAlt = 308, LeftCommand = 310, RightCommand = 309,
        Mouse0 = 323, Mouse1 = 324, Mouse2 = 325
    }

    public static class Input
    {
        static readonly Queue<Action> _events = new Queue<Action>();
        static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
        static Vector3 _mouse, _lastMouse;
        static readonly bool[] _button = new bool[3], _buttonDown = new bool[3], _buttonUp = new bool[3];

        public static Vector3 mousePosition => _mouse;
        /// <summary>
        /// Always zero in this stub, while Unity reports the scroll wheel's movement for the frame.
        /// </summary>
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool mousePresent => true;
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; }
        public static bool simulateMouseWithTouches { get; set; }
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool GetMouseButton(int button) => button >= 0 && button < 3 && _button[button];
        public static bool GetMouseButtonDown(int button) => button >= 0 && button < 3 && _buttonDown[button];
        public static bool GetMouseButtonUp(int button) => button >= 0 && button < 3 && _buttonUp[button];
        public static bool GetKey(KeyCode key) => _held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => _down.Contains(key);
        public static bool GetKeyUp(KeyCode key) => _up.Contains(key);
        /// <summary>
        /// Names that KeyOf cannot map become KeyCode.None and read false, whereas Unity throws
        /// ArgumentException for a key name it does not know.
        /// </summary>
        public static bool GetKey(string name) => GetKey(KeyOf(name));
        public static bool GetKeyDown(string name) => GetKeyDown(KeyOf(name));
        public static bool GetKeyUp(string name) => GetKeyUp(KeyOf(name));
        /// <summary>
        /// Besides keys, only mouse button 0 counts here, whereas Unity's anyKey and anyKeyDown
        /// also react to the other mouse buttons.
        /// </summary>
        public static bool anyKey => _held.Count > 0 || _button[0];
        public static bool anyKeyDown => _down.Count > 0 || _buttonDown[0];
        /// <summary>
        /// Always empty here, while Unity gives the characters typed during the frame.
        /// </summary>
        public static string inputString => "";
        /// <summary>
        /// Only Fire1 is known, and it reads mouse button 0; other names give false, whereas Unity
        /// reads buttons from the Input Manager and throws for undefined names.
        /// </summary>
        public static bool GetButton(string name) => name == "Fire1" ? _button[0] : false;
        public static bool GetButtonDown(string name) => name == "Fire1" ? _buttonDown[0] : false;
        public static bool GetButtonUp(string name) => name == "Fire1" ? _buttonUp[0] : false;
        public static float GetAxisRaw(string axisName) => GetAxis(axisName);
        /// <summary>
        /// Keys give raw values, e.g. D held and A released gives 1 − 0 = 1, with no smoothing,
        /// unlike Unity's GetAxis, which eases toward that value; an unknown axis gives 0 where
        /// Unity throws.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            switch (axisName)
            {
                case "Horizontal": return (GetKey(KeyCode.D) || GetKey(KeyCode.RightArrow) ? 1 : 0) - (GetKey(KeyCode.A) || GetKey(KeyCode.LeftArrow) ? 1 : 0);
                case "Vertical": return (GetKey(KeyCode.W) || GetKey(KeyCode.UpArrow) ? 1 : 0) - (GetKey(KeyCode.S) || GetKey(KeyCode.DownArrow) ? 1 : 0);
                case "Mouse X": return (_mouse.x - _lastMouse.x) * 0.1f;
                case "Mouse Y": return (_mouse.y - _lastMouse.y) * 0.1f;
                default: return 0;
            }
        }

        /// <summary>Parses a key name as Unity's KeyCode names or the short names of the input script (w, up, space …).</summary>
        public static KeyCode KeyOf(string name)
        {
            if (string.IsNullOrEmpty(name)) return KeyCode.None;
            switch (name.ToLowerInvariant())
            {
                case "up": return KeyCode.UpArrow;
                case "down": return KeyCode.DownArrow;
                case "left": return KeyCode.LeftArrow;
                case "right": return KeyCode.RightArrow;
                case "enter": return KeyCode.Return;
                case "esc": return KeyCode.Escape;
                case "ctrl": return KeyCode.LeftControl;
                case "shift": return KeyCode.LeftShift;
            }
            if (name.Length == 1 && char.IsDigit(name[0])) return KeyCode.Alpha0 + (name[0] - '0');
            return Enum.TryParse<KeyCode>(name, true, out var k) ? k : KeyCode.None;
        }

        // ----- host side: events are queued and applied one a frame -----
        /// <summary>Whether device events are still waiting for their frame.</summary>
        public static bool HasPendingEvents => _events.Count > 0;
        public static void QueuePointer(Vector2 position, bool? pressed, int button = 0) => _events.Enqueue(() =>
        {
            _mouse = new Vector3(position.x, position.y, 0);
            if (pressed == true && !_button[button]) { _button[button] = true; _buttonDown[button] = true; }
            if (pressed == false && _button[button]) { _button[button] = false; _buttonUp[button] = true; }
        });
        public static void QueueKey(KeyCode key, bool pressed) => _events.Enqueue(() =>
        {
            if (pressed && _held.Add(key)) _down.Add(key);
            if (!pressed && _held.Remove(key)) _up.Add(key);
        });
        public static void QueueIdleFrame() => _events.Enqueue(() => { });
        internal static void BeginFrame()
        {
            if (_events.Count > 0) _events.Dequeue()();
        }
        internal static void EndFrame()
        {
            _lastMouse = _mouse;
            _down.Clear(); _up.Clear();
            for (int i = 0; i < 3; i++) { _buttonDown[i] = false; _buttonUp[i] = false; }
        }
        /// <summary>Clears the device state (for a fresh start in the same process).</summary>
        public static void ResetDevice()
        {
            _events.Clear(); _held.Clear(); _down.Clear(); _up.Clear();
            for (int i = 0; i < 3; i++) { _button[i] = _buttonDown[i] = _buttonUp[i] = false; }
            _mouse = _lastMouse = Vector3.zero;
        }
    }

    /// <summary>Stand-in for the device's picker (gallery/camera): the next pick answers with this file (input script `pick FILE`).</summary>
    public static class DevicePicker
    {
        static readonly Queue<string> _picks = new Queue<string>();
        public static void QueuePick(string path) => _picks.Enqueue(path);
        /// <summary>The next picked file's path, or null when none was queued (the user cancelled).</summary>
        public static string TakePick() => _picks.Count > 0 ? _picks.Dequeue() : null;
        public static void Clear() => _picks.Clear();
    }

    public struct LayerMask
    {
        static readonly string[] Names = new string[32];
        static LayerMask()
        {
            Names[0] = "Default"; Names[1] = "TransparentFX"; Names[2] = "Ignore Raycast"; Names[4] = "Water"; Names[5] = "UI";
            // the project's layers (src/Sample_Codes/Layers.cs); Floor, Wall and Ceiling keep the numbers the code also
            // uses directly (1 << 8, 1 << 10, 1 << 11); 6 (room tags) and 7 (AR planes) are used by number only
            Names[8] = "Floor"; Names[10] = "Wall"; Names[11] = "Ceiling";
            var user = new[] { "PageOverlay", "Page2D", "SceneOverlay", "Scene2D", "Node", "WallOpening", "Window", "FlatBase", "Door", "Furniture", "Ground", "TempPlane" };
            for (int i = 0; i < user.Length; i++) Names[12 + i] = user[i];
        }
        int _mask;
        public int value { get => _mask; set => _mask = value; }
        public static implicit operator int(LayerMask mask) => mask._mask;
        public static implicit operator LayerMask(int intVal) => new LayerMask { _mask = intVal };
        public static string LayerToName(int layer) => layer >= 0 && layer < 32 ? Names[layer] ?? "" : "";
        public static int NameToLayer(string layerName) => Array.IndexOf(Names, layerName);
        public static int GetMask(params string[] layerNames)
        {
            int m = 0;
            foreach (var n in layerNames) { int l = NameToLayer(n); if (l >= 0) m |= 1 << l; }
            return m;
        }
    }
}
