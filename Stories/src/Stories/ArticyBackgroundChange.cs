/*
 * Holds one background-change step of a flow, read from the BackgroundChange and MusicChange
 * property groups of an exported object. ParseTemplates overrides the base parser and runs it
 * first. It then fills the fields, turning the stored integer indices into strings or enum values
 * through the owning ArticyBookData's enum tables. Any key that is missing falls back to the
 * default passed to its DataUtils call. The getters expose the fields through
 * IArticyBackgroundChange, and GetMusic joins the music name and track into one id, which
 * ArticyBookData registers as a sound.
 */
using GarraVel;

namespace Stories
{
    public class ArticyBackgroundChange : ArticyFlowObject, IArticyBackgroundChange
    {
        public string backgroundID;
        public float backgroundPart;
        public BackgroundEffect effect;
        public float effectValue;
        public BackgroundTransitionType transitionType;
        public float animationTime;
        public bool isPanAnimation;
        public float panToPart;
        public bool secondBackground;
        public string music;
        public int musicTrack;

        public ArticyBackgroundChange(System.Collections.IDictionary data, ArticyBookData bookData) : base(data, bookData)
        {
        }

        protected override void ParseTemplates(System.Collections.IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);

            System.Collections.IDictionary backgroundChangeData = DataUtils.TryGetDictionaryElement<System.Collections.IDictionary>(properties, "BackgroundChange");

            // The index is looked up in the book's "Backgrounds" enum, and 4 is the index used
            // when the key is absent; an unknown enum name logs an error and yields an empty id.
            backgroundID = bookData.GetEnumString("Backgrounds", DataUtils.SafeGetInt(backgroundChangeData, "Backgrounds", 4));
            backgroundPart = DataUtils.SafeGetFloat(backgroundChangeData, "BackgroundPart", 0.0f);
            // Effect and transition type come back as default(T) when their enum tables are
            // missing, because GetEnumValue returns new T() in that case.
            effect = bookData.GetEnumValue<BackgroundEffect>("Background_Effect", DataUtils.SafeGetInt(backgroundChangeData, "Background_Effect", 0));
            effectValue = DataUtils.SafeGetFloat(backgroundChangeData, "EffectValue", 0.0f);
            secondBackground = DataUtils.SafeGetBoolean(backgroundChangeData, "SecondBackground", false);
            transitionType = bookData.GetEnumValue<BackgroundTransitionType>("transitionType", DataUtils.SafeGetInt(backgroundChangeData, "transitionType", 0));
            animationTime = DataUtils.SafeGetFloat(backgroundChangeData, "AnimationTime", 0.0f);
            isPanAnimation = DataUtils.SafeGetBoolean(backgroundChangeData, "PanAnimation", false);
            panToPart = DataUtils.SafeGetFloat(backgroundChangeData, "PanToPart", 0.0f);

            System.Collections.IDictionary musicChangeData = DataUtils.TryGetDictionaryElement<System.Collections.IDictionary>(properties, "MusicChange");
            // Music is resolved through the "Music" enum with index 1 as its default, and the
            // track number also defaults to 1.
            music = bookData.GetEnumString("Music", DataUtils.SafeGetInt(musicChangeData, "ChangeMusic", 1));
            musicTrack = DataUtils.SafeGetInt(musicChangeData, "Track", 1);
            // Mapping "NONE" to an empty string makes GetMusic return empty, so the book's
            // RegisterSound skips it instead of registering a "NONE_1" id.
            if (music == "NONE")
            {
                music = string.Empty;
            }
        }

        #region INTERFACE METHODS
        public string GetBackgroundId()
        {
            return backgroundID;
        }

        public float GetBackgroundPart()
        {
            return backgroundPart;
        }

        /// <summary>
        /// Inverts the SecondBackground flag, so an object whose flag is missing counts as the main
        /// background.
        /// </summary>
        public bool IsMainBackground()
        {
            return !secondBackground;
        }

        public BackgroundEffect GetBackgroundEffect()
        {
            return effect;
        }

        public float GetBackgroundEffectValue()
        {
            return effectValue;
        }

        public BackgroundTransitionType GetTransitionType()
        {
            return transitionType;
        }

        public float GetAnimationTime()
        {
            return animationTime;
        }

        public bool IsPanAnimation()
        {
            return isPanAnimation;
        }

        public float GetPanPart()
        {
            return panToPart;
        }

        /// <summary>
        /// With music "Theme" and track 2 this returns "Theme_2"; an empty or null music name is
        /// returned unchanged, with no track suffix.
        /// </summary>
        public string GetMusic()
        {
            if (string.IsNullOrEmpty(music))
                return music;

            return music + "_" + musicTrack;
        }
        #endregion
    }
}
