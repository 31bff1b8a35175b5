using System;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// Installs a driver for a USB phone: each of its setup steps that is needed, in turn, for the
    /// phone's node.
    /// </summary>
    internal class DriverInstallTask : AsyncTask
    {
        private readonly USBDeviceConnection connection;
        private readonly USBDriverInfo driverInfo;
        private readonly IntPtr wndOwner;

        public DriverInstallTask(USBDeviceConnection connection, USBDriverInfo driverInfo, IntPtr wndOwner, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.connection = connection;
            this.driverInfo = driverInfo;
            this.wndOwner = wndOwner;
        }

        protected override bool OnWork(object workUserState)
        {
            DriverSetupStep[] steps = driverInfo.SetupSteps;
            foreach (DriverSetupStep step in steps)
            {
                if (step.NotNeed)
                    continue;
                if (!ExecuteTask(new DriverInstallerTask(driverInfo, step, wndOwner, connection.DeviceInfo.Id, connection.DeviceInfo.OSPlatform), 1.0 / steps.Length))
                    return false;
            }
            return true;
        }

        /// <summary>
        /// Waits up to milliseconds for the task to end and gives its error code.
        /// </summary>
        public int WaitResultErrorCode(int milliseconds)
        {
            WaitDone(milliseconds);
            return ErrorCode;
        }
    }
}
