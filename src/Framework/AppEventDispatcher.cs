/*
 * Routes app-wide events to listeners kept per AppEvent, in one list of C# Actions and one of Lua
 * callbacks paired with their table. Dispatch calls the C# listeners first and then the Lua ones,
 * each in the order they were added. Adding does not check for duplicates, so a listener added
 * twice runs twice per Dispatch, and each remove drops only the first match. Clear drops every
 * listener of both kinds.
 */
using System;
using System.Collections.Generic;
using LuaInterface;


namespace Framework
{
    public class AppEventDispatcher : Singleton<AppEventDispatcher>
    {
        private Dictionary<AppEvent, List<Action>> _mapEvent2csListener = new Dictionary<AppEvent, List<Action>>();
        private Dictionary<AppEvent, List<LuaListener>> _mapEvent2luaListener = new Dictionary<AppEvent, List<LuaListener>>();

        public void Clear()
        {
            _mapEvent2csListener.Clear();
            _mapEvent2luaListener.Clear();
        }

        public void AddListener(AppEvent appEvent, Action action)
        {
            List<Action> listAction;
            if (!_mapEvent2csListener.TryGetValue(appEvent, out listAction))
            {
                listAction = new List<Action>();
                _mapEvent2csListener.Add(appEvent, listAction);
            }
            listAction.Add(action);
        }

        public void RemoveListener(AppEvent appEvent, Action action)
        {
            List<Action> listAction;
            if (_mapEvent2csListener.TryGetValue(appEvent, out listAction))
            {
                // List.Remove matches delegates by value and removes only the first equal entry;
                // an unknown event or listener is ignored.
                listAction.Remove(action);
            }
        }

        public void AddListener(AppEvent appEvent, LuaFunction callback, LuaTable callObject)
        {
            List<LuaListener> listListener;
            if (!_mapEvent2luaListener.TryGetValue(appEvent, out listListener))
            {
                listListener = new List<LuaListener>();
                _mapEvent2luaListener.Add(appEvent, listListener);
            }
            listListener.Add(new LuaListener(callback, callObject));
        }

        public void RemoveListener(AppEvent appEvent, LuaFunction callback, LuaTable callObject)
        {
            List<LuaListener> listListener;
            if (_mapEvent2luaListener.TryGetValue(appEvent, out listListener))
            {
                // Stops at the first listener whose function and table both match, so the removal
                // never shifts an index still to be visited.
                for (int i = 0, length = listListener.Count; i < length; i++)
                {
                    LuaListener listItem = listListener[i];
                    if (listItem.Equals(callback, callObject))
                    {
                        listListener.RemoveAt(i);
                        break;
                    }
                }
            }
        }

        /// <summary>
        /// Shorthand for dispatching AppEvent.Escape to both kinds of listener.
        /// </summary>
        public void TriggerEscape()
        {
            Dispatch(AppEvent.Escape);
        }

        public void Dispatch(AppEvent appEvent)
        {
            List<Action> listAction;
            if (_mapEvent2csListener.TryGetValue(appEvent, out listAction))
            {
                // A copy is walked, so a listener added during dispatch is first called on the
                // next Dispatch, and one removed mid-loop is still called this time.
                foreach (Action action in listAction.ToArray())
                {
                    action();
                }
            }
            List<LuaListener> listLuaListener;
            if (_mapEvent2luaListener.TryGetValue(appEvent, out listLuaListener))
            {
                // The Lua list is copied the same way and runs only after every C# listener has
                // returned.
                foreach (LuaListener listener in listLuaListener.ToArray())
                {
                    listener.Invoke();
                }
            }
        }

    }
}
