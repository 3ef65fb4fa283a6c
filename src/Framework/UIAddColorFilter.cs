/*
 * Spreads one tint colour over a UI hierarchy. While enabled, a filter ensures that its own
 * Graphic has an enabled UIAddColor and that each direct child has an enabled filter. Each child's
 * OnEnable then does the same one level down, so the whole subtree is covered. SetAddColor pushes
 * a colour down the same chain, and disabling a filter disables its UIAddColor and its children's
 * filters in turn.
 */
using UnityEngine;

using UnityEngine.UI;

namespace Framework
{
    public class UIAddColorFilter : MonoBehaviour
    {
        private bool _isEnable;
        private Color _addColor = Color.white;

        public void SetAddColor(Color addColor)
        {
            _addColor = addColor;
            UIAddColor uiAddColor = transform.GetComponent<UIAddColor>();
            if (uiAddColor != null)
            {
                uiAddColor.addColor = addColor;
            }
            for (int i = transform.childCount - 1; i >= 0; --i)
            {
                Transform trans = transform.GetChild(i);
                UIAddColorFilter filter = trans.GetComponent<UIAddColorFilter>();
                if (filter != null)
                {
                    filter.SetAddColor(addColor);
                }
            }
        }

        public void OnEnable()
        {
            AddColorToChildrens(transform);
        }

        public void OnDisable()
        {
            UnAddColorToChildrens(transform);
        }

        /// <summary>
        /// Runs only while enabled, so children added under a disabled filter stay untinted until
        /// OnEnable runs.
        /// </summary>
        public void OnTransformChildrenChanged()
        {
            if (enabled)
            {
                AddColorToChildrens(transform);
            }
        }

        private void AddColorToChildrens(Transform transform)
        {
            Graphic graphic = transform.GetComponent<Graphic>();
            if (graphic != null)
            {
                UIAddColor uiAddColor = transform.GetComponent<UIAddColor>();
                if (uiAddColor == null)
                {
                    // A new UIAddColor starts at white and gets the filter's colour right after,
                    // so the tint applies at once.
                    uiAddColor = transform.gameObject.AddComponent<UIAddColor>();
                    uiAddColor.addColor = _addColor;
                }
                else if (!uiAddColor.enabled)
                {
                    uiAddColor.enabled = true;
                }
            }

            for (int i = transform.childCount - 1; i >= 0; --i)
            {
                Transform trans = transform.GetChild(i);
                UIAddColorFilter filter = trans.GetComponent<UIAddColorFilter>();
                if (filter == null)
                {
                    // On an active child, AddComponent first runs the child's OnEnable with its
                    // default white; SetAddColor then replaces that colour across the child's
                    // subtree.
                    filter = trans.gameObject.AddComponent<UIAddColorFilter>();
                    filter.SetAddColor(_addColor);
                }
                else if (!filter.enabled)
                {
                    filter.enabled = true;
                }
            }
        }

        private void UnAddColorToChildrens(Transform transform)
        {
            UIAddColor uiAddColor = transform.GetComponent<UIAddColor>();
            if (uiAddColor != null)
            {
                uiAddColor.enabled = false;
            }

            for (int i = transform.childCount - 1; i >= 0; --i)
            {
                Transform trans = transform.GetChild(i);
                UIAddColorFilter filter = trans.GetComponent<UIAddColorFilter>();
                if (filter != null)
                {
                    filter.enabled = false;
                }
            }
        }
    }
}
