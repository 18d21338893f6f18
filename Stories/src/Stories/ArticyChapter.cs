/*
 * Holds chapter metadata read from the "Chapter" template: number, type, variant and player
 * character id.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyChapter : ArticyFlowObject
    {
        public int chapterNumber;
        public ChapterType chapterType;
        public string variant = string.Empty;
        public string playerCharacterId = string.Empty;

        public ArticyChapter(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);
			
			IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("Chapter");
            // -1 is passed as the default here, as distinct from any real chapter number.
            chapterNumber = templateData.SafeGetInt("chapterNumber", -1);
			// The raw integer is resolved through the book's "ChapterType" enum table to the
			// ChapterType value with the same name.
			chapterType = bookData.GetEnumValue<ChapterType>("ChapterType", templateData.SafeGetInt("ChapterType", 0));
			
			variant = templateData.SafeGetString("Variant", string.Empty);
            playerCharacterId = templateData.SafeGetString("PlayerCharacter", string.Empty);
        }
    }
}
