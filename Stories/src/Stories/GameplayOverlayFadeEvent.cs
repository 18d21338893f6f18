/*
 * Names requests to fade the gameplay overlay in and out, and the completion names listeners raise
 * when each fade ends; it carries no data.
 */
using GarraVel;

namespace Stories
{
    public class GameplayOverlayFadeEvent : Event
    {
        #region event names
        public const string FADE_IN = "FADE_IN";
        public const string FADE_OUT = "FADE_OUT";

        public const string FADE_IN_COMPLETE = "FADE_IN_COMPLETE";
        public const string FADE_OUT_COMPLETE = "FADE_OUT_COMPLETE";
        #endregion event names

        #region constructors
        /// <summary>
        /// Only forwards the name and flags; any fade timing has to come from the listener.
        /// </summary>
        public GameplayOverlayFadeEvent(string name, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
        }
        #endregion constructors
    }
}
