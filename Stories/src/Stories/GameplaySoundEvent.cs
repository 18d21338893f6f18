/*
 * Asks for gameplay music and sound changes (update music, play, stop one, stop all) and reports
 * when a sound finishes. The payload is a clip name and a loop flag.
 */
using GarraVel;
using SpilGames.Unity.Helpers;

namespace Stories
{
    public class GameplaySoundEvent : Event
    {
        #region event names
        public const string UPDATE_GAMEPLAY_MUSIC = "UPDATE_GAMEPLAY_MUSIC";
        public const string PLAY_GAMEPLAY_SOUND = "PLAY_GAMEPLAY_SOUND";
        public const string STOP_GAMEPLAY_SOUND = "STOP_GAMEPLAY_SOUND";
        public const string STOP_ALL_GAMEPLAY_SOUNDS = "STOP_ALL_GAMEPLAY_SOUNDS";
        public const string SOUND_PLAY_COMPLETED = "SOUND_PLAY_COMPLETED";
        #endregion event names

        #region event properties

        /// <summary>
        /// Setters are protected, so both values are fixed once the constructor returns.
        /// </summary>
        public string clipName { get; protected set; }

        public bool isLoop { get; protected set; }
        #endregion event properties

        #region constructors

        /// <summary>
        /// With this overload isLoop stays false, so the clip is marked as one-shot.
        /// </summary>
        public GameplaySoundEvent(string name, string clipName) : base(name)
        {
            this.clipName = clipName;
        }

        /// <summary>
        /// Use this overload when the sender needs to mark the clip as looping.
        /// </summary>
        public GameplaySoundEvent(string name, string clipName, bool isLoop) : base(name)
        {
            this.clipName = clipName;
            this.isLoop = isLoop;
        }
        #endregion constructors
    }
}
