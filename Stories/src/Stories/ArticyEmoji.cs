/*
 * Reads an emoji node: the speaker from the plain properties, and the emoji name and auto-continue
 * value from the "Emoji" template.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyEmoji : ArticyFlowObject
    {
        public string speakerId;
        public string emojiId;
        public float autoContinue;

        public ArticyEmoji(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
			base.ParseProperties(properties, bookData);
            speakerId = properties.SafeGetString("Speaker", string.Empty);
        }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);
			
			IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("Emoji");
            // Index 0 is passed as the default and resolved through the book's "Emoji" table; an
            // index not in the table gives an empty string.
            emojiId = bookData.GetEnumString("Emoji", templateData.SafeGetInt("Emoji", 0));
			// 0.0f is passed as the default for autoContinue.
			autoContinue = templateData.SafeGetFloat("autoContinue", 0.0f);
        }
    }
}
