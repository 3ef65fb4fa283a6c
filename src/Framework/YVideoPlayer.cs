/*
 * Wraps a Unity VideoPlayer and AudioSource added to a host GameObject, and is pooled through
 * Retain and Release. Callers set mute, volume, render mode and the url flag, then call Play. Play
 * builds a renderer for the chosen mode and either points the player at a url or loads a clip from
 * Resources. UpdatePlayerEnable then attaches the renderer and starts preparation, and
 * prepareCompleted starts the video and audio together. _isLoading stays true until the owner
 * calls Prepared, and _isRendering makes sure a renderer's Stop runs once per Play.
 */
using UnityEngine;
using UnityEngine.Video;

namespace Framework
{
    public class YVideoPlayer : IPoolable, System.IDisposable
    {
        private VideoPlayer _videoPlayer;
        private AudioSource _audioSource;
        private string _pathVideo;
        private YResource _resource;
        private bool _enable;
        private bool _isLoading;
        /// <summary>
        /// Left at its default of 0, so the first audio track is routed to _audioSource.
        /// </summary>
        private ushort _audioTrackIndex;
        private bool _isUrl;
        private YVideoRenderMode _renderMode;
        private IYVideoRenderMode _renderer;
        private object[] _playArgs;
        private Coroutine _coroutine;
        private bool _isRendering; // _renderer has been played and not yet stopped

        public void Retain(params object[] args)
        {
            _enable = true;
            // args[0] must be a GameObject; the cast throws for anything else.
            var videoObj = (GameObject) args[0];

            _videoPlayer = videoObj.AddComponent<VideoPlayer>();
            _audioSource = videoObj.AddComponent<AudioSource>();
            
            _videoPlayer.aspectRatio = VideoAspectRatio.FitVertically;
            _videoPlayer.playOnAwake = false;
            _audioSource.playOnAwake = false;
            _videoPlayer.waitForFirstFrame = false;
            _videoPlayer.prepareCompleted += OnVideoPrepared;
        }

        public void Release()
        {
            // Release neither stops the renderer nor clears the path. VideoManager calls Stop
            // first whenever a path is still set.
            _enable = false;
            _videoPlayer.prepareCompleted -= OnVideoPrepared;
            Object.Destroy(_videoPlayer);
            _videoPlayer = null;
            Object.Destroy(_audioSource);
            _audioSource = null;
            _isUrl = false;
        }

        public void Dispose()
        {
            Object.Destroy(_videoPlayer);
            Object.Destroy(_audioSource);
        }
        
        public void Play(string pathVideo, params object[] args)
        {
            // Replaying the path already set is ignored, so a repeat Play neither restarts the
            // video nor swaps its render target. After Stop the path is null, so the same path can
            // play again.
            if (!pathVideo.Equals(_pathVideo))
            {
                // Stop tears down the previous renderer, clip and resource before the new ones are
                // set up. On the first Play after Retain it has nothing to undo.
                Stop();
                _isLoading = true;
                _pathVideo = pathVideo;
                _playArgs = args;
                _renderer = YVideoRenderModeFactory.CreateRenderMode(_renderMode);
                // args carries the camera, texture or material VideoManager passed, or nothing for
                // scene mode.
                _renderer.Init(args);
                
                if (_isUrl)
                {
                    _videoPlayer.source = VideoSource.Url;
                    _videoPlayer.url = _pathVideo;
                    _videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
                    _videoPlayer.EnableAudioTrack(_audioTrackIndex, true);
                    _videoPlayer.SetTargetAudioSource(_audioTrackIndex, _audioSource);
                    // For a url the renderer is attached straight away, while a clip attaches it
                    // inside LoadVideoInResource.
                    UpdatePlayerEnable();
                }
                else
                {
                    LoadVideoInResource();
                }
            }
        }
        
        public void Stop()
        {
            // SetEnable(false) may have stopped the renderer already, and a renderer is stopped once.
            if (_isRendering)
            {
                _renderer.Stop(_videoPlayer);
                _isRendering = false;
            }
            _renderer = null;
            
            _videoPlayer.Stop();
            _audioSource.Stop();
            if (_videoPlayer.clip != null)
            {
                _videoPlayer.clip = null;
            }

            if (!string.IsNullOrEmpty(_pathVideo))
            {
                _pathVideo = null;
            }
            
            if (_resource != null)
            {
                _resource.Release();
                _resource = null;
            }

            _isLoading = false;
        }

        public string GetVideoPath()
        {
            return _pathVideo;
        }

        public long GetFrame()
        {
            return _videoPlayer.frame;
        }

        public bool IsPlaying()
        {
            // Being true while loading makes a just-started video count as playing before the
            // VideoPlayer itself reports playing.
            return _isLoading || _videoPlayer.isPlaying;
        }

        public bool IsLoading
        {
            get { return _isLoading; }
        }

        public void SetEnable(bool enable)
        {
            if (_enable != enable)
            {
                _enable = enable;
                UpdatePlayerEnable();
            }
        }

        public void SetIsUrl(bool isUrl)
        {
            _isUrl = isUrl;
        }

        public void SetVolume(float volume)
        {
            _audioSource.volume = volume;
        }

        public void SetMute(bool isMute)
        {
            _audioSource.mute = isMute;
        }
        
        public void SetRenderMode(YVideoRenderMode renderMode)
        {
            _renderMode = renderMode;
        }

        public void Prepared()
        {
            if (_isLoading)
            {
                // Clearing the flag first makes OnPrepared run only once per Play.
                _isLoading = false;
                _renderer.OnPrepared(_videoPlayer);
            }
        }

        private void LoadVideoInResource()
        {
            var clip = Resources.Load<VideoClip>(_pathVideo);
            _videoPlayer.source = VideoSource.VideoClip;
            _videoPlayer.clip = clip;
            _videoPlayer.audioOutputMode = VideoAudioOutputMode.AudioSource;
            _videoPlayer.EnableAudioTrack(_audioTrackIndex, true);
            _videoPlayer.SetTargetAudioSource(_audioTrackIndex, _audioSource);
            UpdatePlayerEnable();
        }

        private void OnVideoLoaded(YResource resource)
        {
            _resource = resource;
            _resource.Retain();
            var clip = _resource.GetAsset<VideoClip>();
            _videoPlayer.source = VideoSource.VideoClip;
            _videoPlayer.clip = clip;
            UpdatePlayerEnable();
        }

        private void UpdatePlayerEnable()
        {
            if (_enable)
            {
                // No renderer before the first Play or after Stop: nothing to start.
                if (_renderer != null && !_videoPlayer.isPlaying)
                {
                    // The renderer sets the target before Prepare, so it is in place when
                    // preparation completes.
                    _renderer.Play(_videoPlayer);
                    _isRendering = true;
                    _videoPlayer.Prepare();
                }
            }
            else
            {
                // A preparing or ended video holds its renderer too; Stop drops a pending preparation.
                if (_isRendering)
                {
                    _renderer.Stop(_videoPlayer);
                    _isRendering = false;
                    _videoPlayer.Stop();
                    _audioSource.Stop();
                }
            }
        }

        private void OnVideoPrepared(VideoPlayer videoPlayer)
        {
            // Video and audio start together once preparation completes, so neither begins ahead
            // of the other.
            _videoPlayer.Play();
            _audioSource.Play();
        }
    }
}
