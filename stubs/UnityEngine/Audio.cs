// Stand-in for Unity's audio (the engine is not here): nothing is heard. A clip has a length (AudioClip.Create,
// or samples / frequency); an AudioSource is playing from Play until its clip's length has passed (divided by the
// pitch) in unscaled time, as audio is not slowed by Time.timeScale, or for ever when it loops.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// An AudioSource keeps an offset into the clip and the unscaled time from which it runs. Its
    /// position is that offset plus the elapsed time times pitch, and it stays frozen while paused.
    /// Settle runs before reads and state changes and ends a non-looping play once the position
    /// passes the clip's end, or zero at negative pitch. One-shots only push forward an end time
    /// that counts toward isPlaying, and Stop clears it.
    /// </summary>
    public enum AudioDataLoadState { Unloaded = 0, Loading = 1, Loaded = 2, Failed = 3 }
    public enum AudioClipLoadType { DecompressOnLoad = 0, CompressedInMemory = 1, Streaming = 2 }
    public enum AudioRolloffMode { Logarithmic = 0, Linear = 1, Custom = 2 }
    public enum AudioVelocityUpdateMode { Auto = 0, Fixed = 1, Dynamic = 2 }
    public enum AudioType { UNKNOWN = 0, ACC = 1, AIFF = 2, IT = 10, MOD = 12, MPEG = 13, OGGVORBIS = 14, S3M = 17, WAV = 20, XM = 21, XMA = 22, VAG = 23, AUDIOQUEUE = 24 }

    public sealed class AudioClip : Object
    {
        private float[] m_data;
        private float m_length = -1f;

        public AudioClip() { name = ""; frequency = 44100; channels = 1; }

        public int samples { get; private set; }
        public int channels { get; private set; }
        public int frequency { get; private set; }
        /// Seconds: samples / frequency, unless a test sets it (a stand-in extra: the sound files are not here).
        public float length
        {
            get { return m_length >= 0f ? m_length : (frequency > 0 ? (float)samples / frequency : 0f); }
            set { m_length = Math.Max(0f, value); }
        }
        public AudioClipLoadType loadType { get { return AudioClipLoadType.DecompressOnLoad; } }
        public bool preloadAudioData { get { return true; } }
        public bool loadInBackground { get { return false; } }
        public bool ambisonic { get { return false; } }
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
        [Obsolete("Use AudioClip.loadState instead to get more detailed information about the loading process.")]
        public bool isReadyToPlay { get { return loadState == AudioDataLoadState.Loaded; } }
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_data == null) { Array.Clear(data, 0, data.Length); return true; }
            for (int i = 0; i < data.Length; i++) { int j = offsetSamples * channels + i; data[i] = j < m_data.Length ? m_data[j] : 0f; }
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_data == null) m_data = new float[samples * channels];
            for (int i = 0; i < data.Length; i++) { int j = offsetSamples * channels + i; if (j < m_data.Length) m_data[j] = data[i]; }
            return true;
        }

        public delegate void PCMReaderCallback(float[] data);
        public delegate void PCMSetPositionCallback(int position);
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) { return Create(name, lengthSamples, channels, frequency, stream, null, null); }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback) { return Create(name, lengthSamples, channels, frequency, stream, pcmreadercallback, null); }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream, PCMReaderCallback pcmreadercallback, PCMSetPositionCallback pcmsetpositioncallback)
        {
            if (name == null) throw new NullReferenceException();
            if (lengthSamples <= 0) throw new ArgumentException("Length of created clip must be larger than 0");
            if (channels <= 0) throw new ArgumentException("Number of channels in created clip must be greater than 0");
            if (frequency <= 0) throw new ArgumentException("Frequency in created clip must be greater than 0");
            // The stream flag and both PCM callbacks are ignored here and no data is made; Unity
            // calls the reader callback to fill the clip.
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
    }

    public class AudioBehaviour : Behaviour { }

    /// The listener's volume and pause are kept; nothing is heard.
    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        public static void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
        public static void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
    }
    public enum FFTWindow { Rectangular = 0, Triangle = 1, Hamming = 2, Hanning = 3, Blackman = 4, BlackmanHarris = 5 }

    public sealed class AudioSource : AudioBehaviour
    {
        private AudioClip m_clip;
        private bool m_playing, m_paused;
        private float m_offset;   // seconds into the clip at m_stamp
        private float m_stamp;    // unscaled time from which the clip runs
        private float m_one_shots_end = float.NegativeInfinity;
        private float m_pitch = 1f;

        public AudioClip clip { get { return m_clip; } set { m_clip = value; } }
        public float volume { get; set; } = 1f;
        public float pitch { get { return m_pitch; } set { Settle(); if (m_playing && !m_paused) { m_offset = Position; m_stamp = Now; } m_pitch = value; } }
        public bool loop { get; set; }
        public bool mute { get; set; }
        public bool playOnAwake { get; set; } = true;
        public int priority { get; set; } = 128;
        public float spatialBlend { get; set; }
        public float panStereo { get; set; }
        public float reverbZoneMix { get; set; } = 1f;
        public float dopplerLevel { get; set; } = 1f;
        public float spread { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public bool bypassEffects { get; set; }
        public bool bypassListenerEffects { get; set; }
        public bool bypassReverbZones { get; set; }
        public bool ignoreListenerVolume { get; set; }
        public bool ignoreListenerPause { get; set; }
        public bool spatialize { get; set; }
        public AudioVelocityUpdateMode velocityUpdateMode { get; set; }
        /// <summary>
        /// Always false here; Unity reports true when the source is virtualized by the voice limit.
        /// </summary>
        public bool isVirtual { get { return false; } }

        // Unity plays the clip when the source is enabled on an active object and playOnAwake is set.
        private void OnEnable() { if (playOnAwake && m_clip != null) Play(); }
        private void OnDisable() { Stop(); }

        private static float Now { get { return Time.unscaledTime; } }
        private float Position { get { return m_playing && !m_paused ? m_offset + Math.Max(0f, Now - m_stamp) * m_pitch : m_offset; } }
        private void Settle()
        {
            if (!m_playing || m_paused || loop) return;
            float len = m_clip != null ? m_clip.length : 0f;
            if (m_pitch >= 0f ? Position >= len : Position <= 0f) { m_playing = false; m_offset = 0f; }
        }

        /// Playing the clip, or a one-shot, and not paused.
        public bool isPlaying
        {
            get
            {
                Settle();
                return (m_playing && !m_paused) || Now < m_one_shots_end;
            }
        }
        public float time
        {
            get
            {
                Settle();
                float p = Position, len = m_clip != null ? m_clip.length : 0f;
                return loop && len > 0f ? p % len : p;
            }
            set { m_offset = Math.Max(0f, value); m_stamp = Now; }
        }
        public int timeSamples
        {
            get { return m_clip != null ? (int)(time * m_clip.frequency) : 0; }
            set { if (m_clip != null && m_clip.frequency > 0) time = (float)value / m_clip.frequency; }
        }

        public void Play() { PlayDelayed(0f); }
        public void Play(ulong delay) { PlayDelayed(delay / 44100f); }
        public void PlayDelayed(float delay)
        {
            if (m_clip == null) return;
            Settle();
            if (!m_playing || !m_paused) m_offset = 0f;
            m_playing = true;
            m_paused = false;
            m_stamp = Now + Math.Max(0f, delay);
        }
        public void PlayScheduled(double time) { PlayDelayed((float)Math.Max(0.0, time - AudioSettings.dspTime)); }
        /// <summary>
        /// Both schedule setters do nothing here, unlike Unity, which moves a scheduled start or
        /// end.
        /// </summary>
        public void SetScheduledStartTime(double time) { }
        public void SetScheduledEndTime(double time) { }
        public void PlayOneShot(AudioClip clip) { PlayOneShot(clip, 1f); }
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (clip == null) { Debug.LogWarning("PlayOneShot was called with a null AudioClip."); return; }
            float speed = Math.Abs(m_pitch) > 0f ? Math.Abs(m_pitch) : 1f;
            m_one_shots_end = Math.Max(m_one_shots_end, Now + clip.length / speed);
        }
        public void Stop()
        {
            m_playing = false;
            m_paused = false;
            m_offset = 0f;
            m_one_shots_end = float.NegativeInfinity;
        }
        public void Pause()
        {
            Settle();
            if (!m_playing || m_paused) return;
            m_offset = Position;
            m_paused = true;
        }
        public void UnPause()
        {
            if (!m_paused) return;
            m_paused = false;
            m_stamp = Now;
        }
        public void GetOutputData(float[] samples, int channel) { Array.Clear(samples, 0, samples.Length); }
        public void GetSpectrumData(float[] samples, int channel, FFTWindow window) { Array.Clear(samples, 0, samples.Length); }
        /// <summary>
        /// The curve is dropped here, so GetCustomCurve always gives a new empty curve; Unity keeps
        /// and returns the curve that was set.
        /// </summary>
        public void SetCustomCurve(AudioSourceCurveType type, AnimationCurve curve) { }
        public AnimationCurve GetCustomCurve(AudioSourceCurveType type) { return new AnimationCurve(); }

        /// Unity makes a "One shot audio" object that plays the clip and is destroyed when it ends.
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { PlayClipAtPoint(clip, position, 1f); }
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null) return;
            var go = new GameObject("One shot audio");
            go.transform.position = position;
            AudioSource source = go.AddComponent<AudioSource>();
            source.clip = clip;
            source.spatialBlend = 1f;
            source.volume = volume;
            source.Play();
            Object.Destroy(go, clip.length * (Time.timeScale < 0.01f ? 0.01f : Time.timeScale));
        }
    }
    public enum AudioSourceCurveType { CustomRolloff = 0, SpatialBlend = 1, ReverbZoneMix = 2, Spread = 3 }

    public enum AudioSpeakerMode { Raw = 0, Mono = 1, Stereo = 2, Quad = 3, Surround = 4, Mode5point1 = 5, Mode7point1 = 6, Prologic = 7 }

    public sealed class AudioSettings
    {
        /// Seconds of audio time: the unscaled clock of the frame loop.
        public static double dspTime { get { return Time.unscaledTime; } }
        public static int outputSampleRate { get; set; } = 48000;
        public static AudioSpeakerMode speakerMode { get; set; } = AudioSpeakerMode.Stereo;
        public static AudioSpeakerMode driverCapabilities { get { return AudioSpeakerMode.Stereo; } }
        /// <summary>
        /// Fixed sizes here; Unity reports the audio driver's real buffer settings.
        /// </summary>
        public static void GetDSPBufferSize(out int bufferLength, out int numBuffers) { bufferLength = 1024; numBuffers = 4; }
        public delegate void AudioConfigurationChangeHandler(bool deviceWasChanged);
        /// <summary>
        /// Never raised here; Unity raises it when the audio device or configuration changes.
        /// </summary>
        public static event AudioConfigurationChangeHandler OnAudioConfigurationChanged;
    }
}
