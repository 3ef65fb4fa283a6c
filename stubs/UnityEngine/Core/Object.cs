// Stand-in of the Unity engine (UnityEngine): Object (destroyed-is-null, Instantiate, Destroy) and the attributes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool _destroyed;
        internal bool _destroyPending;
        string _name = "";

        public virtual string name { get => _name; set => _name = value ?? ""; }

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o._destroyed;

        public static implicit operator bool(Object o) => !IsNull(o);

        public static bool operator ==(Object a, Object b)
        {
            bool an = IsNull(a), bn = IsNull(b);
            if (an || bn)
                return an && bn;
            return ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b) => !(a == b);

        public override bool Equals(object other) => other is Object o ? this == o : other == null && IsNull(this);
        public override int GetHashCode() => System.Runtime.CompilerServices.RuntimeHelpers.GetHashCode(this);
        public override string ToString() => IsNull(this) ? "null" : $"{name} ({GetType().Name})";

        // Destroy takes effect at the end of the current frame (EngineHost.Frame).
        public static void Destroy(Object obj)
        {
            if (IsNull(obj) || obj._destroyPending)
                return;
            obj._destroyPending = true;
            EngineHost._pendingDestroys.Add(obj);
        }

        public static void DestroyImmediate(Object obj)
        {
            if (IsNull(obj))
                return;
            obj.DestroyNow();
        }

        // Called by the frame driver or DestroyImmediate: components run OnDisable/OnDestroy.
        internal virtual void DestroyNow()
        {
            _destroyed = true;
        }

        public static T Instantiate<T>(T original) where T : Object => (T)Instantiate((Object)original, null, false);

        public static Object Instantiate(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original))
                throw new ArgumentException("Instantiate: no original to copy");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                Object copy = (Object)CreateBlank(original.GetType());
                var map0 = new Dictionary<Object, Object> { [original] = copy };
                CopyFields(original, copy, typeof(Object), map0);
                copy.name = original.name + "(Clone)";
                return copy;
            }
            // the clone's fields as the engine does it: constructed anew, then the serialized fields copied
            var map = new Dictionary<Object, Object>();
            GameObject clone = CloneTree(srcGo, map);
            // now that every clone exists, copy the fields with references into the tree remapped
            foreach (var pair in map)
            {
                if (pair.Key is Component c && !(c is Transform))
                {
                    CopyFields(c, pair.Value, typeof(Component), map);
                    ((Component)pair.Value).AfterClone(c);
                }
            }
            clone.name = srcGo.name + "(Clone)";
            if (parent != null)
                clone.transform.SetParent(parent, worldPositionStays);
            clone.RefreshLifeCycle();
            return original is GameObject ? clone : map[original];
        }

        static GameObject CloneTree(GameObject src, Dictionary<Object, Object> map)
        {
            var go = new GameObject(src.name, src.transform is RectTransform ? typeof(RectTransform) : null, true);
            map[src] = go;
            go.tag = src.tag;
            go.layer = src.layer;
            go._activeSelf = src._activeSelf;
            go.transform.CopyLocalFrom(src.transform);
            map[src.transform] = go.transform;
            foreach (Component c in src._components)
            {
                if (c is Transform)
                    continue;
                Component nc = (Component)CreateBlank(c.GetType());
                go.Attach(nc);
                map[c] = nc;
            }
            for (int i = 0; i < src.transform.childCount; i++)
            {
                GameObject child = CloneTree(src.transform.GetChild(i).gameObject, map);
                child.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        static object CreateBlank(Type t) => t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, Type.EmptyTypes) != null
            ? Activator.CreateInstance(t, true)
            : System.Runtime.CompilerServices.RuntimeHelpers.GetUninitializedObject(t);

        // Copies the instance fields declared below 'stopAt' as the engine serializes them: every field of the
        // engine's own classes (this assembly), and of other classes the public and [SerializeField] ones that are
        // not delegates, dictionaries or [NonSerialized]. Object references into the cloned tree are remapped,
        // arrays and lists are copied (not shared).
        static void CopyFields(object src, object dst, Type stopAt, Dictionary<Object, Object> map)
        {
            for (Type t = src.GetType(); t != null && t != stopAt && t != typeof(object); t = t.BaseType)
            {
                bool engine = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (engine || IsSerialized(f))
                        f.SetValue(dst, Remap(f.GetValue(src), map));
                }
            }
        }

        static bool IsSerialized(FieldInfo f)
        {
            if (f.IsNotSerialized || !(f.IsPublic || f.IsDefined(typeof(SerializeField), false)))
                return false;
            Type ft = f.FieldType;
            // Unlike Unity, a public readonly field passes this check and is copied. A field of a
            // plain class type also passes, and Remap then gives the clone the same instance as
            // the original, where Unity gives the clone its own copy of a [Serializable] class
            // instance.
            return !typeof(Delegate).IsAssignableFrom(ft) && !(ft.IsGenericType && ft.GetGenericTypeDefinition() == typeof(Dictionary<,>));
        }

        static object Remap(object v, Dictionary<Object, Object> map)
        {
            if (v is Object o)
                return map.TryGetValue(o, out Object m) ? m : o;
            // An array of primitive elements, such as int[] or float[], skips this branch and is
            // returned as it is, so the original and the clone share it, unlike Unity, where the
            // clone gets its own copy.
            if (v is Array arr && !arr.GetType().GetElementType().IsPrimitive)
            {
                Array copy = (Array)arr.Clone();
                for (int i = 0; i < copy.Length; i++)
                    copy.SetValue(Remap(copy.GetValue(i), map), i);
                return copy;
            }
            if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(v.GetType());
                foreach (object item in list)
                    copy.Add(Remap(item, map));
                return copy;
            }
            return v;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute { }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class RequireComponent : Attribute
    {
        internal readonly Type _required;
        public RequireComponent(Type requiredComponent) { _required = requiredComponent; }
    }
}
