namespace GarraVel
{
    /// <summary>
    /// An element with a weight, for picking elements at random by their probabilities.
    /// </summary>
    public interface IProbabilityGetter
    {
        float GetProbability();
    }
}
