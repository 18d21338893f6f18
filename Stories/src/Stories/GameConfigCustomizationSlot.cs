namespace Stories
{
    /// <summary>
    /// The customization slot being edited. NONE is 0.
    /// </summary>
    public enum GameConfigCustomizationSlot { NONE, NAME, HEAD, HAIR, CLOTHES }
}
