/*
 * Carries show and hide requests for messenger mode, plus their completion names, along with an
 * optional character.
 */
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class MessangerModeEvent : GarraVel.Event
    {
        #region event definitions
        public const string SHOW_MESSANGER = "SHOW_MESSANGER";
        public const string HIDE_MESSANGER = "HIDE_MESSANGER";
        public const string SHOW_MESSANGER_COMPLETE = "SHOW_MESSANGER_COMPLETE";
        public const string HIDE_MESSANGER_COMPLETE = "HIDE_MESSANGER_COMPLETE";
        #endregion

        #region event properties
        public ArticyCharacter character = null;
        #endregion

        #region constructors
        /// <summary>
        /// The character stays null when omitted; cancelable and dontLog are passed to the base as
        /// given.
        /// </summary>
        public MessangerModeEvent(string name, ArticyCharacter character = null, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable:cancelable, dontLog:dontLog)
        {
            this.character = character;
        }
        #endregion
    }
}
