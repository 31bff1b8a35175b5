using System;
using System.IO;
using ZALRELIN.Device.Base;
using ZALRELIN.Device.iCloudBackupAndSync;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone's notes and their folders, read from NoteStore.sqlite of its backup; only read.
    /// </summary>
    internal class IOSNotesManager : INotesManager, IMobileResLoadWay
    {
        private const string StoreFile = "AppDomainGroup-group.com.apple.notes/NoteStore.sqlite";
        private readonly FolderList folders;

        public IOSNotesManager(IOSDevice device)
        {
            this.folders = new FolderList(device);
        }

        public INoteFolderList Folders { get { return this.folders; } }
        public MobileSyncMethods SupportSyncMethods { get { return this.folders.SupportSyncMethods; } }
        public SyncState SyncState { get { return this.folders.SyncState; } }
        public MobileSyncSupports SyncSupports { get { return this.folders.SyncSupports; } }
        public MobileResLoadWays LoadWays { get { return MobileResLoadWays.Backup; } }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            return this.folders.Load(completed, userState);
        }

        public IAsyncTask Save(SyncCompletedHandler completed, object userState)
        {
            return this.folders.Save(completed, userState);
        }

        internal class FolderList : DataItemList<IOSNoteFolder, INoteFolder>, INoteFolderList
        {
            private readonly IOSDevice device;
            private SyncState syncState = SyncState.Initial;

            public FolderList(IOSDevice device)
            {
                this.device = device;
            }

            public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read; } }
            public SyncState SyncState { get { return this.syncState; } }
            public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }

            public IAsyncTask Load(SyncCompletedHandler completed, object userState)
            {
                AsyncTask task = new AsyncTask(this.OnLoad, null, completed, userState);
                task.Start();
                return task;
            }

            /// <summary>
            /// Copies the store (with its journal) out of the backup and lists each folder with its
            /// notes.
            /// </summary>
            private bool OnLoad(AsyncTask task, object state)
            {
                this.syncState = SyncState.Loading;
                this.device.WaitBackup(task);
                iCloudBackupAndSyncDevice view = this.device.GetBackupView(StoreFile, StoreFile + "-wal", StoreFile + "-shm");
                string path = Path.Combine(view.BackupDirectoryInfo.FilePath, StoreFile.Replace('/', Path.DirectorySeparatorChar));
                bool success = File.Exists(path);
                lock (this.SyncRoot)
                {
                    this.ListClear();
                    if (success)
                    {
                        using (NotesDB9 store = new NotesDB9(path, view.Version, false))
                        {
                            foreach (BaseIOSNoteFolderRecord record in store.EnumerateFolders())
                            {
                                IOSNoteFolder folder = new IOSNoteFolder(record);
                                foreach (BaseNoteRecord note in store.EnumerateFolderNotes(folder))
                                {
                                    folder.Notes.ListAdd(new IOSNote(note, record.id));
                                }
                                this.ListAdd(folder);
                            }
                        }
                    }
                }
                this.syncState = success ? SyncState.Loaded : SyncState.Error;
                return success;
            }

            public INoteFolder Add(string folderName)
            {
                throw new NotSupportedException("An iPhone's notes are only read.");
            }

            public INoteFolder Find(int id)
            {
                foreach (IOSNoteFolder folder in this)
                {
                    if (folder.Id == id)
                    {
                        return folder;
                    }
                }
                return null;
            }

            public IAsyncTask Save(SyncCompletedHandler completed, object userState)
            {
                throw new NotSupportedException("An iPhone's notes are only read.");
            }

            public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
            {
                return this.Save(allCompleted, userState);
            }
        }
    }
}
