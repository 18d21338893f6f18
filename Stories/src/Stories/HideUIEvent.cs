/*
 * Signals the hide-UI toggle and button click, carrying whether hiding is on and the speed to
 * apply.
 */
using GarraVel;
using SpilGames.Unity.Helpers.GameData;

namespace Stories
{
    public class HideUIEvent : Event
    {
        #region event names
        public const string HIDE_UI_TOGGLE = "HIDE_UI_TOGGLE";
        public const string HIDE_UI_BUTTON_CLICK = "HIDE_UI_BUTTON_CLICK";
        #endregion event names

        #region event properties
        public bool hideUIEnabled;
        /// <summary>
        /// A float passed through unchanged; this type applies no unit or range to it.
        /// </summary>
        public float hideSpeed;
        #endregion event properties

        #region constructors
        public HideUIEvent(string name, bool hideUIEnabled, float hideSpeed, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.hideUIEnabled = hideUIEnabled;
            this.hideSpeed = hideSpeed;
        }
        #endregion constructors
    }
}
