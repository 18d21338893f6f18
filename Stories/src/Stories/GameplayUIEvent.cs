/*
 * Carries gameplay UI requests and notices: chapter name and progress, the bookmark flow, currency
 * bar visibility, diamond popup animations, token anchor caching and the contextual currency
 * display and count. Five constructors each fill a different subset of public fields, chosen by
 * argument types, and the other fields keep their defaults. Listeners must know which overload the
 * sender used for a given name.
 */
using GarraVel;
using SpilGames.Unity.Helpers.GameData;
using UnityEngine;

namespace Stories
{
    public class GameplayUIEvent : GarraVel.Event
    {
        #region event names

        public const string UPDATE_CHAPTER_NAME = "UPDATE_CHAPTER_NAME";
        public const string PLACE_BOOKMARK_CLICKED = "PLACE_BOOKMARK_CLICKED";
        public const string SHOW_BOOKMARK_BUTTON = "SHOW_BOOKMARK_BUTTON";
        public const string HIDE_BOOKMARK_BUTTON = "HIDE_BOOKMARK_BUTTON";
        public const string BOOKMARK_PLACED = "BOOKMARK_PLACED";
        public const string REGISTER_BOOKMARK_DESTINATION = "REGISTER_BOOKMARK_DESTINATION";
        public const string DISABLE_BOOKMARKS = "DISABLE_BOOKMARKS";

        public const string SHOW_CURRENCY_BAR = "SHOW_CURRENCY_BAR";
        public const string HIDE_CURRENCY_BAR = "HIDE_CURRENCY_BAR";

        public const string START_POPUP_DIAMOND_ANIMATION = "START_POPUP_DIAMOND_ANIMATION";

        public const string START_POPUP_DIAMOND_ANIMATION_2 = "START_POPUP_DIAMOND_ANIMATION_2";
        public const string POPUP_DIAMOND_ANIMATION_COMPLETE = "POPUP_DIAMOND_ANIMATION_COMPLETE";

        public const string CACHE_TOKEN_ANCHOR = "CACHE_TOKEN_ANCHOR";

        public const string INIT_CHAPTER_PROGRESS = "INIT_CHAPTER_PROGRESS";

        /// <summary>
        /// The identifier says ENABLE but the string value is SHOW_CONTEXTUAL_CURRENCY_UI, so
        /// listeners match on this constant and not on a literal built from the identifier.
        /// </summary>
        public const string ENABLE_CONTEXTUAL_CURRENCY_UI = "SHOW_CONTEXTUAL_CURRENCY_UI";
        public const string UPDATE_CONTEXTUAL_CURRENCY_UI = "UPDATE_CONTEXTUAL_CURRENCY_UI";
        public const string START_CONTEXTUAL_CURRENCY_ANIMATION = "START_CONTEXTUAL_CURRENCY_ANIMATION";

        public const string CONTEXTUAL_CURRENCY_COUNT = "CONTEXTUAL_CURRENCY_COUNT";
        public const string CONTEXTUAL_CURRENCY_COUNT_COMPLETE = "CONTEXTUAL_CURRENCY_COUNT_COMPLETE";

        #endregion event names

        #region event properties
        public string chapterName;
        /// <summary>
        /// A general integer slot; the int-only and instant constructors both write it, and its
        /// meaning depends on the event name.
        /// </summary>
        public int parameter;

        /// <summary>
        /// Set only by the instant/parameter/overall constructor; false everywhere else.
        /// </summary>
        public bool instant;

        public RectTransform tokenAnchor;

        public string contextualCurrencyName;
        /// <summary>
        /// Written both by the currency constructor and, as the overall value, by the instant
        /// constructor.
        /// </summary>
        public int contextualCurrencyValue;
        public Sprite contextualCurrencyIcon;

        #endregion event properties

        #region constructors
        /// <summary>
        /// chapterName defaults to an empty string, so a name-only call still produces a non-null
        /// chapterName.
        /// </summary>
        public GameplayUIEvent(string name, string chapterName = "", bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.chapterName = chapterName;
        }

        /// <summary>
        /// Fills the three contextual currency fields; parameter, instant and chapterName stay at
        /// their defaults.
        /// </summary>
        public GameplayUIEvent(string name, string contextualCurrencyName, int contextualCurrencyValue, Sprite contextualCurrencyIcon, bool cancelable = false, bool dontLog = false) : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.contextualCurrencyName = contextualCurrencyName;
            this.contextualCurrencyValue = contextualCurrencyValue;
            this.contextualCurrencyIcon = contextualCurrencyIcon;
        }


        /// <summary>
        /// Because the second argument is an int, a call like (name, 5) picks this overload and not
        /// the chapterName one.
        /// </summary>
        public GameplayUIEvent(string name, int parameter, bool cancelable = false, bool dontLog = false) 
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.parameter = parameter;
        }

        /// <summary>
        /// overallValue has no field of its own and is stored in contextualCurrencyValue. For
        /// example, (name, true, 3, 40) gives instant = true, parameter = 3 and
        /// contextualCurrencyValue = 40.
        /// </summary>
        public GameplayUIEvent(string name, bool instant, int parameter, int overallValue, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.instant = instant;
            this.parameter = parameter;
            this.contextualCurrencyValue = overallValue;
        }

        /// <summary>
        /// Carries a RectTransform so a listener can cache a screen anchor for token effects; every
        /// other field stays at its default.
        /// </summary>
        public GameplayUIEvent(string name, RectTransform tokenAnchor, bool cancelable = false, bool dontLog = false)
            : base(name, cancelable: cancelable, dontLog: dontLog)
        {
            this.tokenAnchor = tokenAnchor;
        }
        #endregion constructors
    }
}
