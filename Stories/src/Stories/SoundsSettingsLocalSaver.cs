/*
 * Persists the master, music and sound volumes in PlayerPrefs and restores them at startup. Awake
 * subscribes to SoundManager's volume-change events so that each change is written under its own
 * key. Start then applies any stored values, and a key that was never saved leaves SoundManager's
 * own value in place.
 */
using GarraVel.SFX;
using UnityEngine;

namespace Stories
{
    public class SoundsSettingsLocalSaver : MonoBehaviour
    {
        static string MASTER_VOLUME = "MASTER_VOLUME";
        static string MUSIC_VOLUME = "MUSIC_VOLUME";
        static string SOUND_VOLUME = "SOUND_VOLUME";

        private void Awake()
        {
            // Requires SoundManager.instance to exist by the time this component wakes.
            SoundManager.instance.onMasterVolumeChanged += OnMasterVolueChanged;
            SoundManager.instance.onMusicVolumeChanged += OnMusicVolumeChanged;
            SoundManager.instance.onSoundVolumeChanged += OnSoundVolueChanged;
        }

        void Start()
        {
            if (PlayerPrefs.HasKey(MASTER_VOLUME))
                SoundManager.instance.masterVolume = PlayerPrefs.GetFloat(MASTER_VOLUME);
            if (PlayerPrefs.HasKey(MUSIC_VOLUME))
                SoundManager.instance.musicVolume = PlayerPrefs.GetFloat(MUSIC_VOLUME);
            if (PlayerPrefs.HasKey(SOUND_VOLUME))
                SoundManager.instance.soundVolume = PlayerPrefs.GetFloat(SOUND_VOLUME);
        }

        void OnSoundVolueChanged(float volume)
        {
            PlayerPrefs.SetFloat(SOUND_VOLUME, volume);
        }

        void OnMusicVolumeChanged(float volume)
        {
            PlayerPrefs.SetFloat(MUSIC_VOLUME, volume);
        }

        void OnMasterVolueChanged(float volume)
        {
            PlayerPrefs.SetFloat(MASTER_VOLUME, volume);
        }
    }
}
