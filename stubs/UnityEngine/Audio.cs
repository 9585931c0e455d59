// Stand-in for the Unity engine (UnityEngine, UnityEngine.Audio): no sound is made. An AudioSource plays for its
// clip's length and stops; a placeholder clip lasts one second. The mixer keeps its values. Not Unity's code.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AudioDataLoadState { Unloaded, Loading, Loaded, Failed }
    public enum AudioRolloffMode { Logarithmic, Linear, Custom }

    public sealed class AudioClip : Object
    {
        float[] m_Data;
        public AudioClip() { samples = 44100; frequency = 44100; channels = 1; }
        public int samples { get; private set; }
        public int frequency { get; private set; }
        public int channels { get; private set; }
        public float length { get { return frequency > 0 ? (float)samples / frequency : 0f; } }
        public AudioDataLoadState loadState { get; private set; } = AudioDataLoadState.Loaded;
        public bool preloadAudioData { get { return true; } }
        public bool loadInBackground { get { return false; } }
        public bool LoadAudioData() { loadState = AudioDataLoadState.Loaded; return true; }
        public bool UnloadAudioData() { loadState = AudioDataLoadState.Unloaded; return true; }
        public bool GetData(float[] data, int offsetSamples)
        {
            if (m_Data != null) Array.Copy(m_Data, Math.Min(offsetSamples, m_Data.Length), data, 0, Math.Max(0, Math.Min(data.Length, m_Data.Length - offsetSamples)));
            return true;
        }
        public bool SetData(float[] data, int offsetSamples)
        {
            if (m_Data == null) m_Data = new float[samples * channels];
            Array.Copy(data, 0, m_Data, Math.Min(offsetSamples, m_Data.Length), Math.Max(0, Math.Min(data.Length, m_Data.Length - offsetSamples)));
            return true;
        }
        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            return new AudioClip { name = name, samples = lengthSamples, channels = channels, frequency = frequency };
        }
        [Obsolete] public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool _3D, bool stream) { return Create(name, lengthSamples, channels, frequency, stream); }
    }

    public class AudioBehaviour : Behaviour { }

    public sealed class AudioListener : AudioBehaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : AudioBehaviour
    {
        static readonly List<AudioSource> s_Playing = new List<AudioSource>();
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f;
        [SerializeField] bool m_Loop;
        [SerializeField] bool m_PlayOnAwake = true;
        [NonSerialized] bool m_Playing, m_Paused;
        [NonSerialized] float m_Time, m_Delay;

        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool mute { get; set; }
        public float pitch { get; set; } = 1f;
        public float panStereo { get; set; }
        public float spatialBlend { get; set; }
        public int priority { get; set; } = 128;
        public bool ignoreListenerPause { get; set; }
        public bool bypassEffects { get; set; }
        public float minDistance { get; set; } = 1f;
        public float maxDistance { get; set; } = 500f;
        public AudioRolloffMode rolloffMode { get; set; }
        public Audio.AudioMixerGroup outputAudioMixerGroup { get; set; }
        public bool isPlaying { get { return m_Playing && !m_Paused; } }
        public float time { get { return m_Time; } set { m_Time = Mathf.Max(0f, value); } }
        public int timeSamples { get { return m_Clip != null ? (int)(m_Time * m_Clip.frequency) : 0; } set { if (m_Clip != null) m_Time = (float)value / m_Clip.frequency; } }

        public void Play() { m_Playing = m_Clip != null; m_Paused = false; m_Time = 0f; m_Delay = 0f; if (m_Playing && !s_Playing.Contains(this)) s_Playing.Add(this); }
        /// <summary>
        /// The delay argument is ignored, so playback starts at once; Unity delays the start by
        /// that many samples at 44.1 kHz.
        /// </summary>
        public void Play(ulong delay) { Play(); }
        public void PlayDelayed(float delay) { Play(); m_Delay = delay; }
        /// <summary>
        /// The scheduled time is ignored and playback starts at once; Unity starts the clip at that
        /// DSP time.
        /// </summary>
        public void PlayScheduled(double time) { Play(); }
        /// <summary>
        /// Both overloads do nothing in this stub, whereas Unity plays the clip once on this source
        /// without replacing its clip.
        /// </summary>
        public void PlayOneShot(AudioClip clip) { }
        public void PlayOneShot(AudioClip clip, float volumeScale) { }
        public void Stop() { m_Playing = false; m_Paused = false; s_Playing.Remove(this); }
        public void Pause() { m_Paused = true; }
        public void UnPause() { m_Paused = false; }
        /// <summary>
        /// Does nothing in this stub; Unity creates a temporary source at the position that plays
        /// the clip and is then destroyed.
        /// </summary>
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) { }

        internal static void Reset() { s_Playing.Clear(); }
        internal static void Tick()
        {
            foreach (AudioSource s in s_Playing.ToArray())
            {
                if (s == null) { s_Playing.Remove(s); continue; }
                if (s.m_Paused) continue;
                if (s.m_Delay > 0f) { s.m_Delay -= Time.unscaledDeltaTime; continue; }
                s.m_Time += Time.unscaledDeltaTime * Mathf.Abs(s.pitch);
                if (s.m_Clip == null || s.m_Time < s.m_Clip.length) continue;
                if (s.m_Loop) s.m_Time = 0f; else s.Stop();
            }
        }
    }
}

namespace UnityEngine.Audio
{
    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }

        /// <summary>The group's level, from the mixer's exposed parameter "(name)Volume": in dB, or "muted" at -80 dB.</summary>
        public string Level()
        {
            if (audioMixer == null || !audioMixer.GetFloat(name + "Volume", out float db)) return name;
            return db <= -80f ? name + " muted" : name + " " + db.ToString("0.#", System.Globalization.CultureInfo.InvariantCulture) + " dB";
        }
    }

    public class AudioMixerSnapshot : Object
    {
        /// <summary>
        /// Does nothing here; Unity moves the mixer's parameters to this snapshot's values over the
        /// given time.
        /// </summary>
        public void TransitionTo(float timeToReach) { }
    }

    public class AudioMixer : Object
    {
        readonly Dictionary<string, float> m_Values = new Dictionary<string, float>();
        readonly Dictionary<string, AudioMixerGroup> m_Groups = new Dictionary<string, AudioMixerGroup>();
        internal AudioMixerGroup Group(string groupName)
        {
            if (!m_Groups.TryGetValue(groupName, out AudioMixerGroup g)) m_Groups[groupName] = g = new AudioMixerGroup { name = groupName, audioMixer = this };
            return g;
        }
        public AudioMixerGroup outputAudioMixerGroup { get; set; }
        /// <summary>
        /// Any name is stored and true is returned, unlike Unity, which returns false for a
        /// parameter that is not exposed.
        /// </summary>
        public bool SetFloat(string name, float value) { m_Values[name] = value; return true; }
        public bool GetFloat(string name, out float value) { return m_Values.TryGetValue(name, out value); }
        public bool ClearFloat(string name) { return m_Values.Remove(name); }
        /// <summary>
        /// Always an empty array in this stub, even for groups made through Group; Unity returns
        /// the groups whose path matches.
        /// </summary>
        public AudioMixerGroup[] FindMatchingGroups(string subPath) { return new AudioMixerGroup[0]; }
        /// <summary>
        /// Gives a new snapshot for any name, where Unity returns null when the mixer has no
        /// snapshot of that name.
        /// </summary>
        public AudioMixerSnapshot FindSnapshot(string name) { return new AudioMixerSnapshot { name = name }; }
    }
}
