/*
 * Reads a node confirming a customization: the customization type and target character, both as
 * enum entry names from the book's tables.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyConfirmCustomization : ArticyFlowObject
    {
        public string customizationType;
        public string characterId;

        public ArticyConfirmCustomization(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }
		
        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);
			// Reads the template under the key "Confirm_Customiaztion", exactly as written here;
			// the data must use the same key.
			IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("Confirm_Customiaztion");
			customizationType = bookData.GetEnumString("CustomizationType", templateData.SafeGetInt("CustomizationType", 0));
            characterId = bookData.GetEnumString("CustomizationCharacter", templateData.SafeGetInt("CustomizationCharacter", 1));

            // The "NONE" entry becomes an empty id, as in the other customization nodes.
            if (characterId == "NONE")
            {
                characterId = string.Empty;
            }
        }
    }
}
