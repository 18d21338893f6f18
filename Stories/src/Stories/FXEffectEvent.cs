/*
 * Names start and stop requests for the rain effect; the event carries no data beyond its name.
 */
using UnityEngine;
using GarraVel;

namespace Stories
{
    public class FXEffectEvent : GarraVel.Event
    {
        #region event names
        public const string START_RAIN = "START_RAIN";
        public const string STOP_RAIN = "STOP_RAIN";
        #endregion event names

        #region constructors
        public FXEffectEvent(string name, bool cancelable = false, bool dontLog = false) : base(name, cancelable: cancelable, dontLog: dontLog) { }
        #endregion constructors
    }
}
