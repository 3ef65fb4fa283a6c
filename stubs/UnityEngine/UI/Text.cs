// Stand-in of the Unity engine (UnityEngine.UI): Text with a plain monospace TextGenerator, Font, TextAnchor.
using System.Collections.Generic;
using UnityEngine.UI;

namespace UnityEngine
{
    public enum TextAnchor
    {
        UpperLeft
    }

    // A font asset; no glyphs in the stand-in (every character is a square cell of the font size).
    public class Font : Object
    {
        public Font(string name)
        {
            this.name = name;
        }
    }

    public struct TextGenerationSettings
    {
        public int fontSize;
        public TextAnchor textAnchor;
        public Vector2 generationExtents;
        public Vector2 pivot;
        public float scaleFactor;
    }

    // Monospace layout: each character (rich-text tags included) is a square cell of fontSize with four
    // vertices (top-left, top-right, bottom-right, bottom-left); '\n' gives an empty cell and starts a line;
    // four closing vertices follow at the end. Positions are relative to the pivot of the extents. Layout
    // is in pixels: font size and extents times scaleFactor. Populate with the same string and settings
    // as the last time does nothing, and verts is then the same list, with whatever callers wrote into it.
    public class TextGenerator
    {
        readonly List<UIVertex> _verts = new List<UIVertex>();
        bool _populated;
        string _lastString;
        TextGenerationSettings _lastSettings;

        public IList<UIVertex> verts => _verts;

        public bool Populate(string str, TextGenerationSettings settings)
        {
            if (_populated && str == _lastString && settings.Equals(_lastSettings))
                return true;
            _populated = true;
            _lastString = str;
            _lastSettings = settings;
            _verts.Clear();
            str = str ?? "";
            float cell = settings.fontSize * settings.scaleFactor;
            string[] lines = str.Split('\n');
            Vector2 ext = settings.generationExtents * settings.scaleFactor;
            Vector2 anchor = UI.Text.GetTextAnchorPivot(settings.textAnchor);
            float left = -settings.pivot.x * ext.x;
            float top = (1 - settings.pivot.y) * ext.y - (ext.y - lines.Length * cell) * (1 - anchor.y);
            float x = left, y = top;
            for (int l = 0; l < lines.Length; l++)
            {
                x = left + (ext.x - lines[l].Length * cell) * anchor.x;
                y = top - l * cell;
                foreach (char ch in lines[l])
                {
                    AddQuad(x, y, cell, cell);
                    x += cell;
                }
                if (l < lines.Length - 1)
                    AddQuad(x, y, 0, 0);
            }
            AddQuad(x, y, 0, 0);
            return true;
        }

        void AddQuad(float x, float y, float w, float h)
        {
            _verts.Add(new UIVertex { position = new Vector3(x, y), uv0 = new Vector2(0, 1) });
            _verts.Add(new UIVertex { position = new Vector3(x + w, y), uv0 = new Vector2(1, 1) });
            _verts.Add(new UIVertex { position = new Vector3(x + w, y - h), uv0 = new Vector2(1, 0) });
            _verts.Add(new UIVertex { position = new Vector3(x, y - h), uv0 = new Vector2(0, 0) });
        }

        public float GetPreferredWidth(string str, TextGenerationSettings settings)
        {
            int longest = 0;
            foreach (string line in (str ?? "").Split('\n'))
                longest = Mathf.Max(longest, line.Length);
            return longest * settings.fontSize * settings.scaleFactor;
        }

        public float GetPreferredHeight(string str, TextGenerationSettings settings) => (str ?? "").Split('\n').Length * settings.fontSize * settings.scaleFactor;
    }
}

namespace UnityEngine.UI
{
    public class Text : Graphic
    {
        static Font s_Placeholder;

        protected string m_Text = "";
        protected bool m_DisableFontTextureRebuiltCallback;
        int _fontSize = 14;
        TextAnchor _alignment = TextAnchor.UpperLeft;
        TextGenerator _generator, _layoutGenerator;

        public virtual string text
        {
            get => m_Text;
            set
            {
                if (string.IsNullOrEmpty(value))
                {
                    if (string.IsNullOrEmpty(m_Text))
                        return;
                    m_Text = "";
                    SetVerticesDirty();
                }
                else if (m_Text != value)
                {
                    m_Text = value;
                    SetVerticesDirty();
                    SetLayoutDirty();
                }
            }
        }

        // Missing art is a placeholder: a Text shows with a built-in font.
        public Font font
        {
            get
            {
                if (s_Placeholder == null)
                    s_Placeholder = new Font("Placeholder");
                return s_Placeholder;
            }
        }

        public int fontSize
        {
            get => _fontSize;
            set
            {
                _fontSize = value;
                SetAllDirty();
            }
        }

        public TextAnchor alignment
        {
            get => _alignment;
        }

        // The placeholder font is dynamic: one generator pixel per screen pixel, so the scale factor of
        // the nearest Canvas on this object or above it, or 1 with none.
        public float pixelsPerUnit
        {
            get
            {
                for (Transform t = transform; t != null; t = t.parent)
                {
                    Canvas canvas = t.GetComponent<Canvas>();
                    if (canvas != null)
                        return canvas.scaleFactor;
                }
                return 1f;
            }
        }

        public TextGenerator cachedTextGenerator => _generator ?? (_generator = new TextGenerator());
        public TextGenerator cachedTextGeneratorForLayout => _layoutGenerator ?? (_layoutGenerator = new TextGenerator());

        public virtual float preferredWidth => cachedTextGeneratorForLayout.GetPreferredWidth(m_Text, GetGenerationSettings(Vector2.zero)) / pixelsPerUnit;

        public virtual float preferredHeight => cachedTextGeneratorForLayout.GetPreferredHeight(m_Text, GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0))) / pixelsPerUnit;

        internal override void OnInstantiated(Component original)
        {
            base.OnInstantiated(original);
            _generator = _layoutGenerator = null;
        }

        public TextGenerationSettings GetGenerationSettings(Vector2 extents)
        {
            return new TextGenerationSettings
            {
                fontSize = fontSize,
                textAnchor = alignment,
                generationExtents = extents,
                pivot = rectTransform != null ? rectTransform.pivot : new Vector2(0.5f, 0.5f),
                scaleFactor = pixelsPerUnit,
            };
        }

        public static Vector2 GetTextAnchorPivot(TextAnchor anchor)
        {
            int i = (int)anchor;
            return new Vector2((i % 3) * 0.5f, 1 - (i / 3) * 0.5f);
        }

        protected override void OnPopulateMesh(VertexHelper toFill)
        {
            toFill.Clear();
            if (font == null)
                return;
            cachedTextGenerator.Populate(m_Text, GetGenerationSettings(rectTransform.rect.size));
            IList<UIVertex> verts = cachedTextGenerator.verts;
            var quad = new UIVertex[4];
            for (int i = 0; i < verts.Count - 4; i++)
            {
                quad[i & 3] = verts[i];
                quad[i & 3].position *= 1 / pixelsPerUnit;
                if ((i & 3) == 3)
                    toFill.AddUIVertexQuad(quad);
            }
        }
    }
}
