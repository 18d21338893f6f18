/*
 * Turns the frame effect on or off, and two flags choose which side's character it applies to.
 */
using GarraVel;

namespace Stories
{
    public class FramedCharacterEffectEvent : Event
    {
        #region event names
        public const string ENABLE_FRAME_EFFECT = "ENABLE_FRAME_EFFECT";
        public const string DISABLE_FRAME_EFFECT = "DISABLE_FRAME_EFFECT";
        #endregion event names

        #region event properties
        public bool affectLeftCharacter;
        public bool affectRightCharacter;
        #endregion event properties

        #region constructors
        /// <summary>
        /// Calls the name-only base constructor, so cancelable and dontLog cannot be set here; both
        /// flags must be given explicitly.
        /// </summary>
        public FramedCharacterEffectEvent(string name, bool affectLeftCharacter, bool affectRightCharacter) : base(name)
        {
            this.affectLeftCharacter = affectLeftCharacter;
            this.affectRightCharacter = affectRightCharacter;
        }
        #endregion constructors
    }
}
