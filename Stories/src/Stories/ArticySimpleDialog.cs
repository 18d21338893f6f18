/*
 * Dialog line node that the base constructor fills in two passes. ParseProperties takes the text,
 * speaker and localisation key, then ParseTemplates reads the "DialogueData", "ChirrupPicture",
 * "CharacterAnimation" and "PlaySound" template groups. Integer fields are turned into enum values
 * or names through lookup lists in bookData, with "NONE" names mapped to empty strings or dropped.
 * Up to four rewards and three sounds are collected into lists. Two animation slots are exposed
 * through ICharacterAnimation and the sound list through IArticyPlaySoundNode.
 */
using System.Collections;
using System.Collections.Generic;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class ArticySimpleDialog : ArticyFlowObject, ICharacterAnimation, IArticyPlaySoundNode
    {
        public string text;
        public string textLocKey;
        public Mood mood;
        public BoxType boxType = BoxType.UNDEFINED;
        public bool angleMood;
        public bool timedChoice;
        public bool quizChoice;
        public string significantTarget = string.Empty;
        /// <summary>
        /// Replaced by the reaction name from the data whenever "DialogueData" is present.
        /// </summary>
        public string significantReaction = "SIGNIFICANT_NONE";

        public string speakerId;
        public bool anonymousSpeaker;
        public CharacterPosition characterPosition;
        public bool keepCharacters;
        /// <summary>
        /// Used only while parsing, to turn a centered characterPosition into FORCE_LEFT.
        /// </summary>
        protected bool forceLeftSide;

        public bool showHeader;
        public string boxAnimation;
        public string boxExitAnimation;

        public float autoContinue;

        public string NarratorSignificantKey = string.Empty;
        public string NarratorSignificantValue = string.Empty;

        public string animationTargetId;
        public string animationName;
        public bool animationLooped;
        public MovementType movement;
        public CharacterPosition movementCharacterPosition;
        public bool zoomCharacter;
        /// <summary>
        /// Like forceLeftSide, but applied to movementCharacterPosition.
        /// </summary>
        protected bool movementForceLeftSide;

        public string animationTargetId_2;
        public string animationName_2;
        public bool animationLooped_2;
        public MovementType movement_2;
        public CharacterPosition movementCharacterPosition_2;
        protected bool movementForceLeftSide_2;


        public string chirrupAnonymousName;
        public string chirrupPictureName;
        public string chirrupPictureMessageLocKey;
        public string chirrupPictureMessage;

        //Rewards
        public List<ArticyReward> rewards = new List<ArticyReward>();

        /// <summary>
        /// Like rewards, this list is created by a field initializer. C# runs field initializers
        /// before the base constructor, so the list exists when ParseTemplates adds to it during
        /// construction.
        /// </summary>
        public List<ArticySound> sounds = new List<ArticySound>();

        public ArticySimpleDialog(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        //Dialog data node
        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseProperties(properties, bookData);

            // Relies on technicalName having been set by base.ParseProperties just above; book "B"
            // and name "D1" give "B_D1".
            textLocKey = bookData.bookName + "_" + technicalName;
            text = DataUtils.SafeGetString(properties, "Text", string.Empty);

            speakerId = DataUtils.SafeGetString(properties, "Speaker", string.Empty);
        }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);

            var dialogueData = DataUtils.TryGetDictionaryElement<IDictionary>(properties, "DialogueData");

            // A missing DialogueData group stops all template parsing, so rewards, chirrup,
            // animation and sounds stay empty or at their defaults.
            if (dialogueData == null)
            {
                Debug.LogError("DialogueData missing for " + type + " (" + technicalName + ")");
                return;
            }

            timedChoice = DataUtils.SafeGetBoolean(dialogueData, "TimedChoice", false);

            quizChoice = DataUtils.SafeGetBoolean(dialogueData, "QuizChoice", false);

            mood = bookData.GetEnumValue<Mood>("Mood", DataUtils.SafeGetInt(dialogueData, "Mood", 0));

            angleMood = DataUtils.SafeGetBoolean(dialogueData, "AngleMood", false);

            // nameof(BoxType) makes both the list name and the key "BoxType".
            boxType = bookData.GetEnumValue<BoxType>(nameof(BoxType), DataUtils.SafeGetInt(dialogueData, nameof(BoxType), 0));

            // Unlike the field initializers, these string keys pass null as their default.
            significantTarget = DataUtils.SafeGetString(dialogueData,"SignificantTarget", null);
            significantReaction = bookData.GetEnumString("SignificantReaction", DataUtils.SafeGetInt(dialogueData, "SignificantReaction", 0));

            NarratorSignificantKey = DataUtils.SafeGetString(dialogueData, "NarratorSignificantKey", null);
            NarratorSignificantValue = DataUtils.SafeGetString(dialogueData, "NarratorSignificantValue", null);

            anonymousSpeaker = DataUtils.SafeGetBoolean(dialogueData, "AnonymousSpeaker", false);
            zoomCharacter = DataUtils.SafeGetBoolean(dialogueData, "zoomCharacter", false);

            characterPosition = bookData.GetEnumValue<CharacterPosition>("Character_Position", DataUtils.SafeGetInt(dialogueData, "CharacterPosition", 0));

            autoContinue = DataUtils.SafeGetFloat(dialogueData, "autoContinue", 0f);

            chirrupAnonymousName = DataUtils.SafeGetString(dialogueData, "ChirrupAnonymousUsername", null);

            keepCharacters = DataUtils.SafeGetBoolean(dialogueData, "KeepCharacters", false);

            forceLeftSide = DataUtils.SafeGetBoolean(dialogueData, "ForceLeftSide", false);

            showHeader = DataUtils.SafeGetBoolean(dialogueData, "ShowHeader", false);

            // Both box animations pass 1 as the default index into their name lists before the
            // "NONE" checks below.
            boxAnimation = bookData.GetEnumString("BoxAnimation", DataUtils.SafeGetInt(dialogueData, "BoxAnimation", 1));

            boxExitAnimation = bookData.GetEnumString("BoxExitAnimation", DataUtils.SafeGetInt(dialogueData, "BoxExitAnimation", 1));

            // "NONE" names become empty strings, so an empty string means no box animation.
            if (boxAnimation == "NONE")
                boxAnimation = string.Empty;

            if (boxExitAnimation == "NONE")
                boxExitAnimation = string.Empty;

            // Force-left has an effect only on a centered position; any other position is kept.
            if (forceLeftSide && characterPosition == CharacterPosition.CENTERED)
                characterPosition = CharacterPosition.FORCE_LEFT;

            // Reads up to four reward slots from keys with the suffixes "", "_02", "_03" and
            // "_04".
            ParseReward(dialogueData, bookData, string.Empty);
            ParseReward(dialogueData, bookData, "_02");
            ParseReward(dialogueData, bookData, "_03");
            ParseReward(dialogueData, bookData, "_04");


            //Chirrup
            dialogueData = DataUtils.TryGetDictionaryElement<IDictionary>(properties, "ChirrupPicture");

            // Unlike the other groups, a missing ChirrupPicture is only logged, and parsing
            // carries on to the animation and sound groups.
            if (dialogueData == null)
            {
                Debug.LogError("ChirrupPicture missing for " + type + " (" + technicalName + ")");
            }
            else
            {
                chirrupPictureMessage = DataUtils.SafeGetString(dialogueData, "PictureMessage", null);
                // Built like textLocKey with a "_cMsg" suffix, for example "B_D1_cMsg".
                chirrupPictureMessageLocKey = bookData.bookName + "_" + technicalName + "_cMsg";

                chirrupPictureName = bookData.GetEnumString("ChirrupImages", DataUtils.SafeGetInt(dialogueData, "ChirrupImages", 1));

                if (chirrupPictureName == "NONE")
                    chirrupPictureName = string.Empty;
            }

            var animationData = DataUtils.TryGetDictionaryElement<IDictionary>(properties, "CharacterAnimation");

            // A missing CharacterAnimation group ends parsing here, so no sounds are read.
            if (animationData == null)
            {
                Debug.LogError("CharacterAnimation missing for " + type + " (" + technicalName + ")");
                return;
            }

            animationName = DataUtils.SafeGetString(animationData, "AnimationName", string.Empty);
            animationLooped = DataUtils.SafeGetBoolean(animationData, "Looped", false);
            animationTargetId = DataUtils.SafeGetString(animationData, "Character",  null);
            movement = bookData.GetEnumValue<MovementType>("Movement", DataUtils.SafeGetInt(animationData, "Movement", 0));
            movementCharacterPosition = bookData.GetEnumValue<CharacterPosition>("Character_Position", DataUtils.SafeGetInt(animationData, "CharacterPosition", 0));
            movementForceLeftSide = DataUtils.SafeGetBoolean(animationData, "ForceLeftSide", false);

            if (movementForceLeftSide && movementCharacterPosition == CharacterPosition.CENTERED)
                movementCharacterPosition = CharacterPosition.FORCE_LEFT;

            // A Character value of "0x0" is replaced by the node's speaker, which ParseProperties
            // set earlier.
            if (animationTargetId == "0x0")
                animationTargetId = speakerId;

            // The second animation slot repeats the first with "_2" keys and the same force-left
            // and speaker rules.
            animationName_2 = DataUtils.SafeGetString(animationData, "AnimationName_2", string.Empty);
            animationLooped_2 = DataUtils.SafeGetBoolean(animationData, "Looped_2", false);
            animationTargetId_2 = DataUtils.SafeGetString(animationData, "Character_2", null);
            movement_2 = bookData.GetEnumValue<MovementType>("Movement_2", DataUtils.SafeGetInt(animationData, "Movement_2", 0));
            movementCharacterPosition_2 = bookData.GetEnumValue<CharacterPosition>("Character_Position", DataUtils.SafeGetInt(animationData, "CharacterPosition_2", 0));
            movementForceLeftSide_2 = DataUtils.SafeGetBoolean(animationData, "ForceLeftSide_2", false);

            if (movementForceLeftSide_2 && movementCharacterPosition_2 == CharacterPosition.CENTERED)
                movementCharacterPosition_2 = CharacterPosition.FORCE_LEFT;

            if (animationTargetId_2 == "0x0")
                animationTargetId_2 = speakerId;

            var playSound = DataUtils.TryGetDictionaryElement<IDictionary>(properties, "PlaySound");

            // Reads sound slots 1 to 3 from keys such as "Sound_2", "Sound_2_Looped" and
            // "Play_Until_Stopped_2".
            ParseSound(playSound, bookData, "1");
            ParseSound(playSound, bookData, "2");
            ParseSound(playSound, bookData, "3");
        }

        protected void ParseReward(IDictionary dialogueData, ArticyBookData bookData, string suffix)
        {
            // Every slot resolves its type through the same "RewardType" list, but the key gets
            // the suffix. With suffix "_03" the keys read are "RewardType_03", "rewardName_03" and
            // "RewardAmount_03", and a slot whose type is NONE adds nothing.
            var rewardType = bookData.GetEnumValue<RewardType>("RewardType", DataUtils.SafeGetInt(dialogueData, "RewardType" + suffix, 0));
            if (rewardType != RewardType.NONE)
            {
                var reward = new ArticyReward();
                reward.rewardType = rewardType;
                // The name key starts with a lowercase letter, while the type and amount keys do
                // not.
                reward.rewardName = DataUtils.TryGetDictionaryElement<string>(dialogueData, "rewardName"+suffix);
                reward.rewardAmount = DataUtils.SafeGetInt(dialogueData, "RewardAmount" + suffix, 0);
                rewards.Add(reward);
            }
        }

        protected void ParseSound(IDictionary playSound, ArticyBookData bookData, string index)
        {
            // Every slot builds a sound, but only sounds whose name is not "NONE" are kept, so the
            // list holds zero to three entries in slot order.
            var sound = new ArticySound();
            sound.name = bookData.GetEnumString("Sounds", DataUtils.SafeGetInt(playSound, "Sound_"+index, 1));
            sound.isLooped = DataUtils.SafeGetBoolean(playSound, "Sound_" + index + "_Looped", false);
            sound.isPersistent = DataUtils.SafeGetBoolean(playSound, "Play_Until_Stopped_" + index, false);

            if (sound.name != "NONE")
                sounds.Add(sound);
        }

        public bool GetAnimationLooped() => animationLooped;

        public bool GetAnimationLooped_2() => animationLooped_2;

        public string GetAnimationName() => animationName;

        public string GetAnimationName_2() => animationName_2;

        public string GetAnimationTargetId() => animationTargetId;

        public string GetAnimationTargetId_2() => animationTargetId_2;

        public MovementType GetMovementType() => movement;

        public MovementType GetMovementType_2() => movement_2;

        /// <summary>
        /// Returns the animation movement position, not the dialog's characterPosition.
        /// </summary>
        public CharacterPosition GetCharacterPosition() => movementCharacterPosition;

        public CharacterPosition GetCharacterPosition_2() => movementCharacterPosition_2;

        /// <summary>
        /// Returns the node's own list rather than a copy, so changes made by callers alter this
        /// node's sounds.
        /// </summary>
        public List<ArticySound> GetSounds()
        {
            return sounds;
        }
    }
}
