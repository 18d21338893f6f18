// Stand-in for the DOTween tween engine (DG.Tweening): the enums and the callback delegate the game uses.
namespace DG.Tweening
{
    /// <summary>Easing curve of a tween (the curves the game picks).</summary>
    public enum Ease
    {
        Linear = 1,
        InOutSine = 4,
    }

    /// <summary>How a path tween joins its points.</summary>
    public enum PathType
    {
        Linear,
        CatmullRom,
    }

    /// <summary>Orientation mode of a path tween (orientation is not driven here).</summary>
    public enum PathMode
    {
        Ignore,
        Full3D,
    }

    /// <summary>How a rotation tween reaches its end value.</summary>
    public enum RotateMode
    {
        Fast,
        WorldAxisAdd,
        LocalAxisAdd,
    }

    public delegate void TweenCallback();
}
