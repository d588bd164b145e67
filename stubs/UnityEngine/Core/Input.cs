// Stand-in for the Unity engine: Input (fed by Host), KeyCode, Gyroscope.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum KeyCode
    {
        None = 0, Return = 13, Escape = 27, Space = 32, KeypadEnter = 271, LeftShift = 304, RightControl, LeftControl, RightAlt, LeftAlt, Mouse0 = 323, Mouse1, Mouse2, Mouse6 = 329,
        JoystickButton0 = 330, JoystickButton1, JoystickButton2, JoystickButton3
    }

    public class Gyroscope
    {
        public bool enabled { get; set; }
        /// <summary>
        /// Always identity in this stub; Unity reports the device's rotation.
        /// </summary>
        public Quaternion attitude => Quaternion.identity;
    }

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
        public static bool GetKeyUp(KeyCode key) => s_Up.Contains(key) || Mouse(key, s_MouseUp);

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
        public static bool GetButtonUp(string name) => ButtonKeys(name).Any(GetKeyUp);
        /// <summary>
        /// An axis name that was never set gives 0 in this stub; Unity throws an ArgumentException
        /// for an axis that is not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string name) => s_Axes.TryGetValue(name, out var v) ? v : 0f;

        public static Vector3 mousePosition { get; internal set; } = new Vector3(960, 540, 0);
        /// <summary>
        /// Always true in this stub; Unity reports whether a mouse is actually connected.
        /// </summary>
        public static bool mousePresent => true;
        public static Gyroscope gyro => s_Gyro;
        public static string[] GetJoystickNames() => new string[0];
    }
}
