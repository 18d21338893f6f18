/*
 * Drives one AudioSource through playing one SoundListEntry: picking a clip, start and loop
 * delays, fade-in and fade-out, pausing and completion. PlaySound checks the per-id limits, starts
 * the clip through PlayClip and subscribes OnLateUpdate and OnPaused to SoundManager. OnLateUpdate
 * then advances fades, restarts loops and detects the end, and Clean removes the subscriptions.
 * The static soundCounter and soundStartTimes are shared by every instance and keyed by sound id,
 * so one PlayedSound's counts limit the others. The counter is decremented before Clean, which
 * never touches it, and onComplete tells the owner the source may be reused.
 */
namespace GarraVel.SFX
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class PlayedSound
    {
        /// <summary>
        /// Raised when the sound ends, finishes fading out or is stopped. SoundChannel uses it to
        /// return the AudioSource to its pool.
        /// </summary>
        public Action<PlayedSound> onComplete;

        public AudioClip currentClip { get { return _currentClip; } }
        public AudioSource audioSource { get { return _source; } }
        public SoundListEntry sound { get { return _sound; } }
        public bool isPlaying { get { return _isPlaying; } }

        private AudioSource _source;
        /// <summary>
        /// Duration of the current fade; currentFadeInTime counts the seconds elapsed in it, for
        /// fade-in and fade-out alike.
        /// </summary>
        protected float fadeTime;
        protected float currentFadeInTime;
        protected float fadeEndValue;
        protected float fadeStartValue;
        protected bool looped;
        protected SoundListEntry _sound;
        protected float startDelayMin;
        protected float startDelayMax;
        protected float loopDelayMin;
        protected float loopDelayMax;
        /// <summary>
        /// Pending start or loop delay. While it is set, OnLateUpdate skips fading and end
        /// detection, and the token identifies this call when aborting it.
        /// </summary>
        protected Sequence delayedData;
        protected ulong delayedDataToken;
        protected bool isPaused;
        protected bool fadeOut;
        protected bool fadeIn;
        protected bool _isPlaying;
        public bool isPausable = false;
        private AudioClip _currentClip;
        /// <summary>
        /// True when the limits rejected this instance under PLAY_MUTED. It then plays at volume 0
        /// and is not counted in soundCounter.
        /// </summary>
        protected bool countMuted = false;
        public bool menuMuted = false;
        /// <summary>
        /// This is the cached original volume that was set for this sound.
        /// We cache this here, so that the *mixer volume* can change without having to change the *audio source* volume.
        /// All fade operations will use the mixer volumes *relative* to this value.
        /// </summary>
        protected float soundVolume = 0f;

        /// <summary>
        /// This counter is to keep track of who many of each sound is playing at the same time; used in limiting number of sound instances being played
        /// </summary>
        protected static Dictionary<string, int> soundCounter = new Dictionary<string, int>();
        /// <summary>
        /// Last start time for each sound id, read by the PLAY_TIME limit. It is written on every
        /// successful PlaySound, muted ones included.
        /// </summary>
        protected static Dictionary<string, SoundManager.TimeData> soundStartTimes = new Dictionary<string, SoundManager.TimeData>();

        public PlayedSound(AudioSource source)
        {
            Init(source);
        }

        public void Init(AudioSource source)
        {
            _source = source;
            menuMuted = false;
        }

        public void Stop()
        {
            //lower the number of instances of this sound
            if (countMuted == false && _sound != null && _isPlaying)
            {
                // Only counted, playing instances were added to soundCounter, so only they are
                // taken off.
                soundCounter[_sound.id]--;
            }

            // onComplete runs before Clean here, while the sound's state is still intact; the
            // SoundChannel handler cleans and pools the source itself.
            if (onComplete != null)
                onComplete(this);
            Clean();
        }

        protected void PlayClip(AudioClip clip, float fadeInTime, float delayMin, float delayMax)
        {
            // Clean also unsubscribes from onLateUpdate and onPaused, so the subscriptions added
            // below never stack up over repeated plays, and a restarted loop keeps them.
            Clean();

            _currentClip = clip;

            // Looping is not left to the AudioSource: each time the clip ends, OnLateUpdate
            // restarts the sound with a newly picked clip and the loop delay.
            audioSource.loop = false;
            currentFadeInTime = 0f;
            fadeTime = fadeInTime;
            // The clip's mixer volume is cached in soundVolume, and every fade interpolates
            // towards or away from it.
            soundVolume = SoundManager.instance.soundMixer.GetVolume(clip);
            fadeStartValue = 0f;
            fadeEndValue = soundVolume;
            fadeOut = false;
            fadeIn = (fadeInTime > 0f);
            // With a fade-in the source starts silent and OnLateUpdate raises it; without one it
            // starts at full volume.
            audioSource.volume = ((fadeInTime > 0f) ? 0f : soundVolume);
            audioSource.clip = clip;
            audioSource.Stop();
            _isPlaying = true;
            SoundManager.instance.onLateUpdate += OnLateUpdate;
            SoundManager.instance.onPaused += OnPaused;

            // The delay is drawn at random between delayMin and delayMax, for example 0.2 to 0.5
            // seconds, and a delayMax of 0 means start now. Without a delay the clip plays only if
            // the source is enabled and its object is active.
            if (delayMax > 0f)
            {
                delayedData = Delayed.Call(UnityEngine.Random.Range(delayMin, delayMax), PlayDelayed);
                delayedDataToken = delayedData.token;
            }
            else if (audioSource.enabled == true && audioSource.gameObject.activeInHierarchy == true)
            {
                audioSource.Play();
            }
        }

        protected void PlayDelayed()
        {
            // Clearing delayedData lets OnLateUpdate resume fading and end detection.
            delayedData = null;
            if (audioSource.enabled == true)
            {
                audioSource.Play();
            }
        }

        /// <summary>
        /// Returns false without playing for a null entry or when the limits skip it. The settings
        /// are stored first because CheckSoundLimitations reads _sound and a loop restart reads the
        /// delays.
        /// </summary>
        public bool PlaySound(SoundListEntry sound, float startDelayMin = 0f, float startDelayMax = 0f, bool loop = false, float loopDelayMin = 0f, float loopDelayMax = 0f, float fadeInTime = 0f)
        {
            if (sound == null)
            {
                return false;
            }

            _sound = sound;
            // Clearing the current clip lets GetNextClip pick any clip for the first play.
            _currentClip = null;

            looped = loop;
            this.startDelayMin = startDelayMin;
            this.startDelayMax = startDelayMax;
            this.loopDelayMin = loopDelayMin;
            this.loopDelayMax = loopDelayMax;

            if (!CheckSoundLimitations())
            {
                return false;
            }

            PlayClip(GetNextClip(), fadeInTime, startDelayMin, startDelayMax);

            // Counted only when audible; a muted instance is counted later by OnLateUpdate once
            // the limits allow it.
            if (!countMuted)
            {
                //add to the total number of instances of this sound, 
                if (!soundCounter.ContainsKey(_sound.id))
                {
                    soundCounter.Add(_sound.id, 0);
                }
                soundCounter[_sound.id]++;
            }
            else
            {
                audioSource.volume = 0f;
            }

            if (!soundStartTimes.ContainsKey(_sound.id))
            {
                soundStartTimes.Add(_sound.id, SoundManager.instance.time);
            }
            else
            {
                soundStartTimes[_sound.id] = SoundManager.instance.time;
            }

            return true;
        }

        /// <summary>
        /// Decides whether _sound may start now and sets countMuted. INSTANCE_COUNT allows it while
        /// fewer than limitationConditionValue instances are counted, so with a value of 3 and 3
        /// playing it is rejected. PLAY_TIME allows it once limitationConditionValue seconds have
        /// passed since the id last started, using pausable time for pausable sounds; a value of 0
        /// or no earlier start allows it. Any other condition allows it. A rejection returns false
        /// under SKIP_PLAYING, or true with countMuted set under PLAY_MUTED.
        /// </summary>
        protected bool CheckSoundLimitations()
        {
            if (SoundManager.instance.limitationPolicy == SoundManager.SoundLimitationPolicy.NONE)
            {
                return true;
            }

            bool isValidToBePlay = true;

            switch (_sound.limitationCondition)
            {
                case SoundManager.SoundLimitationCondition.INSTANCE_COUNT:
                    isValidToBePlay = GenericHelper.GetElement<string, int>(soundCounter, _sound.id) < _sound.limitationConditionValue;
                    break;
                case SoundManager.SoundLimitationCondition.PLAY_TIME:
                    {
                        if (_sound.limitationConditionValue == 0)
                        {
                            isValidToBePlay = true;
                        }
                        else
                        {
                            if (soundStartTimes.ContainsKey(_sound.id))
                            {
                                if (isPausable)
                                {
                                    isValidToBePlay = (SoundManager.instance.time.pausableRunTime - soundStartTimes[_sound.id].pausableRunTime >= _sound.limitationConditionValue);
                                }
                                else
                                {
                                    isValidToBePlay = (SoundManager.instance.time.runTime - soundStartTimes[_sound.id].runTime >= _sound.limitationConditionValue);
                                }
                            }
                            else
                            {
                                isValidToBePlay = true;
                            }
                        }
                        break;
                    }
            }

            if (isValidToBePlay)
            {
                countMuted = false;
                return true;
            }

            switch (SoundManager.instance.limitationPolicy)
            {
                case SoundManager.SoundLimitationPolicy.SKIP_PLAYING:
                    return false;
                case SoundManager.SoundLimitationPolicy.PLAY_MUTED:
                    countMuted = true;
                    return true;
            }

            // Any other policy plays the sound normally.
            return true;
        }

        public void UpdateAudioVolume()
        {
            // Sets the volume from the current state without advancing the fade; either mute flag
            // forces it to 0.
            if (countMuted == true || menuMuted == true)
            {
                audioSource.volume = 0f;
            }
            else if ((fadeIn == true || fadeOut == true) && fadeTime >= 0f)
            {
                audioSource.volume = Mathf.Lerp(fadeStartValue, fadeEndValue, Mathf.Min(currentFadeInTime / fadeTime, 1f));
            }
            else
            {
                audioSource.volume = soundVolume;
            }
        }

        /// <summary>
        /// Fades from the present volume to 0 over time seconds. Starting from 0.8 over 1 second,
        /// the volume is 0.4 after 0.5 seconds, and OnLateUpdate stops and completes the sound when
        /// the fade ends.
        /// </summary>
        public void FadeOut(float time)
        {
            fadeTime = time;
            currentFadeInTime = 0f;
            fadeStartValue = audioSource.volume;
            fadeEndValue = 0f;
            fadeOut = true;
        }

        protected void OnLateUpdate()
        {
            if (currentClip == null)
            {
                return;
            }

            // A muted instance retries the limits every frame. Once they pass, it is counted and
            // becomes audible without restarting its clip.
            if (countMuted)
            {
                CheckSoundLimitations();
                if (!countMuted)
                {
                    if (!soundCounter.ContainsKey(_sound.id))
                    {
                        soundCounter.Add(_sound.id, 0);
                    }
                    soundCounter[_sound.id]++;
                    audioSource.volume = soundVolume;
                }
            }

            if (delayedData != null)
            {
                return;
            }

            // With fadeTime 0, the first update divides a positive elapsed time by 0, Min clamps
            // the result to 1, and the fade ends at once.
            if ((fadeIn == true || fadeOut == true) && fadeTime >= 0f)
            {
                currentFadeInTime += Time.deltaTime;
                audioSource.volume = Mathf.Lerp(fadeStartValue, fadeEndValue, Mathf.Min(currentFadeInTime / fadeTime, 1f));
                if (currentFadeInTime >= fadeTime)
                {
                    fadeTime = 0f;
                    fadeIn = false;
                    // A paused sound stays alive even if its fade-out has finished. A clip that ended
                    // during the fade-out completes here too.
                    if (fadeOut == true && isPaused == false)
                    {
                        audioSource.Stop();

                        if (!countMuted)
                        {
                            soundCounter[_sound.id]--;
                        }

                        Clean();
                        if (onComplete != null)
                        {
                            onComplete(this);
                        }
                    }
                }
            }

            // After a finished fade-out fadeOut stays true, so this end check does not fire a
            // second time for the same sound.
            if (fadeOut == false && audioSource.isPlaying == false && isPaused == false)
            {
                if (looped == true)
                {
                    // Restarting goes through PlayClip, which cleans and resubscribes, with no
                    // fade-in and with the loop delay. PlayClip resets the volume, so a muted
                    // instance is silenced again.
                    PlayClip(GetNextClip(), 0f, loopDelayMin, loopDelayMax);
                    if (countMuted)
                    {
                        audioSource.volume = 0;
                    }
                }
                else
                {
                    if (!countMuted)
                    {
                        soundCounter[_sound.id]--;
                    }

                    Clean();
                    if (onComplete != null)
                    {
                        onComplete(this);
                    }
                }
            }
        }

        /// <summary>
        /// Returns null for an entry with no clips and the only clip when there is one. Otherwise
        /// it draws at random until the clip differs from the current one, so consecutive plays use
        /// different clips.
        /// </summary>
        protected AudioClip GetNextClip()
        {
            if (_sound.sounds.Count == 0)
            {
                return null;
            }

            if (_sound.sounds.Count == 1)
            {
                return _sound.sounds[0];
            }

            AudioClip nextClip = null;
            do
            {
                nextClip = _sound.sounds[UnityEngine.Random.Range(0, _sound.sounds.Count)];
            } while (nextClip == currentClip);

            return nextClip;
        }

        /// <summary>
        /// Pauses only pausable instances that are playing or waiting on a delay, and pauses the
        /// delay timer with them. Unpausing acts only on instances this handler paused.
        /// </summary>
        protected void OnPaused(bool setPause)
        {
            if (setPause == true && isPausable == true && _source != null && (_source.isPlaying || delayedData != null))
            {
                _source.Pause();
                isPaused = true;
                if (delayedData != null)
                {
                    delayedData.pause = true;
                }
            }
            else if (setPause == false && isPaused == true)
            {
                if (delayedData != null)
                {
                    delayedData.pause = false;
                }

                if (_source != null)
                {
                    _source.UnPause();
                }
                isPaused = false;
            }
        }

        /// <summary>
        /// Stops the source, unsubscribes both SoundManager events and aborts any pending delay. It
        /// does not touch soundCounter, so callers decrement first; the SoundManager.exists checks
        /// let it run when the manager is gone.
        /// </summary>
        public void Clean()
        {
            if (audioSource != null)
            {
                audioSource.Stop();
            }

            if (SoundManager.exists)
            {
                SoundManager.instance.onLateUpdate -= OnLateUpdate;
            }

            if (delayedData != null)
            {
                delayedData.Abort(delayedDataToken);
                delayedData = null;
            }
            isPaused = false;
            _isPlaying = false;
            if (SoundManager.exists)
            {
                SoundManager.instance.onPaused -= OnPaused;
            }
        }
    }
}
