// Stand-in of the Unity engine (UnityEngine): AudioSource and AudioListener playing blank placeholders.
namespace UnityEngine
{
    // Plays nothing: "playing" lasts the clip's length in the listener's clock (frame time, which the frame
    // driver advances, standing still while paused). Enabling plays the clip when playOnAwake is set; disabling stops it.
    public class AudioSource : Behaviour
    {
        bool _playing, _wasLive;
        float _start;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool mute { get; set; }
        public bool loop { get; set; }
        public bool playOnAwake { get; set; } = true;

        float length => clip != null ? clip.length : 0f;

        public bool isPlaying => _playing && (loop ? length > 0 : AudioListener.clock - _start < length);

        public void Play()
        {
            if (!isActiveAndEnabled)
                return;
            _playing = true;
            _start = AudioListener.clock;
        }

        public void Stop() => _playing = false;

        internal override void OnInstantiated(Component original)
        {
            _wasLive = _playing = false;
        }

        internal override void OnDestroying() => Stop();

        internal override void RefreshLifeCycle()
        {
            bool live = isActiveAndEnabled && !_destroyed;
            if (live == _wasLive)
                return;
            _wasLive = live;
            if (live && playOnAwake && clip != null)
                Play();
            else if (!live)
                Stop();
        }
    }

    public class AudioListener : Behaviour
    {
        static bool _paused;
        static float _pausedAt, _pausedFor;

        // While paused the clock stands still, so playing sources keep their place and go on from it.
        public static bool pause
        {
            get => _paused;
            set
            {
                if (value == _paused)
                    return;
                _paused = value;
                if (value)
                    _pausedAt = Time.realtimeSinceStartup;
                else
                    _pausedFor += Time.realtimeSinceStartup - _pausedAt;
            }
        }

        // Frame time less the time spent paused.
        internal static float clock => (_paused ? _pausedAt : Time.realtimeSinceStartup) - _pausedFor;

        internal static void ResetClock()
        {
            _paused = false;
            _pausedFor = 0;
        }
    }
}
