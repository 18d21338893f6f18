namespace GarraVel
{
    /// <summary>
    /// An object that writes its messages to a logger it is given.
    /// </summary>
    public interface IUseLogger
    {
        void SetLogger(UnityEngine.ILogger value);
    }
}
