// Stand-in of the Unity engine (UnityEngine): AudioSource and AudioListener playing blank placeholders.
namespace UnityEngine
{
    // Plays nothing: "playing" lasts the clip's length in frame time (Time.realtimeSinceStartup, which the
    // frame driver advances). Enabling plays the clip when playOnAwake is set; disabling stops it.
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

        public bool isPlaying => _playing && (loop ? length > 0 : Time.realtimeSinceStartup - _start < length);

        public void Play()
        {
            if (!isActiveAndEnabled)
                return;
            _playing = true;
            _start = Time.realtimeSinceStartup;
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
        // Stored only: the placeholders keep their frame-time clock.
        public static bool pause { get; set; }
    }
}
