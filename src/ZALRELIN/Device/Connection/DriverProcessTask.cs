/*
 * Installs and verifies a USB device driver by running nested tasks. DriverProcessTask tries a
 * local package first: a download task, then an install task registered with a shared static
 * scheduler. It switches to ProcessCloudDriver when that fails, when the driver flags are
 * incomplete, or when no expected interface is found, then rechecks the connection and may
 * complete its parent task with failure. ProcessCloudDriver asks the drivers host for a package
 * URL, downloads and unpacks it, and installs it with device events suppressed; on Android it may
 * add an ADB driver from a bundled or downloaded archive. DriverUnZipTask extracts a package into
 * a numbered folder, trying two configured passwords.
 */
using System;
using System.Linq;
using System.Text;
using System.Diagnostics;
using System.Net;
using ZALRELIN.Device.Interop;
using ZALRELIN.Common;
using ZALRELIN.Tasks;
using System.IO;
using ZALRELIN.Configuration;


namespace ZALRELIN.Device.Connection
{
    using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;

    /// <summary>
    /// 前置条件已经完成了。
    /// 责任包括安装驱动、驱动验证、连接验证。
    /// 先尝试本地驱动，本地驱动安装失败或驱动验证不通过时改用云端驱动。
    /// </summary>
    internal class DriverProcessTask : AsyncTask
    {
        /// <summary>
        /// Flags from connection.ConnectPrepareCheck(). DriverIsOk and CheckAndFire overwrite them,
        /// so ProcessLocalDriver still passes the constructor's value to its download task.
        /// </summary>
        DeviceConnectPrepareStatus prepareStatus;
        USBDeviceConnection connection;
        IntPtr wndOwner;
        /// <summary>
        /// CheckAndFire calls FireCompleted on this task, and only ever with false.
        /// </summary>
        AsyncTask parentTask;
        /// <summary>
        /// Static, so the local install tasks of every DriverProcessTask instance are added to this
        /// one scheduler.
        /// </summary>
        private static readonly IAsyncTaskScheduler InstallScheduler
            = new SingleAsyncTaskScheduler();
        /// <summary>
        /// Values above 1 make OnWork report success at once without installing anything or
        /// changing the install state.
        /// </summary>
        int showDebugTimes;

        public DriverProcessTask(AsyncTask parentTask, USBDeviceConnection connection, DeviceConnectPrepareStatus prepareStatus, int showDebugTimes, IntPtr wndOwner, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.parentTask = parentTask;
            this.connection = connection;
            this.prepareStatus = prepareStatus;
            this.wndOwner = wndOwner;
            this.showDebugTimes = showDebugTimes;
        }

        void ReportDriverInstallResult()
        {
        }

        /// <summary>
        /// Runs after both install attempts. It refreshes the flags, may wait for Windows to finish
        /// installing, hands the result to the connection, and fails the parent in two mismatched
        /// flag cases.
        /// </summary>
        protected void CheckAndFire(bool drvierInstallOk)
        {
            prepareStatus = connection.ConnectPrepareCheck();
            if (CanContinue)
            {
                // If any of the three driver flags is missing, it waits up to 60000 ms for pending
                // install events on the device, then reads the flags again.
                if ((prepareStatus & (DeviceConnectPrepareStatus.DriverNotError | DeviceConnectPrepareStatus.DeviceDriverOk | DeviceConnectPrepareStatus.DeviceNodeOk)) !=
                    (DeviceConnectPrepareStatus.DriverNotError | DeviceConnectPrepareStatus.DeviceDriverOk | DeviceConnectPrepareStatus.DeviceNodeOk))
                {
                    WaitForPendingInstallEvents(60000);
                    prepareStatus = connection.ConnectPrepareCheck();
                }

                if (CanContinue)
                {
                    // Also runs when the flags are still incomplete after the wait;
                    // drvierInstallOk tells the connection whether this task's own install
                    // succeeded.
                    connection.DriverInitialize(this, drvierInstallOk);
                }
            }

            // When all three driver flags are set but the interface flag is missing, the parent
            // fails.
            if ((prepareStatus & (DeviceConnectPrepareStatus.DriverNotError | DeviceConnectPrepareStatus.DeviceDriverOk | DeviceConnectPrepareStatus.DeviceNodeOk)) ==
                (DeviceConnectPrepareStatus.DriverNotError | DeviceConnectPrepareStatus.DeviceDriverOk | DeviceConnectPrepareStatus.DeviceNodeOk))
            {
                if ((prepareStatus & DeviceConnectPrepareStatus.DeviceInterfaceOk) != DeviceConnectPrepareStatus.DeviceInterfaceOk)
                {
                    parentTask.FireCompleted(false);
                    Common.Loger.WriteLine("Driver Process Task Done! No DeviceInterfaceOk ", LogLevel.Info);
                }
            }
            else if ((prepareStatus & DeviceConnectPrepareStatus.DeviceInterfaceOk) == DeviceConnectPrepareStatus.DeviceInterfaceOk &&
                connection.Status != DeviceConnectionStatus.Connected && connection.Status != DeviceConnectionStatus.Connecting)
            {
                parentTask.FireCompleted(false);
                Common.Loger.WriteLine("Driver Process Task Done! DeviceInterfaceOk ", LogLevel.Info);
            }

            Common.Loger.WriteLine("Driver Process Task Done!", LogLevel.Info);
        }

        /// <summary>
        /// Order matters: local install, cloud fallback, CheckAndFire, and only then the install
        /// state. That state comes from the last install result, not from the flag check.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            if (IsCancelled)
                return false;
            if (showDebugTimes > 1)
            {
                return true;
            }
            connection.DeviceInfo.DriverInstallState = DeviceDriverInstallState.Installing;
            bool drvierInstallOk = false;
            drvierInstallOk = ProcessLocalDriver();
            IDeviceNodeInfo di = connection.DeviceInfo.FindExpectInterface();
            // Short-circuit: DriverIsOk, which refreshes prepareStatus, is evaluated only when the
            // local install reported success; di was looked up before that.
            if (!drvierInstallOk || !DriverIsOk() || di == null)
            {
                drvierInstallOk = ProcessCloudDriver();
            }

            CheckAndFire(drvierInstallOk);

            if (drvierInstallOk)
                connection.DeviceInfo.DriverInstallState = DeviceDriverInstallState.Ok;
            else
                connection.DeviceInfo.DriverInstallState = DeviceDriverInstallState.Error;

            return drvierInstallOk;
        }

        /// <summary>
        /// Returns false on download failure, cancellation or install failure. The downloaded files
        /// are deleted after a download failure and after a successful install.
        /// </summary>
        bool ProcessLocalDriver()
        {
            DriverDownloadTask driverDownloadTask
                = new DriverDownloadTask(connection, prepareStatus,
                    PreferredDriverLocation.Local, null, null);
            if (!ExecuteTask(driverDownloadTask, String.Empty, TaskStep.Init, 0.4))
            {
                driverDownloadTask.DeleteLocal(this);
                return false;
            }

            if (IsCancelled)
                return false;

            DriverInstallTask installTask = new DriverInstallTask(connection, driverDownloadTask.DriverInfo, wndOwner, null, null);
            // The install task is added to the shared scheduler before ExecuteTask runs it.
            InstallScheduler.Add(installTask);
            if (!ExecuteTask(installTask, "InstallDriver", TaskStep.InstallDriver, driverDownloadTask.DriverInfo.Name, 0.4))
            {
                // Passes 0 to WaitResultErrorCode on the failed install task before reporting
                // failure.
                installTask.WaitResultErrorCode(0);
                return false;
            }


            driverDownloadTask.DeleteLocal(this);
            return true;
        }

        bool ProcessCloudDriver()
        {
            ProcessCloudDriver processCloudDriver = new ProcessCloudDriver(connection, wndOwner, null, null);
            // Builds a fresh ProcessCloudDriver each time; it finds its driver path from the
            // device itself rather than from any local package.
            return ExecuteTask(processCloudDriver, "InstallCloudDriver", TaskStep.CheckDevice, 0.4);
        }

        bool DriverIsOk()
        {
            // Stores the fresh status in the field as a side effect, so later readers see it.
            prepareStatus = connection.ConnectPrepareCheck();
            return (prepareStatus & (DeviceConnectPrepareStatus.DriverNotError
                    | DeviceConnectPrepareStatus.DeviceDriverOk
                    | DeviceConnectPrepareStatus.DeviceNodeOk)) ==
                    (DeviceConnectPrepareStatus.DriverNotError
                    | DeviceConnectPrepareStatus.DeviceDriverOk
                    | DeviceConnectPrepareStatus.DeviceNodeOk);
        }

        /// <summary>
        /// Loops until msec has elapsed, the task is cancelled, or the helper reports no pending
        /// install events for the device id; each check passes 200 with that id.
        /// </summary>
        void WaitForPendingInstallEvents(int msec)
        {
            int stick = Environment.TickCount;
            // The int subtraction keeps the elapsed time correct even when Environment.TickCount
            // wraps to negative.
            while (Environment.TickCount - stick < msec)
            {
                if (IsCancelled)
                    break;

                bool isPending = DeviceHelper.IsPendingInstallEvents(connection.DeviceInfo.Id, 200);
                if (!isPending)
                    break;
            }
        }

        protected void Log(string line)
        {
        }
    }

    /// <summary>
    /// driver 
    /// </summary>
    internal class DriverUnZipTask : AsyncTask
    {
        /// <summary>
        /// Seeded once per process. Each unzip seeds a new Random with the previous id, so all
        /// instances draw from one chain of ids.
        /// </summary>
        static int lastId = new Random(Environment.TickCount).Next();
        static readonly object syncId = new object();
        USBDriverInfo driverInfo;
        string unzipFolder;
        string driverFilePath;

        public DriverUnZipTask(
            USBDriverInfo driverInfo, string driverFilePath,
            SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.driverInfo = driverInfo;
            this.driverFilePath = driverFilePath;
        }

        protected override bool OnWork(object workUserState)
        {
            return UnZipDriver(driverInfo);
        }

        bool UnZipDriver(USBDriverInfo driverInfo)
        {
            string driversPath = BaseConfig.Instance.Drivers.DriversPath;
            string driverPath = Path.Combine(driversPath, driverInfo.SVID);
            int id;

            // The lock stops two tasks from reading the same lastId and producing the same folder
            // name.
            lock (syncId)
            {
                id = new Random(lastId).Next();
                lastId = id;
            }

            // Example: DriverFileName "pkg.zip" with id 12345 gives DriversPath\SVID\pkg12345.
            unzipFolder = Path.Combine(driverPath, Path.GetFileNameWithoutExtension(driverInfo.DriverFileName) + id);

            try
            {
                // The default key is tried first and the general key second. A ZipException from
                // either attempt leads to one more try with the general key.
                if (DoUnZip(BaseConfig.Instance.System.DefaultEncryptKey))
                    return true;

                if (DoUnZip(BaseConfig.Instance.System.GeneralEncryptKey))
                    return true;
            }
            catch (WUL.Zip.ZipException)
            {
                if (DoUnZip(BaseConfig.Instance.System.GeneralEncryptKey))
                    return true;
            }

            return false;
        }

        bool DoUnZip(string password)
        {
            // The folder is cleared before every attempt so a partial extraction from an earlier
            // password cannot mix with this one.
            if (Directory.Exists(unzipFolder))
                Directory.Delete(unzipFolder, true);
            IAsyncTask unZipFileTask = ZipHelper.UnZipFileTask(driverFilePath, unzipFolder, password);
            bool result = ExecuteTask(unZipFileTask, "Decompress", TaskStep.Unzip, 1d);
            // driverInfo.DriverPath is set only on success, so callers read it as the extracted
            // folder.
            if (result)
                driverInfo.DriverPath = unzipFolder;
            return result;
        }

        /// <summary>
        /// Tries the deletion up to three times and sleeps 3000 ms after each failure. It uses the
        /// caller's task Sleep when one is given, otherwise ThreadSleep.
        /// </summary>
        public bool DeleteLocal(IAsyncTaskExecution task)
        {
            for (int i = 0; i < 3; i++)
            {
                if (FileUtils.SafeDeleteDirectory(unzipFolder, true, 1))
                    return true;

                if (task != null)
                    task.Sleep(3000);
                else
                    ThreadSleep(3000);
            }

            return false;
        }
    }

    /// <summary>
    /// Cloud path: it finds an install package for the device, installs it, confirms the expected
    /// interface appears, and on Android ensures the interface node is in Ok status, installing an
    /// ADB driver if not.
    /// </summary>
    class ProcessCloudDriver : AsyncTask
    {
        static readonly string CloudRootFolder = "CloudDriverFolder";
        /// <summary>
        /// Built on each read, so a change to DriversHost in the configuration affects later
        /// requests.
        /// </summary>
        static string DriverDownloadHost => "http://" + BaseConfig.Instance.Servers.DriversHost + "/api/find_driver";
        IUSBDeviceConnection connection;

        IntPtr wndOwner;
        string driverFilePath;

        /// <summary>
        /// Subfolder under DriversPath that holds the bundled ADB driver once it is extracted.
        /// </summary>
        string adbDriverDir = "commAdb";

        public ProcessCloudDriver(IUSBDeviceConnection connection, IntPtr wndOwner, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.connection = connection;
            this.wndOwner = wndOwner;
        }

        /// <summary>
        /// Download and install happen only when the expected interface is absent; after an
        /// install, a still-missing interface fails the task.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            IDeviceNodeInfo ndi = connection.DeviceInfo.FindExpectInterface();
            if (ndi == null)
            {
                if (!DownloadCloudDriver())
                    return false;

                if (!InstallCloudDriver())
                    return false;

                if ((ndi = connection.DeviceInfo.FindExpectInterface()) == null)
                {
                    return false;
                }
            }

            ndi = connection.DeviceInfo.FindExpectInterface();

            // Non-Android devices succeed here, as do Android devices whose node is already Ok;
            // otherwise the result depends on InstallAdbDriver.
            return connection.DeviceInfo.OSPlatform != MobilePlatformID.Android ||
                ndi.Status == DeviceNodeStatus.Ok || InstallAdbDriver();
        }

        /// <summary>
        /// Tries the bundled ADB inf first; only if that yields no inf or its install fails is
        /// adb.zip downloaded and installed on the interface node id.
        /// </summary>
        bool InstallAdbDriver()
        {
            bool installSucceed = false;
            IDeviceNodeInfo mi = connection.DeviceInfo.FindExpectInterface();
            if (mi == null)
            {
                return false;
            }

            string commAdbInf = GetCommAdbDriver();

            if (commAdbInf != null)
            {
                installSucceed = InstallDriver(commAdbInf, mi.Id);
            }

            if (!installSucceed)
            {
                if (!downloadAdbDriver())
                {
                    return false;
                }
                installSucceed = InstallDriver(driverFilePath, mi.Id);
            }

            return installSucceed;
        }

        /// <summary>
        /// Returns the path of androidwinusb.inf in the commAdb folder. If that file is absent, it
        /// extracts the configured general Android archive with the default key and checks again;
        /// otherwise it returns null.
        /// </summary>
        string GetCommAdbDriver()
        {
            string adbDriverName = BaseConfig.Instance.Drivers.GeneralAndroidUSBDriverFileName;
            string adbDriverZipFile = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, adbDriverName);

            string adbDriverZipSumFile = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, adbDriverDir);
            string adbDriverZipInf = Path.Combine(adbDriverZipSumFile, "androidwinusb.inf");

            if (File.Exists(adbDriverZipInf))
            {
                return adbDriverZipInf;
            }

            AsyncTask unZipFileTask = ZipHelper.UnZipFileTask(adbDriverZipFile, adbDriverZipSumFile,
                BaseConfig.Instance.System.DefaultEncryptKey);
            bool result = ExecuteTask(unZipFileTask, "cloudDecompressLocalAdb", TaskStep.Unzip, 1d);
            if (!result)
                return null;
            if (File.Exists(adbDriverZipInf))
            {
                return adbDriverZipInf;
            }


            return null;

        }

        /// <summary>
        /// The server reply is used as the download URL. A null reply, or any reply containing
        /// "error", fails without downloading.
        /// </summary>
        bool DownloadCloudDriver()
        {
            string driverPath = GetDriverDownloadAddress();

            if (driverPath == null)
                return false;

            if (driverPath.Contains("error"))
                return false;

            // Downloads land in DriversPath\CloudDriverFolder and overwrite any file with the same
            // name.
            string downloadFolder = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, CloudRootFolder);
            Tasks.Download.DownloadFileTask df
                = new Tasks.Download.DownloadFileTask(downloadFolder, string.Empty,
                    driverPath, string.Empty,
                    Tasks.Download.DownloadFileExistBehavior.Overwrite);
            bool result = ExecuteTask(df, "DownloadDriver", TaskStep.DownloadDriver, 0.8);

            if (IsCancelled)
                return false;

            if (!result)
                return false;

            string downloadFilePath = Path.Combine(downloadFolder, df.DestFileName);
            // The extension is lowercased, so ".ZIP" and ".zip" both take the unzip branch.
            string fileExtension = Path.GetExtension(downloadFilePath).ToLower();

            // Archives are searched for an .inf file, .msi and .exe files are used directly as the
            // driver path, and any other type fails.
            if (fileExtension == ".zip")
                return unZipFile(downloadFilePath);
            else if (fileExtension == ".msi" || fileExtension == ".exe")
            {
                driverFilePath = downloadFilePath;
                return true;
            }
            return false;
        }

        bool downloadAdbDriver()
        {
            // Fixed path on the same drivers host; the result goes through unZipFile, so it must
            // be a zip holding an .inf.
            string downloadUrl = "http://" + BaseConfig.Instance.Servers.DriversHost + "/drivers/adb.zip";
            string downloadFolder = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, CloudRootFolder);
            Tasks.Download.DownloadFileTask df
                = new Tasks.Download.DownloadFileTask(downloadFolder, string.Empty,
                    downloadUrl, string.Empty,
                    Tasks.Download.DownloadFileExistBehavior.Overwrite);
            bool result = ExecuteTask(df, "DownloadAdbDriver", TaskStep.DownloadDriver, 0.8);

            if (!result)
                return false;

            string downloadFilePath = Path.Combine(downloadFolder, df.DestFileName);
            return unZipFile(downloadFilePath);
        }

        /// <summary>
        /// Example: ...\CloudDriverFolder\pkg.zip extracts into ...\CloudDriverFolder\pkg, which is
        /// deleted first, with an empty password.
        /// </summary>
        bool unZipFile(string downloadFilePath)
        {
            string unzipDstFolder = Path.GetFileNameWithoutExtension(downloadFilePath);
            unzipDstFolder = Path.Combine(Path.GetDirectoryName(downloadFilePath), unzipDstFolder);
            bool result = false;
            if (Directory.Exists(unzipDstFolder))
                Directory.Delete(unzipDstFolder, true);
            AsyncTask unZipFileTask = ZipHelper.UnZipFileTask(downloadFilePath, unzipDstFolder, "");
            if (result = ExecuteTask(unZipFileTask, "Decompress", TaskStep.Unzip, 1d))
            {
                if (IsCancelled)
                    return false;

                string inf = String.Empty;
                // The whole tree is searched, and the first .inf found (extension compared
                // ignoring case) becomes driverFilePath.
                foreach (string f in Directory.GetFiles(unzipDstFolder, "*", SearchOption.AllDirectories))
                {
                    if (string.Compare(Path.GetExtension(f), ".inf", true) == 0)
                    {
                        inf = f;
                        result = true;
                        break;
                    }
                    result = false;
                }

                driverFilePath = inf;
            }
            return result;
        }

        bool InstallCloudDriver()
        {

            // Uses driverFilePath as set by DownloadCloudDriver and passes the device id as the id
            // string.
            return InstallDriver(driverFilePath, connection.DeviceInfo.Id);

        }

        /// <summary>
        /// Wraps one file into a single-step local USBDriverInfo using the device node's VID and
        /// PID, then runs DriverInstallerTask with that info.
        /// </summary>
        bool InstallDriver(string driverPath, string ids)
        {
            string fileName = Path.GetFileName(driverPath);
            DriverSetupStep si = new DriverSetupStep(0, 0, fileName, "", false);
            USBDriverInfo di = new USBDriverInfo(0, connection.DeviceInfo.DeviceNode.VID, connection.DeviceInfo.DeviceNode.PID,
                fileName, driverPath, DriverLocation.Local, 0, 0, new DriverSetupStep[] { si });

            // Events stay suppressed for the whole install, and the finally block ends the
            // suppression even when the installer throws.
            connection.BeginPreventEvents(PreventingEvents.All);
            try
            {
                bool installSucceedCloud = ExecuteTask(new DriverInstallerTask(di, si, wndOwner, ids, connection.DeviceInfo.OSPlatform), 0.1);
                return installSucceedCloud;
            }
            finally
            {
                connection.EndPreventEvents(true);
            }
        }


        /// <summary>
        /// Posts the device identity to the find_driver endpoint and returns the raw body of a 200
        /// response; other statuses and any exception give null.
        /// </summary>
        string GetDriverDownloadAddress()
        {
            try
            {
                string result = null;
                HttpWebRequest requestInfo = (HttpWebRequest)WebRequest.Create(DriverDownloadHost);
                requestInfo.Method = "POST";
                requestInfo.ContentType = @"application/x-www-form-urlencoded";
                // Mapping as coded: X32 sends 16, X64 sends 32, IA64 sends 64, and anything else
                // sends 0.
                int osBit = OSUtils.OSBits == OSBits.X32 ? 16 : OSUtils.OSBits == OSBits.X64 ? 32 : OSUtils.OSBits == OSBits.IA64 ? 64 : 0;
                // VID and PID are sent as four lowercase hex digits, so 0x0ABC becomes "0abc".
                string postData = string.Format("&vid={0}&pid={1}&osBit={2}",
                    connection.DeviceInfo.DeviceNode.VID.ToString("x4"),
                    connection.DeviceInfo.DeviceNode.PID.ToString("x4"),
                    osBit.ToString());

                using (StreamWriter requestStream = new StreamWriter(requestInfo.GetRequestStream(), Encoding.UTF8))
                {
                    requestStream.Write(postData);
                    requestStream.Flush();
                }

                using (HttpWebResponse res = (HttpWebResponse)requestInfo.GetResponse())
                {
                    if (res.StatusCode == HttpStatusCode.OK)
                    {
                        // The body is read as UTF-8 and returned untrimmed, so callers get any
                        // surrounding whitespace as well.
                        using (StreamReader reader
                            = new StreamReader(res.GetResponseStream(), Encoding.UTF8))
                            result = reader.ReadToEnd();
                    }
                }

                return result;
            }
            catch (Exception ex)
            {
                Loger.WriteLine("GetDriverDownloadAddress Exception: ", ex);
                return null;
            }
        }
    }
}
