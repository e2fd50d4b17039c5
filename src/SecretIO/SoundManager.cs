/*
 * Keeps one instance that plays short clips by type and stores the sound on/off setting in
 * PlayerPrefs under "SoundOn", on by default. The setting both gates PlaySound and mutes the
 * AudioSource. The settings toggle is kept in step with it.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SecretIO
{
    public class SoundManager : MonoBehaviour
    {
        public static SoundManager instance = null;

        [SerializeField] private AudioSource audioSource;
        // Each clip is named as its AudioClipType member (Coin, EarnCoin, Score, GameOver).
        [SerializeField] private AudioClip[] clips;
        // The settings toggle (with its ToggleButton); isOn means sound on.
        [SerializeField] private Toggle soundToggle;

        private bool syncing;

        public bool SoundOn
        {
            get { return PlayerPrefs.GetInt("SoundOn", 1) == 1; }
            // Writing saves the flag and re-applies mute at once, so sounds already playing go
            // silent without a restart.
            private set { PlayerPrefs.SetInt("SoundOn", value ? 1 : 0); Apply(); }
        }

        private void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                Destroy(gameObject);
                return;
            }
            if (audioSource == null)
            {
                audioSource = GetComponent<AudioSource>();
            }
            Apply();
        }

        private void Start()
        {
            // This runs in Start, after Awake has applied the saved setting, so the toggle opens
            // showing that setting.
            SyncToggle();
        }

        public void PlaySound(AudioClipType type)
        {
            if (!SoundOn || audioSource == null || clips == null)
            {
                return;
            }
            string clipName = type.ToString();
            // This is a linear search by name: the first match plays, and a type with no matching
            // clip plays nothing.
            for (int i = 0; i < clips.Length; i++)
            {
                if (clips[i] != null && clips[i].name == clipName)
                {
                    audioSource.PlayOneShot(clips[i]);
                    return;
                }
            }
        }

        // Bound to the sound toggle; ignored while the toggle is only being set to the saved state.
        public void SoundToggle()
        {
            if (syncing)
            {
                return;
            }
            // Example: a tap turns isOn false and calls this method. SoundOn flips from on to off,
            // and SyncToggle then finds both values equal and does nothing.
            SoundOn = !SoundOn;
            SyncToggle();
        }

        private void Apply()
        {
            if (audioSource != null)
            {
                audioSource.mute = !SoundOn;
            }
        }

        private void SyncToggle()
        {
            if (soundToggle == null || soundToggle.isOn == SoundOn)
            {
                return;
            }
            syncing = true;
            soundToggle.isOn = SoundOn;
            syncing = false;
        }
    }
}
