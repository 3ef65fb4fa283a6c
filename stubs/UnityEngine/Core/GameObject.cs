// Stand-in of the Unity engine (UnityEngine): GameObject and its component list.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> _components = new List<Component>();
        internal bool _activeSelf = true;
        internal bool _asset;   // a prefab held by a bundle: outside the scene, never active
        Transform _transform;

        public GameObject(string name) : this(name, (Type[])null) { }

        public GameObject(string name, params Type[] components)
        {
            Init(name, components != null && Array.IndexOf(components, typeof(RectTransform)) >= 0);
            if (components != null)
            {
                foreach (Type t in components)
                {
                    if (t != null && t != typeof(RectTransform) && t != typeof(Transform))
                        AddComponent(t);
                }
            }
        }

        // A bare object for Instantiate: no life cycle until RefreshLifeCycle.
        internal GameObject(string name, Type transformType, bool raw)
        {
            Init(name, transformType == typeof(RectTransform));
        }

        void Init(string name, bool rect)
        {
            this.name = name;
            _transform = rect ? new RectTransform() : new Transform();
            Attach(_transform);
            EngineHost._objects.Add(this);
        }

        public Transform transform => _transform;
        /// <summary>
        /// Any string is taken as a tag in this stub, unlike Unity, which raises an error when the
        /// tag is not defined in the project's tag list.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is kept as the layer here, while Unity accepts only layers 0 to 31 and reports
        /// an error for any other value.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => _activeSelf;

        public bool activeInHierarchy
        {
            get
            {
                for (Transform t = _transform; t != null; t = t.parent)
                {
                    if (!t.gameObject._activeSelf || t.gameObject._destroyed || t.gameObject._asset)
                        return false;
                }
                return true;
            }
        }

        public void SetActive(bool value)
        {
            if (_activeSelf == value)
                return;
            _activeSelf = value;
            RefreshLifeCycle();
        }

        internal void Attach(Component c)
        {
            c._gameObject = this;
            _components.Add(c);
        }

        // Runs Awake / OnEnable / OnDisable as the active state of this hierarchy now asks.
        internal void RefreshLifeCycle()
        {
            foreach (Component c in _components.ToArray())
            {
                if (c is Behaviour b && !b._destroyed)
                    b.RefreshLifeCycle();
            }
            for (int i = 0; i < _transform.childCount; i++)
                _transform.GetChild(i).gameObject.RefreshLifeCycle();
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            if (type == typeof(RectTransform))
            {
                if (_transform is RectTransform)
                    return null;
                var rt = new RectTransform();
                rt._gameObject = this;
                _transform.ReplaceWith(rt);
                _components[_components.IndexOf(_transform)] = rt;
                _transform._destroyed = true;
                _transform = rt;
                return rt;
            }
            foreach (RequireComponent rc in type.GetCustomAttributes(typeof(RequireComponent), true))
            {
                if (rc._required != null && GetComponent(rc._required) == null)
                    AddComponent(rc._required);
            }
            var c = (Component)Activator.CreateInstance(type, true);
            Attach(c);
            if (c is Behaviour b)
                b.RefreshLifeCycle();
            return c;
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type)
        {
            foreach (Component c in _components)
            {
                if (!c._destroyed && type.IsInstanceOfType(c))
                    return c;
            }
            return null;
        }

        public T[] GetComponents<T>()
        {
            var list = new List<T>();
            foreach (Component c in _components)
            {
                if (!c._destroyed && c is T t)
                    list.Add(t);
            }
            return list.ToArray();
        }

        public T[] GetComponentsInChildren<T>() => GetComponentsInChildren<T>(false);

        public T[] GetComponentsInChildren<T>(bool includeInactive)
        {
            var list = new List<T>();
            Collect(this, includeInactive, list);
            return list.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> list)
        {
            if (!includeInactive && !go.activeInHierarchy)
                return;
            list.AddRange(go.GetComponents<T>());
            for (int i = 0; i < go._transform.childCount; i++)
                Collect(go._transform.GetChild(i).gameObject, includeInactive, list);
        }

        internal override void DestroyNow()
        {
            if (_destroyed)
                return;
            foreach (Component c in _components.ToArray())
            {
                if (!(c is Transform))
                    c.DestroyNow();
            }
            for (int i = _transform.childCount - 1; i >= 0; i--)
                _transform.GetChild(i).gameObject.DestroyNow();
            _transform.SetParent(null, false);
            _transform._destroyed = true;
            _destroyed = true;
            EngineHost._objects.Remove(this);
        }
    }
}
