/*
 * Reports a token claim by id, optionally with whether the character was met and a RectTransform
 * anchor for UI placement.
 */
using GarraVel;
using SpilGames.Unity.Helpers;
using UnityEngine;

namespace Stories
{
    public class TokenEvent : GarraVel.Event
    {
        #region event names
        public const string TOKEN_CLAIMED = "TOKEN_CLAIMED";
        #endregion event names

        #region event properties
        public string tokenId;
        public bool isCharacterMet;

        public RectTransform tokenAnchor;
        #endregion event properties

        #region constructors
        /// <summary>
        /// Only the id is set; isCharacterMet stays false and tokenAnchor stays null.
        /// </summary>
        public TokenEvent(string name, string tokenId, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.tokenId = tokenId;
        }

        /// <summary>
        /// Fills all three payload fields for listeners that animate from the anchor.
        /// </summary>
        public TokenEvent(string name, string tokenId, bool isCharacterMet, RectTransform tokenAnchor, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.tokenId = tokenId;
            this.tokenAnchor = tokenAnchor;
            this.isCharacterMet = isCharacterMet;
        }
        #endregion constructors

    }
}
