// Stand-in for the Unity engine: Input (fed by Host), KeyCode, Touch, Gyroscope.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Clear = 12, Return = 13, Pause = 19, Escape = 27, Space = 32, Exclaim = 33, DoubleQuote = 34, Hash = 35, Dollar = 36,
        Ampersand = 38, Quote = 39, LeftParen = 40, RightParen = 41, Asterisk = 42, Plus = 43, Comma = 44, Minus = 45, Period = 46, Slash = 47,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        Colon = 58, Semicolon = 59, Less = 60, Equals = 61, Greater = 62, Question = 63, At = 64, LeftBracket = 91, Backslash = 92, RightBracket = 93, Caret = 94, Underscore = 95, BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, Keypad0 = 256, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9,
        KeypadPeriod = 266, KeypadDivide, KeypadMultiply, KeypadMinus, KeypadPlus, KeypadEnter, KeypadEquals,
        UpArrow = 273, DownArrow, RightArrow, LeftArrow, Insert, Home, End, PageUp, PageDown,
        F1 = 282, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12, F13, F14, F15,
        Numlock = 300, CapsLock, ScrollLock, RightShift, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt, RightCommand, LeftCommand, LeftWindows = 311, RightWindows, AltGr, Help = 315, Print, SysReq, Break, Menu,
        RightApple = 309, LeftApple = 310,
        Mouse0 = 323, Mouse1, Mouse2, Mouse3, Mouse4, Mouse5, Mouse6,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5, JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9,
        JoystickButton10, JoystickButton11, JoystickButton12, JoystickButton13, JoystickButton14, JoystickButton15, JoystickButton16, JoystickButton17, JoystickButton18, JoystickButton19
    }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }
    public enum TouchType { Direct, Indirect, Stylus }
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
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        public Quaternion attitude => Quaternion.identity;
        public Vector3 rotationRate => Vector3.zero;
        public Vector3 rotationRateUnbiased => Vector3.zero;
        public Vector3 gravity => new Vector3(0, -1, 0);
        public Vector3 userAcceleration => Vector3.zero;
        public float updateInterval { get; set; } = 0.0167f;
    }

    public enum DeviceOrientation { Unknown, Portrait, PortraitUpsideDown, LandscapeLeft, LandscapeRight, FaceUp, FaceDown }
    public enum IMECompositionMode { Auto, On, Off }

    public static class Input
    {
        internal static readonly Queue<KeyCode> s_PendingKeys = new Queue<KeyCode>();
        internal static readonly Queue<(int, bool)> s_PendingMouse = new Queue<(int, bool)>();
        internal static readonly Dictionary<string, float> s_Axes = new Dictionary<string, float>();
        static readonly HashSet<KeyCode> s_Held = new HashSet<KeyCode>(), s_Down = new HashSet<KeyCode>(), s_Up = new HashSet<KeyCode>(), s_Releasing = new HashSet<KeyCode>();
        static readonly bool[] s_Mouse = new bool[7], s_MouseDown = new bool[7], s_MouseUp = new bool[7];
        static readonly Gyroscope s_Gyro = new Gyroscope();

        internal static void BeginFrame()
        {
            s_Down.Clear(); s_Up.Clear();
            foreach (var k in s_Releasing) { s_Held.Remove(k); s_Up.Add(k); }
            s_Releasing.Clear();
            while (s_PendingKeys.Count > 0) { var k = s_PendingKeys.Dequeue(); if (s_Down.Add(k)) { s_Held.Add(k); s_Releasing.Add(k); } }
            Array.Clear(s_MouseDown, 0, 7); Array.Clear(s_MouseUp, 0, 7);
            var changed = new bool[7]; var rest = new Queue<(int, bool)>();
            while (s_PendingMouse.Count > 0)
            {
                var (b, down) = s_PendingMouse.Dequeue();
                if (b < 0 || b > 6) continue;
                if (changed[b]) { rest.Enqueue((b, down)); continue; }
                if (s_Mouse[b] == down) continue;
                s_Mouse[b] = down; changed[b] = true;
                if (down) s_MouseDown[b] = true; else s_MouseUp[b] = true;
            }
            while (rest.Count > 0) s_PendingMouse.Enqueue(rest.Dequeue());
        }
        internal static void ResetState()
        {
            s_PendingKeys.Clear(); s_PendingMouse.Clear(); s_Axes.Clear(); s_Held.Clear(); s_Down.Clear(); s_Up.Clear(); s_Releasing.Clear();
            Array.Clear(s_Mouse, 0, 7); Array.Clear(s_MouseDown, 0, 7); Array.Clear(s_MouseUp, 0, 7);
            mousePosition = new Vector3(960, 540, 0); s_Gyro.enabled = false;
        }

        static bool Mouse(KeyCode k, bool[] arr) => k >= KeyCode.Mouse0 && k <= KeyCode.Mouse6 && arr[k - KeyCode.Mouse0];
        public static bool GetKey(KeyCode key) => s_Held.Contains(key) || Mouse(key, s_Mouse);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key) || Mouse(key, s_MouseDown);
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key) || Mouse(key, s_MouseUp);
        public static bool GetKey(string name) => GetKey(Parse(name));
        public static bool GetKeyDown(string name) => GetKeyDown(Parse(name));
        public static bool GetKeyUp(string name) => GetKeyUp(Parse(name));
        static KeyCode Parse(string name)
        {
            name = name.Trim().ToLowerInvariant();
            switch (name)
            {
                case "escape": return KeyCode.Escape; case "space": return KeyCode.Space; case "return": case "enter": return KeyCode.Return;
                case "up": return KeyCode.UpArrow; case "down": return KeyCode.DownArrow; case "left": return KeyCode.LeftArrow; case "right": return KeyCode.RightArrow;
                case "left ctrl": return KeyCode.LeftControl; case "right ctrl": return KeyCode.RightControl; case "left alt": return KeyCode.LeftAlt; case "right alt": return KeyCode.RightAlt;
                case "left shift": return KeyCode.LeftShift; case "right shift": return KeyCode.RightShift; case "backspace": return KeyCode.Backspace; case "tab": return KeyCode.Tab;
            }
            if (name.Length == 1 && name[0] >= '0' && name[0] <= '9') return KeyCode.Alpha0 + (name[0] - '0');
            if (Enum.TryParse(name, true, out KeyCode k)) return k;
            throw new ArgumentException("Input Key named: " + name + " is unknown");
        }

        public static bool GetMouseButton(int b) => b >= 0 && b < 7 && s_Mouse[b];
        public static bool GetMouseButtonDown(int b) => b >= 0 && b < 7 && s_MouseDown[b];
        public static bool GetMouseButtonUp(int b) => b >= 0 && b < 7 && s_MouseUp[b];

        static KeyCode[] ButtonKeys(string name)
        {
            switch (name)
            {
                case "Fire1": return new[] { KeyCode.Mouse0, KeyCode.LeftControl, KeyCode.JoystickButton0 };
                case "Fire2": return new[] { KeyCode.Mouse1, KeyCode.LeftAlt, KeyCode.JoystickButton1 };
                case "Fire3": return new[] { KeyCode.Mouse2, KeyCode.LeftShift, KeyCode.JoystickButton2 };
                case "Jump": return new[] { KeyCode.Space, KeyCode.JoystickButton3 };
                case "Submit": return new[] { KeyCode.Return, KeyCode.KeypadEnter, KeyCode.JoystickButton0 };
                case "Cancel": return new[] { KeyCode.Escape, KeyCode.JoystickButton1 };
                default: return new KeyCode[0];
            }
        }
        public static bool GetButton(string name) => ButtonKeys(name).Any(GetKey) || (s_Axes.TryGetValue(name, out var v) && v != 0);
        public static bool GetButtonDown(string name) => ButtonKeys(name).Any(GetKeyDown);
        public static bool GetButtonUp(string name) => ButtonKeys(name).Any(GetKeyUp);
        public static float GetAxis(string name) => s_Axes.TryGetValue(name, out var v) ? v : 0f;
        public static float GetAxisRaw(string name) => s_Axes.TryGetValue(name, out var v) ? v : 0f;
        public static void ResetInputAxes() { s_Axes.Clear(); }

        public static Vector3 mousePosition { get; internal set; } = new Vector3(960, 540, 0);
        public static Vector2 mouseScrollDelta => Vector2.zero;
        public static bool mousePresent => true;
        public static bool anyKey => s_Held.Count > 0 || s_Mouse.Any(x => x);
        public static bool anyKeyDown => s_Down.Count > 0 || s_MouseDown.Any(x => x);
        public static string inputString => "";
        public static int touchCount => 0;
        public static Touch[] touches => new Touch[0];
        public static Touch GetTouch(int index) => throw new ArgumentException("Index out of bounds.");
        public static bool touchSupported => false;
        public static bool multiTouchEnabled { get; set; } = true;
        public static bool simulateMouseWithTouches { get; set; } = true;
        public static Gyroscope gyro => s_Gyro;
        public static Vector3 acceleration => Vector3.zero;
        public static DeviceOrientation deviceOrientation => DeviceOrientation.Unknown;
        public static bool compensateSensors { get; set; } = true;
        public static IMECompositionMode imeCompositionMode { get; set; }
        public static string compositionString => "";
        public static Vector2 compositionCursorPos { get; set; }
        public static string[] GetJoystickNames() => new string[0];
    }
}
