/*
 * Reads an effect toggle for framed characters: the on/off flag and whether it applies to the left
 * character, the right one or both.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyFramedCharactersToggle : ArticyFlowObject
    {
        public bool effectOn;
        public bool affectLeftCharacter;
        public bool affectRightCharacter;

        public ArticyFramedCharactersToggle(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }
		
		protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);
			
			// Uses the same "EffectToggle" template as the chirrup toggle but also reads the left
			// and right side flags.
			IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("EffectToggle");
            // Each flag is read with false passed as the default.
            effectOn = templateData.SafeGetBoolean("effectOn", false);
			affectLeftCharacter = templateData.SafeGetBoolean("LeftCharacter", false);
			affectRightCharacter = templateData.SafeGetBoolean("RightCharacter", false);
        }
    }
}
