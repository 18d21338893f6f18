/*
 * Carries the result of a Facebook connect attempt as a single logged-in flag under the
 * CONNECT_COMPLETE name.
 */
using GarraVel;

namespace Stories
{
    public class FBConnectEvent : Event
    {
        #region event names
        public const string CONNECT_COMPLETE = "CONNECT_COMPLETE";
        #endregion event names

        #region event properties
        public bool isLoggedToFB { get; protected set; }
        #endregion event properties

        #region constructors
        public FBConnectEvent(string name, bool isLogged, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            // The constructor parameter isLogged is stored under the name isLoggedToFB.
            isLoggedToFB = isLogged;
        }
        #endregion constructors
    }
}
