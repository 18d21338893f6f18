/*
 * Asks for a significant reaction to be shown, carrying the character, the reaction text and a
 * narrator key/value pair.
 */
using GarraVel;

namespace Stories
{
    public class SignificantReactionEvent : Event
    {
        #region event names
        public const string SHOW_SIGNIFICANT_REACTION = "SHOW_SIGNIFICANT_REACTION";
        #endregion event names

        #region event properties
        public ArticyCharacter character;
        public string customizationKey;
        public string reaction;
        public string narratorKey;
        public string narratorValue;
        #endregion event properties

        #region constructors
        /// <summary>
        /// customizationKey defaults to an empty string, so it is never null when omitted.
        /// </summary>
        public SignificantReactionEvent(string name, ArticyCharacter character, string reaction, string narratorKey, string narratorValue, string customizationKey = "" , bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.character = character;
            this.reaction = reaction;
            this.narratorKey = narratorKey;
            this.narratorValue = narratorValue;
            this.customizationKey = customizationKey;
        }
        #endregion constructors
    }
}
