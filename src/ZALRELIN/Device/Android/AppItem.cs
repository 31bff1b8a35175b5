using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Serialization;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// An app on the phone as its package manager lists it; its file is its APK, read over adb. A
    /// new one, added by file name, is installed from a package by Put; a removed one is
    /// uninstalled when its list is saved. Its sizes in use (data, cache, memory) are not read.
    /// </summary>
    class AppItem : FileMedia<AppItem.AppRecord>, IDeviceAppItem
    {
        private readonly AppItemList owner;

        public AppItem(AppItemList owner, AppRecord record)
            : base(record)
        {
            this.owner = owner;
        }

        public AppItem(AppItemList owner, string fileName)
            : base(fileName)
        {
            this.owner = owner;
        }

        public override FileManager FileManager
        {
            get { return owner.Device.FileManager; }
        }

        /// <summary>
        /// The app's place in the list as it was loaded, from 1; 0 for a new one.
        /// </summary>
        public int Id
        {
            get { return Record.id; }
        }

        public string PackageName
        {
            get { return Record.packageName; }
        }

        public string DisplayName
        {
            get { return Title; }
        }

        public string DataPath
        {
            get { return System.IO.UnixPath.Combine("/data/data", PackageName); }
        }

        public string Version
        {
            get { return Record.version; }
        }

        public int VersionCode
        {
            get { return Record.versionCode; }
        }

        public long CacheSize
        {
            get { return 0; }
        }

        public long DataSize
        {
            get { return 0; }
        }

        public long Memory
        {
            get { return 0; }
        }

        public bool IsSystem
        {
            get { return Record.isSystem; }
        }

        public bool IsBoot
        {
            get { return false; }
        }

        public AppAttributes AppAttributes
        {
            get { return IsSystem ? AppAttributes.IsSystem : AppAttributes.IsUser; }
        }

        public IDictionary<string, string> Permissions
        {
            get { return null; }
        }

        public event EventHandler WiFiInstallCompleted;

        public event EventHandler WiFiUnInstallCompleted;

        /// <summary>
        /// Installs the package over adb (ADBInstallTask: its space check, push, pm install and retry
        /// on the card); the media and options are adb's own. The list is read again on its next
        /// load, so the app is found by its package name.
        /// </summary>
        public IAsyncTask Put(IFileProvider sourceStream, AppInstallMedia appInstallMedia, AppInstallOptions options, SyncCompletedHandler completed, object userState)
        {
            Size = sourceStream.Length;
            owner.SyncState = SyncState.Dirty;
            AsyncTask task = new ADBInstallTask(owner.Sn, sourceStream, (AndroidAppInstallMedia)appInstallMedia, (AndroidAppInstallOptions)options, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Uninstalls the app (ADBShellUninstallTask); once it is gone the app leaves its list.
        /// completed gets the outcome with the app.
        /// </summary>
        internal AsyncTask GetUninstallTask(SyncItemCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("Uninstall " + PackageName, delegate(AsyncTask task)
            {
                ADBShellUninstallTask uninstall = new ADBShellUninstallTask(owner.Sn, PackageName, AndroidAppUninstallOptions.None, null, null);
                bool ok = task.ExecuteTask(uninstall);
                if (ok)
                    AcceptChanges();
                if (completed != null)
                    completed(this, new SyncItemCompletedEventArgs(userState, this, ok ? SyncResult.Success : SyncResult.Fail, uninstall.ErrorCode, uninstall.ErrorText, SyncItemAction.Remove));
                return ok;
            }, null, userState);
        }

        internal class AppRecord : FileMediaRecord
        {
            public int id;
            public string packageName;
            public string version;
            public int versionCode;
            public bool isSystem;
        }
    }
}
