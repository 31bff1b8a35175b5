/*
 * Owns the device's bookmark list and prepares it for a save. PrepareSave either reports success
 * at once, loads the list when it is not yet Loaded, or calls ClearAll. ClearAll empties only the
 * local list and sends no request of its own.
 */
namespace ZALRELIN.Device.Android
{
    using System;
    using ZALRELIN.Device;

    internal class BookmarkManager : IBrowserMarkManager, IMobileResManager, IMobilePrepareSaveSync
    {
        private AndroidDevice device;
        private BookmarkList bookmarks;


        public BookmarkManager(AndroidDevice device)
        {
            this.device = device;
            this.bookmarks = new BookmarkList(this);
        }

        /// <summary>
        /// Only changes the list's state. The list version is not bumped here.
        /// </summary>
        internal void MarkDirty()
        {
            this.bookmarks.SyncState = SyncState.Dirty;
        }

        public AndroidDevice Device
        {
            get { return this.device; }
        }

        #region Implementation of IBrowserMarkManager

        public BookmarkList Bookmarks
        {
            get
            {
                return this.bookmarks;
            }
        }

        #endregion
		
        #region Implementation of IBrowserMarkManager

        IBookmarkList IBrowserMarkManager.Bookmarks
        {
            get { return this.Bookmarks; }
        }

        #endregion

        public IAsyncTask ClearAll(SyncCompletedHandler callback, object userState)
        {
            this.bookmarks.SyncState = SyncState.Loading;
            // The + operator makes OnClear run before callback, so the caller's handler sees the
            // list already emptied and Loaded. With a null callback only OnClear runs.
            return new DummyAsyncTask(true, this.OnClear + callback, userState);
        }

        void OnClear(Object sender, SyncCompletedEventArgs e)
        {
            // The version bump goes through the DataItemListInternal cast rather than a member of
            // BookmarkList.
            bookmarks.ListClear();
            ((DataItemListInternal)this.bookmarks).IncVersion();
            this.bookmarks.SyncState = SyncState.Loaded;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.Clear:
                    return new DummyAsyncTask(true, completed, userState);
                case PurposeOfPrepareSave.Save:
                    // An already loaded list is not reloaded. Any other state, including Dirty or
                    // Error, triggers a full load whose completion goes to completed.
                    if (this.bookmarks.SyncState == SyncState.Loaded)
                        return new DummyAsyncTask(true, completed, userState);
                    ZALRELIN.Common.Loger.WriteLine("Android bookmarks loading", ZALRELIN.Common.LogLevel.Trace | ZALRELIN.Common.LogLevel.Detail);
                    return this.bookmarks.Load(completed, userState);
                case PurposeOfPrepareSave.SelectEntireDevice:
                    return ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            // Returns null for every purpose.
            return null;
        }
    }
}
