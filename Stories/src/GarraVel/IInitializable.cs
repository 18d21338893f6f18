namespace GarraVel
{
    /// <summary>
    /// A registered game component that is initialized once at start-up.
    /// </summary>
    public interface IInitializable
    {
        void Initialize();
    }
}
