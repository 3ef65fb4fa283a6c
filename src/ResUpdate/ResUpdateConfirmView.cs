/*
 * One-button dialog. Show stores the texts and callback and requests the prefab. OnLoadCompleted
 * instantiates it on the Dialog UI layer, fills in its labels and wires the button. A click runs
 * the callback, then Close releases the resource and destroys the instance. Calling Close before
 * the prefab arrives cancels the pending load instead.
 */
using UnityEngine;
using UnityEngine.UI;
using Framework;

namespace ResUpdate
{
    public class ResUpdateConfirmView
    {
        private static readonly string Url = "Assets/GalmeVia/Res/View/System/ConfirmView.prefab";
        private string _content;
        private string _confirmName;
        private string _title;
        private System.Action _onConfirm;
        private GameObject _gameObject;
        private Transform _transform;
        private UILayer _layer;
        private Text _txtContent;
        private Text _txtConfirm;
        private Text _txtTitle;
        private YResource _resource;

        public ResUpdateConfirmView()
        {
        }

        public void Show(string title, string content, string confirmName, System.Action onConfirm)
        {
            // A null title is shown as empty. A null or empty confirmName later leaves the
            // prefab's own button text.
            _title = title == null ? string.Empty : title;
            _content = content;
            _confirmName = confirmName;
            _onConfirm = onConfirm;
            ResManager.instance.Load(Url, ResLoadType.AssetBudnle, OnLoadCompleted);
        }

        public void Close()
        {
            if (_gameObject != null)
            {
                _resource.Release();
                _resource = null;
                _layer.RemoveChild(_transform);
                GameObject.Destroy(_gameObject);
            }
            else
            {
                // Nothing has been instantiated yet, so the pending load is cancelled rather than
                // destroyed.
                ResManager.instance.Cancel(Url, OnLoadCompleted);
            }
        }

        private void OnLoadCompleted(YResource resource)
        {
            _resource = resource;
            // Held for as long as the instance exists. Close releases it once and nulls the field.
            _resource.Retain();
            _gameObject = UnityEngine.Object.Instantiate(resource.GetAsset<GameObject>());
            _transform = _gameObject.transform;
            _layer = UILayerManager.instance.GetLayer((int)UILayer.Type.Dialog);
            _layer.AddChild(_transform);
            _txtContent = _transform.Find("Dialog/Text").GetComponent<Text>();
            _txtConfirm = _transform.Find("Dialog/Button/Text").GetComponent<Text>();
            _txtTitle = _transform.Find("Dialog/Txt_Title").GetComponent<Text>();
            _txtContent.text = _content;
            _txtTitle.text = _title;
            if (!string.IsNullOrEmpty(_confirmName))
            {
                _txtConfirm.text = _confirmName;
            }

            ClickTrigger.Get(_transform.Find("Dialog/Button")).AddClickListener(OnConfirmClick);
        }

        private void OnConfirmClick(params object[] args)
        {
            if (_onConfirm != null)
            {
                // The callback runs while the dialog still exists; it is destroyed only
                // afterwards.
                _onConfirm();
            }

            Close();
        }
    }
}
