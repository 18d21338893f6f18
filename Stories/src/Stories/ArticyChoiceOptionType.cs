namespace Stories
{
    /// <summary>
    /// UNKNWON is 0: the traverser starts from it until the first option tells the kind of choice.
    /// </summary>
    public enum ArticyChoiceOptionType { UNKNWON, DIALOG, ITEM }
}
