using System;

namespace GarraVel.Debugging
{
    /// <summary>
    /// One bit per Unity log type, to choose which logs are written to file.
    /// </summary>
    [Flags]
    public enum LogMask
    {
        Error = 1 << 0,
        Assert = 1 << 1,
        Warning = 1 << 2,
        Log = 1 << 3,
        Exception = 1 << 4,
    }
}
