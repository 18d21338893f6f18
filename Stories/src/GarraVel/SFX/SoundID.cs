namespace GarraVel.SFX
{
    /// <summary>
    /// The framework's own sound ids: NONE means "no sound". Games add their own id enums. Sound
    /// ids are stored as "GarraVel.SFX.SoundID/NONE", so this type's full name must not change.
    /// </summary>
    public enum SoundID
    {
        NONE,
    }
}
