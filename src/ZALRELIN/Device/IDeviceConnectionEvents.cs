using System;

namespace ZALRELIN.Device
{
    public interface IDeviceConnectionEvents
    {
        /// <summary>
        /// The phone is back after it had gone.
        /// </summary>
        event EventHandler Plugged;

        event EventHandler<ConnectionStepChangedEventArgs> ConnectStepChanged;
    }
}
