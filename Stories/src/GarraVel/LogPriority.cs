using System;

namespace GarraVel
{
    /// <summary>
    /// Severity of a GameLog entry; one bit each, so masks of several can be built.
    /// </summary>
    [Flags]
    public enum LogPriority
    {
        None = 0,
        Verbose = 1 << 0,
        Debug = 1 << 1,
        Info = 1 << 2,
        Warning = 1 << 3,
        Error = 1 << 4,
        Exception = 1 << 5,
        Assert = 1 << 6,
        All = Verbose | Debug | Info | Warning | Error | Exception | Assert,
    }
}
