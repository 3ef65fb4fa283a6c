/*
 * Lets a camera carry one command-buffer effect per concrete subclass, added as a component on the
 * camera's GameObject. Get reuses or adds that component. Awake captures the camera, asks the
 * subclass for its camera event and creates an empty buffer. Subclasses record commands through
 * ResetCommandBuffer and attach or detach them with Enable. Dispose detaches the buffer, runs
 * subclass cleanup, releases the buffer and removes the component.
 */
using UnityEngine;

namespace Core
{
    /// <summary>
    /// The self-referencing constraint lets the static Get return the concrete subclass type.
    /// </summary>
    public abstract class CommandBufferEffect<T> : MonoBehaviour where T : CommandBufferEffect<T>
    {
        #region 变量

        protected Camera _camera;

        /// <summary>
        /// Starts false, so the buffer is not attached until Enable(true) is called.
        /// </summary>
        private bool _enable;

        private UnityEngine.Rendering.CameraEvent _cameraEvent;
        private UnityEngine.Rendering.CommandBuffer _commandBuffer;

        #endregion

        #region 创建

        public static T Get(Camera camera)
        {
            var component = camera.gameObject.GetComponent<T>();
            if (component == null) component = camera.gameObject.AddComponent<T>();
            return component;
        }

        #endregion

        #region 生命周期

        protected virtual void Awake()
        {
            _camera = gameObject.GetComponent<Camera>();
            // Runs before the subclass's own Awake body, so CreateCameraEvent must not rely on
            // fields the subclass sets later.
            _cameraEvent = CreateCameraEvent();
            _commandBuffer = new UnityEngine.Rendering.CommandBuffer();
        }

        public void Enable(bool enable)
        {
            // Stops the same buffer from being added twice or removed when it is not attached.
            if (_enable == enable) return;
            _enable = enable;

            if (_enable)
            {
                _camera.AddCommandBuffer(_cameraEvent, _commandBuffer);
            }
            else
            {
                _camera.RemoveCommandBuffer(_cameraEvent, _commandBuffer);
            }
        }

        #endregion

        #region 虚函数

        protected abstract UnityEngine.Rendering.CameraEvent CreateCameraEvent();
        protected abstract void SetupCommandBuffer(UnityEngine.Rendering.CommandBuffer commandBuffer);

        #endregion

        #region 销毁

        public void Dispose()
        {
            // Detach from the camera before releasing the buffer and nulling the reference.
            Enable(false);
            // Runs while the buffer still exists, so subclass cleanup can still rely on it.
            OnDispose();
            _commandBuffer.Release();
            _commandBuffer = null;
            // Removes only this component; the camera and its GameObject stay.
            GameObject.Destroy(this);
        }

        protected void ResetCommandBuffer()
        {
            // Clearing first keeps rebuilt commands from piling onto old ones; an attached buffer
            // picks up the new commands in place.
            _commandBuffer.Clear();
            SetupCommandBuffer(_commandBuffer);
        }

        protected virtual void OnDispose()
        {
        }

        #endregion
    }
}
