/*
 * Wraps DOTween.To for Lua callers and for moving a transform along the curve that
 * BezierUtil.CalcBezierPoint computes from a start, middle and target point. Each method keeps the
 * tweened value in a captured local variable: the getter returns it and the setter updates it, so
 * DOTween sees the current value on every step.
 */
using UnityEngine;
using DG.Tweening;
using DG.Tweening.Core;

namespace Framework
{
    public class DOTweenUtil
    {
        /// <summary>
        /// Each update writes the new value back into the captured fromValue. It then calls the Lua
        /// function with callObject as its first argument and the value as its second.
        /// </summary>
        public static Tweener To(float fromValue, float toValue, float duration, LuaInterface.LuaFunction callback, LuaInterface.LuaTable callObject)
        {
            return DOTween.To(() =>
            {
                return fromValue;
            }, ((float newValue) =>
            {
                fromValue = newValue;
                callback.Call(callObject, newValue);
            }),
                toValue,
                duration);
        }

        /// <summary>
        /// Tweens the elapsed time from 0 up to duration, so time / duration runs from 0 to 1. For
        /// example, with duration 2 and time 0.5, the curve parameter is 0.25. The start point is
        /// read when this method is called, not when the tween begins playing.
        /// </summary>
        public static Tweener BezierTo2(Transform transform, Vector3 middlePoint, Vector3 targetPoint, float duration)
        {
            float time = 0f;
            Vector3 startPoint = transform.position;
            return DOTween.To(() =>
            {
                return time;
            }, ((float newValue) =>
            {
                time = newValue;
                transform.position = BezierUtil.CalcBezierPoint(startPoint, middlePoint, targetPoint, time / duration);
            }),
                duration,
                duration);
        }

        /// <summary>
        /// Same as BezierTo2, but it reads and writes localPosition, so all three points are in the
        /// parent's space.
        /// </summary>
        public static Tweener BezierLocalTo2(Transform transform, Vector3 middlePoint, Vector3 targetPoint, float duration)
        {
            float time = 0f;
            Vector3 startPoint = transform.localPosition;
            return DOTween.To(() =>
            {
                return time;
            }, ((float newValue) =>
            {
                time = newValue;
                transform.localPosition = BezierUtil.CalcBezierPoint(startPoint, middlePoint, targetPoint, time / duration);
            }),
                duration,
                duration);
        }
    }
}
