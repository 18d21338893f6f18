/*
 * Plays gameplay music and sound effects in response to dispatcher events, and tracks the effect
 * playbacks still running so they can be faded out later. Init pulls the dispatcher and
 * SoundManager from componentsProvider and registers the four handlers, so it has to run before
 * any of those events arrive; Clean unregisters the same handlers. Each played effect produces a
 * SOUND_PLAY_COMPLETED event carrying its clip name or sound id, whether it finished or could not
 * be played at all.
 */
using AppTemplateMaxi;
using GarraVel;
using GarraVel.SFX;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Stories
{
    public class GameplaySoundsManager : MonoBehaviour
    {
        public ComponentsProvider componentsProvider;
        public string CurrentMusic {get{ return currentMusic; }}

        protected IEventDispatcher eventDispatcher;
        protected SoundManager soundManager;
        protected string currentMusic;
        /// <summary>
        /// Holds the effect playbacks that produced a sound; OnSoundCompleted removes each entry
        /// when its playback ends.
        /// </summary>
        protected List<PlayedSound> playedSounds = new List<PlayedSound>();

        public void Init(GameplayLoadedAssetsProvider assetProvider)
        {
            eventDispatcher = componentsProvider.components.TryGet<IEventDispatcher>();
            soundManager = componentsProvider.components.TryGet<SoundManager>();

            eventDispatcher.Register("UPDATE_GAMEPLAY_MUSIC", OnMusicUpdate);
            eventDispatcher.Register("PLAY_GAMEPLAY_SOUND", OnSoundPlay);
            eventDispatcher.Register("STOP_GAMEPLAY_SOUND", OnStopSound);
            eventDispatcher.Register("STOP_ALL_GAMEPLAY_SOUNDS", OnStopAllSounds);
        }

        private void OnSoundPlay(GarraVel.Event obj)
        {
            GameplaySoundEvent ev = obj as GameplaySoundEvent;

            // A null or empty clip name is ignored and raises no completion event.
            if (!String.IsNullOrEmpty(ev.clipName))
            {
                var playedSound = soundManager.PlaySound(ev.clipName, ev.isLoop);

                if (playedSound.sound != null)
                {
                    playedSound.onComplete += OnSoundCompleted;
                    playedSounds.Add(playedSound);
                }
                else
                {
                    // When no sound was produced, completion is reported at once, so listeners
                    // waiting on this clip still receive the event.
                    eventDispatcher.Dispatch(new GameplaySoundEvent("SOUND_PLAY_COMPLETED", ev.clipName));
                }
            }
        }

        void OnSoundCompleted(PlayedSound obj)
        {
            playedSounds.Remove(obj);
            eventDispatcher.Dispatch(new GameplaySoundEvent("SOUND_PLAY_COMPLETED", obj.sound.id));
        }

        private void OnMusicUpdate(GarraVel.Event obj)
        {
            GameplaySoundEvent e = obj as GameplaySoundEvent;

            if (!String.IsNullOrEmpty(e.clipName))
            {
                // A name containing SILENCE, e.g. SILENCE_END, or a name missing from the sound
                // list stops music immediately and leaves currentMusic unchanged.
                if (e.clipName.Contains("SILENCE") || soundManager.soundList.GetSounds(e.clipName) == null)
                {
                    soundManager.StopMusic(0f);
                }
                else
                {
                    soundManager.PLayMusic(e.clipName, true);
                    currentMusic = e.clipName;
                }
            }
        }

        private void OnStopSound(GarraVel.Event e)
        {
            GameplaySoundEvent ev = e as GameplaySoundEvent;
            foreach (var sound in playedSounds)
            {
                if (sound.sound != null && sound.sound.id == ev.clipName)
                {
                    // Every tracked playback with a matching id is faded, so all duplicate plays
                    // of one clip stop together.
                    sound.FadeOut(0.15f);
                }
            }
        }

        private void OnStopAllSounds(GarraVel.Event obj)
        {
            foreach (var sound in playedSounds)
            {
                sound.FadeOut(0.15f);
            }
        }

        public void Clean()
        {
            eventDispatcher.Unregister("UPDATE_GAMEPLAY_MUSIC", OnMusicUpdate);
            eventDispatcher.Unregister("PLAY_GAMEPLAY_SOUND", OnSoundPlay);
            eventDispatcher.Unregister("STOP_GAMEPLAY_SOUND", OnStopSound);
            eventDispatcher.Unregister("STOP_ALL_GAMEPLAY_SOUNDS", OnStopAllSounds);
        }
    }
}
