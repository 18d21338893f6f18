/*
 * Asks for a mood effect to start, carrying the Mood value that listeners should show.
 */
using GarraVel;
using SpilGames.Unity.Helpers.GameData;

namespace Stories
{
    public class MoodEffectEvent : Event
    {
        #region event names
        public const string START_MOOD_EFFECT = "START_MOOD_EFFECT";
        #endregion event names

        #region event properties
        public Mood mood;
        #endregion event properties

        #region constructors
        public MoodEffectEvent(string name, Mood mood, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.mood = mood;
        }
        #endregion constructors
    }
}
