using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// One adb command line (e.g. "shell rm -rf /data/local/tmp/*", "reboot") for a phone, run
    /// against the adb server of the settings; what adb printed is the task's Output.
    /// </summary>
    internal class ADBCmdRequestTask : ADBProcessTask
    {
        public ADBCmdRequestTask(string deviceSn, string cmd, SyncCompletedHandler completed, Object userState)
            : base(deviceSn, AdbHelper.Arguments(cmd), AdbHelper.AdbPath, completed, userState)
        {
        }
    }
}
