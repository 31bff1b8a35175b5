using System;

namespace ZALRELIN.Common
{
    /// <summary>
    /// Kinds of log entries. A message may carry several (Trace | Detail); it is written when any of
    /// them is in the configured set.
    /// </summary>
    [Flags]
    public enum LogLevel
    {
        None = 0,
        Error = 0x1,
        Warning = 0x2,
        WarnHint = 0x4,
        Info = 0x8,
        Trace = 0x10,
        Debug = 0x20,
        Detail = 0x40,
        Core = 0x80,
        Devices = 0x100,
        Privacy = 0x200,
        All = 0x3FF,
    }
}
