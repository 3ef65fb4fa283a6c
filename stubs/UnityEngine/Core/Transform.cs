// Stand-in of the Unity engine (UnityEngine): Transform and RectTransform hierarchy and layout.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Transform : Component
    {
        internal Transform _parent;
        internal readonly List<Transform> _children = new List<Transform>();
        internal Vector3 _localPosition;
        Vector3 _localScale = Vector3.one;

        internal Transform() { }

        /// <summary>
        /// This property is read-only in this stub, while Unity's Transform.parent also has a
        /// setter that re-parents the way SetParent does.
        /// </summary>
        public Transform parent
        {
            get => _parent;
        }

        public int childCount => _children.Count;
        /// <summary>
        /// An index out of range throws the list's ArgumentOutOfRangeException here, where Unity
        /// throws a UnityException.
        /// </summary>
        public Transform GetChild(int index) => _children[index];

        public virtual Vector3 localPosition { get => _localPosition; set => _localPosition = value; }
        public Vector3 localScale { get => _localScale; set => _localScale = value; }

        // No rotations: nothing in the game rotates a transform.
        internal Vector3 lossyScale => _parent == null ? _localScale : Vector3.Scale(_parent.lossyScale, _localScale);

        public Vector3 position
        {
            get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
            set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
        }

        internal Vector3 TransformPoint(Vector3 p) => position + Vector3.Scale(lossyScale, p);

        internal Vector3 InverseTransformPoint(Vector3 p)
        {
            Vector3 v = p - position;
            Vector3 s = lossyScale;
            return new Vector3(s.x != 0 ? v.x / s.x : 0, s.y != 0 ? v.y / s.y : 0, s.z != 0 ? v.z / s.z : 0);
        }

        public void SetParent(Transform p) => SetParent(p, true);

        public void SetParent(Transform p, bool worldPositionStays)
        {
            if (p == _parent)
                return;
            Vector3 pos = position;
            Vector3 scale = lossyScale;
            Transform old = _parent;
            SetParentRaw(p);
            if (worldPositionStays)
            {
                position = pos;
                Vector3 ps = p == null ? Vector3.one : p.lossyScale;
                _localScale = new Vector3(ps.x != 0 ? scale.x / ps.x : 0, ps.y != 0 ? scale.y / ps.y : 0, ps.z != 0 ? scale.z / ps.z : 0);
            }
            // Only OnTransformChildrenChanged is sent, to the old and new parent; Unity also sends
            // OnTransformParentChanged to the moved object and its children, which this stub never
            // calls.
            old?.ChildrenChanged();
            p?.ChildrenChanged();
            gameObject.RefreshLifeCycle();
        }

        // Re-parents without keeping the world position and without any callback.
        internal void SetParentRaw(Transform p)
        {
            _parent?._children.Remove(this);
            _parent = p;
            p?._children.Add(this);
        }

        void ChildrenChanged()
        {
            if (_destroyed || !gameObject.activeInHierarchy)
                return;
            foreach (Component c in gameObject._components.ToArray())
            {
                if (c is MonoBehaviour mb && mb._live)
                    mb.Call("OnTransformChildrenChanged");
            }
        }

        public Transform Find(string path)
        {
            Transform t = this;
            foreach (string part in path.Split('/'))
            {
                Transform next = null;
                foreach (Transform c in t._children)
                {
                    if (c.gameObject.name == part)
                    {
                        next = c;
                        break;
                    }
                }
                if (next == null)
                    return null;
                t = next;
            }
            return t;
        }

        internal virtual void CopyLocalFrom(Transform src)
        {
            _localPosition = src._localPosition;
            _localScale = src._localScale;
        }

        // Adding a RectTransform replaces the plain Transform in place.
        internal void ReplaceWith(Transform rt)
        {
            rt.CopyLocalFrom(this);
            if (_parent != null)
            {
                _parent._children[_parent._children.IndexOf(this)] = rt;
                rt._parent = _parent;
                _parent = null;
            }
            foreach (Transform c in _children)
            {
                c._parent = rt;
                rt._children.Add(c);
            }
            _children.Clear();
        }
    }

    public sealed class RectTransform : Transform
    {
        public Vector2 anchorMin { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 anchorMax { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 pivot { get; set; } = new Vector2(0.5f, 0.5f);
        public Vector2 sizeDelta { get; set; } = new Vector2(100, 100);
        public Vector2 anchoredPosition { get; set; }

        Vector2 ParentSize => _parent is RectTransform p ? p.rect.size : Vector2.zero;

        public Rect rect
        {
            get
            {
                Vector2 ps = ParentSize;
                float w = ps.x * (anchorMax.x - anchorMin.x) + sizeDelta.x;
                float h = ps.y * (anchorMax.y - anchorMin.y) + sizeDelta.y;
                return new Rect(-pivot.x * w, -pivot.y * h, w, h);
            }
        }

        // Where the anchors put the pivot in the parent's local space, before anchoredPosition.
        Vector2 AnchorReference
        {
            get
            {
                if (!(_parent is RectTransform p))
                    return Vector2.zero;
                Rect pr = p.rect;
                float ax = Mathf.LerpUnclamped(anchorMin.x, anchorMax.x, pivot.x);
                float ay = Mathf.LerpUnclamped(anchorMin.y, anchorMax.y, pivot.y);
                return new Vector2(pr.x + pr.width * ax, pr.y + pr.height * ay);
            }
        }

        public override Vector3 localPosition
        {
            get
            {
                Vector2 r = AnchorReference;
                return new Vector3(r.x + anchoredPosition.x, r.y + anchoredPosition.y, _localPosition.z);
            }
            set
            {
                Vector2 r = AnchorReference;
                anchoredPosition = new Vector2(value.x - r.x, value.y - r.y);
                _localPosition.z = value.z;
            }
        }

        // Lower-left / upper-right corner relative to the lower-left / upper-right anchor.
        public Vector2 offsetMin
        {
            get => anchoredPosition - Vector2.Scale(sizeDelta, pivot);
            set
            {
                Vector2 d = value - offsetMin;
                sizeDelta -= d;
                anchoredPosition += Vector2.Scale(d, Vector2.one - pivot);
            }
        }

        public Vector2 offsetMax
        {
            get => anchoredPosition + Vector2.Scale(sizeDelta, Vector2.one - pivot);
            set
            {
                Vector2 d = value - offsetMax;
                sizeDelta += d;
                anchoredPosition += Vector2.Scale(d, pivot);
            }
        }

        internal override void CopyLocalFrom(Transform src)
        {
            base.CopyLocalFrom(src);
            if (src is RectTransform r)
            {
                anchorMin = r.anchorMin;
                anchorMax = r.anchorMax;
                pivot = r.pivot;
                sizeDelta = r.sizeDelta;
                anchoredPosition = r.anchoredPosition;
            }
            else
            {
                anchoredPosition = new Vector2(src._localPosition.x, src._localPosition.y);
            }
        }
    }
}
