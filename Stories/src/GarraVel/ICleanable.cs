namespace GarraVel
{
    /// <summary>
    /// An object that releases what it holds when cleaned up.
    /// </summary>
    public interface ICleanable
    {
        void Cleanup();
    }
}
