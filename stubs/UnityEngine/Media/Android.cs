// Stand-in of the Unity engine (UnityEngine): AndroidJavaClass / AndroidJavaObject as a plain Android device that
// answers only the calls TouchKeyboardAdjuster makes (the visible display frame under the on-screen keyboard).
using System;

namespace UnityEngine
{
    public class AndroidJavaObject : IDisposable
    {
        readonly string _className;
        int _height;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
        }

        public T GetStatic<T>(string fieldName) => Answer<T>(fieldName);
        public T Get<T>(string fieldName) => Answer<T>(fieldName);
        public T Call<T>(string methodName, params object[] args) => Answer<T>(methodName);

        // getWindowVisibleDisplayFrame(rect): the screen less the keyboard the host shows.
        public void Call(string methodName, params object[] args)
        {
            if (methodName == "getWindowVisibleDisplayFrame" && args.Length > 0 && args[0] is AndroidJavaObject rect)
                rect._height = Screen.height - EngineHost.keyboardHeight;
        }

        // Any object-valued field or call gives another plain object; "height" of a Rect gives its height.
        T Answer<T>(string name)
        {
            if (typeof(T) == typeof(int) && name == "height")
                return (T)(object)_height;
            if (typeof(AndroidJavaObject).IsAssignableFrom(typeof(T)))
                return (T)(object)new AndroidJavaObject(_className + "." + name);
            return default;
        }

        public void Dispose()
        {
        }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className)
        {
        }
    }

    public static partial class EngineHost
    {
        // Height in pixels of the on-screen keyboard the host shows (0: none).
        public static int keyboardHeight { get; set; }
    }
}
