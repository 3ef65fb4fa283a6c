// Stand-in of the Unity engine (UnityEngine): Input (state set by the host through EngineHost), Touch, KeyCode.
using System.Collections.Generic;

namespace UnityEngine
{
    public enum KeyCode
    {
        Escape = 27,
    }

    public struct Touch
    {
        public int fingerId { get; set; }
        public Vector2 position { get; set; }
    }

    public static class Input
    {
        internal static readonly HashSet<KeyCode> _keys = new HashSet<KeyCode>(), _keysDown = new HashSet<KeyCode>();
        internal static readonly bool[] _buttons = new bool[3], _buttonsDown = new bool[3], _buttonsUp = new bool[3];
        internal static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();

        public static Vector3 mousePosition { get; set; }

        public static bool GetKeyDown(KeyCode key) => _keysDown.Contains(key);
        public static bool GetMouseButton(int button) => _buttons[button];
        public static bool GetMouseButtonDown(int button) => _buttonsDown[button];
        public static bool GetMouseButtonUp(int button) => _buttonsUp[button];
        /// <summary>
        /// An axis name with no value set gives 0 in this stub, unlike Unity, which throws an
        /// ArgumentException for an axis that is not set up in the Input Manager.
        /// </summary>
        public static float GetAxis(string axisName) => _axes.TryGetValue(axisName, out float v) ? v : 0f;
        public static Touch[] touches => EngineHost.touches.ToArray();
        public static int touchCount => EngineHost.touches.Count;
        public static Touch GetTouch(int index) => EngineHost.touches[index];

        // After each frame: the Down/Up states of this frame end.
        internal static void EndFrame()
        {
            _keysDown.Clear();
            for (int i = 0; i < 3; i++)
                _buttonsDown[i] = _buttonsUp[i] = false;
        }

        internal static void ResetState()
        {
            EndFrame();
            _keys.Clear();
            _axes.Clear();
            for (int i = 0; i < 3; i++)
                _buttons[i] = false;
            mousePosition = Vector3.zero;
            EngineHost.touches.Clear();
        }
    }
}
