/*
 * Plays one-off sounds on AudioSources borrowed from a pool and routed to one mixer group. Each
 * PlaySound pops a source, which goes back to the pool through OnSoundComplete when the sound
 * completes, or straight away if the sound is rejected.
 */
namespace GarraVel.SFX
{
    using UnityEngine;
    using UnityEngine.Audio;

    public class SoundChannel
    {
        protected Utils.MonoBehaviourPool<AudioSource> audioSourcePool;
        protected AudioMixerGroup soundGroup;

        public void Init(Utils.MonoBehaviourPool<AudioSource> pool, AudioMixerGroup group)
        {
            audioSourcePool = pool;
            soundGroup = group;
        }

        public PlayedSound PlaySound(SoundListEntry sound, bool loop = false, bool isPausable = false, float startDelayMin = 0f, float startDelayMax = 0f,
                                        float loopDelayMin = 0f, float loopDelayMax = 0f, float fadeInTime = 0f)
        {

            PlayedSound newPlayedSound = new PlayedSound(audioSourcePool.Pop());
            newPlayedSound.audioSource.outputAudioMixerGroup = soundGroup;
            // A rejected sound is still returned, with isPlaying false and its source already back
            // in the pool.
            if (newPlayedSound.PlaySound(sound, startDelayMin, startDelayMax, loop, loopDelayMin, loopDelayMax, fadeInTime))
            {
                newPlayedSound.onComplete += OnSoundComplete;
                newPlayedSound.isPausable = isPausable;
            }
            else
            {
                newPlayedSound.Clean();
                audioSourcePool.Push(newPlayedSound.audioSource);
            }

            return newPlayedSound;
        }

        /// <summary>
        /// Cleans before pushing, so the pooled source is stopped and no longer driven by this
        /// PlayedSound.
        /// </summary>
        protected void OnSoundComplete(PlayedSound playedSound)
        {
            playedSound.Clean();
            audioSourcePool.Push(playedSound.audioSource);
        }
    }
}
