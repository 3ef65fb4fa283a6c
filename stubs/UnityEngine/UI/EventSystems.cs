// Stand-in of the Unity engine (UnityEngine.EventSystems): pointer events, handler interfaces, and the host's tap.
using System;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
    }

    public class PointerEventData
    {
        public PointerEventData(EventSystem eventSystem)
        {
        }

        public Vector2 position { get; set; }
        public Vector2 delta { get; set; }
    }

    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
    public interface IBeginDragHandler : IEventSystemHandler { }
    public interface IDragHandler : IEventSystemHandler { }
    public interface IEndDragHandler : IEventSystemHandler { }
}

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // The host's touch input: pointer down, pointer up, then click on 'go'. Each event goes, as the
        // engine's event system does, to the nearest object from 'go' up its parents that has an active and
        // enabled handler for it, and to every such handler there (a Button's own click handler invokes
        // onClick when it is interactable). The pointer is at Input.mousePosition. False when 'go' is not
        // active or nothing handled any of the three events.
        public static bool Tap(GameObject go)
        {
            if (go == null || !go.activeInHierarchy)
                return false;
            var data = new PointerEventData(null) { position = Input.mousePosition };
            bool handled = Send<IPointerDownHandler>(go, h => h.OnPointerDown(data));
            handled |= Send<IPointerUpHandler>(go, h => h.OnPointerUp(data));
            handled |= Send<IPointerClickHandler>(go, h => h.OnPointerClick(data));
            return handled;
        }

        static bool Send<T>(GameObject go, Action<T> call) where T : class
        {
            for (Transform t = go.transform; t != null; t = t.parent)
            {
                var handlers = new List<T>();
                foreach (Component c in t.gameObject.GetComponents<Component>())
                {
                    if (c is T h && (!(c is Behaviour b) || b.isActiveAndEnabled))
                        handlers.Add(h);
                }
                if (handlers.Count == 0)
                    continue;
                foreach (T h in handlers)
                {
                    try
                    {
                        call(h);
                    }
                    catch (Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                return true;
            }
            return false;
        }
    }
}
