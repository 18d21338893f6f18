/*
 * Carries dialogue box requests and notices: show a box, box shown, timer updates, hide the
 * current box, incoming call, emoji and item display. Its many public fields describe a box fully,
 * but each constructor fills only the subset for its event. Three of the constructors chain
 * through the name-only constructor, and the others call the base directly. Every field that a
 * constructor does not set keeps its initializer, so listeners must read only the fields their
 * sender fills.
 */
using GarraVel;
using System.Collections.Generic;
using SpilGames.Unity.Helpers.GameData;

namespace Stories
{
    public class UIBoxEvent : Event
    {
        #region event names
        public const string SHOW_UI_BOX = "SHOW_UI_BOX";
        public const string UI_BOX_SHOWN = "UI_BOX_SHOWN";
        public const string UPDATE_BOX_TIME = "UPDATE_BOX_TIME";
        public const string HIDE_CURRENT_BOX = "HIDE_CURRENT_BOX";
        public const string SHOW_INCOMMING_CALL = "SHOW_INCOMMING_CALL";
        public const string SHOW_EMOJI = "SHOW_EMOJI";
        public const string SHOW_ITEM = "SHOW_ITEM";
        #endregion event names

        #region event properties
        #region box properties
        public ArticyCharacter speaker;
        public BoxType boxType;
        public string boxLocaKey;
        public string boxDefaultText;
        public bool anonymousSpeaker = false;
        public bool isTimed = false;
        public bool isQuiz = false;
        /// <summary>
        /// Starts as an empty list, but the full box constructor replaces it with its argument,
        /// which may be null.
        /// </summary>
        public List<BoxDialogOption> dialogOptions = new List<BoxDialogOption>();
        public Mood mood;
        public bool angleMood = false;
        public CharacterPosition characterPosition;
        public string chirrupAnonymousUserName;
        public string chirrupPicture;
        public string chirrupMsgLocKey;
        public string chirrupMsgDefault;
        public string itemImage;
        /// <summary>
        /// These two timer fields are set only by the timer constructor. For example,
        /// (UPDATE_BOX_TIME, 0.25f, 3) gives percentageTime 0.25 and timeLeft 3.
        /// </summary>
        public float percentageTime = 0.0f;
        public int timeLeft = 0;
        public string tutorialHeaderLocaKey;
        public bool showHeader = false;
        public string boxAnimation;
        public string boxExitAnimation;
        public string emojiId;
        #endregion box properties

        #endregion event properties
        #region constructors
        /// <summary>
        /// Base constructor for the emoji, tutorial and item overloads, which chain through it.
        /// </summary>
        public UIBoxEvent(string name, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog) { }

        /// <summary>
        /// Sets only the speaker and the anonymity flag; all other box fields keep their defaults.
        /// </summary>
        public UIBoxEvent(string name, ArticyCharacter speaker, bool anonymousSpeaker, bool cancelable = false, bool dontLog = false) 
            : base(name, cancelable: cancelable, dontLog: dontLog) 
        {
            this.speaker = speaker;
            this.anonymousSpeaker = anonymousSpeaker;
        }

        /// <summary>
        /// Used for timer updates; the speaker, box type and options stay unset.
        /// </summary>
        public UIBoxEvent(string name, float percentageTime, int timeLeft, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.percentageTime = percentageTime;
            this.timeLeft = timeLeft;
        }

        /// <summary>
        /// Fills the full description of a dialogue box, including chirrup fields that default to
        /// empty strings and a position that defaults to CharacterPosition.DEFAULT. emojiId,
        /// itemImage, tutorialHeaderLocaKey and the timer fields are not set here.
        /// </summary>
        public UIBoxEvent(string name, ArticyCharacter speaker, Mood mood, bool angleMood, bool anonymousSpeaker, BoxType boxType, string boxLocaKey, string boxDefaultText, string boxAnimation, string boxExitAnimation, List<BoxDialogOption> dialogOptions, bool isTimed = false, bool isQuiz = false, CharacterPosition characterPosition = CharacterPosition.DEFAULT, string chirrupAnonymousUserName = "", string chirrupPicture = "", string chirrupMsgLocKey = "", string chirrupMsgDefault = "", bool showHeader = false, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.speaker = speaker;
            this.boxLocaKey = boxLocaKey;
            this.boxDefaultText = boxDefaultText;
            this.boxType = boxType;
            this.isTimed = isTimed;
            this.isQuiz = isQuiz;
            this.dialogOptions = dialogOptions;
            this.anonymousSpeaker = anonymousSpeaker;
            this.mood = mood;
            this.angleMood = angleMood;
            this.characterPosition = characterPosition;

            this.chirrupAnonymousUserName = chirrupAnonymousUserName;
            this.chirrupPicture = chirrupPicture;
            this.chirrupMsgLocKey = chirrupMsgLocKey;
            this.chirrupMsgDefault = chirrupMsgDefault;

            this.showHeader = showHeader;

            this.boxAnimation = boxAnimation;
            this.boxExitAnimation = boxExitAnimation;
        }

        /// <summary>
        /// Chains through the name-only constructor, then sets the speaker and emoji id.
        /// </summary>
        public UIBoxEvent(string name, ArticyCharacter speaker, string emojiId, bool cancelable = false, bool dontLog = false)
            : this(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.speaker = speaker;
            this.emojiId = emojiId;
        } 

        /// <summary>
        /// Fills the tutorial-style box: type, header key and body key.
        /// </summary>
        public UIBoxEvent(string name, BoxType boxType, string tutorialHeaderLocaKey, string boxLocaKey, bool cancelable = false, bool dontLog = false)
            : this(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.boxType = boxType;
            this.tutorialHeaderLocaKey = tutorialHeaderLocaKey;
            this.boxLocaKey = boxLocaKey;
            // The body key doubles as the fallback text, so boxDefaultText equals boxLocaKey when
            // this overload is used.
            this.boxDefaultText = boxLocaKey;
        }

        /// <summary>
        /// Sets the item image together with its key and default text; the speaker stays null.
        /// </summary>
        public UIBoxEvent(string name, string image, string boxLocaKey, string boxDefaultText, bool cancelable = false, bool dontLog = false)
            : this (name, cancelable:cancelable, dontLog:dontLog)
        {
            this.itemImage = image;
            this.boxLocaKey = boxLocaKey;
            this.boxDefaultText = boxDefaultText;
        }
        #endregion constructors

    }
}
