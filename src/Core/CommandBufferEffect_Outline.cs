/*
 * Draws an outline pass over the camera image after transparent objects render. Awake redirects
 * the camera into temporary colour and depth textures, turns on the depth texture mode, records
 * the commands and attaches them. Adding or removing an object rebuilds the commands. The recorded
 * commands depend only on whether the list is empty. When it is not, they expose the depth texture
 * globally, run the outline material into a temporary texture and copy that texture back to the
 * camera target. OnDispose restores the camera target and frees the textures and materials.
 */
using System.Collections.Generic;
using Framework;
using UnityEngine;
using UnityEngine.Rendering;

namespace Core
{
    public class CommandBufferEffect_Outline : CommandBufferEffect<CommandBufferEffect_Outline>
    {
        #region 变量

        private Material _matOutline;
        private Material _matBlur;
        private Material _matCombineSource;
        private Material _matCombineScreen;
        private Material _matBlit;

        private RenderTexture _textureRGB;
        private RenderTexture _textureDepth;

        private readonly List<GameObject> _listOutlineObject = new List<GameObject>();

        #endregion

        #region 接口

        public void AddOutlineObject(GameObject gameObject)
        {
            // Duplicates are not checked, so one object can be listed more than once. Each Remove
            // call takes out one entry.
            _listOutlineObject.Add(gameObject);

            ResetCommandBuffer();
        }

        public void RemoveOutlineObject(GameObject gameObject)
        {
            // Skips the rebuild when the object was never listed.
            if (_listOutlineObject.Contains(gameObject))
            {
                _listOutlineObject.Remove(gameObject);

                ResetCommandBuffer();
            }
        }

        public int GetOutlineObjectCount()
        {
            return _listOutlineObject.Count;
        }

        #endregion

        #region 生命周期

        protected override void Awake()
        {
            base.Awake();

            _matOutline = new Material(YShaderUtils.Find("Hidden/Outline"));
            _matBlur = new Material(YShaderUtils.Find("Hidden/Blur"));
            _matCombineSource = new Material(YShaderUtils.Find("Hidden/CombineSource"));
            _matCombineScreen = new Material(YShaderUtils.Find("Hidden/CombineScreen"));
            _matBlit = new Material(YShaderUtils.Find("Hidden/BlitCheckTopY"));

            // Both textures are sized from the screen at the moment Awake runs.
            _textureRGB = RenderTexture.GetTemporary(Screen.width, Screen.height, 0, RenderTextureFormat.ARGB32);
            _textureDepth = RenderTexture.GetTemporary(Screen.width, Screen.height, 24, RenderTextureFormat.Depth);

            // From here on the camera renders into these two textures instead of its default
            // target.
            _camera.SetTargetBuffers(_textureRGB.colorBuffer, _textureDepth.depthBuffer);
            _camera.depthTextureMode = DepthTextureMode.Depth;

            ResetCommandBuffer();

            Enable(true);
        }

        protected override CameraEvent CreateCameraEvent()
        {
            return CameraEvent.AfterForwardAlpha;
        }

        protected override void SetupCommandBuffer(CommandBuffer commandBuffer)
        {
            // With nothing listed, no commands are recorded, but the empty buffer stays attached.
            if (_listOutlineObject.Count == 0) return;

            var outlineTexture = Shader.PropertyToID("_OutlineTexture");
            commandBuffer.GetTemporaryRT(outlineTexture, -1, -1, 0, FilterMode.Bilinear);

            // Shaders receive the same depth texture the camera is currently writing into.
            commandBuffer.SetGlobalTexture("_DepthTexture", _textureDepth);
            commandBuffer.Blit(BuiltinRenderTextureType.CameraTarget, outlineTexture, _matOutline);
            commandBuffer.Blit(outlineTexture, BuiltinRenderTextureType.CameraTarget);
        }

        #endregion

        /// <summary>
        /// Gives the camera back its own target, returns the textures taken in Awake and destroys the
        /// materials created there; base Dispose has already detached the buffer.
        /// </summary>
        protected override void OnDispose()
        {
            _listOutlineObject.Clear();

            _camera.targetTexture = null;
            // Released only after the camera stops targeting these textures.
            RenderTexture.ReleaseTemporary(_textureRGB);
            RenderTexture.ReleaseTemporary(_textureDepth);

            GameObject.Destroy(_matBlit);
            GameObject.Destroy(_matOutline);
            GameObject.Destroy(_matBlur);
            GameObject.Destroy(_matCombineSource);
            GameObject.Destroy(_matCombineScreen);
        }
    }
}
