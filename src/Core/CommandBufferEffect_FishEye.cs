/*
 * Applies a fisheye distortion to everything the camera has drawn before image effects run. Awake
 * builds a material from the shader, pushes the intensity vector, records the commands and
 * attaches them. The recorded commands copy the camera target into a temporary texture and blit it
 * back through the material. The strength setters only update the material's vector, so the
 * recorded commands never need rebuilding.
 */
using Framework;
using UnityEngine;
using UnityEngine.Rendering;

namespace Core
{
    public class CommandBufferEffect_FishEye : CommandBufferEffect<CommandBufferEffect_FishEye>
    {
        private const string ShaderName = "Hidden/FisheyeShader";
        /// <summary>
        /// Shared factor applied to both strengths before they reach the shader.
        /// </summary>
        private const float OneOverBaseSize = 0.15625f;

        private Material _material;

        #region 生命周期

        protected override void Awake()
        {
            base.Awake();

            _material = new Material(YShaderUtils.Find(ShaderName));

            // Must follow base.Awake, since it reads the camera set there, and follows material
            // creation, since it writes to the material.
            UpdateIntensity();

            ResetCommandBuffer();

            Enable(true);
        }

        #endregion

        #region 参数

        private float _strengthX = 0.05f;

        public float strengthX
        {
            get { return _strengthX; }
            set
            {
                _strengthX = value;
                UpdateIntensity();
            }
        }

        private float _strengthY = 0.05f;

        public float strengthY
        {
            get { return _strengthY; }
            set
            {
                _strengthY = value;
                UpdateIntensity();
            }
        }

        #endregion

        #region CommandBuffer

        protected override CameraEvent CreateCameraEvent()
        {
            return CameraEvent.BeforeImageEffects;
        }

        protected override void SetupCommandBuffer(CommandBuffer commandBuffer)
        {
            commandBuffer.name = "CommandBuffer_FishEye";

            var idBackup = Shader.PropertyToID("_ScreenCopyTexture");
            commandBuffer.GetTemporaryRT(idBackup, -1, -1, 0, FilterMode.Bilinear);
            // Copies the target first so the distortion pass can read the frame from one texture
            // while writing to the camera target.
            commandBuffer.Blit(BuiltinRenderTextureType.CameraTarget, idBackup);
            commandBuffer.Blit(idBackup, BuiltinRenderTextureType.CameraTarget, _material);
            commandBuffer.ReleaseTemporaryRT(idBackup);
        }

        #endregion

        protected override void OnDispose()
        {
            GameObject.Destroy(_material);
        }

        private void UpdateIntensity()
        {
            // The aspect is read only when a strength changes. With strengthX 0.05 and aspect
            // 16/9, x is 0.05 × 1.778 × 0.15625 ≈ 0.0139, while y is 0.05 × 0.15625 ≈ 0.0078.
            var aspect = _camera.aspect;
            _material.SetVector("intensity",
                new Vector4(strengthX * aspect * OneOverBaseSize, strengthY * OneOverBaseSize, strengthX * aspect * OneOverBaseSize, strengthY * OneOverBaseSize));
        }
    }
}
