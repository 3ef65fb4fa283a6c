// Stand-in of the Unity engine (UnityEngine.UI): Graphic, its dirty flags and mesh rebuild, VertexHelper, UIVertex.
using System.Collections.Generic;

namespace UnityEngine.UI
{
    /// <summary>
    /// Imitates Unity's UI Graphic: changes to vertices put the graphic once into a static list,
    /// and the frame driver later rebuilds each listed graphic's mesh through OnPopulateMesh.
    /// UIVertex here holds only position and uv0, unlike Unity's, which also carries colour,
    /// normal, tangent and further UV channels.
    /// </summary>
    public struct UIVertex
    {
        public Vector3 position;
        public Vector2 uv0;
    }

    public abstract class Graphic : MonoBehaviour
    {
        // Graphics waiting for the frame driver's rebuild (EngineHost.Frame, after LateUpdate).
        internal static readonly List<Graphic> _dirty = new List<Graphic>();
        static Material _defaultMaterial;

        Material _material;
        Color _color = Color.white;
        bool _vertsDirty, _queued;
        VertexHelper _mesh;

        public virtual Color color
        {
            get => _color;
            set
            {
                if (_color == value)
                    return;
                _color = value;
                SetVerticesDirty();
            }
        }

        public virtual Material defaultMaterial
        {
            get
            {
                if (_defaultMaterial == null)
                    _defaultMaterial = new Material(Shader.Find("UI/Default"));
                return _defaultMaterial;
            }
        }

        public virtual Material material
        {
            get => _material != null ? _material : defaultMaterial;
            set
            {
                if (_material == value)
                    return;
                _material = value;
                SetMaterialDirty();
            }
        }

        public RectTransform rectTransform => transform as RectTransform;

        public virtual bool IsActive() => isActiveAndEnabled;

        public virtual void SetAllDirty()
        {
            SetLayoutDirty();
            SetVerticesDirty();
            SetMaterialDirty();
        }

        // No layout system in the stand-in.
        public virtual void SetLayoutDirty()
        {
        }

        public virtual void SetVerticesDirty()
        {
            if (!IsActive())
                return;
            _vertsDirty = true;
            Queue();
        }

        // Materials are only stored: nothing to rebuild.
        public virtual void SetMaterialDirty()
        {
        }

        void Queue()
        {
            if (_queued)
                return;
            _queued = true;
            _dirty.Add(this);
        }

        // Graphic.OnEnable of the engine: everything dirty again.
        internal override void RefreshLifeCycle()
        {
            bool wasLive = _live;
            base.RefreshLifeCycle();
            if (_live && !wasLive)
                SetAllDirty();
        }

        internal override void OnInstantiated(Component original)
        {
            _queued = false;
            _mesh = null;
        }

        /// <summary>
        /// Returns the point unchanged in every case, unlike Unity, which snaps it to the pixel
        /// grid when the graphic's canvas is pixel perfect and not in world space.
        /// </summary>
        public Vector2 PixelAdjustPoint(Vector2 point) => point;

        // The default mesh: one quad over the rect in this graphic's colour.
        protected virtual void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if (rectTransform == null)
                return;
            AddRectQuad(vh, rectTransform.rect, 1f, new Rect(0, 0, 1, 1));
        }

        internal void AddRectQuad(VertexHelper vh, Rect r, float fill, Rect uv)
        {
            float xMax = r.x + r.width * fill;
            int start = vh.currentVertCount;
            vh.AddVert(new Vector3(r.x, r.y), new Vector2(uv.x, uv.y));
            vh.AddVert(new Vector3(r.x, r.yMax), new Vector2(uv.x, uv.yMax));
            vh.AddVert(new Vector3(xMax, r.yMax), new Vector2(uv.x + uv.width * fill, uv.yMax));
            vh.AddVert(new Vector3(xMax, r.y), new Vector2(uv.x + uv.width * fill, uv.y));
            vh.AddTriangle(start, start + 1, start + 2);
            vh.AddTriangle(start + 2, start + 3, start);
        }

        internal void Rebuild()
        {
            _queued = false;
            if (!IsActive())
                return;
            if (_vertsDirty)
            {
                if (_mesh == null)
                    _mesh = new VertexHelper();
                _mesh.Clear();
                OnPopulateMesh(_mesh);
            }
            _vertsDirty = false;
        }

        internal static void RebuildDirty()
        {
            Graphic[] dirty = _dirty.ToArray();
            _dirty.Clear();
            foreach (Graphic g in dirty)
            {
                if (g != null)
                {
                    try
                    {
                        g.Rebuild();
                    }
                    catch (System.Exception e)
                    {
                        Debug.LogException(e);
                    }
                }
                else
                    g._queued = false;
            }
        }
    }

    public class VertexHelper
    {
        readonly List<UIVertex> _verts = new List<UIVertex>();
        readonly List<int> _indices = new List<int>();

        public int currentVertCount => _verts.Count;

        public void Clear()
        {
            _verts.Clear();
            _indices.Clear();
        }

        public void AddVert(Vector3 position, Vector2 uv0) => _verts.Add(new UIVertex { position = position, uv0 = uv0 });

        public void AddTriangle(int idx0, int idx1, int idx2)
        {
            _indices.Add(idx0);
            _indices.Add(idx1);
            _indices.Add(idx2);
        }

        public void AddUIVertexQuad(UIVertex[] verts)
        {
            int start = _verts.Count;
            for (int i = 0; i < 4; i++)
                _verts.Add(verts[i]);
            AddTriangle(start, start + 1, start + 2);
            AddTriangle(start + 2, start + 3, start);
        }
    }
}

namespace UnityEngine
{
    public static partial class EngineHost
    {
        // The frame driver's UI step: rebuild every dirty Graphic (OnPopulateMesh).
        static partial void RebuildGraphics() => UI.Graphic.RebuildDirty();

        // Reset: forget the UI, render and media state the host set or the objects left.
        static partial void ResetMedia()
        {
            UI.Graphic._dirty.Clear();
            RenderTexture.ResetPool();
            AudioListener.ResetClock();
            keyboardHeight = 0;
        }
    }
}
