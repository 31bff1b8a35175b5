using System;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Connection;

namespace ZALRELIN.Device.DriverManager
{
    /// <summary>
    /// Installs a downloaded cloud driver package: unzips it beside itself and installs its first
    /// INF, for the phone's bus node (a bus driver) or else for its expected interface.
    /// </summary>
    class CloudDriverInstallTask : AsyncTask
    {
        private readonly IUSBDeviceBaseInfo deviceInfo;
        private readonly string driverFilePath;
        private readonly IntPtr wndOwner;
        private readonly bool isBusDriver;

        public CloudDriverInstallTask(IUSBDeviceBaseInfo deviceInfo, string driverFilePath, IntPtr wndOwner, bool isBusDriver)
        {
            this.deviceInfo = deviceInfo;
            this.driverFilePath = driverFilePath;
            this.wndOwner = wndOwner;
            this.isBusDriver = isBusDriver;
        }

        protected override bool OnWork(object workUserState)
        {
            string folder = Path.Combine(Path.GetDirectoryName(driverFilePath), Path.GetFileNameWithoutExtension(driverFilePath));
            if (!FileUtils.SafeDeleteDirectory(folder, true, 1) || !ExecuteTask(ZipHelper.UnZipFileTask(driverFilePath, folder, string.Empty), 0.3))
                return false;
            string[] infs = Directory.GetFiles(folder, "*.inf", SearchOption.AllDirectories);
            if (infs.Length == 0)
            {
                ErrorText = "No INF in " + driverFilePath;
                return false;
            }

            IDeviceNodeInfo node = isBusDriver ? deviceInfo.DeviceNode : deviceInfo.FindExpectInterface() ?? deviceInfo.DeviceNode;
            string fileName = Path.GetFileName(infs[0]);
            DriverSetupStep step = new DriverSetupStep(0, 0, fileName, string.Empty, false, false, false, isBusDriver);
            USBDriverInfo driverInfo = new USBDriverInfo(0, node.VID, node.PID, fileName, infs[0], DriverLocation.Local, 0, 0, new DriverSetupStep[] { step });
            return ExecuteTask(new DriverInstallerTask(driverInfo, step, wndOwner, node.Id, deviceInfo.OSPlatform), 0.7);
        }
    }
}
