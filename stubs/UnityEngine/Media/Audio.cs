// Stand-in for the Unity engine's audio: AudioClip (a name) and AudioSource (no sound is made; every clip that would
// be heard is recorded in AudioSource.PlayedClips; muted or disabled sources record nothing).
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AudioClip : Object
    {
        public AudioClip() { }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            if (frequency <= 0) throw new ArgumentException("Frequency must be positive");
            return new AudioClip { name = name };
        }
    }

    public sealed class AudioSource : Behaviour
    {
        public static readonly List<string> PlayedClips = new List<string>();
        [SerializeField] bool m_Mute;

        public bool mute { get { return m_Mute; } set { m_Mute = value; } }

        bool Active => enabled && gameObject.activeInHierarchy;

        public void PlayOneShot(AudioClip clip)
        {
            if (!Active) { Debug.LogWarning("Can not play a disabled audio source"); return; }
            if (clip == null || mute) return;
            lock (PlayedClips) PlayedClips.Add(clip.name);
        }
    }
}
