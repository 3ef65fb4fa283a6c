/*
 * Render mode that draws the video into a RenderTexture passed as the first Init argument and
 * unhooks it on Stop. Preparation needs no action.
 */
using UnityEngine;
using UnityEngine.Video;

namespace Framework
{
    public class YVideoRenderTextureMode : IYVideoRenderMode
    {
        private RenderTexture _renderTexture;
        public void Init(params object[] args)
        {
            // The "as" cast gives null for an argument of any other type.
            _renderTexture = args[0] as RenderTexture;
        }

        public void Play(VideoPlayer videoPlayer)
        {
            videoPlayer.renderMode = VideoRenderMode.RenderTexture;
            videoPlayer.targetTexture = _renderTexture;
        }

        public void Stop(VideoPlayer videoPlayer)
        {
            videoPlayer.targetTexture = null;
        }

        public void OnPrepared(VideoPlayer videoPlayer)
        {
            
        }
    }
}
