using System.Collections;
using System.Collections.Generic;

using WUL.Localization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Moves the notes, each into the destination folder of its folder's name, which is made when
    /// the destination lacks it. Locked (encrypted) notes cannot be read and are left out. Each
    /// note is saved on its own when the destination saves notes one by one, else the notes are
    /// saved at the end.
    /// </summary>
    public class NotesTransferTask : ContentTransferTask
    {
        public NotesTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            ICollection transferItems, TransferOptions options,
            SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, transferItems, TransferContentType.Notes, options, completed, userState)
        {
            this.Name = ML.GetText("INF_BACKUP_NOTES", "Notes");
        }

        public NotesTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferOptions options, SyncCompletedHandler completed, object userState)
            : this(sourceDevice, destDevice, null, options, completed, userState) { }

        private ArrayList ReadableNotes()
        {
            ArrayList notes = new ArrayList();
            foreach (INoteFolder folder in sourceDevice.NotesManager.Folders)
            {
                foreach (INoteItem note in folder.Items)
                {
                    if (!note.Encryption)
                    {
                        notes.Add(note);
                    }
                }
            }
            return notes;
        }

        protected override void OnLoadContent(object sender, SyncCompletedEventArgs e)
        {
            this.contentCount = ReadableNotes().Count;
            if (this.contentCount > 0)
            {
                IMobileResDBSize mobileResDBSize = sourceDevice.NotesManager as IMobileResDBSize;
                if (mobileResDBSize != null)
                {
                    this.contentSize = mobileResDBSize.DBSize;
                }
            }
            base.OnLoadContent(sender, e);
        }

        protected override void OnPrepareSave(object sender, SyncCompletedEventArgs e)
        {
            int count = 0;
            foreach (INoteFolder folder in destDevice.NotesManager.Folders)
            {
                count += folder.Items.Count;
            }
            this.destExitCount = count;
            base.OnPrepareSave(sender, e);
        }

        protected override void InitTasks()
        {
            base.InitTasks();
            if (this.transferItems == null)
            {
                this.transferItems = ReadableNotes();
            }
            this.transferCount = transferItems.Count;
        }

        /// <summary>
        /// The destination folder named as the note's folder, made (and saved) when there is none.
        /// </summary>
        private INoteFolder GetDestFolder(INoteItem note, ref bool res)
        {
            INoteFolder sourceFolder = sourceDevice.NotesManager.Folders.Find(note.FolderId);
            string title = sourceFolder != null ? sourceFolder.Title : string.Empty;
            INoteFolder first = null;
            foreach (INoteFolder folder in destDevice.NotesManager.Folders)
            {
                if (TransferUtils.SameText(folder.Title, title))
                {
                    return folder;
                }
                if (first == null)
                {
                    first = folder;
                }
            }
            if (string.IsNullOrEmpty(title) && first != null)
            {
                return first;
            }
            INoteFolder destFolder = destDevice.NotesManager.Folders.Add(title);
            curTask = IMobleItemSyncHelper.Save(destFolder);
            if (curTask != null && !inTransaction)
            {
                res &= ExecuteTask(curTask, 0);
            }
            curTask = null;
            return destFolder;
        }

        protected override bool Transfer()
        {
            bool res = true;
            Step = ContentTransferStep.Start;

            INotesManager destManager = destDevice.NotesManager;
            bool singleSave = (destManager.Folders.SupportSyncMethods & MobileSyncMethods.SingleSave) == MobileSyncMethods.SingleSave;

            Transaction trans = BeginTransaction(destManager);
            try
            {
                Dictionary<string, INoteItem> skipDuplicateDict = new Dictionary<string, INoteItem>();
                if (SkipDuplicate)
                {
                    foreach (INoteFolder folder in destManager.Folders)
                    {
                        foreach (INoteItem it in folder.Items)
                        {
                            skipDuplicateDict[it.Title + "_" + it.Content] = it;
                        }
                    }
                }
                foreach (INoteItem item in transferItems)
                {
                    if (IsCancelled || !destDevice.Connection.IsOnline || !sourceDevice.Connection.IsOnline)
                    {
                        return false;
                    }
                    if (skipDuplicateDict.ContainsKey(item.Title + "_" + item.Content))
                    {
                        this.duplicatedCount++;
                        OnSaveItemCompleted(item, new SyncItemCompletedEventArgs(null, item, SyncResult.Success, 0, string.Empty, SyncItemAction.None));
                        continue;
                    }

                    INoteItem note = GetDestFolder(item, ref res).Items.Add(item.Title, item.Content);
                    IMobileAssignable assignable = note as IMobileAssignable;
                    if (assignable != null)
                    {
                        assignable.Assign(item);
                    }
                    else
                    {
                        note.Summary = item.Summary;
                        note.Snippet = item.Snippet;
                        note.Author = item.Author;
                    }

                    if (singleSave)
                    {
                        curTask = note.Save(OnSaveItemCompleted, null);
                        if (curTask != null && !inTransaction)
                        {
                            res &= ExecuteTask(curTask, 0);
                        }
                        curTask = null;
                    }
                    else
                    {
                        // Saved with the notes below: the item counts as done now.
                        OnSaveItemCompleted(note, new SyncItemCompletedEventArgs(null, note, SyncResult.Success, 0, string.Empty, SyncItemAction.Add));
                    }
                }

                if (!singleSave && !IsCancelled && !inTransaction && CanBatchSave(destManager))
                {
                    curTask = IMobileSyncHelper.Save(destManager);
                    if (curTask != null)
                    {
                        res &= ExecuteTask(curTask, 0);
                        curTask = null;
                    }
                }
            }
            finally
            {
                res &= Commit(trans, 0);
                if (!res)
                {
                    destManager.Folders.RejectChanges();
                }
            }
            return res;
        }

        public override IMobileResManager SourceContentManager
        {
            get { return sourceDevice.NotesManager; }
        }

        public override IMobileResManager DestContentManager
        {
            get { return destDevice.NotesManager; }
        }
    }
}
