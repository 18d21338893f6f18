namespace GarraVel
{
    /// <summary>
    /// An object JSON.Encode writes as the value Serialize returns.
    /// </summary>
    public interface ISerializable
    {
        object Serialize();
    }
}
