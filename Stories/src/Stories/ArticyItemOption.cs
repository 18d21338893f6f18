/*
 * Parses a choice option that offers an item, on top of ArticySimpleDialog. The "ItemChooseOption"
 * template supplies the trigger name and category, contextual currency, premium purchase name and
 * the item from the "Closeup_Item" table. It implements IArticyChoiceOption with type ITEM, and it
 * never reports itself as the timer default choice.
 */
using System.Collections;
using GarraVel;
using UnityEngine;

namespace Stories
{
    public class ArticyItemOption : ArticySimpleDialog, IArticyChoiceOption
    {
        public string eventTriggerName;
        public string eventTriggerCategory;
        public string item;
        public int contextualCurrencyValue;
        public string premiumPurchaseName = string.Empty;

        public ArticyChoiceOptionType type {
            get { return ArticyChoiceOptionType.ITEM; }
        }

        public ArticyItemOption(IDictionary data, ArticyBookData bookData) : base(data, bookData) { }
		
        protected override void ParseTemplates(IDictionary properties, ArticyBookData bookData)
        {
            base.ParseTemplates(properties, bookData);

            IDictionary templateData = properties.TryGetDictionaryElement<IDictionary>("ItemChooseOption");
            
            // Without the template the error is logged and parsing stops, leaving item, triggers
            // and currency at their defaults and premiumPurchaseName empty.
            if (templateData == null)
            {
                Debug.LogError("DialogueOption missing for " + type + " (" + technicalName + ")");
                return;
            }

            eventTriggerName = templateData.SafeGetString("TriggerName", string.Empty);
            eventTriggerCategory = templateData.SafeGetString("TriggerCategory", string.Empty);
            contextualCurrencyValue = templateData.SafeGetInt("ContextualCurrency", 0);
            premiumPurchaseName = templateData.SafeGetString("PremiumPurchaseName");
            // The item name is kept as GetEnumString returns it, with 1 passed as the default
            // index.
            item = bookData.GetEnumString("Closeup_Item", templateData.SafeGetInt("Closeup_Item", 1));
        }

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

        /// <summary>
        /// Item options have no timer default flag in their data, so this is constant false.
        /// </summary>
        public bool IsTimeDefaultChoice()
        {
            return false;
        }

        public int GetContextualCurrency()
        {
            return contextualCurrencyValue;
        }
    }
}
