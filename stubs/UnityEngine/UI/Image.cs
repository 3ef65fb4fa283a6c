// Stand-in of the Unity engine (UnityEngine.UI): Image and RawImage (blank placeholders drawn as one quad).
namespace UnityEngine.UI
{
    /// <summary>
    /// Image always draws its rect as one quad clipped at fillAmount, whatever its type, unlike
    /// Unity, where fillAmount only affects Filled images.
    /// </summary>
    public class Image : Graphic
    {
        float _fillAmount = 1f;

        // The quad is cut horizontally at fillAmount (0..1).
        public float fillAmount
        {
            get => _fillAmount;
            set
            {
                value = Mathf.Clamp01(value);
                if (_fillAmount == value)
                    return;
                _fillAmount = value;
                SetVerticesDirty();
            }
        }

        protected override void OnPopulateMesh(VertexHelper vh)
        {
            vh.Clear();
            if (rectTransform != null)
                AddRectQuad(vh, rectTransform.rect, _fillAmount, new Rect(0, 0, 1, 1));
        }
    }

    public class RawImage : Graphic
    {
        Texture _texture;

        public Texture texture
        {
            get => _texture;
            set
            {
                if (_texture == value)
                    return;
                _texture = value;
                SetVerticesDirty();
                SetMaterialDirty();
            }
        }

        public Texture mainTexture => _texture;
    }
}
