namespace GarraVel.SFX
{
    using UnityEngine;
    using UnityEngine.Audio;

    /// <summary>
    /// Crossfades music between two AudioSources: the new track fades in on one while the old one
    /// fades out on the other.
    /// </summary>
    public class MusicChannel
    {
        protected PlayedSound currentMusic;
        protected PlayedSound oldMusic;
        private PlayedSound spareMusic;
        protected AudioSource source1;
        protected AudioSource source2;

        public void Init(AudioSource source1, AudioSource source2, AudioMixerGroup group)
        {
            this.source1 = source1;
            this.source2 = source2;
            source1.outputAudioMixerGroup = group;
            source2.outputAudioMixerGroup = group;
        }

        public void StopMusic(float fade = 0f)
        {
            if (currentMusic != null)
            {
                if (fade != 0f)
                {
                    currentMusic.FadeOut(fade);
                    // Kept so it can fade out while the next PlayMusic starts on the other source's
                    // PlayedSound instead of creating a third one.
                    spareMusic = oldMusic;
                    oldMusic = currentMusic;
                }
                else
                {
                    currentMusic.Stop();
                    spareMusic = currentMusic;
                }
            }
            currentMusic = null;
        }

        public void PlayMusic(SoundListEntry music, bool skipIfSame = true, float fadeInTime = 3f, float fadeOutTime = 1f, bool loop = true)
        {
            if (music == null) return;

            if (currentMusic != null)
            {
                if (skipIfSame == true && currentMusic.sound.id == music.id)
                {
                    //music already playing skip this
                    return;
                }
                else
                {
                    //music is playing
                    currentMusic.FadeOut(fadeOutTime);
                    // Swaps roles: the fading track becomes oldMusic, and the other source's
                    // PlayedSound carries the new music.
                    PlayedSound tempMusic = currentMusic;
                    if (oldMusic != null)
                    {
                        currentMusic = oldMusic;
                    }
                    else
                    {
                        // The first switch has no old PlayedSound yet, so one is created on the
                        // second source.
                        currentMusic = new PlayedSound(source2);
                    }
                    oldMusic = tempMusic;
                }
            }
            else
            {
                // If a stopped track may still be fading out, the new one takes the other source.
                currentMusic = oldMusic != null ? (spareMusic != null ? spareMusic : new PlayedSound(source2)) : new PlayedSound(source1);
            }

            // Music loops unless asked otherwise, and starts with no delay.
            currentMusic.PlaySound(music, 0f, 0f, loop, 0f, 0f, fadeInTime);
        }
    }
}
