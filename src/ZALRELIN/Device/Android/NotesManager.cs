using System;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's notes. The app on the phone serves none, so they cannot be read or written
    /// here: what needs them throws NotSupportedException.
    /// </summary>
    class NotesManager : INotesManager
    {
        public NotesManager(AndroidDevice device)
        {
        }

        public INoteFolderList Folders
        {
            get { throw new NotSupportedException(); }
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

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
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
