// Stand-in for Unity's AudioClip, AudioSource and AudioListener: playback state kept on the game clock, no sound is made.
using System;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        int _samples, _channels, _frequency;
        float[] _data;
        /// <summary>A placeholder clip (a sound asset that is not written): one second of silence.</summary>
        internal AudioClip() : this(44100, 1, 44100) { }
        AudioClip(int samples, int channels, int frequency)
        {
            _samples = Math.Max(0, samples); _channels = Math.Max(1, channels); _frequency = Math.Max(1, frequency);
        }
        public float length => (float)_samples / _frequency;
        public int samples => _samples;
        public int channels => _channels;
        public int frequency => _frequency;
        public bool LoadAudioData() => true;
        public bool UnloadAudioData() => true;
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
            => new AudioClip(lengthSamples, channels, frequency) { name = name };
        public bool GetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            for (int i = 0; i < data.Length; i++) data[i] = _data != null && offsetSamples * _channels + i < _data.Length ? _data[offsetSamples * _channels + i] : 0f;
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (data == null) return false;
            _data ??= new float[_samples * _channels];
            for (int i = 0; i < data.Length && offsetSamples * _channels + i < _data.Length; i++) _data[offsetSamples * _channels + i] = data[i];
            return true;
        }
    }

    /// <summary>Plays clips on the game clock: isPlaying holds until the clip's length (at the pitch) has passed on Time.time.</summary>
    public sealed class AudioSource : Behaviour
    {
        internal AudioSource() { }
        float _startedAt = -1f, _offset, _pausedAt = -1f, _oneShotUntil = -1f;

        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public float pitch { get; set; } = 1f;
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public float panStereo { get; set; }

        float Length => clip != null ? clip.length / Math.Max(Math.Abs(pitch), 1e-3f) : 0f;
        bool ClipPlaying => _startedAt >= 0f && _pausedAt < 0f && clip != null && (loop || Time.time - _startedAt < Length);
        public bool isPlaying => enabled && (ClipPlaying || Time.time < _oneShotUntil);
        /// <summary>Playback position in seconds within the clip.</summary>
        public float time
        {
            get
            {
                if (_startedAt < 0f || clip == null) return 0f;
                float t = ((_pausedAt >= 0f ? _pausedAt : Time.time) - _startedAt) * Math.Abs(pitch);
                return loop && clip.length > 0f ? t % clip.length : Math.Min(t, clip.length);
            }
            set { if (_startedAt >= 0f) _startedAt = (_pausedAt >= 0f ? _pausedAt : Time.time) - value / Math.Max(Math.Abs(pitch), 1e-3f); else _offset = value; }
        }

        public void Play()
        {
            _startedAt = Time.time - _offset / Math.Max(Math.Abs(pitch), 1e-3f);
            _offset = 0f; _pausedAt = -1f;
        }
        /// <summary>
        /// The delay is ignored here, whereas Unity's Play(ulong) starts after that many samples,
        /// counted at 44.1 kHz.
        /// </summary>
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) { Play(); _startedAt += delay; }
        public void Stop() { _startedAt = -1f; _pausedAt = -1f; _offset = 0f; _oneShotUntil = -1f; }
        public void Pause() { if (ClipPlaying) _pausedAt = Time.time; }
        public void UnPause() { if (_pausedAt >= 0f) { _startedAt += Time.time - _pausedAt; _pausedAt = -1f; } }
        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) return;
            _oneShotUntil = Math.Max(_oneShotUntil, Time.time + clip.length / Math.Max(Math.Abs(pitch), 1e-3f));
        }
        /// <summary>
        /// Nothing happens here, unlike Unity, which creates a temporary object with an AudioSource
        /// that plays the clip at the position and is then destroyed.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume) { }
    }

    public sealed class AudioListener : Behaviour
    {
        internal AudioListener() { }
        public static float volume { get; set; } = 1f;
        /// <summary>
        /// Setting this pauses no source here, whereas in Unity it pauses the audio playback.
        /// </summary>
        public static bool pause { get; set; }
    }
}
