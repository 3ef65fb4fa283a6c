/*
 * Render mode that draws the video on the near plane of the camera passed as the first Init
 * argument; VideoManager passes Camera.main. Stop detaches the camera, and preparation needs no
 * action.
 */
using UnityEngine;
using UnityEngine.Video;

namespace Framework
{
    /// <summary>
    /// Overlay模式
    /// </summary>
    public class YVideoOverlayMode : IYVideoRenderMode
    {
        private Camera _camera;
        
        public void Init(params object[] args)
        {
            _camera = args[0] as Camera;
        }

        public void Play(VideoPlayer videoPlayer)
        {
            videoPlayer.renderMode = VideoRenderMode.CameraNearPlane;
            videoPlayer.targetCamera = _camera;
        }

        public void Stop(VideoPlayer videoPlayer)
        {
            videoPlayer.targetCamera = null;
        }

        public void OnPrepared(VideoPlayer videoPlayer)
        {
            
        }
    }
}
