/*
 * Carries social platform login results and Google Play logout start/complete notices, each with a
 * logged-in flag.
 */
using GarraVel;

namespace Stories
{
    public class SocialPlatformEvent : Event
    {
        #region event names
        public const string AUTHORIZATION_COMPLETE = "AUTHORIZATION_COMPLETE";
        public const string GOOGLE_PLAY_LOGOUT_START = "GOOGLE_PLAY_LOGOUT_START";
        public const string GOOGLE_PLAY_LOGOUT_COMPLETE = "GOOGLE_PLAY_LOGOUT_COMPLETE";
        #endregion event names

        #region event properties
        /// <summary>
        /// Protected setter; the constructor always requires a value, even for logout events.
        /// </summary>
        public bool isLogged { get; protected set; }
        #endregion event properties

        #region constructors
        public SocialPlatformEvent(string name, bool isLogged, bool cancelable = false, bool dontLog = false) 
            : base(name, cancelable:cancelable, dontLog:dontLog)
        {
            this.isLogged = isLogged;
        }
        #endregion constructors
    }
}
