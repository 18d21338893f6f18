/*
 * Builds a story character from exported data. Plain properties supply the display name, and three
 * templates are read in turn: "Character" for ids, localization keys and size,
 * "CharacterCustomization" for which parts may be customized, and "CharacterCustomizationSkins"
 * for skin names. Enum-coded fields are resolved by name through ArticyBookData. Afterwards
 * defaults are filled in: a phone icon id is derived from the default name, the "NONE" character
 * id becomes empty, and an empty fallback customization becomes "NONE".
 */
using System.Collections;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class ArticyCharacter : ArticyObject
    {
        /// <summary>
        /// Sentinel name of the customization enum entry that means no customization character or
        /// no fallback.
        /// </summary>
        public const string CUSTOMIZATION_TYPE_NONE = "NONE";

        public string characterName;
        public CharacterType cType = CharacterType.UNDEFINED;
        public string bookPrefix = string.Empty;

        public string nameLocKey = string.Empty;
        public string characterDefaultName = string.Empty;
        public string assetID = string.Empty;
        public string skinID = string.Empty;
        public string phoneAssetID = string.Empty;

        public string customizationType = string.Empty;
        public bool customizeHead;
        public bool customizeHair;
        public bool customizeClothes;
        public bool customizeName;
        public string fallbackCustomization;
        public string headSkin = string.Empty;
        public string hairSkin = string.Empty;
        public string clothesSkin = string.Empty;

        public string characterId;

        public string chirrupUserNameLocKey = string.Empty;
        public string defaultChirrupUserName = string.Empty;

        public string characterTokenID = string.Empty;
        public CharacterSize characterSize;
        protected bool _isChild;
        
        /// <summary>
        /// True when the size enum says CHILD, or when the older isChild flag in the data is set,
        /// so data using either form still counts.
        /// </summary>
        public bool isChild
        {
            get
            {
                return characterSize == CharacterSize.CHILD || _isChild;
            }
        }
        
        public ArticyCharacter(IDictionary data, ArticyBookData bookData) : base (data, bookData) { }

        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseProperties(properties, bookData);
            characterName = properties.SafeGetString("DisplayName", string.Empty);
        }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);

            IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("Character");
            // Prefix built from the book name, for example book "B1" gives "B1_".
            bookPrefix = bookData.bookName + "_";
            nameLocKey = templateData.SafeGetString("LocalizationKey");
            characterDefaultName = templateData.SafeGetString("CharacterDefaultName");

            assetID = templateData.SafeGetString("AssetID", string.Empty);
            skinID = templateData.SafeGetString("SkinID", string.Empty);
            phoneAssetID = templateData.SafeGetString("phoneAssetID", string.Empty);

            // When no phone asset is given, one is derived from the default name, so "hero" gives
            // "HERO_PHONE_ICON".
            if (string.IsNullOrEmpty(phoneAssetID))
            {
                phoneAssetID = characterDefaultName.ToUpper() + "_PHONE_ICON";
            }

            cType = bookData.GetEnumValue<CharacterType>("CharacterType", templateData.SafeGetInt("CharacterType", 0));
            chirrupUserNameLocKey = templateData.SafeGetString("ChirrupUserNameLocKey");
            defaultChirrupUserName = templateData.SafeGetString("DefaultChirrupUserName");
			characterSize = bookData.GetEnumValue<CharacterSize>("CharacterSize", templateData.SafeGetInt("CharacterSize", 1));
			_isChild = templateData.SafeGetBoolean("isChild"); //Do not use, to keep backwards compatibility
			characterTokenID = templateData.SafeGetString("CharacterTokenID");
			
			// templateData is reused for each template, so the reads after this line come from the
			// customization template, not from "Character".
			templateData = properties.TryGetDictionaryElement<IDictionary>("CharacterCustomization");
            customizationType = bookData.GetEnumString("CustomizationType", templateData.SafeGetInt("CustomizationType", 0));
            fallbackCustomization = bookData.GetEnumString("CustomizationType", templateData.SafeGetInt("FallbackCustomization", 0));
            customizeHead = templateData.SafeGetBoolean("CustomizeHead");
            customizeHair = templateData.SafeGetBoolean("CustomizeHair");
            customizeClothes = templateData.SafeGetBoolean("CustomizeClothes");
            customizeName = templateData.SafeGetBoolean("CustomizeName");



            // The character id comes from the "CustomizationCharacter" enum table, with 1 passed
            // as the default index.
            characterId = bookData.GetEnumString("CustomizationCharacter", templateData.SafeGetInt("CustomizationCharacter", 1));

            if (characterId == CUSTOMIZATION_TYPE_NONE)
            {
                characterId = string.Empty;
            }
            
            templateData = properties.TryGetDictionaryElement<IDictionary>("CharacterCustomizationSkins");
            headSkin = templateData.SafeGetString("HeadSkin");
            hairSkin = templateData.SafeGetString("HairSkin");
            clothesSkin = templateData.SafeGetString("ClothesSkin");


            // An empty fallback, which GetEnumString yields for an index missing from the table,
            // is replaced with the "NONE" sentinel, so the field always holds an enum name.
            if (fallbackCustomization == string.Empty)
            {
                fallbackCustomization = CUSTOMIZATION_TYPE_NONE.ToString();
            }

            // Missing keys are only logged, and null is normalized to an empty string, so later
            // code can concatenate these fields without null checks.
            if (string.IsNullOrEmpty(nameLocKey))
            {
                Debug.Log("NAME LOC not set for " + characterName);
                nameLocKey = string.Empty;
            }


            if (string.IsNullOrEmpty(assetID))
            {
                Debug.Log("ASSET ID not set for " + characterName);
                assetID = string.Empty;
            }
        }
    }
}
