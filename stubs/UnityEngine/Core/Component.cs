// Stand-in of the Unity engine (UnityEngine): Component, Behaviour, MonoBehaviour (life cycle by method name).
using System;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;
        public override string name { get => _gameObject != null ? _gameObject.name : base.name; set { if (_gameObject != null) _gameObject.name = value; } }

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T[] GetComponentsInChildren<T>() => _gameObject.GetComponentsInChildren<T>();

        // After Instantiate copied the fields of 'original' into this clone (see Object.CopyFields: Object
        // references into the cloned tree remapped, lists and arrays copied, other references shared).
        internal virtual void OnInstantiated(Component original) { }

        internal void AfterClone(Component original)
        {
            if (this is MonoBehaviour mb)
                mb._awoken = mb._live = mb._started = false;
            OnInstantiated(original);
        }

        internal override void DestroyNow()
        {
            if (_destroyed)
                return;
            // Destroying a Transform here destroys its whole GameObject, while Unity refuses to
            // destroy a Transform and logs an error instead.
            if (this is Transform && !_gameObject._destroyed)
            {
                _gameObject.DestroyNow();
                return;
            }
            OnDestroying();
            _destroyed = true;
            if (!_gameObject._destroyed)
                _gameObject._components.Remove(this);
        }

        internal virtual void OnDestroying() { }
    }

    public class Behaviour : Component
    {
        internal bool _enabled = true;

        public bool enabled
        {
            get => _enabled;
            set
            {
                if (_enabled == value)
                    return;
                _enabled = value;
                RefreshLifeCycle();
            }
        }

        public bool isActiveAndEnabled => _enabled && _gameObject != null && _gameObject.activeInHierarchy;

        internal virtual void RefreshLifeCycle() { }
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool _awoken, _live, _started;

        static readonly Dictionary<(Type, string), MethodInfo> _methods = new Dictionary<(Type, string), MethodInfo>();

        static MethodInfo Find(Type type, string method)
        {
            if (_methods.TryGetValue((type, method), out MethodInfo m))
                return m;
            for (Type t = type; m == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
                m = t.GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
            _methods[(type, method)] = m;
            return m;
        }

        // Calls a life-cycle method by name; an exception is logged as the engine does, not thrown.
        internal void Call(string method)
        {
            MethodInfo m = Find(GetType(), method);
            if (m == null)
                return;
            try
            {
                m.Invoke(this, null);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException ?? e);
            }
        }

        internal override void RefreshLifeCycle()
        {
            if (_destroyed || _gameObject == null)
                return;
            bool goActive = _gameObject.activeInHierarchy;
            if (goActive && !_awoken)
            {
                _awoken = true;
                Call("Awake");
                if (_destroyed || !_gameObject.activeInHierarchy)
                    return;
            }
            bool live = goActive && _enabled;
            if (live && !_live)
            {
                _live = true;
                Call("OnEnable");
            }
            else if (!live && _live)
            {
                _live = false;
                Call("OnDisable");
            }
        }

        internal override void OnDestroying()
        {
            if (_live)
            {
                _live = false;
                Call("OnDisable");
            }
            if (_awoken)
                Call("OnDestroy");
        }

    }

    public sealed class Coroutine
    {
    }
}
