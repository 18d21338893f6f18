/*
 * Toggle node for a messenger effect. The speaker id comes from the node properties and the on/off
 * state from the "effectOn" flag of the "EffectToggle" template, read in that order by the base
 * constructor.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyMessangerToggle : ArticyFlowObject
    {
        public bool isMessangerOn;
        public string speakerId;


        public ArticyMessangerToggle(IDictionary data, ArticyBookData bookData) : base(data, bookData)
        {
        }

        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseProperties(properties, bookData);
            speakerId = DataUtils.SafeGetString(properties, "Speaker", string.Empty);
        }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);

            var csData = DataUtils.TryGetDictionaryElement<IDictionary>(properties, "EffectToggle");

            // Passes false as the default for the flag.
            isMessangerOn = DataUtils.SafeGetBoolean(csData, "effectOn", false);
        }
    }
}
