using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// Events of a phone that its watchers are not to act on while a connection handles them
    /// itself (a replug it asked for, a driver install).
    /// </summary>
    [Flags]
    public enum PreventingEvents
    {
        None = 0,
        Plugged = 0x01,
        Losted = 0x02,
        Status = 0x04,
        Respond = 0x08,
        ConnectException = 0x10,
        ConnectionException = 0x20,
        All = Plugged | Losted | Status | Respond | ConnectException | ConnectionException,
    }
}
