/*
 * Carries story flow requests: continue, default choice selected and unaffordable premium choice,
 * with the chosen dialog option when there is one.
 */
using GarraVel;
using SpilGames.Unity.Helpers.GameData;
using UnityEngine;

namespace Stories
{
    public class StoryFlowEvent : GarraVel.Event
    {
        #region event names
        public const string CONTINUE_STORY = "CONTINUE_STORY";
        /// <summary>
        /// The string value is CUSTOMZIATION_UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN, which is different
        /// from the UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN value in UICustomizationEvent, so the two
        /// constants never match each other.
        /// </summary>
        public const string UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN = "CUSTOMZIATION_UNAFFORDABLE_PREMIUM_CHOICE_CHOSEN";
        public const string DEFAULT_CHOICE_SELECTED = "DEFAULT_CHOICE_SELECTED";
        #endregion event names

        #region event properties
        public BoxDialogOption dialogOptionSelected { get; protected set; }
        #endregion event properties

        #region constructors
        /// <summary>
        /// The cancalabe parameter is forwarded as cancelable; dialogOptionSelected defaults to
        /// null for events that need no choice.
        /// </summary>
        public StoryFlowEvent(string name, BoxDialogOption dialogOptionSelected = null, bool cancalabe = false, bool dontLog = false)
            : base(name, cancelable:cancalabe, dontLog:dontLog)
        {
            this.dialogOptionSelected = dialogOptionSelected;
        }
        #endregion constructors

    }
}
