namespace GarraVel
{
    /// <summary>
    /// Lower values are shown first.
    /// </summary>
    public enum PopupPriority
    {
        High,
        Normal,
    }
}
