namespace GarraVel
{
    /// <summary>
    /// A UI panel drawn in depth order; popups shift the depth of their panels when shown.
    /// </summary>
    public interface IPanel
    {
        int depth { get; set; }
    }
}
