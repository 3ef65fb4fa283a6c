/*
 * Moves a UI container up so a reference element stays above the Android on-screen keyboard. Get
 * attaches the component to the reference object, where Awake records the reference's size.
 * SetTransfContainer then records the container's start position and the reference's position in
 * the container's parent. Each Update reads the keyboard height, turns it into a parent-local
 * height and shifts the container by how far the reference must rise, and OnDisable puts the
 * container back. GetKeyboardHeight calls Android Java APIs, so Update works only on Android.
 */
using UnityEngine;

namespace Framework
{
    public class TouchKeyboardAdjuster : MonoBehaviour
    {
        private RectTransform _transfReference;
        private Vector2 _localPositionReference;
        private float _halfHeightReference;

        private RectTransform _transfParent;
        private float _halfHeightParent;

        private RectTransform _transfContainer;
        private Vector3 _localPositionContainer;
        private float offsetY = 120;


        /// <summary>
        /// On an active object AddComponent runs Awake at once, which sets _transfReference before
        /// SetTransfContainer reads it; an existing adjuster is returned as it is.
        /// </summary>
        public static TouchKeyboardAdjuster Get(Transform transfReference, Transform transfContainer)
        {
            TouchKeyboardAdjuster adjuster = transfReference.GetComponent<TouchKeyboardAdjuster>();
            if (adjuster == null)
            {
                adjuster = transfReference.gameObject.AddComponent<TouchKeyboardAdjuster>();
                adjuster.SetTransfContainer(transfContainer);
            }
            return adjuster;
        }

        public void SetTransfContainer(Transform transfContainer)
        {
            _transfContainer = transfContainer as RectTransform;
            _localPositionContainer = _transfContainer.localPosition;

            _transfParent = _transfContainer.parent as RectTransform;
            _halfHeightParent = _transfParent.rect.height * 0.5f;

            // The reference's resting position in parent-local space, which Update uses as the
            // lowest target height.
            Camera camera = UILayerManager.instance.camera;
            Vector2 screenPosition = camera.WorldToScreenPoint(_transfReference.position);
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_transfParent, screenPosition, camera, out _localPositionReference);
         

        }

        public void Awake()
        {
            _transfReference = transform as RectTransform;
            _halfHeightReference = _transfReference.rect.height * 0.5f;

            // offsetY becomes 120 units plus half the reference height, the gap kept between the
            // keyboard's top and the reference.
            offsetY += _halfHeightReference;

        }

        public void Update()
        {
            Camera camera = UILayerManager.instance.camera;
            
            Vector2 screenPosition = camera.WorldToScreenPoint(_transfReference.position);

            // 限制位置
            screenPosition.y = GetKeyboardHeight();

            Vector2 localPositionNow;
            RectTransformUtility.ScreenPointToLocalPointInRectangle(_transfParent, screenPosition, camera, out localPositionNow);

            // Example: a parent 1000 high (half 500) and a reference 80 high give an offsetY of
            // 160. A keyboard top at local y -400 then gives -240, and with the reference resting
            // at -300 the container moves up 60. Values above 460 are capped, measured from the
            // parent's centre, so the reference stays inside the parent's top edge.
            localPositionNow.y += offsetY;
            if (localPositionNow.y + _halfHeightReference > _halfHeightParent)
            {
                localPositionNow.y = _halfHeightParent - _halfHeightReference;
            }
            else if (localPositionNow.y < _localPositionReference.y)
            {
                localPositionNow.y = _localPositionReference.y;
            }

            float offset = localPositionNow.y - _localPositionReference.y;

            Vector3 lp = _transfContainer.localPosition;
            lp.y = _localPositionContainer.y + offset;
            _transfContainer.localPosition = lp;
            
        }

        void OnEnable()
        {

        }

        void OnDisable()
        {
            // Restores the start position recorded in SetTransfContainer.
            _transfContainer.localPosition = _localPositionContainer;
        }

        public float GetKeyboardHeight()
        {
            using (AndroidJavaClass unityPlayerClass = new AndroidJavaClass("com.unity3d.player.UnityPlayer"))
            {
                using (AndroidJavaObject activity = unityPlayerClass.GetStatic<AndroidJavaObject>("currentActivity"))
                using (AndroidJavaObject unityPlayer = activity.Get<AndroidJavaObject>("mUnityPlayer"))
                using (AndroidJavaObject view = unityPlayer.Call<AndroidJavaObject>("getView"))
                using (AndroidJavaObject rect = new AndroidJavaObject("android.graphics.Rect"))
                {
                    view.Call("getWindowVisibleDisplayFrame", rect);
                    // Screen height minus the visible display frame's height, in pixels; Update
                    // uses it as a screen y measured from the bottom.
                    return Screen.height - rect.Call<int>("height");
                }
            }
        }
    }
}
