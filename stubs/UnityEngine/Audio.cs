// Stand-in for the Unity engine (not Unity's code): AudioSource and AudioClip. There is no sound device: a
// source keeps its state (clip, volume, loop, playing, paused) on the frame clock. A looping clip plays until
// stopped; any other clip stops playing once its length has passed on Time.time (paused time not counted).
namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }

    /// <summary>Missing art: a clip is a blank placeholder that carries only its name and length.</summary>
    public sealed class AudioClip : Object
    {
        internal AudioClip(string name, float length)
        {
            this.name = name;
            this.length = length;
        }
        public float length { get; }
        public AudioDataLoadState loadState { get; internal set; } = AudioDataLoadState.Loaded;
    }

    public sealed class AudioSource : Behaviour
    {
        AudioClip _clip;
        float _volume = 1f;
        bool _playing, _paused;
        float _startedAt, _playedBefore;

        public float volume { get => _volume; set => _volume = Mathf.Clamp01(value); }
        public bool loop { get; set; }
        public AudioClip clip
        {
            get => _clip;
            set
            {
                if (ReferenceEquals(_clip, value)) return;
                Stop();
                _clip = value;
            }
        }
        float Played => _playedBefore + (_paused ? 0f : Time.time - _startedAt);
        public bool isPlaying => _playing && !_paused && _clip != null && (loop || Played < _clip.length);

        public void Play()
        {
            if (!isActiveAndEnabled) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (_clip == null) return;
            _playing = true;
            _paused = false;
            _playedBefore = 0f;
            _startedAt = Time.time;
        }
        public void Pause()
        {
            if (!_playing || _paused) return;
            _playedBefore = Played;
            _paused = true;
        }
        public void UnPause()
        {
            if (!_paused) return;
            _paused = false;
            _startedAt = Time.time;
        }
        public void Stop() { _playing = false; _paused = false; _playedBefore = 0f; }

        internal override void OnActiveChanged(bool active) { if (!active) Stop(); }
        internal protected override void OnCloned(Component source) { Stop(); }
    }
}
