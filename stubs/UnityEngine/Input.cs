// Stand-in for UnityEngine.Input: keys (mouse buttons among them), buttons, axes and connected joysticks hold the states that the host sets through
// FrameLoop; a press is "down" during the first frame after it.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Tab = 9,
        Return = 13,
        Escape = 27,
        Space = 32,
        A = 97,
        D = 100,
        T = 116,
        RightArrow = 275,
        LeftArrow = 276,
        Mouse0 = 323,
    }

    public static class Input
    {
        static readonly Dictionary<string, int> pressedFrame = new Dictionary<string, int>();
        static readonly Dictionary<string, float> axes = new Dictionary<string, float>();
        static readonly List<string> joysticks = new List<string>();

        internal static void SetHeld(string control, bool held)
        {
            if (!held)
            {
                pressedFrame.Remove(control);
            }
            else if (!pressedFrame.ContainsKey(control))
            {
                pressedFrame[control] = Time.frameCount + 1;
            }
        }

        internal static void SetAxis(string axisName, float value)
        {
            axes[axisName] = value;
        }

        internal static void ConnectJoystick(string name)
        {
            joysticks.Add(name);
        }

        internal static void Clear()
        {
            pressedFrame.Clear();
            axes.Clear();
            joysticks.Clear();
        }

        static bool Held(string control)
        {
            return pressedFrame.TryGetValue(control, out int frame) && frame <= Time.frameCount;
        }

        static bool Down(string control)
        {
            return pressedFrame.TryGetValue(control, out int frame) && frame == Time.frameCount;
        }

        public static bool GetKey(KeyCode key) { return Held(key.ToString()); }
        public static bool GetKeyDown(KeyCode key) { return Down(key.ToString()); }
        /// <summary>
        /// An unknown button name simply reads as not held here. Unity throws an ArgumentException
        /// for a button that is not set up in its Input Manager.
        /// </summary>
        public static bool GetButton(string buttonName) { return Held(buttonName); }
        public static bool GetButtonDown(string buttonName) { return Down(buttonName); }
        /// <summary>Mouse button n is held as the key Mouse0 + n.</summary>
        public static bool GetMouseButtonDown(int button) { return Down((KeyCode.Mouse0 + button).ToString()); }

        /// <summary>
        /// Returns the value the host set, unchanged, and so does GetAxisRaw. Unity smooths GetAxis
        /// for keyboard axes by the Input Manager's sensitivity and gravity, and only GetAxisRaw
        /// skips that smoothing.
        /// </summary>
        public static float GetAxis(string axisName)
        {
            return axes.TryGetValue(axisName, out float value) ? value : 0f;
        }

        public static float GetAxisRaw(string axisName)
        {
            return GetAxis(axisName);
        }

        public static string[] GetJoystickNames()
        {
            return joysticks.ToArray();
        }
    }
}
