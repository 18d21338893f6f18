/*
 * Holds the saved state of one story chapter as a Unity-serializable object. It stores progress
 * flags, named string variables, the current node, visible and hidden speakers, two background
 * states, per-character customizations, screen modes, message and music ids, and progress
 * counters. Copies are made through the copy constructor or CloneData, which build new list
 * entries so the copy and the source do not share them. Variables and customizations are found by
 * linear scans, so the setters update an existing match in place and only append when none is
 * found.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

namespace Stories
{
    [Serializable]
    public class ChapterGameStateData
    {
        /// <summary>
        /// Stays -1 unless a chapter id comes through the int constructor or CloneData; ClearData
        /// leaves it unchanged.
        /// </summary>
        public int chapterId = -1;
        public bool isFinished = false;
        public bool isStarted = false;
        /// <summary>
        /// Name/value pairs with values kept as strings; names stay unique as long as entries are
        /// only added through SetVariable.
        /// </summary>
        public List<VariableGameStateData> variables = new List<VariableGameStateData>();

        public string currentNode;

        public List<CharacterGameStateData> currentSpeakers = new List<CharacterGameStateData>();
        public List<HiddenCharacterGameStateData> hiddenSpeakers = new List<HiddenCharacterGameStateData>();

        /// <summary>
        /// ClearData replaces bgState with a new instance, while CloneData writes into the existing
        /// one, so a reference taken before ClearData stops tracking this object.
        /// </summary>
        public BgGameStateData bgState = new BgGameStateData();
        public BgGameStateData splitBgState = new BgGameStateData();

        public int checkpointsPassed;

        public List<CustomizationGameStateData> customizationData = new List<CustomizationGameStateData>();

        public bool framedEffectLeft = false;
        public bool framedEffectRight = false;
        public bool isMultiDialogMode = false;

        public string messangerId = string.Empty;
        public string chirrupId = string.Empty;

        public string currentMusic = string.Empty;

        public List<string> sessionTokens = new List<string>();

        public long contentVersion = 0;

        public float chapterProgress = 0.0f;

        public ChapterGameStateData()
        {
            chapterId = -1;
        }

        public ChapterGameStateData(int chapterId)
        {
            this.chapterId = chapterId;
        }

        /// <summary>
        /// Field initializers run before this body, so the lists and background objects already
        /// exist when CloneData clears and fills them.
        /// </summary>
        public ChapterGameStateData(ChapterGameStateData toCopy)
        {
            CloneData(toCopy);
        }

        /// <summary>
        /// Each list is cleared and refilled with new entries built from the source's fields, and
        /// background values are assigned into this object's own BgGameStateData instances, so list
        /// entries and background objects are not shared between the two.
        /// </summary>
        public void CloneData(ChapterGameStateData toCopy)
        {
            chapterId = toCopy.chapterId;

            // isFinished is reset rather than copied, so a copy never starts out marked finished.
            isFinished = false;
            isStarted = toCopy.isStarted;

            variables.Clear();

            foreach (VariableGameStateData variable in toCopy.variables)
            {
                variables.Add(new VariableGameStateData(variable.name, variable.value));
            }

            currentSpeakers.Clear();
            foreach (CharacterGameStateData currentSpeaker in toCopy.currentSpeakers)
            {
                currentSpeakers.Add(new CharacterGameStateData(currentSpeaker.characterId, currentSpeaker.characterMood, currentSpeaker.angleMood, currentSpeaker.characterPosition));
            }

            hiddenSpeakers.Clear();
            foreach (HiddenCharacterGameStateData hiddenSpeaker in toCopy.hiddenSpeakers)
            {
                hiddenSpeakers.Add(new HiddenCharacterGameStateData(hiddenSpeaker.characterId, hiddenSpeaker.side));
            }

            customizationData.Clear();
            foreach (CustomizationGameStateData customization in toCopy.customizationData)
            {
                customizationData.Add(new CustomizationGameStateData(customization.character, customization.customizationType, customization.headId, customization.hairId, customization.clothesId, customization.customName, customization.isAngled));
            }

            currentNode = toCopy.currentNode;

            bgState.bgPart = toCopy.bgState.bgPart;
            bgState.currentBg = toCopy.bgState.currentBg;
            bgState.backgroundEffect = toCopy.bgState.backgroundEffect;
            bgState.bgEffectValue = toCopy.bgState.bgEffectValue;
            bgState.backgroundTransitionType = toCopy.bgState.backgroundTransitionType;

            splitBgState.bgPart = toCopy.splitBgState.bgPart;
            splitBgState.currentBg = toCopy.splitBgState.currentBg;
            splitBgState.backgroundEffect = toCopy.splitBgState.backgroundEffect;
            splitBgState.bgEffectValue = toCopy.splitBgState.bgEffectValue;

            checkpointsPassed = toCopy.checkpointsPassed;
            framedEffectLeft = toCopy.framedEffectLeft;
            framedEffectRight = toCopy.framedEffectRight;
            isMultiDialogMode = toCopy.isMultiDialogMode;

            messangerId = toCopy.messangerId;
            chirrupId = toCopy.chirrupId;
            currentMusic = toCopy.currentMusic;

            contentVersion = toCopy.contentVersion;

            chapterProgress = toCopy.chapterProgress;
        }

        /// <summary>
        /// Updates the first entry whose name matches and appends only when none does, so repeated
        /// calls with one name leave a single entry.
        /// </summary>
        public void SetVariable(string name, string value)
        {
            foreach (VariableGameStateData var in variables)
            {
                if (var.name == name)
                {
                    var.value = value;
                    return;
                }
            }

            VariableGameStateData newVar = new VariableGameStateData(name, value);
            variables.Add(newVar);
        }

        /// <summary>
        /// The first match is parsed with int.Parse, which throws for text that is not an integer,
        /// e.g. "3.5". A missing name logs an error and returns 0, the same result as a stored "0".
        /// </summary>
        public int GetVariableInt(string name)
        {
            foreach (var existingVar in variables)
            {
                if (existingVar.name == name)
                {
                    return int.Parse(existingVar.value);
                }
            }

            Debug.LogError("Variable " + name + " not found in chapter data!");
            return 0;
        }

        /// <summary>
        /// The lookup goes through GetCustomization, so when only a generic entry with an empty
        /// character exists for this type, that shared entry is changed rather than a new one made
        /// for this character. A new entry starts with all ids at 0, and for an unsupported slot it
        /// has already been added before the error is logged.
        /// </summary>
        public void SetCustomization(string character, string customizationType, GameConfigCustomizationSlot slot, int itemId)
        {
            CustomizationGameStateData customization = GetCustomization(character, customizationType);
            if (customization == null)
            {
                customization = new CustomizationGameStateData(character, customizationType, 0, 0, 0, string.Empty, false);
                customizationData.Add(customization);
            }

            switch (slot)
            {
                case GameConfigCustomizationSlot.CLOTHES:
                    customization.clothesId = itemId;
                    break;
                case GameConfigCustomizationSlot.HAIR:
                    customization.hairId = itemId;
                    break;
                case GameConfigCustomizationSlot.HEAD:
                    customization.headId = itemId;
                    break;
                default:
                    Debug.LogError("Unsupported cusomziation slot " + slot);
                    break;
            }
        }

        /// <summary>
        /// Same lookup rule as SetCustomization: a missing entry is created with this name and ids
        /// of 0, and a generic match has its name overwritten for every character that falls back
        /// to it.
        /// </summary>
        public void SetCustomizationName(string character, string customizationType, string name)
        {
            CustomizationGameStateData customization = GetCustomization(character, customizationType);
            if (customization == null)
            {
                customization = new CustomizationGameStateData(character, customizationType, 0, 0, 0, name, false);
                customizationData.Add(customization);
            }
            else
            {
                customization.customName = name;
            }
        }

        /// <summary>
        /// An exact character match returns at once; otherwise the last entry of this type with an
        /// empty character is returned, or null if there is none. E.g. with entries ("", "outfit")
        /// and ("hero", "outfit"), "hero" gets its own entry while "rival" gets the generic one.
        /// </summary>
        public CustomizationGameStateData GetCustomization(string character, string customizationType)
        {
            CustomizationGameStateData genericCustomization = null;
            foreach (CustomizationGameStateData customization in customizationData)
            {
                if(customization.customizationType == customizationType)
                {
                    if(customization.character == character)
                    {
                        return customization;
                    }
                    else if(customization.character == string.Empty) // require general customization
                    {
                        genericCustomization = customization;
                    }
                }
            }
            return genericCustomization;
        }

        /// <summary>
        /// Behaves the same as SetCustomizationName, including writing to a generic entry when no
        /// character-specific one exists.
        /// </summary>
        public void SetCustomName(string character, string customizationType, string name)
        {
            CustomizationGameStateData customization = GetCustomization(character, customizationType);
            if (customization == null)
            {
                customization = new CustomizationGameStateData(character, customizationType, 0, 0, 0, name, false);
                customizationData.Add(customization);
            }
            else
            {
                customization.customName = name;
            }
        }

        /// <summary>
        /// Returns progress to an unstarted state; chapterId and contentVersion keep their values.
        /// </summary>
        public void ClearData()
        {
            isFinished = false;
            isStarted = false;

            variables.Clear();
            currentNode = string.Empty;

            currentSpeakers.Clear();
            hiddenSpeakers.Clear();

            checkpointsPassed = 0;
            bgState = new BgGameStateData();
            customizationData.Clear();

            framedEffectLeft = false;
            framedEffectRight = false;
            isMultiDialogMode = false;

            messangerId = string.Empty;
            chirrupId = string.Empty;

            currentMusic = string.Empty;

            sessionTokens.Clear();

            chapterProgress = 0.0f;
        }
    }
}
