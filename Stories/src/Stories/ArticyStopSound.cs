/*
 * Node that stops a sound. Its name comes from the "Sound" entry of the "Stop_Sound" template,
 * resolved through the "Sounds" list, and "NONE" is turned into an empty string.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyStopSound : ArticyFlowObject
    {
        public string sound;

        public ArticyStopSound(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);

            var csData = DataUtils.TryGetDictionaryElement<IDictionary>(properties, "Stop_Sound");

            sound = bookData.GetEnumString("Sounds", DataUtils.SafeGetInt(csData, "Sound", 1));

            if (sound == "NONE")
                sound = string.Empty;
        }
    }
}
