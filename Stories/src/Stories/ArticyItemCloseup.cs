/*
 * Parses an item close-up node: the fallback text and its localization key, whether characters are
 * hidden and restored around the close-up, and which item to show.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyItemCloseup : ArticyFlowObject
    {
        public string textFallback;
        public bool hideCharacters;
        public bool restoreCharacters;

        public string itemName;
        public string textLocKey;

        public ArticyItemCloseup(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseProperties(properties, bookData);
            
            textFallback = properties.SafeGetString("Text", string.Empty);
            // The key is the book name and technical name joined by "_", so book "B1" and node
            // "Node" give "B1_Node"; the raw Text is kept separately as the fallback.
            textLocKey = bookData.bookName + "_" + technicalName;
        }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);
			
			IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("Item_Closeup");
            // Both character flags are read with true passed as the default.
            hideCharacters = templateData.SafeGetBoolean("HideCharacters", true);
            restoreCharacters = templateData.SafeGetBoolean("ShowCharactersWhenClosed", true);
			
			// The item name comes from the "Closeup_Item" table, with 1 passed as the default
			// index; the "NONE" entry becomes an empty string below.
			itemName = bookData.GetEnumString("Closeup_Item", templateData.SafeGetInt("Item", 1));

            if (itemName == "NONE")
            {
                itemName = string.Empty;
            }
        }
    }
}
