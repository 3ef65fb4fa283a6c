/*
 * Render mode that draws a video into the RenderTexture held as a material's main texture. The
 * material stays fully transparent black until the first frames arrive, then turns white. Init
 * expects the Material as its first argument.
 */
using UnityEngine;
using UnityEngine.Video;

namespace Framework
{
    public class YVideoMaterialMode : IYVideoRenderMode
    {
        private static readonly Color UnpreparedColor = new Color(0, 0, 0, 0);
        
        private Material _material;
        public void Init(params object[] args)
        {
            _material = args[0] as Material;
            _material.color = UnpreparedColor;
        }

        public void Play(VideoPlayer videoPlayer)
        {
            videoPlayer.renderMode = VideoRenderMode.RenderTexture;
            // The main texture must be a RenderTexture, because the "as" cast yields null for any
            // other texture type.
            videoPlayer.targetTexture = _material.mainTexture as RenderTexture;
        }

        public void Stop(VideoPlayer videoPlayer)
        {
            videoPlayer.targetTexture = null;
        }

        public void OnPrepared(VideoPlayer videoPlayer)
        {
            _material.color = Color.white;
        }
    }
}
