namespace GarraVel
{
    /// <summary>
    /// Platform families that RuntimePlatform values are grouped into.
    /// </summary>
    public enum GeneralPlatform
    {
        Unknown,
        Android,
        iOS,
        Standalone,
        WebGL,
        Playstation,
        Xbox,
        Tizen,
        Nintendo,
        Other,
    }
}
