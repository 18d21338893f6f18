/*
 * Parses a node that asks the player to customize a character. It reads which parts (clothes,
 * hair, head, name) are open for customization and for which character, then sets the prompt text
 * shown for the node. The node's own localized text is looked up first, but SetCustomizationTitle,
 * called at the end of template parsing, assigns the text again in every branch.
 */
using System.Collections;
using BranoVex.Unity;
using GarraVel;

namespace Stories
{
    public class ArticyCharacterCustomization : ArticyFlowObject
    {
        public string text;
        public string customizationType = string.Empty;
        public bool customizeHead;
        public bool customizeHair;
        public bool customizeClothes;
        public bool customizeName;
        public string characterId;
        public string fallbackCustomization;

        public ArticyCharacterCustomization(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseProperties(properties, bookData);
            // The localization key is the book name and the node's technical name joined by "_",
            // for example "B1_Node"; the raw Text property is passed as the fallback.
            string key = bookData.bookName + "_" + technicalName;
            string fallback = properties.SafeGetString("Text", string.Empty);
            text = Zallezo.GetString(key, fallback);
        }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);

            IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("CharacterCustomization");
            customizationType = bookData.GetEnumString("CustomizationType", templateData.SafeGetInt("CustomizationType", 0));
            fallbackCustomization = bookData.GetEnumString("CustomizationType", templateData.SafeGetInt("FallbackCustomization", 0));
            customizeHead = templateData.SafeGetBoolean("CustomizeHead");
            customizeHair = templateData.SafeGetBoolean("CustomizeHair");
            customizeClothes = templateData.SafeGetBoolean("CustomizeClothes");
            customizeName = templateData.SafeGetBoolean("CustomizeName");
            characterId = bookData.GetEnumString("CustomizationCharacter", templateData.SafeGetInt("CustomizationCharacter", 1));

            // The "NONE" enum entry is stored as an empty id.
            if (characterId == "NONE")
            {
                characterId = string.Empty;
            }

            // Called after the flags are read, since it chooses the title from them.
            SetCustomizationTitle();
        }

        /// <summary>
        /// Picks one title by fixed precedence: clothes first, then hair, then head, then name.
        /// With both customizeHair and customizeName set, the hair title wins. Head and the case
        /// with no flag set share the generic key.
        /// </summary>
        protected void SetCustomizationTitle()
        {
            if (customizeClothes)
            {
                text = Zallezo.GetString(LocalizationKeys.GAMEPLAY_CUSTOMIZATION_CLOTHS.ToString(), "Select Cloths");
            }
            else if (customizeHair)
            {
                text = Zallezo.GetString(LocalizationKeys.GAMEPLAY_CUSTOMIZATION_HAIR.ToString(), "Select Hair");
            }
            else if (customizeHead)
            {
                text = Zallezo.GetString(LocalizationKeys.GAMEPLAY_CUSTOMIZATION_GENERIC.ToString(), "Select Customization");
            }
            else if (customizeName)
            {
                text = Zallezo.GetString(LocalizationKeys.GAMEPLAY_CUSTOMIZATION_NAME.ToString(), "Enter Name:");
            }
            else
            {
                text = Zallezo.GetString(LocalizationKeys.GAMEPLAY_CUSTOMIZATION_GENERIC.ToString(), "Select Customization");
            }
        }
    }
}
