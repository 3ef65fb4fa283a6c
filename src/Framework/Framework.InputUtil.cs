/*
 * Static pass-throughs to UnityEngine.Input for touches, axes, mouse buttons and mouse position.
 * Each method returns the value for the current frame without changing it.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

namespace Framework
{
    public class InputUtil
    {
        public static UnityEngine.Touch[] GetTouches()
        {
            return Input.touches;
        }

        public static int GetTouchCount()
        {
            return Input.touchCount;
        }

        public static UnityEngine.Touch GetTouch(int index)
        {
            // The index must be below GetTouchCount, or Unity throws.
            return Input.GetTouch(index);
        }

        public static float GetAxis(string axisName)
        {
            return Input.GetAxis(axisName);
        }

        /// <summary>
        /// In Unity, button 0 is the left mouse button, 1 the right and 2 the middle.
        /// </summary>
        public static bool GetMouseButton(int button)
        {
            return Input.GetMouseButton(button);
        }

        public static bool GetMouseButtonDown(int button)
        {
            return Input.GetMouseButtonDown(button);
        }

        public static bool GetMouseButtonUp(int button)
        {
            return Input.GetMouseButtonUp(button);
        }

        public static Vector3 GetMousePosition()
        {
            return Input.mousePosition;
        }
    }
}
