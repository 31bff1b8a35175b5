/*
 * Downloads the device's Photos.sqlite and its -wal and -shm files into a per-device cache folder,
 * then exposes the local path and a CameraDB over it. Only OnWork sets the local path, so it must
 * run before DBPath or CameraDB is read.
 */
using System;

using ZALRELIN.Common.Data;
using ZALRELIN.Configuration;
using ZALRELIN.Common;
using ZALRELIN.Tasks;

namespace ZALRELIN.Device.IOS.Protocols
{
    class CameraDBLoadTask : AsyncTask
    {
        const string DB_DIR = "/PhotoData/";
        const string DB_FILENAME = "Photos.sqlite";
        const string WAL_FILENAME = "Photos.sqlite-wal";
        const string SHM_FILENAME = "Photos.sqlite-shm";

        const string deviceDBPath = DB_DIR + DB_FILENAME;
        const string deviceWalPath = DB_DIR + WAL_FILENAME;
        const string deviceShmPath = DB_DIR + SHM_FILENAME;

        AMDevice device;

        string localDBPath;

        public CameraDBLoadTask(AMDevice device, bool forceReload, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.device = device;
            this.forceReload = forceReload;
        }

        bool forceReload;

        protected override bool OnWork(object workUserState)
        {
            var folder = System.IO.PathUtils.Combine(BaseConfig.Instance.WorkingDirectory.iOSCachePath, device.UDID, "Photo");
            localDBPath = System.IO.PathUtils.Combine(folder, DB_FILENAME);
            string localWalPath = System.IO.Path.Combine(folder, WAL_FILENAME);
            string localShmPath = System.IO.Path.Combine(folder, SHM_FILENAME);

            var localExists = System.IO.File.Exists(localDBPath);

            // A cached copy is reused unless forceReload is set; localDBPath was already set
            // above, so DBPath still works.
            if (!forceReload && localExists)
            {
                return true;
            }

            Loger.WriteLine("Begin Download CameraDB", LogLevel.Info);

            const int MAX_SVC_STEP = 3;
            this.StepCount = MAX_SVC_STEP;
            var svc = device.FileService;
            var resLock = device.GetResLock(AMDeviceResKey.Camera);
            // The device's camera resource lock is held across all three downloads, so code
            // locking the same object waits until the set completes.
            lock (resLock)
            {
                if (device.IsArrived && this.ExecuteTask(svc.GetFileTask(deviceDBPath, localDBPath)))
                {
                    this.IncStep();

                    if (!this.IsCancelled)
                    {
                        // Continues when the companion is absent on the device or was downloaded;
                        // only a failed download of an existing file stops the chain.
                        if (!(svc.FileExists(deviceWalPath) && !this.ExecuteTask(svc.GetFileTask(deviceWalPath, localWalPath))))
                        {
                            this.IncStep();

                            if (!this.IsCancelled)
                            {
                                if (!(svc.FileExists(deviceShmPath) && !this.ExecuteTask(svc.GetFileTask(deviceShmPath, localShmPath))))
                                {
                                    this.IncStep();
                                    Loger.WriteLine("End Download CameraDB", LogLevel.Info);
                                    return true;
                                }
                            }
                        }
                    }
                }
            }

            // Failure and cancellation fall through to here. The result is whether a local
            // database exists, which may be one from an earlier run. ErrorText is set only when
            // none exists, the task wasn't cancelled and the file service had started.
            localExists = System.IO.File.Exists(localDBPath);
            if (!localExists && !this.IsCancelled&&svc.Started)
            {
                this.ErrorText = "Load CameraDB Error";
            }
            return localExists;
        }

        public string DBPath
        {
            get
            {
                return this.localDBPath;
            }
        }

        /// <summary>
        /// Builds a new CameraDB on each read; iOS major versions below 5 throw
        /// NotSupportedException.
        /// </summary>
        public CameraDB CameraDB
        {
            get
            {
                var ver = device.Info.ProductVersion;
                int major = ver.Major;
                if (major >= 5)
                {
                    return new CameraDB(ver, localDBPath);
                }
                else
                {
                    throw new NotSupportedException(string.Format("Not support Load IOS{0} Photo", major));
                }
            }
        }
    }
}
