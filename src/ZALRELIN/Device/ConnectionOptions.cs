using System;

namespace ZALRELIN.Device
{
    [Flags]
    public enum ConnectionOptions
    {
        None = 0,
        /// <summary>
        /// Bring the program to the front when the phone asks the user for something.
        /// </summary>
        Activate = 0x01,
        /// <summary>
        /// Only wait for the phone to be ready: no driver install, and a failed wait fails the
        /// connect.
        /// </summary>
        OnlyWaitReady = 0x02,
    }
}
