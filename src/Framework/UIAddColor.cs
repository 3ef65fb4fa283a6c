/*
 * Tints a Graphic while the component is enabled, multiplying the colour captured once in Awake by
 * addColor, and restores that captured colour when disabled.
 */
using UnityEngine;

using UnityEngine.UI;

namespace Framework
{
    public class UIAddColor : MonoBehaviour
    {
        public Color addColor
        {
            get { return _addColor; }
            set
            {
                _addColor = value;
                // Setting it while disabled only stores the value, because UpdateColor then writes
                // the plain source colour; OnEnable applies it.
                UpdateColor();
            }
        }

        private Graphic _graphic;
        private Color _sourceColor;
        private Color _finalColor;
        private bool _isAddColor;
        private Color _addColor = Color.white;

        void Awake()
        {
            _graphic = GetComponent<Graphic>();
            if (_graphic != null)
            {
                _sourceColor = _graphic.color;
                _isAddColor = true;
                UpdateColor();
            }
        }

        void OnEnable()
        {
            if (_graphic == null)
            {
                return;
            }
            _isAddColor = true;
            UpdateColor();
        }

        void OnDisable()
        {
            if (_graphic == null)
            {
                return;
            }
            _isAddColor = false;
            UpdateColor();
        }

        private void UpdateColor()
        {
            if (_graphic != null)
            {
                _finalColor = _sourceColor;
                if (_isAddColor)
                {
                    // Component-wise: source (1, 0.8, 0.6, 1) times (0.5, 0.5, 0.5, 1) gives (0.5,
                    // 0.4, 0.3, 1), and the default white leaves the colour unchanged.
                    _finalColor *= _addColor;
                }
                _graphic.color = _finalColor;
            }
        }
    }


}
