/*
 * A Text that accepts XML-style markup. Setting text wraps it in a root element, walks the XML
 * tree and writes Unity rich-text tags into _outputText, which is what gets laid out and measured.
 * During the walk it records character ranges in _outputText for underline, link and quad tags in
 * pooled lists. OnPopulateMesh builds the mesh from _outputText and maps each range onto the
 * generated vertices, four per character, to blank quad glyphs, place sprites, bound links and add
 * underline quads. A rebuild after SetVerticesDirty makes the next Update create a placeholder
 * RectTransform under a Sprites child for each quad.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.EventSystems;
using System.Text;

/*
 * 已支持的标签
 * 1. <b></b>
 * 2. <i></i>
 * 3. <font size color></font>
 * 4. <quad size value type/>
 * 5. <a type value></a>
 * 6. <u></u>
 */
public class RichTextExt : Text
{
    public enum TagType
    {
        Underline,          // 下划线
        Href,               // 文本超链接
        Sprite,             // 图片
    }
    //***系统标记
    private static readonly string BuildInBoldNodeStart = "<b>";
    private static readonly string BuildinBoldNodeEnd = "</b>";
    private static readonly string BuildInItalicsNodeStart = "<i>";
    private static readonly string BuildInItalicsNodeEnd = "</i>";
    /// <summary>
    /// {0} takes the font tag's size or color attribute text exactly as written, with no checking.
    /// </summary>
    private static readonly string BuildInSizeNodeStart = "<size={0}>";
    private static readonly string BuildInSizeNodeEnd = "</size>";
    private static readonly string BuildInColorNodeStart = "<color={0}>";
    private static readonly string BuildInColorNodeEnd = "</color>";

    //***XML相关
    private static readonly string XmlFormat = "<richText>{0}</richText>";
    /// <summary>
    /// Name of the element that XmlFormat wraps around the text; it gives the markup a single root
    /// and emits nothing itself.
    /// </summary>
    private static readonly string IgnoreNode = "richText";
    private static readonly string BoldNode = "b";
    private static readonly string ItalicsNode = "i";
    private static readonly string FontNode = "font";
    /// <summary>
    /// XmlNode.Name of text nodes; text and whitespace nodes both go to ParseTextNode.
    /// </summary>
    private static readonly string TextNode = "#text";
    /// <summary>
    /// Name that XmlNode reports for text of spaces and line breaks alone, e.g. between two tags.
    /// </summary>
    private static readonly string WhitespaceNode = "#whitespace";
    /// <summary>
    /// Tag names are matched exactly against XmlNode.Name, so they are case-sensitive.
    /// </summary>
    private static readonly string SpriteNode = "quad";
    private static readonly string HrefNode = "a";
    private static readonly string UnderlineNode = "u";

    //***自定义标签
    // 与XML标签对应

    private Dictionary<string, Action<XmlNode, StringBuilder>> mapType2parser;
    /// <summary>
    /// The three tag lists are pools: the count is how many entries the current parse has filled,
    /// and entries past it were reset to -1 by ClearTagList and are skipped through IsValid.
    /// </summary>
    private int _underlineTagCount;
    private readonly List<UnderlineTagInfo> _listUnderlineTag = new List<UnderlineTagInfo>();
    private int _hrefTagCount;
    private readonly List<HrefTagInfo> _listHrefTag = new List<HrefTagInfo>();
    private int _spriteTagCount;
    private readonly List<SpriteTagInfo> _listSpriteTag = new List<SpriteTagInfo>();
    /// <summary>
    /// The code takes character i to own vertices 4i to 4i+3, and turns tag ranges into vertex
    /// indexes this way.
    /// </summary>
    private static readonly int UIVertexPerChar = 4;

    //***创建
    private string _outputText;
    /// <summary>
    /// Collects the converted text during a parse; ParseText copies it into _outputText.
    /// </summary>
    private readonly StringBuilder _stringBuilder = new StringBuilder();
    /// <summary>
    /// Holds one quad of vertices, filled four at a time before each AddUIVertexQuad.
    /// </summary>
    private readonly UIVertex[] _tempVerts = new UIVertex[4];
    /// <summary>
    /// Settings from the last OnPopulateMesh, reused by AddUnderlines so its dash glyph matches the
    /// text's font, size and colour.
    /// </summary>
    private TextGenerationSettings _textGenerationSettings;
    private bool _isDirty;                  // 有无改动
    private bool _createSpriteNextFrame;    // 下一帧创建
    private RectTransform _spriteParentTransform;   // QuadSprite的父亲


    /// <summary>
    /// startIndex and endIndex are offsets into _outputText with the end exclusive, so a range of
    /// length n covers n characters; -1 marks an unused pooled entry.
    /// </summary>
    public class TagInfo
    {
        public int startIndex;
        public int endIndex;

        public virtual void Reset()
        {
            startIndex = -1;
            endIndex = -1;
        }

        public virtual bool IsValid()
        {
            return startIndex != -1;
        }
    }

    public class UnderlineTagInfo : TagInfo
    {
    }

    public class HrefTagInfo : TagInfo
    {
        public string type;
        public string value;
        /// <summary>
        /// Box around all vertices of the link's characters, in the same local units as the mesh,
        /// set by AddHrefs.
        /// </summary>
        public Rect bound; 
    }

    public class SpriteTagInfo : TagInfo
    {
        public string type;
        public string value;
        /// <summary>
        /// Anchored position for the placeholder under the Sprites child, set by ClearQuadUv.
        /// </summary>
        public Vector2 position;
        public float size;
        /// <summary>
        /// Placeholder created by CreateSprites for this quad.
        /// </summary>
        public Transform transform;
    }

    public override string text
    {
        get
        {
            return base.text;
        }
        set
        {
            // Null and empty count the same. Clearing text that is already empty does nothing;
            // otherwise the text is reparsed so old tag ranges disappear. Only a change to
            // non-empty text also marks the layout dirty.
            if (string.IsNullOrEmpty(value))
            {
                if (string.IsNullOrEmpty(m_Text))
                    return;
                m_Text = "";

                ParseText();
                SetVerticesDirty();
            }
            else if (m_Text != value)
            {
                m_Text = value;
                
                ParseText();
                SetVerticesDirty();
                SetLayoutDirty();
            }
        }
    }

    public override void SetVerticesDirty()
    {
        // While inactive, neither the base call nor _isDirty is set, so no sprite rebuild is
        // scheduled.
        if (!IsActive())
            return;
        base.SetVerticesDirty();
        _isDirty = true;
    }

    public override float preferredWidth
    {
        get
        {
            var settings = GetGenerationSettings(Vector2.zero);
            // Measures the converted text rather than the markup, and divides by pixelsPerUnit
            // because the generator works in pixels.
            return cachedTextGeneratorForLayout.GetPreferredWidth(_outputText, settings) / pixelsPerUnit;
        }
    }

    public override float preferredHeight
    {
        get
        {
            // The width is fixed to the rect's so wrapping matches, and the height given is zero.
            var settings = GetGenerationSettings(new Vector2(rectTransform.rect.size.x, 0.0f));
            return cachedTextGeneratorForLayout.GetPreferredHeight(_outputText, settings) / pixelsPerUnit;
        }
    }

    private void ParseText()
    {
        // Resets every pooled tag first, so ranges from the previous text are skipped when the new
        // text has fewer tags or fails to parse.
        ClearTagList();

        // 套上rich text 标签
        _outputText = string.Format(XmlFormat, text);
        // 解析标签
        try
        {
            ParseTag();
        }
        catch (XmlException)
        {
            // Text that is no well-formed markup, e.g. plain text with a lone '&' or '<', is shown as
            // written, with no tags. LoadXml throws before anything is appended.
            _stringBuilder.Append(text);
        }
        // _outputText briefly held the wrapped XML; from here on it holds the converted rich text (or
        // the text as written).
        _outputText = _stringBuilder.ToString();
    }
    private void ClearTagList()
    {
        int count = _listUnderlineTag.Count;
        for (int i = 0; i < count; i++)
        {
            _listUnderlineTag[i].Reset();
        }
        _underlineTagCount = 0;

        count = _listSpriteTag.Count;
        for (int i = 0; i < count; i++)
        {
            _listSpriteTag[i].Reset();
        }
        _spriteTagCount = 0;

        count = _listHrefTag.Count;
        for (int i = 0; i < count; i++)
        {
            _listHrefTag[i].Reset();
        }
        _hrefTagCount = 0;
    }

    private void ParseTag()
    {
        // Emptied before LoadXml, so output from the previous text never mixes with this one.
        _stringBuilder.Length = 0;
        var doc = new XmlDocument();
        // With no resolver, the markup cannot make the parser load external resources.
        doc.XmlResolver = null;
        // Spaces and line breaks between tags are text too.
        doc.PreserveWhitespace = true;
        doc.LoadXml(_outputText);
        // The wrapped string starts with the richText element and has no declaration, so the first
        // child is that root.
        var node = doc.ChildNodes[0];
        ParseNode(node);
    }
    private void ParseNode(XmlNode node)
    {
        // Elements other than the root are parsed by the names registered in GetParser; any other
        // name gets a null parser, and only its children are parsed, so its text shows without the tag.
        if (node.Name != IgnoreNode)
        {
            // 解析该节点
            var parser = GetParser(node);
            if (parser != null)
                parser(node, _stringBuilder);
            else
                ParseChildNodes(node);
        }
        else
        {
            // 解析子节点
            ParseChildNodes(node);
        }
    }
    private void ParseChildNodes(XmlNode node)
    {
        int count = node.ChildNodes.Count;
        for (int i = 0; i < count; i++)
        {
            ParseNode(node.ChildNodes[i]);
        }
    }
    private void ParseUnderlineNode(XmlNode node, StringBuilder stringBuilder)
    {
        // Takes the next pooled entry, adding a new one only when all are in use.
        int count = _underlineTagCount;
        _underlineTagCount++;
        if (count >= _listUnderlineTag.Count)
        {
            _listUnderlineTag.Add(new UnderlineTagInfo());
        }
        UnderlineTagInfo info = _listUnderlineTag[count];
        // The range spans whatever the children append, rich-text tags included: "<u>ab</u>" at
        // the start of the text gives 0 to 2.
        info.startIndex = stringBuilder.Length;

        // 解析子节点
        ParseChildNodes(node);
        info.endIndex = stringBuilder.Length;
    }

    private void ParseHrefNode(XmlNode node, StringBuilder stringBuilder)
    {
        int count = _hrefTagCount;
        _hrefTagCount++;
        if (count >= _listHrefTag.Count)
        {
            _listHrefTag.Add(new HrefTagInfo());
        }
        HrefTagInfo info = _listHrefTag[count];
        info.startIndex = stringBuilder.Length;

        // type must be present because its Value is read directly; a missing value attribute
        // becomes an empty string.
        var typeAttribute = node.Attributes.GetNamedItem("type");
        info.type = typeAttribute.Value;
        var valueAttribute = node.Attributes.GetNamedItem("value");
        info.value = valueAttribute == null ? string.Empty : valueAttribute.Value;

        // 解析子节点
        ParseChildNodes(node);
        info.endIndex = stringBuilder.Length;
    }

    private void ParseSpriteNode(XmlNode node, StringBuilder stringBuilder)
    {
        int count = _spriteTagCount;
        _spriteTagCount++;
        if (count >= _listSpriteTag.Count)
        {
            _listSpriteTag.Add(new SpriteTagInfo());
        }

        SpriteTagInfo info = _listSpriteTag[count];
        info.startIndex = stringBuilder.Length;

        // type, value and size are all required; size is parsed with float.Parse under the invariant
        // culture, as written in the markup.
        var typeAttribute = node.Attributes.GetNamedItem("type");
        info.type = typeAttribute.Value;
        var valueAttribute = node.Attributes.GetNamedItem("value");
        info.value = valueAttribute.Value;
        var sizeAttribute = node.Attributes.GetNamedItem("size");
        info.size = float.Parse(sizeAttribute.Value, System.Globalization.CultureInfo.InvariantCulture);
        // The quad tag stays in the output as its own XML text, so the range covers every
        // character of that tag text, whose vertices ClearQuadUv works on.
        stringBuilder.Append(node.OuterXml);
        info.endIndex = stringBuilder.Length;
    }
    private void ParseTextNode(XmlNode node, StringBuilder stringBuilder)
    {
        // 文本节点
        stringBuilder.Append(node.InnerText);
        // Text and whitespace nodes have no children, so this adds nothing; InnerText is already
        // decoded, so "&amp;" arrives as "&".
        ParseChildNodes(node);
    }
    private void ParseBoldNode(XmlNode node, StringBuilder stringBuilder)
    {
        stringBuilder.Append(BuildInBoldNodeStart);
        // 解析子节点
        ParseChildNodes(node);
        stringBuilder.Append(BuildinBoldNodeEnd);
    }
    private void ParseItalicsNode(XmlNode node, StringBuilder stringBuilder)
    {
        stringBuilder.Append(BuildInItalicsNodeStart);
        // 解析子节点
        ParseChildNodes(node);
        stringBuilder.Append(BuildInItalicsNodeEnd);
    }
    private void ParseFontNode(XmlNode node, StringBuilder stringBuilder)
    {
        bool hasSize = false;
        string size = string.Empty;
        bool hasColor = false;
        string color = string.Empty;
        // font属性
        if (node.Attributes.GetNamedItem("size") != null)
        {
            hasSize = true;
            size = node.Attributes.GetNamedItem("size").Value;
        }
        if (node.Attributes.GetNamedItem("color") != null)
        {
            hasColor = true;
            color = node.Attributes.GetNamedItem("color").Value;
        }

        if (hasSize)
        {
            // Size opens before color and they close in reverse order, so <font size="20"
            // color="red">x</font> becomes <size=20><color=red>x</color></size>.
            stringBuilder.Append(string.Format(BuildInSizeNodeStart, size));
        }
        if (hasColor)
        {
            stringBuilder.Append(string.Format(BuildInColorNodeStart, color));
        }
        // 解析子节点
        ParseChildNodes(node);
        if (hasColor)
        {
            stringBuilder.Append(BuildInColorNodeEnd);
        }
        if (hasSize)
        {
            stringBuilder.Append(BuildInSizeNodeEnd);
        }
    }

    private Action<XmlNode, StringBuilder> GetParser(XmlNode node)
    {
        // Built once per instance on first use from bound instance methods, so the map belongs to
        // this component.
        if (mapType2parser == null)
        {
            mapType2parser = new Dictionary<string, Action<XmlNode, StringBuilder>>();
            mapType2parser.Add(BoldNode, ParseBoldNode);
            mapType2parser.Add(ItalicsNode, ParseItalicsNode);
            mapType2parser.Add(FontNode, ParseFontNode);
            mapType2parser.Add(TextNode, ParseTextNode);
            mapType2parser.Add(WhitespaceNode, ParseTextNode);
            mapType2parser.Add(UnderlineNode, ParseUnderlineNode);
            mapType2parser.Add(HrefNode, ParseHrefNode);
            mapType2parser.Add(SpriteNode, ParseSpriteNode);
        }

        Action<XmlNode, StringBuilder> parser = null;
        mapType2parser.TryGetValue(node.Name, out parser);
        return parser;
    }

    protected override void OnPopulateMesh(VertexHelper vertexHelper)
    {
        if (font == null)
            return;

        // We don't care if we the font Texture changes while we are doing our Update.
        // The end result of cachedTextGenerator will be valid for this instance.
        // Otherwise we'll be unable to close the loop of Text - Font - Text.
        m_DisableFontTextureRebuiltCallback = true;
        Vector2 extents = rectTransform.rect.size;

        _textGenerationSettings = GetGenerationSettings(extents);
        cachedTextGenerator.Populate(_outputText, _textGenerationSettings);
        Rect rect = rectTransform.rect;
        // The reference point is the rect corner the alignment anchors to: the right edge when the
        // pivot x is 1, else the left; the bottom when the pivot y is 0, else the top.
        Vector2 textAnchorPivot = Text.GetTextAnchorPivot(alignment);
        Vector2 refPoint = Vector2.zero;
        refPoint.x = (textAnchorPivot.x == 1 ? rect.xMax : rect.xMin);
        refPoint.y = (textAnchorPivot.y == 0 ? rect.yMin : rect.yMax);

        // 用于保留多少小数点
        Vector2 offsetWarp = PixelAdjustPoint(refPoint) - refPoint;
        // Apply the offset to the vertices
        // A copy: for unchanged text and settings the generator hands back its own list again, which
        // must keep the unscaled positions.
        IList<UIVertex> verts = new List<UIVertex>(cachedTextGenerator.verts);
        // Generator positions are in pixels, and multiplying by this turns them into the rect's
        // local units; at 2 pixels per unit they are halved.
        float unitsPerPixel = 1 / pixelsPerUnit;
        // Last 4 verts are always a new line...
        int vertCount = verts.Count - 4;

        vertexHelper.Clear();

        // Runs on the unscaled copy before the loops below, so the cleared UVs reach the mesh;
        // this is why ClearQuadUv scales its position by hand.
        ClearQuadUv(verts);
        /*
            ABCDEF
          0(0,1)  3(1,1)
                 
          1(0,0)  2(1,0)
        */
        // 这是生成画quad的信息
        if (offsetWarp != Vector2.zero)
        {
            for (int i = 0; i < vertCount; ++i)
            {
                // i & 3 is the vertex's place in its quad (i mod 4), and the quad goes to the mesh
                // after its fourth vertex. Writing each vertex back into verts lets AddHrefs and
                // AddUnderlines work in the same scaled, pixel-snapped space.
                int tempVertsIndex = i & 3;
                UIVertex uiVertex = verts[i];
                uiVertex.position *= unitsPerPixel;
                uiVertex.position.x += offsetWarp.x;
                uiVertex.position.y += offsetWarp.y;
                _tempVerts[tempVertsIndex] = uiVertex;
                verts[i] = uiVertex;
                if (tempVertsIndex == 3)
                    vertexHelper.AddUIVertexQuad(_tempVerts);
            }
        }
        else
        {
            // Same as the loop above without the snapping offset, which is zero here.
            for (int i = 0; i < vertCount; ++i)
            {
                int tempVertsIndex = i & 3;
                UIVertex uiVertex = verts[i];
                uiVertex.position *= unitsPerPixel;
                _tempVerts[tempVertsIndex] = uiVertex;
                verts[i] = uiVertex;
                if (tempVertsIndex == 3)
                    vertexHelper.AddUIVertexQuad(_tempVerts);
            }
        }

        m_DisableFontTextureRebuiltCallback = false;

        // Both read verts after the loops, so link bounds and underline quads use the final local
        // positions.
        AddHrefs(verts);
        AddUnderlines(verts, vertexHelper, unitsPerPixel);

        if (_isDirty)
        {
            // A rebuild after a dirty mark schedules CreateSprites for the next Update, which uses
            // the sprite positions ClearQuadUv just computed.
            _isDirty = false;
            _createSpriteNextFrame = true;
        }
    }

    /// <summary>
    /// 清空表情的UV坐标，避免看到原来默认的“口”
    /// </summary>
    private void ClearQuadUv(IList<UIVertex> listVertex)
    {
        int count = _listSpriteTag.Count;
        if (count == 0)
        {
            return;
        }
        for (int i = 0; i < count; i++)
        {
            SpriteTagInfo info = _listSpriteTag[i];
            if (!info.IsValid())
            {
                continue;
            }
            // vertexStart is the first vertex of the first character and vertexEnd the first
            // vertex of the last character; the loop runs through both, inclusive.
            int vertexStart = info.startIndex * UIVertexPerChar;
            int vertexEnd = (info.endIndex - 1) * UIVertexPerChar;
            
            // 清空UV
            for (int j = vertexStart; j <= vertexEnd; ++j)
            {
                UIVertex v = listVertex[j];
                v.uv0 = Vector2.zero;
                listVertex[j] = v;
            }

            // 算出InfoTag的位置
            UIVertex first = listVertex[vertexStart];
            // From generator pixels into units, as OnPopulateMesh scales the mesh.
            first.position *= 1 / pixelsPerUnit;
            // The centre of a size-by-size square placed at the first vertex, lowered by another
            // quarter size: size 24 at (100, -10) gives (112, -28).
            info.position = new Vector2(first.position.x + info.size * 0.5f, first.position.y - info.size * 0.5f - info.size * 0.25f);
        }
    }

    /// <summary>
    /// 添加下划线
    /// </summary>
    private void AddUnderlines(IList<UIVertex> listVertex, VertexHelper vertexHelper, float unitsPerPixel)
    {
        TextGenerator dashGenerator = null;
        IList<UIVertex> textVerts = null;
        float offsetX = 0;    // 偏移
        int count = _listUnderlineTag.Count;
        for (int i = 0; i < count; i++)
        {
            UnderlineTagInfo info = _listUnderlineTag[i];
            if (!info.IsValid())
            {
                continue;
            }
            if (dashGenerator == null)
            {
                // Created only once a valid underline exists; only its first four vertices are
                // used, for their UVs and other fields but not their positions.
                dashGenerator = new TextGenerator();
                dashGenerator.Populate("——", _textGenerationSettings);
                textVerts = dashGenerator.verts;
            }

            int startIndex = info.startIndex * UIVertexPerChar;
            int endIndex = (info.endIndex - 1) * UIVertexPerChar;

            // Vertex 3 of the first character and vertex 2 of the last give the line's two ends.
            UIVertex start = listVertex[startIndex + 3];
            UIVertex end = listVertex[endIndex + 2];
            Vector3 worldPosStart = start.position;
            Vector3 worldPosEnd = end.position;
            // fontSize in local units; the strip lies 1% to 6% of it below the two ends, so
            // fontSize 40 at one unit per pixel gives 0.4 to 2.4 below.
            float low = unitsPerPixel * fontSize;
            Vector3[] vertex = new Vector3[4];
            vertex[0] = worldPosStart + new Vector3(offsetX, low * -0.01f, 0);
            vertex[1] = worldPosEnd + new Vector3(offsetX, low * -0.01f, 0);
            vertex[2] = worldPosEnd + new Vector3(offsetX, low * -0.06f, 0);
            vertex[3] = worldPosStart + new Vector3(offsetX, low * -0.06f, 0);
            
            // Each edge takes the lower of its two heights, so the strip stays level when the two
            // ends sit at different heights.
            float minY1 = Mathf.Min(vertex[0].y, vertex[1].y);
            float minY2 = Mathf.Min(vertex[2].y, vertex[3].y);
            vertex[0].y = vertex[1].y = minY1;
            vertex[2].y = vertex[3].y = minY2;
            // Starts inverted so that the first UV sets both bounds.
            Vector2 bounderMin = Vector2.one;
            Vector2 bounderMax = Vector2.zero;
            for (int j = 0; j < _tempVerts.Length; j++)
            {
                UIVertex temp = textVerts[j];
                temp.position = vertex[j];
                Vector2 tempUv = temp.uv0;
                bounderMin.x = Mathf.Min(bounderMin.x, tempUv.x);
                bounderMin.y = Mathf.Min(bounderMin.y, tempUv.y);
                bounderMax.x = Mathf.Max(bounderMax.x, tempUv.x);
                bounderMax.y = Mathf.Max(bounderMax.y, tempUv.y);

                _tempVerts[j] = temp;
            }

            // 延中间取色
            bounderMin = (bounderMin + bounderMax) * 0.5f;
            // Every corner samples the centre UV of the dash glyph, so the strip shows one point
            // of the font texture tinted by the dash vertices' colour.
            for (int j = 0; j < _tempVerts.Length; j++)
            {
                _tempVerts[j].uv0 = bounderMin;
            }
            vertexHelper.AddUIVertexQuad(_tempVerts);
        }
    }

    private void AddHrefs(IList<UIVertex> listVertex)
    {
        int count = _listHrefTag.Count;
        for (int i = 0; i < count; i++)
        {
            HrefTagInfo info = _listHrefTag[i];
            if (!info.IsValid())
            {
                continue;
            }
            // vertexEnd is exclusive, so every vertex of every character in the link is included.
            int vertexStart = info.startIndex * UIVertexPerChar;
            int vertexEnd = info.endIndex * UIVertexPerChar;
            float minX = float.MaxValue;
            float maxX = float.MinValue;
            float minY = float.MaxValue;
            float maxY = float.MinValue;
            for (int j = vertexStart; j < vertexEnd; ++j)
            {
                UIVertex v = listVertex[j];
                if (v.position.x > maxX)
                {
                    maxX = v.position.x;
                }
                if (v.position.x < minX)
                {
                    minX = v.position.x;
                }
                if (v.position.y > maxY)
                {
                    maxY = v.position.y;
                }
                if (v.position.y < minY)
                {
                    minY = v.position.y;
                }
            }
            // A link spanning several lines gets one box covering all of them.
            info.bound.xMin = minX;
            info.bound.xMax = maxX;
            info.bound.yMin = minY;
            info.bound.yMax = maxY;
        }
    }
    private void Update()
    {
        // 重建后的下一帧创建图片占位
        if (_createSpriteNextFrame)
        {
            _createSpriteNextFrame = false;
            CreateSprites();
        }
    }
    private void CreateSprites()
    {
        // The Sprites child is found or created once and then kept. It is anchored at this rect's
        // pivot with zero size, so a child's anchoredPosition matches a mesh position, whose
        // origin is also the pivot.
        if (_spriteParentTransform == null)
        {
            _spriteParentTransform = (RectTransform)transform.Find("Sprites");
            if (_spriteParentTransform == null)
            {
                GameObject spritesGo = new GameObject("Sprites", typeof(RectTransform));
                _spriteParentTransform = (RectTransform)spritesGo.transform;
                _spriteParentTransform.SetParent(transform, false);
            }
            Vector2 pivot = (transform as RectTransform).pivot;
            _spriteParentTransform.anchorMin = pivot;
            _spriteParentTransform.anchorMax = pivot;
            _spriteParentTransform.anchoredPosition = Vector2.zero;
            _spriteParentTransform.sizeDelta = Vector2.zero;
        }
        // 清空之前的
        int childCount = _spriteParentTransform.childCount;
        for (int i = childCount - 1; i >= 0; --i)
        {
            // Destroy takes effect at the end of the frame, so the old children are still present
            // until then.
            UnityEngine.Object.Destroy(_spriteParentTransform.GetChild(i).gameObject);
        }
        // 创建Sprite
        childCount = _listSpriteTag.Count;
        for (int i = 0; i < childCount; ++i)
        {
            SpriteTagInfo info = _listSpriteTag[i];
            if (info.IsValid())
            {
                // An empty RectTransform, size by size, at the computed position; nothing in this
                // class adds a graphic to it.
                GameObject spriteGo = new GameObject("Sprite_" + i, typeof(RectTransform));
                RectTransform spriteTransform = spriteGo.transform as RectTransform;
                spriteTransform.SetParent(_spriteParentTransform, false);
                spriteTransform.localScale = Vector3.one;
                spriteTransform.sizeDelta = new Vector2(info.size, info.size);
                spriteTransform.anchoredPosition = info.position;
                info.transform = spriteTransform;
            }
        }
    }
}
