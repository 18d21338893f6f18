namespace Stories
{
    /// <summary>
    /// Boolean and Integer match the exported variable "Type" names; UNSET is any other type.
    /// </summary>
    public enum ArticyVariableType { UNSET, Boolean, Integer }
}
