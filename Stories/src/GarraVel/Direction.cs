namespace GarraVel
{
    /// <summary>
    /// The eight grid directions clockwise from Up (0..7); None is outside that range.
    /// </summary>
    public enum Direction
    {
        None = -1,
        Up = 0,
        UpRight,
        Right,
        DownRight,
        Down,
        DownLeft,
        Left,
        UpLeft,
    }
}
