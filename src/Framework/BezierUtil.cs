/*
 * Evaluates a quadratic Bezier curve with weights that always sum to 1, so t = 0 gives p0 and t =
 * 1 gives p2. t is not clamped, so values outside 0..1 extrapolate.
 */
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 贝塞尔曲线
    /// </summary>
    public static class BezierUtil
    {
        /// <summary>
        /// 二次贝塞尔曲线上 t（0..1）处的点：(1-t)²p0 + 2(1-t)t·p1 + t²p2
        /// </summary>
        public static Vector3 CalcBezierPoint(Vector3 p0, Vector3 p1, Vector3 p2, float t)
        {
            float u = 1 - t;
            float a = u * u;
            // At t = 0.5 the three weights are 0.25, 0.5 and 0.25, so the point leans toward the
            // control point p1.
            float b = 2 * u * t;
            float c = t * t;
            return new Vector3(a * p0.x + b * p1.x + c * p2.x, a * p0.y + b * p1.y + c * p2.y, a * p0.z + b * p1.z + c * p2.z);
        }
    }
}
