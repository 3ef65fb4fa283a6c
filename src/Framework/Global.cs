/*
 * Shared scratch values. Every field is a struct, so reading one gives a copy, and any caller may
 * overwrite the fields at any time.
 */
using UnityEngine;
using UnityEngine.UI;

namespace Framework
{
    /// <summary>
    /// 共享的临时值：调用方按值复制后再改写，省去 new。
    /// </summary>
    public static class Global
    {
        public static Vector2 Vec2;
        public static Vector3 Vec3;
        public static Color Color;
        public static ColorBlock ColorBlock;
    }
}
