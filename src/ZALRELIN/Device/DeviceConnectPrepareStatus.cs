using System;

namespace ZALRELIN.Device
{
    /// <summary>
    /// What a connection finds ready before it connects. Normal is a working node with its driver;
    /// Connected says the phone answers on its link, so no wait for it is needed.
    /// </summary>
    [Flags]
    public enum DeviceConnectPrepareStatus
    {
        None = 0,
        DeviceNodeOk = 0x01,
        DriverNotError = 0x02,
        DeviceDriverOk = 0x04,
        DeviceInterfaceOk = 0x08,
        Connected = 0x10,
        /// <summary>
        /// A Qualcomm diagnostics interface on a working node: the phone shows it while its adb
        /// is offline.
        /// </summary>
        QcDiagMask = 0x20 | DeviceNodeOk,
        Normal = DeviceNodeOk | DriverNotError | DeviceDriverOk,
        Ready = Normal | DeviceInterfaceOk | Connected,
        Finish = Ready,
    }
}
