// Stand-in of the Unity engine (UnityEngine.Video): VideoPlayer playing a blank placeholder, and its enums.

namespace UnityEngine.Video
{
    public enum VideoSource { VideoClip, Url }
    public enum VideoRenderMode { CameraNearPlane, RenderTexture }
    public enum VideoAspectRatio { FitVertically }
    public enum VideoAudioOutputMode { AudioSource, Direct }

    // Draws nothing. Prepare completes at the player's next Update (prepareCompleted); a playing video
    // counts one frame per Update and plays for its clip's length in frame time (a url: once read through WWW,
    // file:// or http://, the length of the first video in its plain-form placeholder, else 0), then stops.
    // 'frame' keeps its last value when the video ends and goes back to 0 on Stop.
    // A video's sound goes out directly by default; only in AudioSource output mode does a track go through
    // the AudioSource set for it (SetTargetAudioSource), whose volume and mute then apply.
    public class VideoPlayer : MonoBehaviour
    {
        public delegate void EventHandler(VideoPlayer source);

        public event EventHandler prepareCompleted;

        bool _preparing, _playing;
        float _time, _length;
        WWW _urlRead;   // a url video's placeholder, still to be read
        AudioSource[] _targetSources = new AudioSource[0];  // by track

        public VideoSource source { get; set; }
        public string url { get; set; }
        public VideoClip clip { get; set; }
        public bool playOnAwake { get; set; } = true;
        public bool waitForFirstFrame { get; set; } = true;
        public VideoAspectRatio aspectRatio { get; set; }
        public VideoAudioOutputMode audioOutputMode { get; set; } = VideoAudioOutputMode.Direct;
        public VideoRenderMode renderMode { get; set; }
        public RenderTexture targetTexture { get; set; }
        public Camera targetCamera { get; set; }

        public long frame { get; private set; }
        public bool isPlaying => _playing;

        static float UrlLength(WWW read)
        {
            foreach (Object asset in read.assetBundle?.LoadAllAssets() ?? new Object[0])
            {
                if (asset is VideoClip video)
                    return (float)video.length;
            }
            return 0f;
        }

        public void EnableAudioTrack(ushort trackIndex, bool enabled)
        {
        }

        public void SetTargetAudioSource(ushort trackIndex, AudioSource source)
        {
            if (trackIndex >= _targetSources.Length)
                System.Array.Resize(ref _targetSources, trackIndex + 1);
            _targetSources[trackIndex] = source;
        }

        public AudioSource GetTargetAudioSource(ushort trackIndex)
        {
            return trackIndex < _targetSources.Length ? _targetSources[trackIndex] : null;
        }

        public void Prepare()
        {
            if (!_playing)
                _preparing = true;
        }

        public void Play()
        {
            if (_playing)
                return;
            _preparing = false;
            _playing = true;
            _time = 0;
            frame = 0;
            _urlRead = source == VideoSource.Url && url != null ? new WWW(url) : null;
            _length = source != VideoSource.Url && clip != null ? (float)clip.length : 0f;
        }

        public void Stop()
        {
            _preparing = _playing = false;
            _urlRead?.Dispose();
            _urlRead = null;
            _time = 0;
            frame = 0;
        }

        void Update()
        {
            if (_preparing)
            {
                _preparing = false;
                prepareCompleted?.Invoke(this);
            }
            else if (_playing)
            {
                if (_urlRead != null)
                {
                    if (!_urlRead.isDone)
                        return;
                    _length = UrlLength(_urlRead);
                    _urlRead = null;
                }
                frame++;
                _time += Time.deltaTime;
                if (_time >= _length)
                    _playing = false;
            }
        }

        void OnDisable() => Stop();

        internal override void OnInstantiated(Component original)
        {
            prepareCompleted = null;
            Stop();
        }
    }
}
