/*
 * Parses a dialogue choice option on top of ArticySimpleDialog. The menu text comes from the plain
 * properties, and the "DialogueOption" template supplies the preview localization key, premium
 * purchase name, timer default flag, event trigger and contextual currency amount. The fields are
 * exposed through IArticyChoiceOption, whose type is fixed to DIALOG.
 */
using System.Collections;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class ArticyDialogOption : ArticySimpleDialog, IArticyChoiceOption
    {
        public string optionText;
        public string optionLocKey;

        public string eventTriggerName;
        public string eventTriggerCategory;
        public bool timeDefaultChoice;
        public int contextualCurrencyValue;
        public string premiumPurchaseName = string.Empty;

        /// <summary>
        /// Constant DIALOG tag, so callers can tell this option from the item option without a type
        /// check.
        /// </summary>
        public ArticyChoiceOptionType type {
            get { return ArticyChoiceOptionType.DIALOG; }
        }

        public ArticyDialogOption(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }

        protected override void ParseProperties(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseProperties(properties, bookData);
            optionText = properties.SafeGetString("MenuText", string.Empty);
        }

        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
			base.ParseTemplates(properties, bookData);
            IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("DialogueOption");

            // With no template the error is logged and parsing stops, so the template fields keep
            // their defaults: null strings, false, 0, and an empty premiumPurchaseName from its
            // initializer.
            if (templateData == null)
            {
                Debug.LogError("DialogueOption missing for " + type + " (" + technicalName + ")");
                return;
            }

            optionLocKey = templateData.SafeGetString("PreviewLocalization");
            premiumPurchaseName = templateData.SafeGetString("PremiumPurchaseName");
            // Marks this option as the one taken by default, per the IsTimeDefaultChoice accessor.
            timeDefaultChoice = templateData.SafeGetBoolean("TimeDefaultChoice");
            eventTriggerName = templateData.SafeGetString("TriggerName", string.Empty);
            eventTriggerCategory = templateData.SafeGetString("TriggerCategory", string.Empty);
            contextualCurrencyValue = templateData.SafeGetInt("ContextualCurrency", 0);
        }

        /// <summary>
        /// Accessors below return the parsed template values unchanged.
        /// </summary>
        public string GetEventTriggerName()
        {
            return eventTriggerName;
        }

        public string GetEventTriggerCategory()
        {
            return eventTriggerCategory;
        }

        public string GetPremiumPurchaseName()
        {
            return premiumPurchaseName;
        }

        public bool IsTimeDefaultChoice()
        {
            return timeDefaultChoice;
        }

        public int GetContextualCurrency()
        {
            return contextualCurrencyValue;
        }
    }
}
