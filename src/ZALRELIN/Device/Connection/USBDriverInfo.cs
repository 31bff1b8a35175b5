/*
 * Describes a USB driver package matched by vendor and product id, with its source location,
 * target OS version and bitness, and the ordered setup steps to run. For a local driver, the
 * folder holding the driver file is derived from the URL at construction and can be deleted with
 * retries. A remote driver leaves that path null until the setter assigns it.
 */
using Microsoft.Win32;
using System.IO;

namespace ZALRELIN.Device.Connection
{
    public class USBDriverInfo
    {
        public USBDriverInfo(int driverId, int vid, int pid, string name, string driverUrl, DriverLocation location, int osversion, int osbit, DriverSetupStep[] steps)
        {
            this.driverId = driverId;
            this.vid = vid;
            this.pid = pid;
            this.name = name;
            this.driverUrl = driverUrl;
            this.location = location;
            this.osversion = osversion;
            this.osbit = osbit;
            this.setupSteps = steps;
            // Only a local driver gets a folder, because driverUrl is then a file path; for
            // example, C:\d\x\a.inf gives C:\d\x.
            if(location == DriverLocation.Local)
                this.driverPath = Path.GetDirectoryName(driverUrl);
        }

        /// <summary>
        /// 删除本地驱动目录
        /// </summary>
        public bool DeleteLocal(IAsyncTaskExecution task)
        {
            // Makes up to three delete attempts and pauses 3 seconds after each failure. The pause
            // uses the task's own Sleep when a task is given and a plain thread sleep otherwise.
            // Returns false after the third failure, about 9 seconds in all.
            for(int i = 0; i < 3; i++)
            {
                if(ZALRELIN.Common.FileUtils.SafeDeleteDirectory(driverPath, true, 1))
                    return true;
                if(task != null)
                    task.Sleep(3000);
                else
                    AsyncTask.ThreadSleep(3000);
            }
            return false;
        }

        public int DriverId
        {
            get { return driverId; }
        }

        public int VID
        {
            get { return vid; }
        }

        public string SVID
        {
            // Lower-case hex padded to four digits; for example, vid 0x18D1 gives "18d1".
            get { return vid.ToString("x4"); }
        }

        public int PID
        {
            get { return pid; }
        }

        public string SPID
        {
            get { return pid.ToString("x4"); }
        }

        public string DriverUrl
        {
            get { return driverUrl; }
        }

        public string DriverPath
        {
            get { return driverPath; }
            set { driverPath = value; }
        }

        public string DriverFileName
        {
            // Only the last path segment of the URL is kept, whether it is a file path or a web
            // address.
            get { return System.IO.Path.GetFileName(driverUrl); }
        }

        public string Name
        {
            get { return name; }
        }

        public DriverLocation Location
        {
            get { return location; }
        }

        public int OSVersion
        {
            get { return osversion; }
        }

        public int OSBit
        {
            get { return osbit; }
        }

        public DriverSetupStep[] SetupSteps
        {
            get { return setupSteps; }
        }

        int driverId;
        int vid;
        int pid;
        DriverLocation location;
        int osversion;
        int osbit;
        string driverUrl;
        string driverPath;
        string name;
        DriverSetupStep[] setupSteps;
    }
}
