/*
 * Serializable record of one customization: head, hair and clothes item ids, an angle flag, a
 * custom name and the owning character. An empty character marks a generic entry that
 * ChapterGameStateData.GetCustomization falls back to. GetIDForSlot reads back the id that
 * ChapterGameStateData.SetCustomization writes for the same slot.
 */
using System;

namespace Stories
{
    [Serializable]
    public class CustomizationGameStateData
    {
        public string customizationType;
        public int headId;
        public int hairId;
        public int clothesId;
        public bool isAngled;
        public string customName = string.Empty;
        public string character = string.Empty;

        public CustomizationGameStateData(string character, string customizationType, int headId, int hairId, int clothesId, string customName, bool isAngled)
        {
            this.customizationType = customizationType;
            this.headId = headId;
            this.hairId = hairId;
            this.clothesId = clothesId;
            this.customName = customName;
            this.character = character;
            this.isAngled = isAngled;
        }

        /// <summary>
        /// Slots other than the three handled log an error and return 0, which is also the id a
        /// newly created entry starts with, so 0 alone does not show which case occurred.
        /// </summary>
        public int GetIDForSlot(GameConfigCustomizationSlot slot)
        {
            switch (slot)
            {
                case GameConfigCustomizationSlot.CLOTHES:
                    return clothesId;
                case GameConfigCustomizationSlot.HAIR:
                    return hairId;
                case GameConfigCustomizationSlot.HEAD:
                    return headId;
                default:
                    UnityEngine.Debug.LogError("Unknwon slot type " + slot);
                    return 0;
            }
        }
    }
}
