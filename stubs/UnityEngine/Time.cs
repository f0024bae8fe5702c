// Stand-in for UnityEngine (Unity's engine API): simulated Time, keyboard Input and IMGUI Event.
using System.Collections.Generic;

namespace UnityEngine
{
    // Advanced by Host.Step: 0.02 s a frame, one fixed step a frame.
    public static class Time
    {
        internal static double timeValue, unscaledValue;
        public static float timeScale { get; set; } = 1f;
        public static float time => (float)timeValue;
        public static float unscaledTime => (float)unscaledValue;
        /// <summary>
        /// This is simulated like unscaledTime and moves only when Advance runs; Unity reads it
        /// from the real clock.
        /// </summary>
        public static float realtimeSinceStartup => (float)unscaledValue;
        public static float deltaTime => 0.02f * timeScale;
        public static float unscaledDeltaTime => 0.02f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            frameCount++;
            timeValue += 0.02 * timeScale;
            unscaledValue += 0.02;
        }
        internal static void Reset()
        {
            frameCount = 0;
            timeValue = unscaledValue = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }

    // Keys pressed by Host.PressKey are down for the next frame.
    public static class Input
    {
        static readonly List<KeyCode> down = new List<KeyCode>();
        public static bool GetKeyDown(KeyCode key) => down.Contains(key);

        internal static void BeginFrame(List<KeyCode> pressed)
        {
            down.Clear();
            down.AddRange(pressed);
        }
        internal static IEnumerable<Event> Events()
        {
            foreach (KeyCode k in down.ToArray()) yield return new Event { type = EventType.KeyDown, keyCode = k };
        }
    }

    public class Event
    {
        public static Event current { get; set; } = new Event();
        public EventType type { get; set; } = EventType.Layout;
        public KeyCode keyCode { get; set; }
        public bool isKey => type == EventType.KeyDown || type == EventType.KeyUp;
    }

    public enum EventType { MouseDown = 0, MouseUp = 1, MouseMove = 2, MouseDrag = 3, KeyDown = 4, KeyUp = 5, ScrollWheel = 6, Repaint = 7, Layout = 8, Used = 12 }

    public enum KeyCode
    {
        None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow = 274, RightArrow = 275, LeftArrow = 276,
        Mouse0 = 323
    }
}
