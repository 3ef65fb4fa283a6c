/*
 * Attaches pointer-down, pointer-up and click callbacks to a UI object. For each of the three
 * events it keeps one list of Lua listeners and one of C# listeners. Get finds or adds the
 * component, the Add and Remove pairs edit a list through the matching Find helper, and Unity's
 * event system calls the three OnPointer methods, which run that event's Lua listeners before its
 * C# ones. A Lua listener is identified by its function and table together, a C# one by its
 * delegate alone, and Add skips any identity already in the list.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;
using UnityEngine.EventSystems;
namespace Framework
{
    public class ClickTrigger : MonoBehaviour, IPointerDownHandler, IPointerClickHandler, IPointerUpHandler
    {
        /// <summary>
        /// Lua listeners per event, kept in the order they were added, which is also the order they
        /// run in.
        /// </summary>
        private List<LuaListener> _listLuaDownListener = new List<LuaListener>();
        private List<LuaListener> _listLuaUpListener = new List<LuaListener>();
        private List<LuaListener> _listLuaClickListener = new List<LuaListener>();

        /// <summary>
        /// C# listeners per event; these run after all Lua listeners of the same event and are only
        /// dropped on removal, never disposed here.
        /// </summary>
        private List<UIClickListener> _listCsharpDownListener = new List<UIClickListener>();
        private List<UIClickListener> _listCsharpUpListener = new List<UIClickListener>();
        private List<UIClickListener> _listCsharpClickListener = new List<UIClickListener>();

        /// <summary>
        /// 获得ClickTrigger
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static ClickTrigger Get(Transform transform)
        {
            // Reuses a ClickTrigger already on the object, so every caller on the same transform
            // shares one set of lists; only the first call adds the component.
            ClickTrigger clickTrigger = transform.GetComponent<ClickTrigger>();
            if (clickTrigger == null)
                clickTrigger = transform.gameObject.AddComponent<ClickTrigger>();
            return clickTrigger;
        }

        /// <summary>
        /// Only the Lua listeners are disposed; the C# lists are just emptied. A Remove call after
        /// destruction finds nothing.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < _listLuaDownListener.Count; ++i)
            {
                _listLuaDownListener[i].Dispose();
            }
            _listLuaDownListener.Clear();
            _listCsharpDownListener.Clear();

            for (int i = 0; i < _listLuaUpListener.Count; ++i)
            {
                _listLuaUpListener[i].Dispose();
            }
            _listLuaUpListener.Clear();
            _listCsharpUpListener.Clear();

            for (int i = 0; i < _listLuaClickListener.Count; ++i)
            {
                _listLuaClickListener[i].Dispose();
            }
            _listLuaClickListener.Clear();
            _listCsharpClickListener.Clear();
        }

        /// <summary>
        /// ------Click
        /// </summary>
        public void AddClickListener(LuaFunction callback, LuaTable callObject, params object[] args)
        {
            // A pair already registered is left as it is: its first args stay and the args of this
            // call are dropped, so adding again changes neither the arguments nor the call order.
            var index = FindLuaListener(_listLuaClickListener, callback, callObject);
            if (index == -1)
            {
                var listener = new LuaListener(callback, callObject, args);
                _listLuaClickListener.Add(listener);
            }
        }
        public void RemoveClickListener(LuaFunction callback, LuaTable callObject)
        {
            var index = FindLuaListener(_listLuaClickListener, callback, callObject);
            // Removing disposes the Lua listener; OnDestroy disposes the ones still held.
            if (index != -1)
            {
                _listLuaClickListener[index].Dispose();
                _listLuaClickListener.RemoveAt(index);
            }
        }
        public void AddClickListener(Action<object[]> callback, params object[] args)
        {
            // Matched on the delegate through UIClickListener.Equals, so adding an equal delegate
            // again with other args keeps the first registration.
            var index = FindCSharpListener(_listCsharpClickListener, callback);
            if (index == -1)
            {
                var listener = new UIClickListener(callback, args);
                _listCsharpClickListener.Add(listener);
            }
        }
        public void RemoveClickListener(Action<object[]> callback)
        {
            var index = FindCSharpListener(_listCsharpClickListener, callback);
            // Unlike the Lua path, nothing is disposed here; a delegate that was never added is
            // ignored.
            if (index != -1) _listCsharpClickListener.RemoveAt(index);
        }
        /// <summary>
        /// ------Down
        /// </summary>
        public void AddDownListener(LuaFunction callback, LuaTable callObject, params object[] args)
        {
            // Same duplicate rule as AddClickListener, applied to the down list.
            var index = FindLuaListener(_listLuaDownListener, callback, callObject);
            if (index == -1)
            {
                var listener = new LuaListener(callback, callObject, args);
                _listLuaDownListener.Add(listener);
            }
        }
        public void RemoveDownListener(LuaFunction callback, LuaTable callObject)
        {
            var index = FindLuaListener(_listLuaDownListener, callback, callObject);
            if (index != -1)
            {
                _listLuaDownListener[index].Dispose();
                _listLuaDownListener.RemoveAt(index);
            }
        }
        public void AddDownListener(Action<object[]> callback, params object[] args)
        {
            var index = FindCSharpListener(_listCsharpDownListener, callback);
            if (index == -1)
            {
                var listener = new UIClickListener(callback, args);
                _listCsharpDownListener.Add(listener);
            }
        }
        public void RemoveDownListener(Action<object[]> callback)
        {
            var index = FindCSharpListener(_listCsharpDownListener, callback);
            if (index != -1) _listCsharpDownListener.RemoveAt(index);
        }
        /// <summary>
        /// ------Up
        /// </summary>
        public void AddUpListener(LuaFunction callback, LuaTable callObject, params object[] args)
        {
            // Up listeners follow the same rules; OnPointerUp runs them before any click listener
            // of the same release.
            var index = FindLuaListener(_listLuaUpListener, callback, callObject);
            if (index == -1)
            {
                var listener = new LuaListener(callback, callObject, args);
                _listLuaUpListener.Add(listener);
            }
        }
        public void RemoveUpListener(LuaFunction callback, LuaTable callObject)
        {
            var index = FindLuaListener(_listLuaUpListener, callback, callObject);
            if (index != -1)
            {
                _listLuaUpListener[index].Dispose();
                _listLuaUpListener.RemoveAt(index);
            }
        }
        public void AddUpListener(Action<object[]> callback, params object[] args)
        {
            var index = FindCSharpListener(_listCsharpUpListener, callback);
            if (index == -1)
            {
                var listener = new UIClickListener(callback, args);
                _listCsharpUpListener.Add(listener);
            }
        }
        public void RemoveUpListener(Action<object[]> callback)
        {
            var index = FindCSharpListener(_listCsharpUpListener, callback);
            if (index != -1) _listCsharpUpListener.RemoveAt(index);
        }

        // 事件响应
        public void OnPointerDown(PointerEventData eventData)
        {
	        // A copy is walked, so a listener that adds to this list during dispatch is not called
	        // this time, and one may remove itself or another.
			foreach (var listener in _listLuaDownListener.ToArray())
			{
				// Each listener gets the same PointerEventData; the C# list is copied only after
				// every Lua listener has run, so a C# listener added by a Lua one is still called
				// in this pass.
				listener.Invoke(eventData);
			}
			foreach (var listener in _listCsharpDownListener.ToArray())
			{
				listener.Invoke(eventData);
			}
		}
        /// <summary>
        /// Unity's event system sends the click after OnPointerUp, and only when press and release
        /// hit the same object; dispatch keeps the same Lua-then-C# snapshot order.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
			foreach (var listener in _listLuaClickListener.ToArray())
			{
				listener.Invoke(eventData);
			}
			foreach (var listener in _listCsharpClickListener.ToArray())
			{
				listener.Invoke(eventData);
			}
		}
        public void OnPointerUp(PointerEventData eventData)
        {
			foreach (var listener in _listLuaUpListener.ToArray())
			{
				listener.Invoke(eventData);
			}
			foreach (var listener in _listCsharpUpListener.ToArray())
			{
				listener.Invoke(eventData);
			}
		}

        /// <summary>
        /// Linear search returning the index of the first listener whose Equals accepts the pair,
        /// or -1 when none does; Add and Remove both treat -1 as not registered.
        /// </summary>
        private int FindLuaListener(List<LuaListener> listListener, LuaFunction callback, LuaTable callObject)
        {
            int listenerListCount = listListener.Count;
            for (int i = 0; i < listenerListCount; ++i)
            {
                var listener = listListener[i];
                if (listener.Equals(callback, callObject))
                    return i;
            }
            return -1;
        }
        /// <summary>
        /// Same search for C# listeners, keyed on the delegate only; an empty list returns -1 at
        /// once.
        /// </summary>
        private int FindCSharpListener(List<UIClickListener> listListener, Action<object[]> callback)
        {
            int listenerListCount = listListener.Count;
            for (int i = 0; i < listenerListCount; ++i)
            {
                var listener = listListener[i];
                if (listener.Equals(callback))
                    return i;
            }
            return -1;
        }
    }
}
