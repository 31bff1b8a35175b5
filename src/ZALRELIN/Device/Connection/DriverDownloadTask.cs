using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// Fetches the driver of a USB phone. From Local it is the archive in the drivers folder named
    /// after the phone's vendor and product ids ("12d1_1038.zip"), unzipped by DriverUnZipTask;
    /// DriverInfo then has the unzipped folder and one install step, its first INF.
    /// </summary>
    internal class DriverDownloadTask : AsyncTask
    {
        private readonly USBDeviceConnection connection;
        private readonly PreferredDriverLocation location;
        private DriverUnZipTask unZipTask;

        public DriverDownloadTask(USBDeviceConnection connection, DeviceConnectPrepareStatus prepareStatus, PreferredDriverLocation location, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.connection = connection;
            this.location = location;
        }

        public USBDriverInfo DriverInfo { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            IDeviceNodeInfo node = connection.DeviceInfo.DeviceNode;
            string name = string.Format("{0:x4}_{1:x4}", node.VID, node.PID);
            string zipFile = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, name + ".zip");
            if (location != PreferredDriverLocation.Local || !File.Exists(zipFile))
            {
                ErrorText = "No local driver " + zipFile;
                return false;
            }

            DriverSetupStep[] steps = new DriverSetupStep[1];
            DriverInfo = new USBDriverInfo(0, node.VID, node.PID, name, zipFile, DriverLocation.Local, OSUtils.OSVersion.Major, (int)OSUtils.OSBits, steps);
            unZipTask = new DriverUnZipTask(DriverInfo, zipFile, null, null);
            if (!ExecuteTask(unZipTask, 0.9))
                return false;

            string[] infs = Directory.GetFiles(DriverInfo.DriverPath, "*.inf", SearchOption.AllDirectories);
            if (infs.Length == 0)
            {
                ErrorText = "No INF in " + zipFile;
                return false;
            }
            steps[0] = new DriverSetupStep(0, 0, Path.GetRelativePath(DriverInfo.DriverPath, infs[0]), string.Empty, false) { IsLastStep = true };
            return true;
        }

        /// <summary>
        /// Deletes the unzipped driver; true when there is none.
        /// </summary>
        public bool DeleteLocal(IAsyncTaskExecution task)
        {
            return unZipTask == null || unZipTask.DeleteLocal(task);
        }
    }
}
