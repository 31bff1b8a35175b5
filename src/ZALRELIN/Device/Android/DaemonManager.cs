using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The app on the phone that answers the packet protocol (DaemonConfig.Current): whether it is
    /// installed and in which version, as the phone's package manager says over adb. Starting it is
    /// checking that it is there (it runs on the phone on its own); an APK of the settings brings
    /// it, or a newer one, when it lacks.
    /// </summary>
    internal class DaemonManager : IDaemonManager
    {
        private readonly AndroidDevice device;
        private SyncState syncState;
        private string version;
        private int versionCode;

        public DaemonManager(AndroidDevice device)
        {
            this.device = device;
        }

        /// <summary>
        /// Not raised: the app asks no elevation to root.
        /// </summary>
        public event EventHandler ElevationRootConfirm;

        public string PackageName
        {
            get { return DaemonConfig.Current.PackageName; }
        }

        public string Version
        {
            get { return version; }
        }

        public bool Exists
        {
            get { return versionCode > 0 || !string.IsNullOrEmpty(version); }
        }

        public bool HasRootPower
        {
            get { return false; }
        }

        /// <summary>
        /// Whether the file channels are bound in stream mode.
        /// </summary>
        internal bool SupportStreamMode
        {
            get { return device.SessionMgr.supportStreamMode; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.SyncWithTask; }
        }

        public SyncState SyncState
        {
            get { return syncState; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.Load; }
        }

        /// <summary>
        /// Reads the installed version; a phone without the app loads as not Exists.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return Run("Load daemon", delegate(AsyncTask task) { return Read(task, DaemonConfig.Current) != null; }, completed, userState);
        }

        /// <summary>
        /// Succeeds when the app is on the phone (brought by the settings' APK when it is not).
        /// </summary>
        public IAsyncTask Start(SyncCompletedHandler completed, object userState)
        {
            return Run("Start daemon", delegate(AsyncTask task) { return Update(task, DaemonConfig.Current, false) && Exists; }, completed, userState);
        }

        /// <summary>
        /// Ends the program's sessions with the app.
        /// </summary>
        public IAsyncTask Stop(SyncCompletedHandler completed, object userState)
        {
            device.CloseCommandSession();
            return new DummyAsyncTask(true, completed, userState);
        }

        public IAsyncTask Install(IFileProvider source, AppInstallOptions options, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new ADBInstallTask(device.Connection.DeviceInfo.PSN, source, AndroidAppInstallMedia.Auto,
                (options & AppInstallOptions.Overwrite) != 0 ? AndroidAppInstallOptions.ForceOverwrite : AndroidAppInstallOptions.Default, completed, userState);
            task.Start();
            return task;
        }

        public IAsyncTask UnInstall(AppUninstallOptions options, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new ADBShellUninstallTask(device.Connection.DeviceInfo.PSN, PackageName,
                (options & AppUninstallOptions.KeepData) != 0 ? AndroidAppUninstallOptions.KeepData : AndroidAppUninstallOptions.None, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Installs the settings' APK when the app lacks or is older than the settings' Version.
        /// </summary>
        public IAsyncTask CheckUpdateDaemon(SyncCompletedHandler completed, object userState)
        {
            return Run("Update daemon", delegate(AsyncTask task) { return Update(task, DaemonConfig.Current, true); }, completed, userState);
        }

        /// <summary>
        /// The same, in the background, for the app of phones reached over Wi-Fi (DaemonConfig.MGA).
        /// </summary>
        internal void StartUpdateMGADaemon()
        {
            Run("Update MGA daemon", delegate(AsyncTask task) { return Update(task, DaemonConfig.MGA, true); }, null, null);
        }

        /// <summary>
        /// The version of daemon's app on the phone; null when the phone could not be asked.
        /// </summary>
        private ADBGetPackageVersionTask Read(AsyncTask task, DaemonConfig daemon)
        {
            ADBGetPackageVersionTask read = new ADBGetPackageVersionTask(device.Connection.DeviceInfo.PSN, daemon.PackageName, null, null);
            bool ok = task.ExecuteTask(read);
            if (daemon == DaemonConfig.Current)
            {
                version = read.VersionName;
                versionCode = read.VersionCode;
                syncState = ok ? SyncState.Loaded : SyncState.Error;
            }
            return ok ? read : null;
        }

        private bool Update(AsyncTask task, DaemonConfig daemon, bool upgrade)
        {
            ADBGetPackageVersionTask read = Read(task, daemon);
            if (read == null)
                return false;
            Version installed, wanted;
            bool lacks = read.VersionCode == 0 && string.IsNullOrEmpty(read.VersionName);
            bool older = upgrade && System.Version.TryParse(read.VersionName, out installed) && System.Version.TryParse(daemon.Version, out wanted) && installed < wanted;
            if ((!lacks && !older) || string.IsNullOrEmpty(daemon.ApkPath))
                return true;
            AndroidAppInstallOptions options = lacks ? AndroidAppInstallOptions.Default : AndroidAppInstallOptions.ForceOverwrite;
            return task.ExecuteTask(new ADBInstallTask(device.Connection.DeviceInfo.PSN, new ApkFile(daemon.ApkPath), AndroidAppInstallMedia.Auto, options, null, null))
                && Read(task, daemon) != null;
        }

        private static IAsyncTask Run(string name, Func<AsyncTask, bool> work, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask(name, work, completed, userState).Start(ExpectTaskState.Running);
        }

        /// <summary>
        /// The APK of the settings, on this computer.
        /// </summary>
        private class ApkFile : IFileProvider
        {
            private readonly System.IO.FileInfo file;

            public ApkFile(string path)
            {
                file = new System.IO.FileInfo(path);
            }

            public bool Exists
            {
                get { return file.Exists; }
            }

            public long Length
            {
                get { return file.Length; }
            }

            public string GetFileName()
            {
                return file.Name;
            }

            public string GetFileExtension()
            {
                return file.Extension;
            }

            public System.IO.Stream OpenRead(System.IO.FileOptions options = System.IO.FileOptions.None)
            {
                return file.OpenRead();
            }

            public void Dispose()
            {
            }
        }
    }
}
