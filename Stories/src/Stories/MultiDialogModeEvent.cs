/*
 * Switches multi-dialog mode on or off; the event name is the only data.
 */
using GarraVel;
using UnityEngine;
using SpilGames.Unity.Helpers.GameData;

namespace Stories
{
    public class MultiDialogModeEvent : GarraVel.Event
    {
        #region event names
        public const string ENABLE_MULTI_DIALOG = "ENABLE_MULTI_DIALOG";
        public const string DISABLE_MULTI_DIALOG = "DISABLE_MULTI_DIALOG";
        #endregion event names

        #region constructors
        public MultiDialogModeEvent(string name, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog) { }
        #endregion constructors
    }
}
