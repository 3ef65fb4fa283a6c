/*
 * Render mode that shows the video stretched across the scene UI layer. Play renders into a
 * temporary RenderTexture, creates a RectTransform object anchored to fill its parent, adds it
 * under the scene layer and shows the texture through a RawImage. Stop detaches the texture,
 * returns it to the temporary pool and destroys the object. Init takes no arguments.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Video;

namespace Framework
{
    public class YVideoSceneMovieMode : IYVideoRenderMode
    {
        private GameObject _quad;
        private RenderTexture _tempTexture;
        
        
        public void Init(params object[] args)
        {
        }
        
        public void Play(VideoPlayer videoPlayer)
        {
            videoPlayer.renderMode = VideoRenderMode.RenderTexture;
            var clip = videoPlayer.clip;
            // The temporary texture takes the clip's size, or the screen's for a url player (no clip), as
            // the quad stretches over the scene layer. Every Play must be paired with Stop, which returns it.
            _tempTexture = clip != null ? RenderTexture.GetTemporary((int) clip.width, (int) clip.height)
                : RenderTexture.GetTemporary(Screen.width, Screen.height);
            videoPlayer.targetTexture = _tempTexture;
            
            _quad = new GameObject("SceneMovie", typeof(RectTransform));
            
            var quadRectTransform = _quad.GetComponent<RectTransform>();
            // Anchors from 0 to 1 with zero offsets make the rect match its parent exactly, so a
            // 1920x1080 layer gives a 1920x1080 image.
            quadRectTransform.anchorMin = Vector2.zero;
            quadRectTransform.anchorMax = Vector2.one;
            quadRectTransform.offsetMin = Vector2.zero;
            quadRectTransform.offsetMax = Vector2.zero;

            var layer = UILayerManager.instance.GetLayer((int)UILayer.Type.Scene);
            layer.AddChild(quadRectTransform, false);
            
            var rawImage = _quad.AddComponent<RawImage>();
            rawImage.texture = _tempTexture;
        }

        public void Stop(VideoPlayer videoPlayer)
        {
            videoPlayer.targetTexture = null;
            // The temporary texture is returned here, balancing the GetTemporary call made in
            // Play.
            RenderTexture.ReleaseTemporary(_tempTexture);
            Object.Destroy(_quad);
        }

        public void OnPrepared(VideoPlayer videoPlayer)
        {
            
        }
    }
}
