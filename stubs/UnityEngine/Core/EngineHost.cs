// Stand-in of the Unity engine: the host's frame driver and input (not an engine API; the player and tests call it).
using System.Collections.Generic;

namespace UnityEngine
{
    public static partial class EngineHost
    {
        internal static readonly List<GameObject> _objects = new List<GameObject>();
        internal static readonly List<Object> _pendingDestroys = new List<Object>();

        // Touches the host reports this frame (Input.touches).
        public static readonly List<Touch> touches = new List<Touch>();

        // After LateUpdate, before the deferred destroys: rebuilds the dirty Graphics (UI/Graphic.cs).
        static partial void RebuildGraphics();

        // At the end of Reset, after every object is gone: clears the UI, render and media state (UI/Graphic.cs).
        static partial void ResetMedia();

        static IEnumerable<MonoBehaviour> LiveBehaviours()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (go._destroyed || !go.activeInHierarchy)
                    continue;
                foreach (Component c in go._components.ToArray())
                {
                    if (c is MonoBehaviour mb && mb._live && !mb._destroyed)
                        yield return mb;
                }
            }
        }

        public static void Frame()
        {
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (!mb._started && mb._live)
                {
                    mb._started = true;
                    mb.Call("Start");
                }
            }
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb._started && mb._live)
                    mb.Call("Update");
            }
            foreach (MonoBehaviour mb in LiveBehaviours())
            {
                if (mb._started && mb._live)
                    mb.Call("LateUpdate");
            }
            RebuildGraphics();
            DestroyPending();
            Input.EndFrame();
            Time.time += Time.deltaTime;
            Time.realtimeSinceStartup += Time.deltaTime;
            Time.frameCount++;
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
                Frame();
        }

        static void DestroyPending()
        {
            while (_pendingDestroys.Count > 0)
            {
                Object[] batch = _pendingDestroys.ToArray();
                _pendingDestroys.Clear();
                foreach (Object o in batch)
                {
                    o._destroyPending = false;
                    if (!o._destroyed)
                        o.DestroyNow();
                }
            }
        }

        // Destroys every object at once and resets Time, Input, Screen and Application (not the paths).
        public static void Reset()
        {
            foreach (GameObject go in _objects.ToArray())
            {
                if (!go._destroyed && go.transform.parent == null)
                    go.DestroyNow();
            }
            _objects.Clear();
            _pendingDestroys.Clear();
            Time.time = 0;
            Time.realtimeSinceStartup = 0;
            Time.frameCount = 0;
            Input.ResetState();
            Screen.ResetState();
            Application.ResetState();
            ResetMedia();
        }

        public static void SetKey(KeyCode key, bool down)
        {
            if (down && Input._keys.Add(key))
                Input._keysDown.Add(key);
            else if (!down)
                Input._keys.Remove(key);
        }

        public static void SetMouseButton(int button, bool down)
        {
            if (Input._buttons[button] == down)
                return;
            Input._buttons[button] = down;
            if (down)
                Input._buttonsDown[button] = true;
            else
                Input._buttonsUp[button] = true;
        }

        public static void SetAxis(string axisName, float value) => Input._axes[axisName] = value;

        // The native side's UnitySendMessage: methodName(message) on each MonoBehaviour of the named active object.
        public static void UnitySendMessage(string objectName, string methodName, string message)
        {
            GameObject go = FindActive(objectName);
            if (go == null)
                return;
            foreach (Component c in go._components.ToArray())
            {
                System.Reflection.MethodInfo m = c is MonoBehaviour ? c.GetType().GetMethod(methodName,
                    System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.NonPublic,
                    null, new[] { typeof(string) }, null) : null;
                m?.Invoke(c, new object[] { message });
            }
        }

        // The objects of the scene active in the hierarchy now (the player shows their texts).
        public static List<GameObject> ActiveObjects() => _objects.FindAll(go => !go._destroyed && go.activeInHierarchy);

        public static GameObject FindActive(string name)
        {
            foreach (GameObject go in _objects)
            {
                if (!go._destroyed && go.name == name && go.activeInHierarchy)
                    return go;
            }
            return null;
        }
    }
}
