namespace GarraVel
{
    /// <summary>
    /// Easing applied to an action by ActionEase.GetEase.
    /// </summary>
    public enum EaseEnum
    {
        Linear,
        BackInOut,
        BackOut,
        BounceIn,
        ElasticIn,
        ElasticInOut,
        ElasticOut,
        ExponentialIn,
        ExponentialOut,
        Sine01Concave,
        Sine01Convex,
        Sine10Concave,
        Sine10Convex,
        SineIn,
        SineInOut,
        SineInOutSqrt,
        SineOut,
    }
}
