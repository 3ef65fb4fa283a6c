using UnityEngine;

namespace Framework
{
    /// <summary>
    /// 一个声音播放器（可入池）。Retain 在给定的 GameObject 上加一个 AudioSource，Release 销毁它；
    /// Play 通过 ResManager 按资源路径加载声音后播放。
    /// </summary>
    public class AudioPlayer : IPoolable
    {
        private AudioSource _audioSource;
        private string _audioPath;
        private YResource _resource;
        private bool _enable;
        private bool _isLoading;

        /// <summary>
        /// args[0] must be a GameObject.
        /// </summary>
        public void Retain(params object[] args)
        {
            _enable = true;
            var audioObj = (GameObject)args[0];
            _audioSource = audioObj.AddComponent<AudioSource>();
            _audioSource.playOnAwake = false;
        }

        public void Release()
        {
            _enable = false;
            Object.Destroy(_audioSource);
            _audioSource = null;
        }

        /// <summary>
        /// Passing the current path again does nothing. Otherwise the previous play is stopped and
        /// the clip is loaded; it starts once loaded if the player is enabled.
        /// </summary>
        public void Play(string path)
        {
            if (path.Equals(_audioPath))
            {
                return;
            }

            Stop();
            _isLoading = true;
            _audioPath = path;
            // 可能同步回调（资源已缓存）
            ResManager.instance.Load(path, ResLoadType.AssetBudnle, OnAudioLoaded);
        }

        /// <summary>
        /// Cancels a pending load, stops the source, releases the clip's resource and clears the
        /// path, so GetAudioPath returns null.
        /// </summary>
        public void Stop()
        {
            if (_isLoading)
            {
                _isLoading = false;
                ResManager.instance.Cancel(_audioPath, OnAudioLoaded);
            }

            _audioSource.Stop();
            _audioSource.clip = null;
            if (_resource != null)
            {
                _resource.Release();
                _resource = null;
            }
            _audioPath = null;
        }

        public string GetAudioPath()
        {
            return _audioPath;
        }

        /// <summary>
        /// True while loading, so the manager does not release the player before it starts.
        /// </summary>
        public bool IsPlaying()
        {
            return _isLoading || _audioSource.isPlaying;
        }

        /// <summary>
        /// Disabling stops the source; enabling plays the loaded clip again from the start.
        /// </summary>
        public void SetEnable(bool enable)
        {
            if (_enable != enable)
            {
                _enable = enable;
                UpdatePlayerEnable();
            }
        }

        public void SetVolume(float volume)
        {
            _audioSource.volume = volume;
        }

        public void SetMute(bool isMute)
        {
            _audioSource.mute = isMute;
        }

        public void SetLoop(bool isLoop)
        {
            _audioSource.loop = isLoop;
        }

        /// <summary>
        /// A failed load leaves the player not playing, so the manager releases it and fires its
        /// callbacks.
        /// </summary>
        private void OnAudioLoaded(YResource resource)
        {
            // A resource keeps its listeners: a failed load that is loaded again calls this player again.
            if (!_isLoading || resource.url != _audioPath)
            {
                return;
            }
            _isLoading = false;
            if (resource.error != null)
            {
                Debug.LogWarning("Load audio failed: " + _audioPath + ", " + resource.error);
                return;
            }

            _resource = resource;
            _resource.Retain();
            _audioSource.clip = _resource.GetAsset<AudioClip>();
            UpdatePlayerEnable();
        }

        private void UpdatePlayerEnable()
        {
            if (_enable)
            {
                if (_audioSource.clip != null && !_audioSource.isPlaying)
                {
                    _audioSource.Play();
                }
            }
            else if (_audioSource.isPlaying)
            {
                _audioSource.Stop();
            }
        }
    }
}
