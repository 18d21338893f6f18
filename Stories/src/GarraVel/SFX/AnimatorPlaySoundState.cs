/*
 * Plays sounds at set points of an Animator state's normalized time, either through a SoundSource
 * on the animator's GameObject (sound3d) or as 2D sounds through SoundManager. OnStateEnter resets
 * the time cursor and looks up the SoundSource. OnStateMove fires each entry whose playTime has
 * just been crossed, and OnStateExit stops what was started. 2D sounds are kept in playedSounds so
 * Clean can stop them, and each one's completion removes it from that list.
 */
namespace GarraVel.SFX
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class AnimatorPlaySoundState : StateMachineBehaviour
    {
        public SoundSettings[] sounds;
        public bool sound3d;

        /// <summary>
        /// Normalized time seen at the previous OnStateMove. It is reset to 0 on enter, so entries
        /// with playTime 0 fire on the first move.
        /// </summary>
        protected float lastFrame;
        protected SoundSource soundSource;
        protected List<PlayedSound> playedSounds = new List<PlayedSound>();
        protected Animator animator;

        [Serializable]
        public struct SoundSettings
        {
            [SoundIDEnum]
            public string soundId;
            /// <summary>
            /// Point in the state's normalized time at which to fire, where 0 is the start and 1 is
            /// one full pass of the clip.
            /// </summary>
            public float playTime;
            public bool looped;
        }

        public override void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateEnter(animator, stateInfo, layerIndex);

            lastFrame = 0f;

            if (sound3d == true)
            {
                soundSource = animator.GetComponent<SoundSource>();
                // With sound3d set and no SoundSource, OnStateMove and Clean do nothing for this
                // state, so the logged error is the only effect.
                if (soundSource == null)
                {
                    Debug.LogError("Sound Source not found for state " + name + " on animator for" + animator.gameObject.name);
                }
            }
            this.animator = animator;
        }

        private void OnSoundAnimatorEvent(Animator animator)
        {
            if (animator == this.animator)
            {
                Clean();
            }
        }

        public override void OnStateMove(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            base.OnStateMove(animator, stateInfo, layerIndex);

            if (sound3d == true && soundSource == null)
            {
                return;
            }

            for (int i = 0; i < sounds.Length; i++)
            {
                // Fires when playTime lies between the last and the current normalized time. With
                // lastFrame 0.48, normalizedTime 0.52 and playTime 0.5 the entry plays; on later
                // frames lastFrame is past 0.5, so it does not play again.
                if (lastFrame <= sounds[i].playTime && stateInfo.normalizedTime >= sounds[i].playTime)
                {
                    if (sound3d)
                    {
                        if (sounds[i].looped == true)
                        {
                            soundSource.PlayLoopedSound(sounds[i].soundId);
                        }
                        else
                        {
                            soundSource.PlaySound(sounds[i].soundId);
                        }
                    }
                    else
                    {
                        PlayedSound playedSound = SoundManager.instance.PlaySound(sounds[i].soundId, sounds[i].looped);
                        // Drops the sound from playedSounds once it ends or is stopped, so the
                        // list holds only live sounds.
                        playedSound.onComplete += (PlayedSound sound) =>
                        {
                            if (playedSounds.Contains(sound))
                            {
                                playedSounds.Remove(sound);
                            }
                        };
                        playedSounds.Add(playedSound);
                    }
                }
            }

            lastFrame = stateInfo.normalizedTime;
        }

        public override void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
            Clean();
        }

        protected void Clean()
        {
            if (sound3d == true && soundSource == null)
            {
                return;
            }

            if (sound3d)
            {
                for (int i = sounds.Length - 1; i >= 0; i--)
                {
                    soundSource.StopSound(sounds[i].soundId);
                }
            }
            else
            {
                // Stop raises onComplete, whose handler removes the sound from playedSounds.
                // Iterating a copy avoids changing the list while it is being enumerated, and
                // Clear then empties anything left.
                List<PlayedSound> soundsCopy = new List<PlayedSound>(playedSounds);
                foreach (PlayedSound s in soundsCopy)
                {
                    s.Stop();
                };
                playedSounds.Clear();
            }
        }
    }
}
