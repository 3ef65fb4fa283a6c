/*
 * Plays videos through a pool of YVideoPlayer instances capped at ten, and notifies C# and Lua
 * callbacks when a video ends or cannot start. Each Play method takes a player from the pool,
 * copies in the current mute and volume, and sets a render mode and a file or url source before
 * starting it. The callback overloads first register the callback under the path, then call it at
 * once if no player was free. A per-frame tick releases players that have stopped and fires their
 * path's callbacks. The Stop overloads remove a callback and stop the video once no callback of
 * either kind remains for that path.
 */
using System;
using System.Collections.Generic;
using LuaInterface;
using UnityEngine;

namespace Framework
{
    public class VideoManager : MonoSingleton<VideoManager>
    {
        /// <summary>
        /// Sets both the pool size and the playing list's capacity. Once the pool reports it is at
        /// its maximum, every Play returns false.
        /// </summary>
        private const int MaxVideoCount = 10; // 最多能同时播放的视频数

        private bool _isPause;
        /// <summary>
        /// Volume and mute are applied to each new player and pushed to every playing player when
        /// they change.
        /// </summary>
        private float _volume;
        private bool _mute;

        private ObjectPool<YVideoPlayer> _poolVideoPlayer;
        /// <summary>
        /// Players retained from the pool and not yet released. OnTick and Clear walk it from the
        /// end so RemoveAt does not skip entries.
        /// </summary>
        private List<YVideoPlayer> _listPlayingVideoPlayer;
        /// <summary>
        /// Callbacks are keyed by path string, so two plays of the same path share one list. Lists
        /// are emptied after firing, but their keys stay in the dictionary.
        /// </summary>
        private Dictionary<string, List<Action>> _mapPath2csListener;
        private Dictionary<string, List<LuaListener>> _mapPath2luaListener; //视频文件为键列表为值,记录所有监听该视频的回调，视频结束时回调
        
        public override void Awake()
        {
            base.Awake();
            _volume = 1;
            _mute = false;
            _isPause = false;

            _poolVideoPlayer = new ObjectPool<YVideoPlayer>(MaxVideoCount);
            _listPlayingVideoPlayer = new List<YVideoPlayer>(MaxVideoCount);
            _mapPath2csListener = new Dictionary<string, List<Action>>();
            _mapPath2luaListener = new Dictionary<string, List<LuaListener>>();

            // OnTick is what ends finished videos and fires their callbacks, so without this
            // registration callbacks only run from Clear or from a failed start.
            ScheduleManager.instance.AddFrameListener(1, OnTick, 0);
        }

        public void Clear()
        {
            // Each release stops the player, fires its path's callbacks and returns the player to
            // the pool.
            for (var i = _listPlayingVideoPlayer.Count - 1; i >= 0; i--)
            {
                var videoPlayer = _listPlayingVideoPlayer[i];
                ReleaseVideoPlayer(videoPlayer);
                _listPlayingVideoPlayer.RemoveAt(i);
            }
        }

        public void SetIsPause(bool isPause)
        {
            if (_isPause != isPause)
            {
                _isPause = isPause;
            }
        }

        public void SetVolume(float volume)
        {
            // Comparing against float.Epsilon skips only an exactly equal value: setting 0.5 when
            // 0.5 is already stored does nothing, while 0.5 to 0.49 updates every player.
            if (Mathf.Abs(_volume - volume) >= float.Epsilon)
            {
                _volume = volume;
                //所有正在播放视频声音跟着发生变化
                for (var i = 0; i < _listPlayingVideoPlayer.Count; i++)
                {
                    _listPlayingVideoPlayer[i].SetVolume(_volume);
                }
            }
        }

        public void SetMute(bool mute)
        {
            if (_mute != mute)
            {
                _mute = mute;
                //所有正在播放视频声音跟着发生变化
                for (var i = 0; i < _listPlayingVideoPlayer.Count; i++)
                {
                    _listPlayingVideoPlayer[i].SetMute(_mute);
                }
            }
        }

        #region C#回调

        public void PlayFullScreenVideoFile(string path, Action callback)
        {
            // The callback is stored before the play attempt, so that when no player is free
            // InvokeVideoListener finds it and calls it at once. That call also fires and clears
            // every other callback waiting on the same path.
            if (!_mapPath2csListener.TryGetValue(path, out var listener))
            {
                listener = new List<Action>();
                _mapPath2csListener.Add(path, listener);
            }

            listener.Add(callback);
            if (!PlayFullScreenVideoFile(path))
            {
                InvokeVideoListener(path);
            }
        }

        /// <summary>
        /// Uses the same flow as the C# overload, with the function and its table wrapped in a
        /// LuaListener.
        /// </summary>
        public void PlayFullScreenVideoFile(string path, LuaFunction callback, LuaTable callObject)
        {
            if (!_mapPath2luaListener.TryGetValue(path, out var listener))
            {
                listener = new List<LuaListener>();
                _mapPath2luaListener.Add(path, listener);
            }

            listener.Add(new LuaListener(callback, callObject));
            if (!PlayFullScreenVideoFile(path))
            {
                InvokeVideoListener(path);
            }
        }
        
        public void PlaySceneVideoFile(string path, Action callback)
        {
            if (!_mapPath2csListener.TryGetValue(path, out var listener))
            {
                listener = new List<Action>();
                _mapPath2csListener.Add(path, listener);
            }

            listener.Add(callback);
            if (!PlaySceneVideoFile(path))
            {
                InvokeVideoListener(path);
            }
        }

        public void PlaySceneVideoFile(string path, LuaFunction callback, LuaTable callObject)
        {
            if (!_mapPath2luaListener.TryGetValue(path, out var listener))
            {
                listener = new List<LuaListener>();
                _mapPath2luaListener.Add(path, listener);
            }

            listener.Add(new LuaListener(callback, callObject));
            if (!PlaySceneVideoFile(path))
            {
                InvokeVideoListener(path);
            }
        }

        /// <summary>
        /// The texture becomes the player's render target. The callback handling matches the
        /// full-screen overloads.
        /// </summary>
        public void PlayTextureVideoFile(string path, RenderTexture texture, LuaFunction callback, LuaTable callObject)
        {
            if (!_mapPath2luaListener.TryGetValue(path, out var listener))
            {
                listener = new List<LuaListener>();
                _mapPath2luaListener.Add(path, listener);
            }
            listener.Add(new LuaListener(callback, callObject));
            if (!PlayTextureVideoFile(path, texture))
            {
                InvokeVideoListener(path);
            }
        }
        public void PlayTextureVideoFile(string path, RenderTexture texture, Action callback)
        {
            if (!_mapPath2csListener.TryGetValue(path, out var listener))
            {
                listener = new List<Action>();
                _mapPath2csListener.Add(path, listener);
            }

            listener.Add(callback);
            if (!PlayTextureVideoFile(path, texture))
            {
                InvokeVideoListener(path);
            }
        }
        
        /// <summary>
        /// The material's main texture becomes the render target. The callback handling matches the
        /// other overloads.
        /// </summary>
        public void PlayMaterialVideoFile(string path, Material material, LuaFunction callback, LuaTable callObject)
        {
            if (!_mapPath2luaListener.TryGetValue(path, out var listener))
            {
                listener = new List<LuaListener>();
                _mapPath2luaListener.Add(path, listener);
            }
            listener.Add(new LuaListener(callback, callObject));
            if (!PlayMaterialVideoFile(path, material))
            {
                InvokeVideoListener(path);
            }
        }
        
        public void PlayMaterialVideoFile(string path, Material material, Action callback)
        {
            if (!_mapPath2csListener.TryGetValue(path, out var listener))
            {
                listener = new List<Action>();
                _mapPath2csListener.Add(path, listener);
            }

            listener.Add(callback);
            if (!PlayMaterialVideoFile(path, material))
            {
                InvokeVideoListener(path);
            }
        }

        /// <summary>
        /// Works like the file variant, except the player streams the path as a url instead of
        /// loading it from Resources.
        /// </summary>
        public void PlayFullScreenVideoUrl(string path, Action callback)
        {
            if (!_mapPath2csListener.TryGetValue(path, out var listener))
            {
                listener = new List<Action>();
                _mapPath2csListener.Add(path, listener);
            }

            listener.Add(callback);
            if (!PlayFullScreenVideoUrl(path))
            {
                InvokeVideoListener(path);
            }
        }

        public void PlayFullScreenVideoUrl(string path, LuaFunction callback, LuaTable callObject)
        {
            if (!_mapPath2luaListener.TryGetValue(path, out var listener))
            {
                listener = new List<LuaListener>();
                _mapPath2luaListener.Add(path, listener);
            }

            listener.Add(new LuaListener(callback, callObject));
            if (!PlayFullScreenVideoUrl(path))
            {
                InvokeVideoListener(path);
            }
        }

        public void PlaySceneVideoUrl(string path, Action callback)
        {
            if (!_mapPath2csListener.TryGetValue(path, out var listener))
            {
                listener = new List<Action>();
                _mapPath2csListener.Add(path, listener);
            }

            listener.Add(callback);
            if (!PlaySceneVideoUrl(path))
            {
                InvokeVideoListener(path);
            }
        }

        public void PlaySceneVideoUrl(string path, LuaFunction callback, LuaTable callObject)
        {
            if (!_mapPath2luaListener.TryGetValue(path, out var listener))
            {
                listener = new List<LuaListener>();
                _mapPath2luaListener.Add(path, listener);
            }

            listener.Add(new LuaListener(callback, callObject));
            if (!PlaySceneVideoUrl(path))
            {
                InvokeVideoListener(path);
            }
        }

        public void PlayTextureVideoUrl(string path, RenderTexture texture, Action callback)
        {
            if (!_mapPath2csListener.TryGetValue(path, out var listener))
            {
                listener = new List<Action>();
                _mapPath2csListener.Add(path, listener);
            }
            listener.Add(callback);
            if (!PlayTextureVideoUrl(path, texture))
            {
                InvokeVideoListener(path);
            }
        }
        
        public void PlayTextureVideoUrl(string path, RenderTexture texture, LuaFunction callback, LuaTable callObject)
        {
            if (!_mapPath2luaListener.TryGetValue(path, out var listener))
            {
                listener = new List<LuaListener>();
                _mapPath2luaListener.Add(path, listener);
            }
            listener.Add(new LuaListener(callback, callObject));
            if (!PlayTextureVideoUrl(path, texture))
            {
                InvokeVideoListener(path);
            }
        }

        /// <summary>
        /// Removes the first equal delegate, then stops the video only if no C# or Lua callback
        /// remains for the path. Nothing happens when the path has no C# entry, even if Lua
        /// callbacks exist for it.
        /// </summary>
        public void StopVideo(string path, Action callback)
        {
            if (_mapPath2csListener.TryGetValue(path, out var listener))
            {
                listener.Remove(callback);
                CheckStopVideo(path);
            }
        }

        public void StopVideo(string path, LuaFunction callback, LuaTable callObject)
        {
            if (_mapPath2luaListener.TryGetValue(path, out var listener))
            {
                for (var i = 0; i < listener.Count; i++)
                {
                    var luaListener = listener[i];
                    // Only the first listener whose function and table both match is removed.
                    if (luaListener.Equals(callback, callObject))
                    {
                        listener.RemoveAt(i);
                        break;
                    }
                }

                CheckStopVideo(path);
            }
        }
        #endregion

        /// <summary>
        /// Mode and source are set before Play because Play reads the render mode to build its
        /// renderer and the url flag to choose how to load. When the pool is full this returns
        /// false without touching any state.
        /// </summary>
        public bool PlayFullScreenVideoFile(string path)
        {
            if (_poolVideoPlayer.IsUpToMax())
            {
                return false;
            }

            // The manager's own GameObject is passed in, so each player adds its VideoPlayer and
            // AudioSource components to it.
            var videoPlayer = _poolVideoPlayer.Retain(gameObject);
            videoPlayer.SetMute(_mute);
            videoPlayer.SetVolume(_volume);
            videoPlayer.SetRenderMode(YVideoRenderMode.Overlay);
            videoPlayer.SetIsUrl(false);
            // Camera.main becomes the overlay renderer's target camera.
            videoPlayer.Play(path, Camera.main);
            _listPlayingVideoPlayer.Add(videoPlayer);
            return true;
        }
        
        public bool PlaySceneVideoFile(string path)
        {
            if (_poolVideoPlayer.IsUpToMax())
            {
                return false;
            }

            var videoPlayer = _poolVideoPlayer.Retain(gameObject);
            videoPlayer.SetMute(_mute);
            videoPlayer.SetVolume(_volume);
            videoPlayer.SetRenderMode(YVideoRenderMode.SceneMovie);
            videoPlayer.SetIsUrl(false);
            // Scene mode takes no render argument, because its renderer builds its own UI object.
            videoPlayer.Play(path);
            _listPlayingVideoPlayer.Add(videoPlayer);
            return true;
        }
        
        public bool PlayTextureVideoFile(string path, RenderTexture texture)
        {
            if (_poolVideoPlayer.IsUpToMax())
            {
                return false;
            }

            var videoPlayer = _poolVideoPlayer.Retain(gameObject);
            videoPlayer.SetMute(_mute);
            videoPlayer.SetVolume(_volume);
            videoPlayer.SetRenderMode(YVideoRenderMode.RenderTexture);
            videoPlayer.SetIsUrl(false);
            videoPlayer.Play(path, texture);
            _listPlayingVideoPlayer.Add(videoPlayer);
            return true;
        }

        public bool PlayMaterialVideoFile(string path, Material material)
        {
            if (_poolVideoPlayer.IsUpToMax())
            {
                return false;
            }

            var videoPlayer = _poolVideoPlayer.Retain(gameObject);
            videoPlayer.SetMute(_mute);
            videoPlayer.SetVolume(_volume);
            videoPlayer.SetRenderMode(YVideoRenderMode.Material);
            videoPlayer.SetIsUrl(false);
            videoPlayer.Play(path, material);
            _listPlayingVideoPlayer.Add(videoPlayer);
            return true;
        }
        

        public bool PlayFullScreenVideoUrl(string path)
        {
            if (_poolVideoPlayer.IsUpToMax())
            {
                return false;
            }

            var videoPlayer = _poolVideoPlayer.Retain(gameObject);
            videoPlayer.SetMute(_mute);
            videoPlayer.SetVolume(_volume);
            videoPlayer.SetRenderMode(YVideoRenderMode.Overlay);
            videoPlayer.SetIsUrl(true);
            videoPlayer.Play(path, Camera.main);
            _listPlayingVideoPlayer.Add(videoPlayer);
            return true;
        }

        public bool PlaySceneVideoUrl(string path)
        {
            if (_poolVideoPlayer.IsUpToMax())
            {
                return false;
            }

            var videoPlayer = _poolVideoPlayer.Retain(gameObject);
            videoPlayer.SetMute(_mute);
            videoPlayer.SetVolume(_volume);
            videoPlayer.SetRenderMode(YVideoRenderMode.SceneMovie);
            videoPlayer.SetIsUrl(true);
            videoPlayer.Play(path);
            _listPlayingVideoPlayer.Add(videoPlayer);
            return true;
        }

        public bool PlayTextureVideoUrl(string path, RenderTexture texture)
        {
            if (_poolVideoPlayer.IsUpToMax())
            {
                return false;
            }
            var videoPlayer = _poolVideoPlayer.Retain(gameObject);
            videoPlayer.SetMute(_mute);
            videoPlayer.SetVolume(_volume);
            videoPlayer.SetRenderMode(YVideoRenderMode.RenderTexture);
            videoPlayer.SetIsUrl(true);
            videoPlayer.Play(path, texture);
            _listPlayingVideoPlayer.Add(videoPlayer);
            return true;
        }

        /// <summary>
        /// Stops only the first playing player with this path, and drops all callbacks for the path
        /// without calling them. The player stays in the list until OnTick finds it is no longer
        /// playing. By then its path is null, so the release neither stops it again nor fires
        /// callbacks.
        /// </summary>
        public void StopVideo(string path)
        {
            for (var i = 0; i < _listPlayingVideoPlayer.Count; i++)
            {
                var videoPlayer = _listPlayingVideoPlayer[i];
                if (videoPlayer.GetVideoPath() == path)
                {
                    _mapPath2csListener.Remove(path);
                    _mapPath2luaListener.Remove(path);
                    videoPlayer.Stop();
                    break;
                }
            }
        }
        
        #region 内部实现

        private void OnTick(float deltaTime) 
        {
            // A player counts as playing while it is still loading, so a freshly started one is
            // not released before its video begins.
            for (var i = _listPlayingVideoPlayer.Count - 1; i >= 0; i--)
            {
                var videoPlayer = _listPlayingVideoPlayer[i];
                if (!videoPlayer.IsPlaying())
                {
                    ReleaseVideoPlayer(videoPlayer);
                    _listPlayingVideoPlayer.RemoveAt(i);
                }
                else if (videoPlayer.IsLoading && videoPlayer.GetFrame() > 1)
                {
                    videoPlayer.Prepared();
                }
            }
        }

        private void ReleaseVideoPlayer(YVideoPlayer videoPlayer)
        {
            // A null path means the player was already stopped or never played, so its callbacks
            // are not fired a second time.
            var path = videoPlayer.GetVideoPath();
            if (path != null)
            {
                //video播放停止
                videoPlayer.Stop(); 
                InvokeVideoListener(path);
            }
            _poolVideoPlayer.Release(videoPlayer);
        }

        private void InvokeVideoListener(string path)
        {
            // C# callbacks run before Lua ones. Each list is called in order, then cleared.
            if (_mapPath2csListener.TryGetValue(path, out var listeners))
            {
                for (var i = 0; i < listeners.Count; i++)
                {
                    listeners[i].Invoke();
                }

                listeners.Clear();
            }

            if (_mapPath2luaListener.TryGetValue(path, out var listener))
            {
                for (var i = 0; i < listener.Count; i++)
                {
                    listener[i].Invoke();
                }
                listener.Clear();
            }
        }

        private void CheckStopVideo(string path)
        {
            // For example, with one C# and one Lua callback on a path, removing the C# one leaves
            // a count of 1, so the video keeps playing.
            var listenerCount = 0;
            if (_mapPath2csListener.TryGetValue(path, out var csListener))
            {
                listenerCount += csListener.Count;
            }

            if (_mapPath2luaListener.TryGetValue(path, out var luaListener))
            {
                listenerCount += luaListener.Count;
            }
            
            if (listenerCount <= 0)
            {
                StopVideo(path);
            }
        }
        #endregion
    }
}
