/*
 * Defines the payload for character-staging events on the GarraVel event bus. It has string names
 * for requests such as enter, exit, zoom, mood, animation, speaker, hide and spread out, plus
 * matching *_COMPLETE names for their completions. Fields describe which character is affected and
 * how. Each constructor fills only its own subset of fields, and every other field keeps its
 * initializer or type default, so a listener should read only the fields that its event name's
 * sender sets.
 */
using GarraVel;
using UnityEngine;
using Stories;

namespace Stories
{
    public class CharacterEvent : GarraVel.Event
    {
        #region event definitions
        public const string ENTER_CHARACTER = "ENTER_CHARACTER";
        public const string EXIT_CHARACTER = "EXIT_CHARACTER";
        public const string ZOOM_IN_CHARACTER = "ZOOM_IN_CHARACTER";
        public const string ZOOM_OUT_CHARACTER = "ZOOM_OUT_CHARACTER";
        public const string SET_CHARACTER_MOOD = "SET_CHARACTER_MOOD";
        public const string PLAY_CHARACTER_ANIMATION = "PLAY_CHARACTER_ANIMATION";
        public const string UPDATE_CHARACTER_STATE = "UPDATE_CHARACTER_STATE";
        public const string CHARACTER_ANIMATION_COMPLETE = "CHARACTER_ANIMATION_COMPLETE";
        public const string CHARACTER_ENTER_COMPLETE = "CHARACTER_ENTER_COMPLETE";
        public const string CHARACTER_EXIT_COMPLETE = "CHARACTER_EXIT_COMPLETE";
        public const string CHARACTER_EXIT_ALL_COMPLETE = "CHARACTER_EXIT_ALL_COMPLETE";
        public const string CHARACTER_ZOOM_IN_COMPLETE = "CHARACTER_ZOOM_IN_COMPLETE";
        public const string CHARACTER_ZOOM_OUT_COMPLETE = "CHARACTER_ZOOM_OUT_COMPLETE";
        public const string SET_CHARACTER_AS_SPEAKER = "SET_CHARACTER_AS_SPEAKER";
        public const string EXIT_ALL_CHARACTERS = "EXIT_ALL_CHARACTERS";
        public const string EXIT_RIGHT_CHARACTER = "EXIT_RIGHT_CHARACTER";
        public const string TEMP_HIDE_ALL_CHARACTERS = "TEMP_HIDE_ALL_CHARACTERS";
        public const string SHOW_TEMP_HIDEN_CHARACTERS = "SHOW_TEMP_HIDEN_CHARACTERS";
        public const string CHARACTER_SHOW_ALL_COMPLETE = "CHARACTER_SHOW_ALL_COMPLETE";
        public const string SHOW_CHARACTER_FOR_CUSTOMIZATION = "SHOW_CHARACTER_FOR_CUSTOMZIATION";
        public const string EXIT_CUSTOMIZATION_CHARACTER = "EXIT_CUSTOMIZATION_CHARACTER";
        public const string SPREAD_OUT_CHARACTERS = "SPREAD_OUT_CHARACTERS";
        public const string SPREAD_OUT_CHARACTERS_COMPLETE = "SPREAD_OUT_CHARACTERS_COMPLETE";
        public const string SET_CHARACTER_AS_HIDDEN = "SET_CHARACTER_AS_HIDDEN";
        #endregion

        #region event properties
        /// <summary>
        /// Stays null for the name-only and skipAnimation constructors.
        /// </summary>
        public ArticyCharacter character = null;

        public Mood characterMood = Mood.UNDEFINED;

        public string animationName = string.Empty;

        public bool angleMood = false;

        public bool skipAnimation = false;

        /// <summary>
        /// No constructor sets these two flags, so they stay false unless they are assigned on the
        /// instance.
        /// </summary>
        public bool affectLeftCharacter = false;
        public bool affectRightCharacter = false;

        public bool ignoreMultiDialogs = false;

        /// <summary>
        /// The mood constructor sets this, with CharacterPosition.DEFAULT when the argument is
        /// omitted; otherwise it keeps the enum's default value.
        /// </summary>
        public CharacterPosition characterPosition;
        /// <summary>
        /// Only the side constructor sets this.
        /// </summary>
        public CharacterSide characterSide;
        #endregion

        #region constructors
        public CharacterEvent(string name) : base(name) { }

        /// <summary>
        /// Leaves character null and mood at Mood.UNDEFINED, so this overload fits events that act
        /// on all characters or on none in particular.
        /// </summary>
        public CharacterEvent(string name, bool skipAnimation, bool cancelable = false, bool dontLog = false) : base(name, cancelable:cancelable, dontLog:dontLog){
            this.skipAnimation = skipAnimation;
        }

        /// <summary>
        /// Omitted mood and animationName arguments match the field initializers (Mood.UNDEFINED
        /// and an empty string), so leaving them out changes nothing. skipAnimation, the affect
        /// flags and characterSide are not touched here.
        /// </summary>
        public CharacterEvent(string name, ArticyCharacter character, Mood mood = Mood.UNDEFINED, bool angleMood = false, CharacterPosition characterPosition = CharacterPosition.DEFAULT, bool ignoreMultiDialogs = false, string animationName = "", bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            characterMood = mood;
            this.angleMood = angleMood;
            this.character = character;
            this.animationName = animationName;
            this.ignoreMultiDialogs = ignoreMultiDialogs;
            this.characterPosition = characterPosition;
        }

        /// <summary>
        /// Uses the name-only base constructor, so cancelable and dontLog cannot be chosen through
        /// this overload.
        /// </summary>
        public CharacterEvent(string name, ArticyCharacter character, CharacterSide characterSide) : base(name)
        {
            this.character = character;
            this.characterSide = characterSide;
        }
        #endregion
    }
}
