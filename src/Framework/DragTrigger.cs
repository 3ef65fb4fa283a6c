using LuaInterface;
using System;
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace Framework
{
    /// <summary>
    /// Pointer down and up are relayed as drag begin and end, so begin and end fire even on a press
    /// that never moves. Lua listeners run before C# listeners.
    /// </summary>
    public class DragTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler, IDragHandler
	{
        private List<LuaListener> _listLuaBeginListener = new List<LuaListener>();
        private List<LuaListener> _listLuaDragListener = new List<LuaListener>();
        private List<LuaListener> _listLuaEndListener = new List<LuaListener>();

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
			// Reuses an existing component so repeated Get calls on one transform share one set of
			// listener lists.
			DragTrigger clickTrigger = transform.GetComponent<DragTrigger>();
			if (clickTrigger == null)
				clickTrigger = transform.gameObject.AddComponent<DragTrigger>();
			return clickTrigger;
		}

        /// <summary>
        /// Only the Lua listeners are disposed. Every list is nulled, so any Add or Remove call
        /// after destruction throws.
        /// </summary>
        private void OnDestroy()
        {
            for (int i = 0; i < _listLuaBeginListener.Count; ++i)
            {
                _listLuaBeginListener[i].Dispose();
            }
            _listLuaBeginListener = null;
            _listCsharpBeginListener = null;

            for (int i = 0; i < _listLuaDragListener.Count; ++i)
            {
                _listLuaDragListener[i].Dispose();
            }
            _listLuaDragListener = null;
            _listCsharpDragListener = null;

            for (int i = 0; i < _listLuaEndListener.Count; ++i)
            {
                _listLuaEndListener[i].Dispose();
            }
            _listLuaEndListener = null;
            _listCsharpEndListener = null;
        }
        /// <summary>
        /// ------Begin
        /// </summary>
        public void AddBeginListener(LuaFunction callback, LuaTable callObject, params object[] args)
        {
            // A callback is matched together with its callObject. A repeat add is ignored and
            // keeps the first args.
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
            // Removing here does not dispose the Lua listener.
            if (index != -1) _listLuaBeginListener.RemoveAt(index);
        }
        public void AddBeginListener(Action<object[]> callback, params object[] args)
        {
            // A repeat add of the same delegate is ignored, and the args given the first time stay
            // in use.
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
            if (index != -1) _listCsharpBeginListener.RemoveAt(index);
        }
        /// <summary>
        /// ------Drag
        /// </summary>
        public void AddDragListener(LuaFunction callback, LuaTable callObject, params object[] args)
        {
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
            if (index != -1) _listLuaDragListener.RemoveAt(index);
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
            if (index != -1) _listLuaEndListener.RemoveAt(index);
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
            // Begin listeners fire on press, before any movement, because the class does not
            // implement IBeginDragHandler.
            OnBeginDrag(eventData);
        }
        public void OnPointerUp(PointerEventData eventData)
        {
            // End listeners fire on release even when no drag happened.
            OnEndDrag(eventData);
        }
        public void OnBeginDrag(PointerEventData eventData)
        {
            // The count is taken before the loop, so a listener added during dispatch is not
            // called this time. A removal during dispatch can throw.
            int luaListenerCount = _listLuaBeginListener.Count;
			for (int i = 0; i < luaListenerCount; ++i)
			{
				var listener = _listLuaBeginListener[i];
				listener.Invoke(eventData);
			}
			int csharpListenerCount = _listCsharpBeginListener.Count;
			for (int i = 0; i < csharpListenerCount; ++i)
			{
				var listener = _listCsharpBeginListener[i];
				listener.Invoke(eventData);
			}
		}
        public void OnDrag(PointerEventData eventData)
        {
			// This runs for every drag movement event, so listeners here should do little work.
			int luaListenerCount = _listLuaDragListener.Count;
			for (int i = 0; i < luaListenerCount; ++i)
			{
				var listener = _listLuaDragListener[i];
				listener.Invoke(eventData);
			}
			int csharpListenerCount = _listCsharpDragListener.Count;
			for (int i = 0; i < csharpListenerCount; ++i)
			{
				var listener = _listCsharpDragListener[i];
				listener.Invoke(eventData);
			}
		}
        public void OnEndDrag(PointerEventData eventData)
        {
			int luaListenerCount = _listLuaEndListener.Count;
			for (int i = 0; i < luaListenerCount; ++i)
			{
				var listener = _listLuaEndListener[i];
				listener.Invoke(eventData);
			}
			int csharpListenerCount = _listCsharpEndListener.Count;
			for (int i = 0; i < csharpListenerCount; ++i)
			{
				var listener = _listCsharpEndListener[i];
				listener.Invoke(eventData);
			}
        }

        /// <summary>
        /// Returns the index of the first listener matching both callback and callObject, or -1
        /// when there is none.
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
        /// Linear search; returns -1 when the delegate is not registered.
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
