namespace GarraVel
{
    /// <summary>
    /// A seedable source of random numbers; IRandomExtensions builds floats and ranges on Next.
    /// </summary>
    public interface IRandom
    {
        /// <summary> A non-negative random int. </summary>
        int Next();

        object GetSeed();

        void SetSeed(object value);
    }
}
