/*
 * Holds the game's sound entries as a serialized list and resolves ids to entries through
 * soundsLookup, a dictionary built at runtime. Init fills the lookup and must run before GetSounds
 * can find anything. AddSound, MergeSoundList and DetachSoundList keep the list and the lookup in
 * step, so the entries of another SoundList can be added and later removed.
 */
namespace GarraVel.SFX
{
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    [CreateAssetMenu(fileName = "SoundList", menuName = "Sounds/Sound List", order = 0)]
    public class SoundList : ScriptableObject
    {
        public SoundManager.SoundLimitationCondition globalLimitationCondition;
        public float globalLimitationConditionValue;
        public List<SoundListEntry> sounds = new List<SoundListEntry>();
        public List<string> customTypes = new List<string>();

        /// <summary>
        /// Unity does not serialize dictionaries, so this starts empty and is filled by Init or
        /// UpdateLookupList.
        /// </summary>
        protected Dictionary<string, SoundListEntry> soundsLookup = new Dictionary<string, SoundListEntry>();

        public void Init()
        {
            foreach (SoundListEntry entry in sounds)
            {
                // For a repeated id the first entry wins; later ones stay in the list but cannot
                // be looked up.
                if (soundsLookup.ContainsKey(entry.id))
                {
                    Debug.LogError("Sound ID duplicated:" + entry.id);
                    continue;
                }
                soundsLookup.Add(entry.id, entry);
            }
        }

        /// <summary>
        /// Adds ids put into sounds after Init and skips known ids without logging, so it can be
        /// called repeatedly.
        /// </summary>
        public void UpdateLookupList()
        {
            foreach (SoundListEntry entry in sounds)
            {
                //make sure the new sounds get added
                if (!soundsLookup.ContainsKey(entry.id))
                {
                    Debug.Log("Sound ID added to lookup list: " + entry.id);
                    soundsLookup.Add(entry.id, entry);
                }
            }
        }

        public void AddSound(SoundListEntry entry, bool logError = true)
        {
            if (entry != null)
            {
                // The same entry object already in the list, or another entry with its id, stops
                // the add; a null entry is ignored.
                if (sounds.Contains(entry))
                {
                    if (logError)
                    {
                        Debug.LogError("Sound entry " + entry.id + " is already in sound List! Use UpdateLookupList instead.");
                    }
                    return;
                }

                if (soundsLookup.ContainsKey(entry.id))
                {
                    if (logError)
                    {
                        Debug.LogError("Sound entry " + entry.id + " is already in soundLookup List! Action unnecessary.");
                    }
                    return;
                }

                sounds.Add(entry);
                soundsLookup.Add(entry.id, entry);
            }
        }

        public SoundListEntry GetSounds(string id)
        {
            if (!soundsLookup.ContainsKey(id))
            {
                // Unknown ids return null. The warning is skipped for the SoundID.NONE string,
                // which stands for no sound.
                if (!SFXUtils.IsEnum<SoundID>(id) || SFXUtils.StringToEnum<SoundID>(id) != SoundID.NONE)
                {
                    Debug.LogWarning("Unknown sound: " + id);
                }
                return null;
            }
            return soundsLookup[id];
        }

        public bool IsCustomType(Type type)
        {
            // Compares by Type.ToString, so customTypes must hold full type names.
            return customTypes.Contains(type.ToString());
        }

        public void MergeSoundList(SoundList additionalSoundList, bool logError = true)
        {
            foreach (SoundListEntry entry in additionalSoundList.sounds)
            {
                // An id already present keeps its existing entry, and the incoming one is skipped.
                if (soundsLookup.ContainsKey(entry.id))
                {
                    if (logError)
                    {
                        Debug.LogError("Sound ID duplicated:" + entry.id);
                    }
                    continue;
                }
                sounds.Add(entry);
                soundsLookup.Add(entry.id, entry);
            }
        }

        public void DetachSoundList(SoundList additionalSoundList, bool logError = true)
        {
            foreach (SoundListEntry entry in additionalSoundList.sounds)
            {
                // Because of the reference check, an entry that MergeSoundList skipped for a taken
                // id is reported as missing here, not removed.
                if (soundsLookup.ContainsKey(entry.id) && soundsLookup[entry.id] == entry)
                {
                    // Removes only the entry that this list added; entries that existed before the
                    // merge are kept.
                    sounds.RemoveAll(se => se == entry);
                    soundsLookup.Remove(entry.id);
                    continue;
                }
                else
                {
                    if (logError)
                    {
                        Debug.LogError("Sound ID doesn't exist in list:" + entry.id);
                    }
                }
            }
        }
    }

    /// <summary>
    /// One sound id with its interchangeable clips. PlayedSound picks one at random for each play,
    /// and the limitation fields set how many instances may play at once or how often the id may
    /// start.
    /// </summary>
    [Serializable]
    public class SoundListEntry
    {
        [SoundIDEnum]
        public string id;
        public List<AudioClip> sounds;
        public SoundManager.SoundLimitationCondition limitationCondition;
        public float limitationConditionValue;
    }
}
