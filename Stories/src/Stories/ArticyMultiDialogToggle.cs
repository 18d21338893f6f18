/*
 * Toggle node for multiple dialogs whose only own data is the "effectOn" flag of the
 * "EffectToggle" template, with false passed as its default.
 */
using System.Collections;
using GarraVel;

namespace Stories
{
    public class ArticyMultiDialogToggle : ArticyFlowObject
    {
        public bool effectOn;

        public ArticyMultiDialogToggle(IDictionary data, ArticyBookData bookData) : base(data, bookData)
        {
        }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);

            var csData = DataUtils.TryGetDictionaryElement<IDictionary>(properties, "EffectToggle");

            effectOn = DataUtils.SafeGetBoolean(csData, "effectOn", false);
        }
    }
}
