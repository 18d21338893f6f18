namespace GarraVel
{
    /// <summary>
    /// A UI element with an alpha, found on game objects by the fade actions.
    /// </summary>
    public interface IWidget
    {
        float alpha { get; set; }

        /// <summary> Asks the element to redraw after a change. </summary>
        void MarkAsChanged();
    }
}
