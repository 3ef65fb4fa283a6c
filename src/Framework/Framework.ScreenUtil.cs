/*
 * Static store for a preferred screen width, height and aspect, along with a working width and
 * height. The class only holds these values and computes nothing itself, so other code must set
 * each one before it is read; until then, each reads 0.
 */
namespace Framework
{
    /// <summary>
    /// 获取屏幕宽高工具类。
    ///     设定一个最佳屏幕宽高比（理想宽高比）
    ///     重新调整ScreenWidth及ScreenHeight
    /// </summary>
    public class ScreenUtil
    {
        private static float _preferWidth;
        public static float PreferWidth
        {
            get { return _preferWidth; }
            set { _preferWidth = value; }
        }

        private static float _preferHeight;
        public static float PreferHeight
        {
            get { return _preferHeight; }
            set { _preferHeight = value; }
        }

        private static float _width;
        public static float Width
        {
            get { return _width; }
            set { _width = value; }
        }

        private static float _height;
        public static float Height
        {
            get { return _height; }
            set { _height = value; }
        }

        private static float _preferAspect;
        public static float PreferAspect
        {
            get { return _preferAspect; }
            set { _preferAspect = value; }
        }
    }
}
