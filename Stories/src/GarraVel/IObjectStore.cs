namespace GarraVel
{
    /// <summary>
    /// A store that can also keep objects as they are, without turning them into text.
    /// </summary>
    public interface IObjectStore
    {
        object GetObject(string key, object defaultValue);

        void SetObject(string key, object value);
    }
}
