/*
 * Serializable record of one on-screen speaker: id, mood, angle flag and position.
 * ChapterGameStateData.CloneData copies it into new instances, field by field, through this
 * constructor.
 */
using System;

namespace Stories
{
    [Serializable]
    public class CharacterGameStateData
    {
        public string characterId;
        public Mood characterMood;
        public bool angleMood;
        public CharacterPosition characterPosition;

        public CharacterGameStateData(string characterId, Mood mood, bool angleMood, CharacterPosition characterPosition)
        {
            this.characterId = characterId;
            this.characterMood = mood;
            this.angleMood = angleMood;
            this.characterPosition = characterPosition;
        }
    }
}
