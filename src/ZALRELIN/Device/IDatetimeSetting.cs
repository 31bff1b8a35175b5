/*
 * Device clock settings: display format, current time and use of network time, all read-write.
 */
using System;

namespace ZALRELIN.Device
{
    public interface IDatetimeSetting : IMobileReadSync
    {
        string Format { get; set; }

        DateTime Time { get; set; }

        bool UseNetworkTime { get; set; }
    }
}
