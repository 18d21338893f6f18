namespace GarraVel
{
    /// <summary>
    /// An element whose weight can be rescaled, e.g. to normalize weights to a sum of 1.
    /// </summary>
    public interface IProbabilitySetter
    {
        void SetProbability(float value);
    }
}
