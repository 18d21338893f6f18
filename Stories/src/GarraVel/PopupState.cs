namespace GarraVel
{
    /// <summary>
    /// Life cycle of a popup: queued, moving in, shown, moving out, and closed when it leaves the
    /// manager.
    /// </summary>
    public enum PopupState
    {
        Closed,
        Queued,
        Showing,
        Showed,
        Hideing,
    }
}
