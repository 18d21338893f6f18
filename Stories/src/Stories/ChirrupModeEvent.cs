/*
 * Carries show and hide requests for chirrup mode, plus their completion names, along with an
 * optional character.
 */
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class ChirrupModeEvent : GarraVel.Event
    {
        #region event definitions
        public const string SHOW_CHIRRUP = "SHOW_CHIRRUP";
        public const string HIDE_CHIRRUP = "HIDE_CHIRRUP";
        public const string SHOW_CHIRRUP_COMPLETE = "SHOW_CHIRRUP_COMPLETE";
        public const string HIDE_CHIRRUP_COMPLETE = "HIDE_CHIRRUP_COMPLETE";
        #endregion

        #region event properties
        public ArticyCharacter character = null;
        #endregion

        #region constructors
        /// <summary>
        /// The character stays null when omitted; cancelable and dontLog are passed to the
        /// GarraVel.Event base as given.
        /// </summary>
        public ChirrupModeEvent(string name, ArticyCharacter character = null, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable:cancelable, dontLog:dontLog)
        {
            this.character = character;
        }
        #endregion
    }
}
