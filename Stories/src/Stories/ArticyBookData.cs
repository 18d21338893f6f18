/*
 * Holds everything loaded for one book: variables, enum tables and objects keyed by id, chapters
 * keyed by number and variant, characters keyed by id and customization type, and a list of sound
 * ids. AddVariables, AddEnums and AddObjects fill these maps from lists of dictionaries. AddObject
 * picks a concrete class from each model's Type string, files it under its id, and also updates
 * the chapter, character or sound lookups where the type calls for it. GetEnumValue and
 * GetEnumString read the enums map that AddEnums fills. SetCurrentVariant selects the current
 * chapter and may swap the player character, and Clean drops the maps.
 */
using GarraVel;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Stories
{
    public class ArticyBookData
    {
        #region SUBCOMPONENTS
        public const string NONE = "NONE";

        /// <summary>
        /// Raised by the handler that AddVariables attaches to each variable it adds, and it passes
        /// that variable along.
        /// </summary>
        public Action<ArticyVariable> onVariableValueChanged;

        public string bookName;

        /// <summary>
        /// AddObject sets this to the first character of type PLAYER. SetCurrentVariant overwrites
        /// it when the chosen chapter names a player character id.
        /// </summary>
        protected ArticyCharacter playerCharacter;
        protected ArticyChapter currentChapter;
        #endregion

        #region DATA
        public Dictionary<string, ArticyVariable> variables = new Dictionary<string, ArticyVariable>();
        public Dictionary<string, ArticyObject> objects = new Dictionary<string, ArticyObject>();
        public Dictionary<string, ArticyEnum> enums = new Dictionary<string, ArticyEnum>();
        /// <summary>
        /// The outer key is the chapter number and the inner key is the variant. The empty-string
        /// variant is the default that GetChapter falls back to.
        /// </summary>
        public Dictionary<int, Dictionary<string, ArticyChapter>> chapters = new Dictionary<int, Dictionary<string, ArticyChapter>>();
        /// <summary>
        /// Distinct, non-empty sound ids in the order RegisterSound first saw them.
        /// </summary>
        public List<string> soundList = new List<string>();

        /// <summary>
        /// CharacterId (ex geedee) is key for Dictionary of (example "School") <customizationType, ArticyCharacter>
        /// </summary>
        protected Dictionary<string, Dictionary<string, ArticyCharacter>> charactersCustomiaztionMap = new Dictionary<string, Dictionary<string, ArticyCharacter>>();
        #endregion

        #region INITIALIZATION
        public ArticyBookData(string name)
        {
            bookName = name;
        }

        /// <summary>
        /// Only the first variable of each name is stored and subscribed; later entries with the
        /// same name are built and then dropped.
        /// </summary>
        public void AddVariables(IList list)
        {
            foreach (IDictionary data in list)
            {
                ArticyVariable variable = new ArticyVariable(data);
                if (!variables.ContainsKey(variable.name))
                {
                    variables.Add(variable.name, variable);
                    // The closure captures the local declared in this iteration, so each handler
                    // reports its own variable.
                    variable.onValueChanged += () =>
                    {
                        if (onVariableValueChanged != null)
                            onVariableValueChanged(variable);
                    };
                }
            }
        }

        /// <summary>
        /// Each list entry carries a "Models" list, and every model in it goes through AddObject.
        /// </summary>
        public void AddObjects(IList list)
        {
            foreach (IDictionary data in list)
            {
                IList objectList = DataUtils.TryGetDictionaryElement<IList>(data, "Models");
                foreach (IDictionary model in objectList)
                {
                    AddObject(model);
                }
            }
        }

        public void AddEnums(IList list)
        {
            foreach (IDictionary data in list)
            {
                // Entries whose Class is anything other than "Enum" are skipped, and only the
                // first enum of each name is kept.
                if (DataUtils.SafeGetString(data, "Class") == "Enum")
                {
                    ArticyEnum e = new ArticyEnum(data);
                    if (!enums.ContainsKey(e.name))
                    {
                        enums.Add(e.name, e);
                    }
                }
            }
        }
        #endregion

        #region GETTERS
        /// <summary>
        /// Returns null both when the lookup finds nothing and when the id belongs to a
        /// non-character object; the second case also logs an error.
        /// </summary>
        public ArticyCharacter GetCharacter(string id)
        {
            ArticyObject obj = DataUtils.TryGetDictionaryElement<ArticyObject>(objects, id);

            if (obj != null)
            {
                if (obj is ArticyCharacter)
                {
                    return obj as ArticyCharacter;
                }
                else
                {
                    Debug.LogError("Object with id " + id + " is not a Character!");
                    return null;
                }
            }
            else
                return null;
        }

        /// <param name="characterId">CharacterId (ex geedee) which is key for Dictionary of (example "School")</param>
        /// <param name="customizationType"> In case of chloe school/dress/punk</param>
        public ArticyCharacter GetCharacterByCustomizationType(string characterId, string customizationType)
        {
            // Only characters whose customization type is not "NONE" are entered in this map, so
            // those characters are reachable only through GetCharacter.
            if (charactersCustomiaztionMap.ContainsKey(characterId))
                return charactersCustomiaztionMap[characterId].GetElement(customizationType);

            return null;
        }

        /// <summary>
        /// A chapter that is not found leaves no current chapter, for ValidateCurrentChapter to
        /// report.
        /// </summary>
        public void SetCurrentVariant(int chapter, string variant)
        {
            currentChapter = GetChapter(chapter, variant);

            // The player character changes only when the chapter names one. If that id is not a
            // character, GetCharacter returns null and the player becomes null.
            if (currentChapter != null && !string.IsNullOrEmpty(currentChapter.playerCharacterId))
                playerCharacter = GetCharacter(currentChapter.playerCharacterId);
        }

        #endregion

        /// <summary>
        /// Null or empty ids are ignored and duplicates are dropped. Contains scans the whole list
        /// on each call.
        /// </summary>
        protected void RegisterSound(string soundId)
        {
            if (string.IsNullOrEmpty(soundId) == false)
            {
                if (soundList.Contains(soundId) == false)
                {
                    soundList.Add(soundId);
                }
            }
        }

        /// <summary>
        /// The Type string selects the class to build. Some cases also add the new object to the
        /// character or chapter maps, or register its sounds, before the shared insert into objects
        /// at the end.
        /// </summary>
        protected void AddObject(IDictionary model)
        {
            string type = DataUtils.TryGetDictionaryElement<string>(model, "Type");
            ArticyObject obj = null;

            switch (type)
            {
                case "SimpleDialogue":
                    obj = new ArticySimpleDialog(model, this);
                    // Each sound of a simple dialogue is registered by name.
                    foreach (var dialoguesound in (obj as ArticySimpleDialog).sounds)
                        RegisterSound(dialoguesound.name);
                    break;

                case "DialogueOption":
                    obj = new ArticyDialogOption(model, this);
                    break;

                case "Character":
                    ArticyCharacter character = new ArticyCharacter(model, this);
                    obj = character;

                    //zapis characteru do mapy
                    if (character.customizationType != "NONE")
                    {
                        if (!charactersCustomiaztionMap.ContainsKey(character.characterId))
                            charactersCustomiaztionMap.Add(character.characterId, new Dictionary<string, ArticyCharacter>());

                        if (charactersCustomiaztionMap[character.characterId].ContainsKey(character.customizationType))
                        {
                            Debug.LogError("2 characters have customization type set to" + character.customizationType);
                        }
                        else
                        {
                            charactersCustomiaztionMap[character.characterId].Add(character.customizationType, character);
                        }
                    }

                    // Among all PLAYER characters, the first one loaded becomes the default
                    // player.
                    if (character.cType == CharacterType.PLAYER && playerCharacter == null)
                    {
                        playerCharacter = character;
                    }
                    break;

                case "Chapter":
                    obj = new ArticyChapter(model, this);
                    int chapterIndex = (obj as ArticyChapter).chapterNumber;
                    // If chapter 3 with variant "" is loaded twice, the second one logs an error
                    // and is left out of chapters, but it still reaches the objects map below.
                    if (chapters.ContainsKey(chapterIndex))
                    {
                        if (chapters[chapterIndex].ContainsKey((obj as ArticyChapter).variant))
                        {
                            Debug.LogError("Chapter " + chapterIndex + " already exists for variant " + (obj as ArticyChapter).variant);
                        }
                        else
                        {
                            chapters[chapterIndex].Add((obj as ArticyChapter).variant, obj as ArticyChapter);
                        }
                    }
                    else
                    {
                        chapters.Add(chapterIndex, new Dictionary<string, ArticyChapter>());
                        chapters[chapterIndex].Add((obj as ArticyChapter).variant, obj as ArticyChapter);
                    }
                    break;

                case "BackgroundChange":
                    obj = new ArticyBackgroundChange(model, this);
                    // GetMusic returns an empty string for "NONE" music, so nothing is registered
                    // in that case.
                    RegisterSound((obj as ArticyBackgroundChange).GetMusic());
                    break;

                case "LocationDialogue":
                    obj = new ArticyLocationDialogue(model, this);
                    RegisterSound((obj as ArticyLocationDialogue).GetMusic());
                    break;

                case "CharacterAnimation":
                    obj = new ArticyCharacterAnimation(model, this);
                    break;

                case "Checkpoint":
                    obj = new ArticyCheckpoint(model, this);
                    break;

                case "IncommingCall":
                    obj = new ArticyIncommingCall(model, this);
                    break;

                case "CharacterCustomization":
                    obj = new ArticyCharacterCustomization(model, this);
                    break;

                case "ConfirmCustomization":
                    obj = new ArticyConfirmCustomization(model, this);
                    break;

                case "Jump":
                    obj = new ArticyJumpTo(model, this);
                    break;

                case "ToggleFramedCharacters":
                    obj = new ArticyFramedCharactersToggle(model, this);
                    break;

                case "MultiDialog":
                    obj = new ArticyMultiDialogToggle(model, this);
                    break;

                case "MessangerToggle":
                    obj = new ArticyMessangerToggle(model, this);
                    break;

                case "Emoji":
                    obj = new ArticyEmoji(model, this);
                    break;

                case "ChirrupToggle":
                    obj = new ArticyChirrupToggle(model, this);
                    break;

                case "Wait":
                    obj = new ArticyWait(model, this);
                    break;

                case "Stop_Sound":
                    obj = new ArticyStopSound(model, this);
                    break;

                case "Music_Change":
                    obj = new ArticyChangeMusic(model, this);
                    RegisterSound((obj as ArticyChangeMusic).GetMusic());
                    break;

                case "ItemCloseup":
                    obj = new ArticyItemCloseup(model, this);
                    break;

                case "ItemCloseupOption":
                    obj = new ArticyItemOption(model, this);
                    break;

                default:
                    //when type is unknown we handle object by checking existence of key
                    IDictionary props = DataUtils.TryGetDictionaryElement<IDictionary>(model, "Properties");
                    // A Properties dictionary that contains InputPins marks a flow node. Anything
                    // else, including a model without Properties, becomes a plain ArticyObject.
                    if (props != null && props.Contains("InputPins"))
                    {
                        obj = new ArticyFlowObject(model, this);
                    }
                    else
                    {
                        obj = new ArticyObject(model, this);
                    }
                    break;
            }

            if (obj != null)
            {
                // Dictionary.Add throws ArgumentException on a duplicate id. The chapter and
                // character maps have already been updated by then.
                objects.Add(obj.id, obj);
            }
        }

        /// <summary>
        /// Delegates to the named ArticyEnum. An unknown enum name logs an error and yields
        /// default(T), the zero value of the enum.
        /// </summary>
        public T GetEnumValue<T>(string enumName, int value) where T : struct, IConvertible
        {
            if (enums.ContainsKey(enumName))
            {
                return enums[enumName].GetEnumValue<T>(value);
            }
            else
            {
                Debug.LogError("Unknown enum '" + enumName + "' requested!");
                return new T();
            }
        }

        /// <summary>
        /// An unknown enum name logs an error and yields an empty string.
        /// </summary>
        public string GetEnumString(string enumName, int value)
        {
            if (enums.ContainsKey(enumName))
            {
                return enums[enumName].GetEnumString(value);
            }
            else
            {
                Debug.LogError("Unknown enum '" + enumName + "' requested!");
                return string.Empty;
            }
        }

        public ArticyCharacter GetPlayerCharacter()
        {
            return playerCharacter;
        }

        /// <summary>
        /// Lookup order is the exact variant first. For an empty request it takes the first stored
        /// variant; for a named request it takes the "" default, and if that is missing too it
        /// returns null. Example: with variants "" and "b" stored, asking for "c" logs and returns
        /// the "" chapter.
        /// </summary>
        public ArticyChapter GetChapter(int chapterIndex, string variant)
        {
            if (chapters.ContainsKey(chapterIndex))
            {
                if (chapters[chapterIndex].ContainsKey(variant))
                {
                    return chapters[chapterIndex][variant];
                }
                else
                {
                    if (variant == string.Empty)
                    {
                        // Takes whichever variant the dictionary enumerates first; this runs only
                        // when the empty default itself is absent.
                        foreach (KeyValuePair<string, ArticyChapter> i in chapters[chapterIndex])
                        {
                            return i.Value;
                        }

                        return null;
                    }
                    else
                    {
                        if (chapters[chapterIndex].ContainsKey(string.Empty))
                        {
                            Debug.Log("Chapter with variant " + variant + " not found, fallback to default chapter");
                            return chapters[chapterIndex][string.Empty];
                        }
                        else
                        {
                            Debug.Log("Chapter with variant " + variant + " not found. Default chapter not found as well!");
                            return null;
                        }
                    }
                }
            }
            else
            {
                Debug.LogError("No entries for chapter " + chapterIndex + " found");
                return null;
            }
        }

        public ArticyChapter GetCurrentChapter()
        {
            return currentChapter;
        }

        /// <summary>
        /// Only the maps and the player character are nulled. bookName, soundList, currentChapter
        /// and the listener stay, and any later method that reads a nulled map will throw.
        /// </summary>
        public void Clean()
        {
            variables = null;
            objects = null;
            enums = null;
            chapters = null;
            charactersCustomiaztionMap = null;

            playerCharacter = null;
        }
    }
}
