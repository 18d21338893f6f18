/*
 * Reads a node that switches an effect on or off for a speaker; the speaker comes from the plain
 * properties and the switch from the "EffectToggle" template.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyChirrupToggle : ArticyFlowObject
    {
        public bool isChirrupOn;
        public string speakerId;

        public ArticyChirrupToggle(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
			base.ParseProperties(properties, bookData);
            speakerId = properties.SafeGetString("Speaker", string.Empty);
        }
		
		protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);
			
			IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("EffectToggle");
			// The "effectOn" flag of the shared "EffectToggle" template becomes this node's on/off
			// state, with false passed as the default.
			isChirrupOn = templateData.SafeGetBoolean("effectOn", false);
        }
    }
}
