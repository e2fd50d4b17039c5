// Stand-in for the Unity engine's audio: AudioClip (name and length), AudioSource (no sound is made; every clip that would be
// heard is recorded in AudioSource.PlayedClips and the source's `played` list; muted, silent or disabled sources record nothing)
// and AudioListener (global volume and pause).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        [SerializeField] float m_Length;
        [SerializeField] int m_Samples, m_Channels = 1, m_Frequency = 44100;
        public float length => m_Length;
        public int samples => m_Samples;
        public int channels => m_Channels;
        public int frequency => m_Frequency;

        public AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (frequency <= 0) throw new ArgumentException("Frequency must be positive");
            return new AudioClip { name = name, m_Samples = lengthSamples, m_Channels = channels, m_Frequency = frequency, m_Length = (float)lengthSamples / frequency };
        }
    }

    public sealed class AudioListener : Behaviour
    {
        public static float volume { get; set; } = 1f;
        public static bool pause { get; set; }
    }

    public sealed class AudioSource : Behaviour
    {
        public static readonly List<string> PlayedClips = new List<string>();
        [NonSerialized] List<AudioClip> playedList;
        [NonSerialized] AudioSource owner;
        [NonSerialized] float startTime, busyUntil, pausedRemaining;
        [NonSerialized] bool playing, paused;
        [SerializeField] AudioClip m_Clip;
        [SerializeField] float m_Volume = 1f, m_Pitch = 1f, m_SpatialBlend;
        [SerializeField] bool m_Mute, m_Loop, m_PlayOnAwake = true, m_IgnoreListenerPause;

        // Clips this source made heard (its own list even when a clone copied the reference).
        public List<AudioClip> played { get { if (owner != this || playedList == null) { owner = this; playedList = new List<AudioClip>(); } return playedList; } }
        public AudioClip clip { get { return m_Clip; } set { m_Clip = value; } }
        public float volume { get { return m_Volume; } set { m_Volume = Mathf.Clamp01(value); } }
        public float pitch { get { return m_Pitch; } set { m_Pitch = value; } }
        public bool mute { get { return m_Mute; } set { m_Mute = value; } }
        public bool loop { get { return m_Loop; } set { m_Loop = value; } }
        public bool playOnAwake { get { return m_PlayOnAwake; } set { m_PlayOnAwake = value; } }
        public bool ignoreListenerPause { get { return m_IgnoreListenerPause; } set { m_IgnoreListenerPause = value; } }
        public float spatialBlend { get { return m_SpatialBlend; } set { m_SpatialBlend = value; } }
        public float time => playing && clip != null && clip.length > 0 ? (Time.time - startTime) % clip.length : 0f;

        public bool isPlaying => playing && !paused && (loop || Time.time < busyUntil);

        bool Active => enabled && gameObject.activeInHierarchy;
        bool Audible(float vol) => !mute && vol > 0f && volume > 0f && AudioListener.volume > 0f && (!AudioListener.pause || ignoreListenerPause);

        void Record(AudioClip c, float vol)
        {
            if (c == null || !Audible(vol)) return;
            played.Add(c);
            lock (PlayedClips) PlayedClips.Add(c.name);
        }

        public void Play()
        {
            if (!Active) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null) return;
            playing = true; paused = false;
            startTime = Time.time;
            busyUntil = startTime + clip.length / Math.Max(0.01f, Math.Abs(pitch));
            Record(clip, 1f);
        }
        public void Play(ulong delay) => Play();
        public void PlayDelayed(float delay) => Play();

        public void PlayOneShot(AudioClip clip) => PlayOneShot(clip, 1f);
        public void PlayOneShot(AudioClip clip, float volumeScale)
        {
            if (!Active) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null) return;
            playing = true; paused = false;
            busyUntil = Math.Max(busyUntil, Time.time + clip.length / Math.Max(0.01f, Math.Abs(pitch)));
            Record(clip, volumeScale);
        }

        public static void PlayClipAtPoint(AudioClip clip, Vector3 position) => PlayClipAtPoint(clip, position, 1f);
        public static void PlayClipAtPoint(AudioClip clip, Vector3 position, float volume)
        {
            if (clip == null || volume <= 0f || AudioListener.volume <= 0f || AudioListener.pause) return;
            lock (PlayedClips) PlayedClips.Add(clip.name);
        }

        public void Stop() { playing = false; paused = false; }
        public void Pause()
        {
            if (!playing || paused) return;
            paused = true; pausedRemaining = busyUntil - Time.time;
        }
        public void UnPause()
        {
            if (!paused) return;
            paused = false; busyUntil = Time.time + pausedRemaining;
        }
    }
}
