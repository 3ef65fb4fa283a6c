/*
 * Turns pointer input on a UI object into begin, drag and end callbacks, with one list of Lua
 * listeners and one of C# listeners per event. The class implements only the pointer-down,
 * pointer-up and drag handler interfaces, so Unity's event system reaches OnBeginDrag through
 * OnPointerDown and OnEndDrag through OnPointerUp. As a result, begin fires on every press and end
 * on every release, even when the pointer never moved. Add and Remove edit a list through the Find
 * helpers, skipping a listener already present, and each dispatch runs Lua listeners before C#
 * ones.
 */
using LuaInterface;
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Framework
{
    public class DragTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
        /// <summary>
        /// Lua listeners per event, run in the order they were added.
        /// </summary>
        private List<LuaListener> _listLuaBeginListener = new List<LuaListener>();
        private List<LuaListener> _listLuaDragListener = new List<LuaListener>();
        private List<LuaListener> _listLuaEndListener = new List<LuaListener>();

        /// <summary>
        /// C# listeners per event; they run after the Lua ones and are dropped, not disposed, on
        /// removal.
        /// </summary>
        private List<UIClickListener> _listCsharpBeginListener = new List<UIClickListener>();
        private List<UIClickListener> _listCsharpDragListener = new List<UIClickListener>();
        private List<UIClickListener> _listCsharpEndListener = new List<UIClickListener>();

        /// <summary>
        /// 获得DragTrigger
        /// </summary>
        /// <param name="transform"></param>
        /// <returns></returns>
        public static DragTrigger Get(Transform transform)
		{
			// Returns the DragTrigger already on the object if there is one, so all callers on a
			// transform share its lists.
			DragTrigger dragTrigger = transform.GetComponent<DragTrigger>();
			if (dragTrigger == null)
				dragTrigger = transform.gameObject.AddComponent<DragTrigger>();
			return dragTrigger;
		}

        /// <summary>
        /// Only the Lua listeners are disposed. Every list is emptied, so a Remove call after
        /// destruction finds nothing.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < _listLuaBeginListener.Count; ++i)
            {
                _listLuaBeginListener[i].Dispose();
            }
            _listLuaBeginListener.Clear();
            _listCsharpBeginListener.Clear();

            for (int i = 0; i < _listLuaDragListener.Count; ++i)
            {
                _listLuaDragListener[i].Dispose();
            }
            _listLuaDragListener.Clear();
            _listCsharpDragListener.Clear();

            for (int i = 0; i < _listLuaEndListener.Count; ++i)
            {
                _listLuaEndListener[i].Dispose();
            }
            _listLuaEndListener.Clear();
            _listCsharpEndListener.Clear();
        }
        /// <summary>
        /// ------Begin
        /// </summary>
        public void AddBeginListener(LuaFunction callback, LuaTable callObject, params object[] args)
        {
            // An existing function and table pair keeps its first args; this call then does
            // nothing.
            var index = FindLuaListener(_listLuaBeginListener, callback, callObject);
            if (index == -1)
            {
                var listener = new LuaListener(callback, callObject, args);
                _listLuaBeginListener.Add(listener);
            }
        }
        public void RemoveBeginListener(LuaFunction callback, LuaTable callObject)
        {
            var index = FindLuaListener(_listLuaBeginListener, callback, callObject);
            // Removing disposes the Lua listener.
            if (index != -1)
            {
                _listLuaBeginListener[index].Dispose();
                _listLuaBeginListener.RemoveAt(index);
            }
        }
        public void AddBeginListener(Action<object[]> callback, params object[] args)
        {
            // C# entries match on the delegate alone through UIClickListener.Equals, so an equal
            // delegate with new args is ignored.
            var index = FindCSharpListener(_listCsharpBeginListener, callback);
            if (index == -1)
            {
                var listener = new UIClickListener(callback, args);
                _listCsharpBeginListener.Add(listener);
            }
        }
        public void RemoveBeginListener(Action<object[]> callback)
        {
            var index = FindCSharpListener(_listCsharpBeginListener, callback);
            // No dispose on the C# path; a delegate that was never added is ignored.
            if (index != -1) _listCsharpBeginListener.RemoveAt(index);
        }
        /// <summary>
        /// ------Drag
        /// </summary>
        public void AddDragListener(LuaFunction callback, LuaTable callObject, params object[] args)
        {
            // Drag listeners follow the same add and remove rules as the begin ones, including
            // disposal on Lua removal.
            var index = FindLuaListener(_listLuaDragListener, callback, callObject);
            if (index == -1)
            {
                var listener = new LuaListener(callback, callObject, args);
                _listLuaDragListener.Add(listener);
            }
        }
        public void RemoveDragListener(LuaFunction callback, LuaTable callObject)
        {
            var index = FindLuaListener(_listLuaDragListener, callback, callObject);
            if (index != -1)
            {
                _listLuaDragListener[index].Dispose();
                _listLuaDragListener.RemoveAt(index);
            }
        }
        public void AddDragListener(Action<object[]> callback, params object[] args)
        {
            var index = FindCSharpListener(_listCsharpDragListener, callback);
            if (index == -1)
            {
                var listener = new UIClickListener(callback, args);
                _listCsharpDragListener.Add(listener);
            }
        }
        public void RemoveDragListener(Action<object[]> callback)
        {
            var index = FindCSharpListener(_listCsharpDragListener, callback);
            if (index != -1) _listCsharpDragListener.RemoveAt(index);
        }
        /// <summary>
        /// ------End
        /// </summary>
        public void AddEndListener(LuaFunction callback, LuaTable callObject, params object[] args)
        {
            // End listeners follow the same rules; they run from OnPointerUp.
            var index = FindLuaListener(_listLuaEndListener, callback, callObject);
            if (index == -1)
            {
                var listener = new LuaListener(callback, callObject, args);
                _listLuaEndListener.Add(listener);
            }
        }
        public void RemoveEndListener(LuaFunction callback, LuaTable callObject)
        {
            var index = FindLuaListener(_listLuaEndListener, callback, callObject);
            if (index != -1)
            {
                _listLuaEndListener[index].Dispose();
                _listLuaEndListener.RemoveAt(index);
            }
        }
        public void AddEndListener(Action<object[]> callback, params object[] args)
        {
            var index = FindCSharpListener(_listCsharpEndListener, callback);
            if (index == -1)
            {
                var listener = new UIClickListener(callback, args);
                _listCsharpEndListener.Add(listener);
            }
        }
        public void RemoveEndListener(Action<object[]> callback)
        {
            var index = FindCSharpListener(_listCsharpEndListener, callback);
            if (index != -1) _listCsharpEndListener.RemoveAt(index);
        }

        // 事件响应
        public void OnPointerDown(PointerEventData eventData)
        {
            // Begin listeners fire on press rather than on the first movement, so they also run
            // for a tap.
            OnBeginDrag(eventData);
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            // End listeners fire on release, including a release with no drag in between.
            OnEndDrag(eventData);
        }
        public void OnBeginDrag(PointerEventData eventData)
        {
            // A copy is walked, so a listener added during dispatch is not called this time, and
            // one may remove itself or another.
			foreach (var listener in _listLuaBeginListener.ToArray())
			{
				// Each listener gets the press event data; the C# snapshot is taken only after
				// every Lua listener has run, so a C# listener added by one of them is called in
				// this pass.
				listener.Invoke(eventData);
			}
			foreach (var listener in _listCsharpBeginListener.ToArray())
			{
				listener.Invoke(eventData);
			}
		}
        public void OnDrag(PointerEventData eventData)
        {
			// Called by the event system on pointer moves during a drag; listeners run in the same
			// Lua-then-C# snapshot order.
			foreach (var listener in _listLuaDragListener.ToArray())
			{
				listener.Invoke(eventData);
			}
			foreach (var listener in _listCsharpDragListener.ToArray())
			{
				listener.Invoke(eventData);
			}
		}
        public void OnEndDrag(PointerEventData eventData)
        {
			// The event data here is the release event passed on from OnPointerUp.
			foreach (var listener in _listLuaEndListener.ToArray())
			{
				listener.Invoke(eventData);
			}
			foreach (var listener in _listCsharpEndListener.ToArray())
			{
				listener.Invoke(eventData);
			}
        }

        /// <summary>
        /// Linear search for the first Lua listener whose Equals accepts the pair; -1 means not
        /// registered, which Add and Remove both test.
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
        /// C# counterpart, matching on the delegate only; an empty list yields -1.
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
