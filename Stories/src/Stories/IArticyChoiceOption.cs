namespace Stories
{
    /// <summary>
    /// A flow node shown as one choice on the dialog before it.
    /// </summary>
    public interface IArticyChoiceOption
    {
        ArticyChoiceOptionType type { get; }
        string GetEventTriggerName();
        string GetEventTriggerCategory();
        string GetPremiumPurchaseName();
        bool IsTimeDefaultChoice();
        int GetContextualCurrency();
    }
}
