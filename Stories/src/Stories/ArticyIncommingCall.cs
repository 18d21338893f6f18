/*
 * Parses an incoming call node: the calling speaker and up to three sounds from the "PlaySound"
 * template. Each numbered slot is turned into an ArticySound, and slots set to "NONE" are dropped,
 * so the list has 0 to 3 entries in slot order. GetSounds hands out that list for
 * IArticyPlaySoundNode.
 */
using System.Collections;
using System.Collections.Generic;
using GarraVel;

namespace Stories
{
    public class ArticyIncommingCall : ArticyFlowObject, IArticyPlaySoundNode
    {
        public string speakerId;
        public List<ArticySound> sounds = new List<ArticySound>();

        public ArticyIncommingCall(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseProperties(properties, bookData);
            speakerId = properties.SafeGetString("Speaker", string.Empty);

            // The sound template is read during property parsing, not in ParseTemplates.
            var templateData = properties.TryGetDictionaryElement<IDictionary>("PlaySound");
            ParseSound(templateData, bookData, "1");
            ParseSound(templateData, bookData, "2");
            ParseSound(templateData, bookData, "3");
        }

        /// <summary>
        /// For index "2" the keys read are "Sound_2", "Sound_2_Looped" and "Play_Until_Stopped_2";
        /// the sound name comes from the "Sounds" enum table, with 1 passed as the default index.
        /// </summary>
        protected void ParseSound(IDictionary playSound, ArticyBookData bookData, string index)
        {
            var sound = new ArticySound();
            sound.name = bookData.GetEnumString("Sounds", playSound.SafeGetInt("Sound_" + index, 1));
            sound.isLooped = playSound.SafeGetBoolean("Sound_" + index + "_Looped");
            sound.isPersistent = playSound.SafeGetBoolean("Play_Until_Stopped_" + index);

            if (sound.name != "NONE")
            {
                sounds.Add(sound);
            }
        }

        /// <summary>
        /// Returns the field itself, so changes made by the caller affect this node's list.
        /// </summary>
        public List<ArticySound> GetSounds()
        {
            return sounds;
        }
    }
}
