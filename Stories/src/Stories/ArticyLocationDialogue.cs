/*
 * Node that changes the scene's background and music. ParseTemplates reads the "BackgroundChange"
 * and "MusicChange" template groups once, turning integer enum indices into names or enum values
 * through bookData. The getters then hand those fields back through IArticyBackgroundChange. Music
 * is normalised so that "NONE" becomes an empty string, which GetMusic passes through unchanged.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyLocationDialogue : ArticyFlowObject, IArticyBackgroundChange
    {
        public string backgroundID;
        public float backgroundPart;
        public BackgroundEffect effect;
        public float effectValue;
        public BackgroundTransitionType transitionType;
        public float animationTime;
        public bool isPanAnimation;
        public float panToPart;
        public string music;
        public int musicTrack;

        public ArticyLocationDialogue(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);

            var backgroundData = DataUtils.TryGetDictionaryElement<IDictionary>(properties, "BackgroundChange");

            //Background change
            backgroundID = bookData.GetEnumString("Backgrounds", DataUtils.SafeGetInt(backgroundData, "Backgrounds", 4));
            backgroundPart = DataUtils.SafeGetFloat(backgroundData, "BackgroundPart", 0f);

            effect = bookData.GetEnumValue<BackgroundEffect>("Background_Effect", DataUtils.SafeGetInt(backgroundData, "Background_Effect", 0));
            effectValue = DataUtils.SafeGetFloat(backgroundData, "EffectValue", 0f);

            // Each enum-valued field is stored in the data as an integer index and resolved
            // through a named list in bookData.
            transitionType = bookData.GetEnumValue<BackgroundTransitionType>("transitionType", DataUtils.SafeGetInt(backgroundData, "transitionType", 0));
            animationTime = DataUtils.SafeGetFloat(backgroundData, "AnimationTime", 0f);

            isPanAnimation = DataUtils.SafeGetBoolean(backgroundData, "PanAnimation", false);
            panToPart = DataUtils.SafeGetFloat(backgroundData, "PanToPart", 0f);

            //Music change
            var musicData = DataUtils.TryGetDictionaryElement<IDictionary>(properties, "MusicChange");
            // The music name and track are read separately and joined only in GetMusic; 1 is
            // passed as the default for both keys.
            music = bookData.GetEnumString("Music", DataUtils.SafeGetInt(musicData, "ChangeMusic", 1));
            musicTrack = DataUtils.SafeGetInt(musicData, "Track", 1);
            // Mapping "NONE" to empty lets GetMusic treat it as no music instead of building a
            // name such as "NONE_1".
            if (music == "NONE")
                music = string.Empty;
        }

        public string GetBackgroundId()
        {
            return backgroundID;
        }

        public float GetBackgroundPart()
        {
            return backgroundPart;
        }

        /// <summary>
        /// Always true for this node type, whatever data it was built from.
        /// </summary>
        public bool IsMainBackground()
        {
            return true;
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
        /// Builds "name_track": music "Theme" with track 2 gives "Theme_2". An empty or null name
        /// is returned as is, with no track suffix.
        /// </summary>
        public string GetMusic()
        {
            return string.IsNullOrEmpty(music) ? music : music + "_" + musicTrack;
        }
    }
}
