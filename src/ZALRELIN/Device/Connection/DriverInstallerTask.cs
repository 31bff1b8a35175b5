using System;
using System.Diagnostics;
using System.IO;
using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// Runs one setup step of a driver. An INF step goes to the driver installer beside the program
    /// (DriverInstaller.exe "inf" "hardware ids"), an MSI to msiexec, any other step runs its file
    /// with its arguments. Exit code 0 is success; ErrorCode is the exit code.
    /// </summary>
    internal class DriverInstallerTask : AsyncTask
    {
        private readonly USBDriverInfo driverInfo;
        private readonly DriverSetupStep step;
        private readonly IntPtr wndOwner;
        private readonly string hardwareIds;

        public DriverInstallerTask(USBDriverInfo driverInfo, DriverSetupStep step, IntPtr wndOwner, string hardwareIds, MobilePlatformID platform)
            : base(null, null)
        {
            this.driverInfo = driverInfo;
            this.step = step;
            this.wndOwner = wndOwner;
            this.hardwareIds = hardwareIds;
        }

        protected override bool OnWork(object workUserState)
        {
            string file = Path.Combine(driverInfo.DriverPath, step.DriverFileName);
            ProcessStartInfo startInfo;
            if (step.IsInfDriver)
                startInfo = new ProcessStartInfo(Path.Combine(BaseConfig.AppPath, "DriverInstaller.exe"), string.Format("\"{0}\" \"{1}\"", file, hardwareIds));
            else if (string.Equals(Path.GetExtension(file), ".msi", StringComparison.OrdinalIgnoreCase))
                startInfo = new ProcessStartInfo("msiexec", string.Format("/i \"{0}\" {1}", file, step.DriverArgs));
            else
                startInfo = new ProcessStartInfo(file, step.DriverArgs ?? string.Empty);
            startInfo.UseShellExecute = false;
            startInfo.CreateNoWindow = true;
            startInfo.ErrorDialogParentHandle = wndOwner;

            AsyncProcessTask process = new AsyncProcessTask(startInfo, null, null);
            if (!ExecuteTask(process))
                return false;
            ErrorCode = process.ExitCode;
            if (process.ExitCode != 0)
            {
                ErrorText = string.Format("Installing {0} failed with code {1}", file, process.ExitCode);
                return false;
            }
            return true;
        }
    }
}
