using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The apps of the phone, read, installed and uninstalled over adb. Apps come as APKs.
    /// </summary>
    class AppManager : IAppManager, IMobilePrepareSaveSync
    {
        private static readonly string[] supportFileExtensions = { "apk" };

        private readonly AndroidDevice device;
        private readonly AppItemList applications;

        public AppManager(AndroidDevice device)
        {
            this.device = device;
            applications = new AppItemList(device);
        }

        public IAppItemList Applications
        {
            get { return applications; }
        }

        /// <summary>
        /// Over adb an APK from anywhere installs.
        /// </summary>
        public bool IsAllowUnMarketInstall
        {
            get { return device.Connection.IsSupportADB; }
        }

        public string[] SupportFileExtensions
        {
            get { return supportFileExtensions; }
        }

        /// <summary>
        /// Apps are not converted.
        /// </summary>
        public IEncodeParams EncodeParams
        {
            get { return null; }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Insert | MediaCapacitability.Delete; }
        }

        /// <summary>
        /// A save only adds apps: none is cleared.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            return null;
        }

        /// <summary>
        /// Whatever the purpose, the installed apps are loaded (once), so that an app already there
        /// is found.
        /// </summary>
        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return applications.Load(SyncLoadKind.Normal, completed, userState);
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        internal void Reset()
        {
            applications.ListClear();
            applications.SyncState = SyncState.Initial;
        }

        internal void MarkDirty()
        {
            applications.SyncState = SyncState.Dirty;
        }
    }
}
