using System;
using System.IO;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Builds download tasks for a note's attachments. The constructor ensures the target folder
    /// "websync/Notes" exists.
    /// </summary>
    class NoteAttachmentDownloads
    {
        string syncNotesPath = null;
        NoteItem noteItem;

        public NoteAttachmentDownloads(NoteItem noteItem)
        {
            this.noteItem = noteItem;
            CreateDownloadDirectory(noteItem);
        }

        void CreateDownloadDirectory(NoteItem noteItem)
        {
            // "websync" sits two directory levels above the backup file. For example, X\Y\file
            // gives X\websync.
            string websyncPath = Path.Combine(Path.GetDirectoryName(Path.GetDirectoryName(noteItem.Owner.Owner.Device.BackupDirectoryInfo.FilePath)), "websync");

            syncNotesPath = Path.Combine(websyncPath, "Notes");

            // A failure here is only logged. syncNotesPath is still set, so downloads still target
            // it.
            try
            {
                if (!Directory.Exists(syncNotesPath))
                {
                    if (Directory.CreateDirectory(syncNotesPath).Exists)
                    {
                        Loger.Info("sync NotesTask2 NotesDownloadManager CreateDirectory:" + syncNotesPath);
                    }
                }

            }
            catch (Exception e)
            {
                Loger.Error("sync NotesTask2 NotesDownloadManager Create path error:" + e.Message);
            }
        }

        void DownloaderAllCompleted(object sender, SyncCompletedEventArgs e)
        {
        }

        void ItemCompleted(object sender, SyncCompletedEventArgs e)
        {

        }

        public MultiAsyncTask DownloadTask
        {
            get { 
                // This stays null when the note has no attachments, so callers must handle a null
                // task.
                MultiAsyncTask multiAsyncTask = null;
                if (noteItem.Attachments != null && noteItem.Attachments.Count > 0)
                {
                    multiAsyncTask = new MultiAsyncTask(DownloaderAllCompleted, null);

                    foreach (NoteAttachment noteAttachment in noteItem.Attachments)
                    {
                        HttpDownloaderTask downloader = new HttpDownloaderTask(noteAttachment, syncNotesPath, ItemCompleted, null);
                        multiAsyncTask.Add(downloader);
                        // Each read of this property builds and starts a fresh set of downloads.
                        downloader.Start();
                    }
                }

                return multiAsyncTask;
            }
        }
    }
}
