/*
 * Holds one step of a driver install: which driver it belongs to, its step number, the file and
 * arguments to run, and flags for reboot, skipping, preinstall and bus drivers. Most values are
 * fixed at construction. IsLastStep and DriverArgs can change only inside the assembly, while
 * NotNeed and ForceInstall have public setters.
 */
using System;

namespace ZALRELIN.Device.Connection
{
    public class DriverSetupStep
    {
        /// <summary>
        /// The short form leaves notneed, preinstall and isbusdriver false.
        /// </summary>
        public DriverSetupStep(int driverId, int step, string driverFileName, string driverArgs, bool needReboot) : this(driverId, step, driverFileName, driverArgs, needReboot, false, false, false)
        {
        }

        public DriverSetupStep(int driverId, int step, string driverFileName, string driverArgs, bool needReboot, bool notneed, bool preinstall, bool isbusdriver)
        {
            this.driverId = driverId;
            this.step = step;
            this.driverFileName = driverFileName;
            this.driverArgs = driverArgs;
            this.needReboot = needReboot;
            this.notneed = notneed;
            this.preinstall = preinstall;
            this.isbusdriver = isbusdriver;
            // The step counts as an INF driver when the file extension, without its dot and
            // ignoring case, is "inf". For example, "usb.INF" gives true and "setup.exe" gives
            // false. driverFileName must not be null, because GetExtension then returns null and
            // TrimStart throws.
            this.isInfDriver = string.Equals(System.IO.Path.GetExtension(driverFileName).TrimStart('.'), "inf", StringComparison.OrdinalIgnoreCase);
            // ForceInstall starts true for every step, and callers can clear it through the public
            // setter.
            this.forceInstall = true;
        }

        public int DriverId
        {
            get { return driverId; }
        }

        public int Step
        {
            get { return step; }
        }

        public bool IsLastStep
        {
            get { return isLastStep; }
            // IsLastStep is not a constructor argument, so it stays false until assembly code sets
            // it.
            internal set { isLastStep = value; }
        }

        public string DriverFileName
        {
            get { return driverFileName; }
        }

        public string DriverArgs
        {
            get { return driverArgs; }
            internal set { driverArgs = value; }
        }

        public bool NeedReboot
        {
            get { return needReboot; }
        }

        public bool NotNeed
        {
            get { return notneed; }
            set { notneed = value; }
        }

        public bool Preinstall
        {
            get { return preinstall; }
        }

        public bool ForceInstall
        {
            get { return forceInstall; }
            set { forceInstall = value; }
        }

        public bool IsBusDriver
        {
            get { return isbusdriver; }
        }

        public bool IsInfDriver
        {
            get { return isInfDriver; }
        }

        int driverId;
        string driverFileName;
        string driverArgs;
        bool needReboot;
        bool notneed;
        bool preinstall;
        bool isbusdriver;
        int step;        
        bool isLastStep;
        bool forceInstall;
        bool isInfDriver;
    } 
}
