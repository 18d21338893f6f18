namespace GarraVel
{
    /// <summary>
    /// Represents a single stat type, like combat, crafting, sailing, ...
    /// 
    /// Objects of this class itself contains no data, all data for the stat is stored in a StatSet of the corresponding entity
    /// </summary>
    public abstract class StatObject
    {
    }
}
