using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The apps installed on the phone, read over adb from its package manager. A save uninstalls
    /// the removed ones; an app is added by its Put, which installs it.
    /// </summary>
    class AppItemList : DataItemList<AppItem, IDeviceAppItem>, IAppItemList
    {
        private const string Prefix = "package:";

        public AppItemList(AndroidDevice device)
        {
            Device = device;
            SyncState = SyncState.Initial;
        }

        public AndroidDevice Device { get; private set; }

        public SyncState SyncState { get; internal set; }

        internal string Sn
        {
            get { return Device.Connection.DeviceInfo.PSN; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.LoadAndSave; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.LoadAndSave; }
        }

        /// <summary>
        /// Reads each package with its APK (pm list packages -f), which of them are the system's
        /// (-s), each one's version (dumpsys package) and its APK's size. A phone that lists no
        /// package was not read.
        /// </summary>
        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            SyncState = SyncState.Loading;
            return AsyncTask.NewTask("Load", delegate(AsyncTask task)
            {
                string all, system;
                if (!AdbHelper.Execute(task, "shell pm list packages -f", Sn, out all) || !all.Contains(Prefix)
                    || !AdbHelper.Execute(task, "shell pm list packages -s", Sn, out system))
                {
                    SyncState = SyncState.Error;
                    return false;
                }
                char[] lineEnds = { '\r', '\n' };
                string[] systemApps = system.Split(lineEnds, StringSplitOptions.RemoveEmptyEntries);
                List<AppItem> apps = new List<AppItem>();
                foreach (string line in all.Split(lineEnds, StringSplitOptions.RemoveEmptyEntries))
                {
                    int split = line.LastIndexOf('=');
                    if (!line.StartsWith(Prefix) || split < 0)
                        continue;
                    AppItem.AppRecord record = new AppItem.AppRecord();
                    record.id = apps.Count + 1;
                    record.Path = line.Substring(Prefix.Length, split - Prefix.Length);
                    record.Title = record.packageName = line.Substring(split + 1);
                    record.isSystem = Array.IndexOf(systemApps, Prefix + record.packageName) >= 0;
                    ADBGetPackageVersionTask version = new ADBGetPackageVersionTask(Sn, record.packageName, null, null);
                    task.ExecuteTask(version);
                    record.version = version.VersionName;
                    record.versionCode = version.VersionCode;
                    record.Size = Device.FileManager.FileSize(record.Path);
                    apps.Add(new AppItem(this, record));
                }
                lock (SyncRoot)
                {
                    ListClear();
                    foreach (AppItem app in apps)
                    {
                        ListAdd(app);
                        app.AcceptChanges();
                    }
                    IncVersion();
                }
                SyncState = SyncState.Loaded;
                return true;
            }, completed, userState).Start(ExpectTaskState.Running);
        }

        public IDeviceAppItem Add(string fileName)
        {
            AppItem app = new AppItem(this, fileName);
            Add(app);
            return app;
        }

        /// <summary>
        /// A package's name is not read from its file here.
        /// </summary>
        public bool IsInstalled(IFileProvider source)
        {
            throw new NotSupportedException();
        }

        public IDeviceAppItem Find(string packageName)
        {
            lock (SyncRoot)
            {
                foreach (AppItem app in this)
                {
                    if (app.PackageName == packageName)
                        return app;
                }
            }
            return null;
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return Save(completed, null, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
        {
            MultiAsyncTask save = new MultiAsyncTask(allCompleted, userState);
            foreach (AppItem app in GetChanges())
            {
                if (app.ItemState == DataItemState.Deleted)
                    save.Add(app.GetUninstallTask(itemCompleted, userState));
            }
            save.Start();
            return save;
        }
    }
}
