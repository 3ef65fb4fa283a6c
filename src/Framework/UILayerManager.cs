/*
 * Builds the UI tree in Awake: under this object, a camera and a root canvas rendered by that
 * camera, then one full-size child layer for each UILayer.Type value. The root starts at the
 * screen's pixel size, and SetPreferResolution can resize it. Every resize sets the camera's
 * orthographicSize to half the root height, so the canvas fills the view. GetLayer indexes the
 * layers by the enum's int value.
 */
using UnityEngine;

namespace Framework
{
    /// <summary>
    /// UI 根节点：UI 摄像机渲染的画布下每种 UILayer.Type 一层，在 Awake 中创建。
    /// </summary>
    public class UILayerManager : MonoSingleton<UILayerManager>
    {
        private RectTransform _root;
        private UILayer[] _layers;

        /// <summary>
        /// UI 摄像机
        /// </summary>
        public Camera camera { get; private set; }

        public override void Awake()
        {
            // base.Awake sets instance before the tree is built.
            base.Awake();

            var cameraObject = new GameObject("UICamera");
            cameraObject.transform.SetParent(transform, false);
            camera = cameraObject.AddComponent<Camera>();
            // 正交，半高与根节点一致：画布正好铺满摄像机视野（屏幕）
            camera.orthographic = true;

            var rootObject = new GameObject("UIRoot", typeof(RectTransform));
            _root = (RectTransform)rootObject.transform;
            _root.SetParent(transform, false);
            // The root stays at the screen's pixel size until SetPreferResolution is called.
            _root.sizeDelta = new Vector2(Screen.width, Screen.height);
            // For example, a 720-pixel-high screen gives an orthographicSize of 360.
            camera.orthographicSize = _root.sizeDelta.y * 0.5f;
            var canvas = rootObject.AddComponent<Canvas>();
            canvas.renderMode = RenderMode.ScreenSpaceCamera;
            canvas.worldCamera = camera;

            // 层按枚举顺序创建，(int)type 即下标
            var types = (UILayer.Type[])System.Enum.GetValues(typeof(UILayer.Type));
            _layers = new UILayer[types.Length];
            for (int i = 0; i < types.Length; i++)
            {
                var layerObject = new GameObject(types[i].ToString(), typeof(RectTransform));
                var layerTransform = (RectTransform)layerObject.transform;
                layerTransform.SetParent(_root, false);
                // 铺满根节点
                layerTransform.anchorMin = Vector2.zero;
                layerTransform.anchorMax = Vector2.one;
                layerTransform.offsetMin = Vector2.zero;
                layerTransform.offsetMax = Vector2.zero;
                // The array is indexed by the enum value rather than by i, so the values must run
                // 0 to n-1; a gap or a larger value falls outside the array.
                _layers[(int)types[i]] = layerObject.AddComponent<UILayer>();
            }
        }

        public UILayer GetLayer(int type)
        {
            // type must be the int value of a UILayer.Type; any other number throws
            // IndexOutOfRangeException.
            return _layers[type];
        }

        /// <summary>
        /// Sizes the UI root to the design width and the screen's aspect, clamped to
        /// [minAspect, maxAspect]: 1280 on a 1280x720 screen gives 1280x720, on 1024x768 1280x960.
        /// </summary>
        public void SetPreferResolution(float width, float minAspect, float maxAspect)
        {
            float aspect = (float)Screen.width / Screen.height;
            // For example, with maxAspect 1.78, a 2400x1080 screen (aspect 2.22) is clamped to
            // 1.78, so a width of 1280 gives a height of about 719 and a wider view is cut at the
            // sides.
            aspect = Mathf.Clamp(aspect, minAspect, maxAspect);
            _root.sizeDelta = new Vector2(width, width / aspect);
            camera.orthographicSize = _root.sizeDelta.y * 0.5f;
        }
    }
}
