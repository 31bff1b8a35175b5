using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The documents of the phone's apps. The app on the phone does not serve them, so they cannot
    /// be read here: what needs them throws NotSupportedException.
    /// </summary>
    class AppDocumentManager : IAppDocumentManager
    {
        public AppDocumentManager(AndroidDevice device)
        {
        }

        public IAppDocumentList Apps
        {
            get { throw new NotSupportedException(); }
        }

        public string[] SupportFileExtensions
        {
            get { return new string[0]; }
        }

        public IEncodeParams EncodeParams
        {
            get { return null; }
        }

        public MediaCapacitability Capacitabilities
        {
            get { return MediaCapacitability.Select; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.None; }
        }

        public SyncState SyncState
        {
            get { return SyncState.Initial; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.None; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Nothing is kept to mark.
        /// </summary>
        internal void MarkDirty()
        {
        }
    }
}
