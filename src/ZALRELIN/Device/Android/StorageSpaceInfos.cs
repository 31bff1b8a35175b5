using System;
using System.IO;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's storage: its memory (/data), its card (/sdcard) and an external card
    /// (/storage/sdcard1), each as df states it over adb, or, for the phone the program runs on,
    /// as its own file system does, its card where its OS says. One that cannot be stated is not
    /// mounted.
    /// </summary>
    internal class StorageSpaceInfos : IStorageSpaceInfos
    {
        private readonly AndroidDevice device;
        private StorageSpaceInfo memory = new StorageSpaceInfo("/data", StoreMedium.MainMemory);
        private StorageSpaceInfo card = new StorageSpaceInfo("/sdcard", StoreMedium.PrimitiveStore);
        private StorageSpaceInfo externalCard = new StorageSpaceInfo("/storage/sdcard1", StoreMedium.ExternalStore);
        private SyncState syncState;

        public StorageSpaceInfos(AndroidDevice device)
        {
            this.device = device;
            if (device.Connection.IsLocalConnection)
                card = new StorageSpaceInfo(global::Android.OS.Environment.ExternalStorageDirectory.AbsolutePath, StoreMedium.PrimitiveStore);
        }

        public event EventHandler MountedChanged;

        public IStorageSpaceInfo Memory
        {
            get { return memory; }
        }

        public IStorageSpaceInfo Card
        {
            get { return card; }
        }

        public IStorageSpaceInfo ExternalCard
        {
            get { return externalCard; }
        }

        /// <summary>
        /// The root of the card the user's files are on.
        /// </summary>
        public string SDCardRoot
        {
            get { return card.RootPath; }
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
            get { return MobileSyncSupports.AsyncLoad; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Loading;
            return AsyncTask.NewTask("Load storage", delegate(AsyncTask task)
            {
                StorageSpaceInfo[] read = { Read(task, memory), Read(task, card), Read(task, externalCard) };
                bool changed = read[0].MountState != memory.MountState || read[1].MountState != card.MountState || read[2].MountState != externalCard.MountState;
                memory = read[0];
                card = read[1];
                externalCard = read[2];
                bool ok = memory.MountState == StorageMountState.Mounted;
                syncState = ok ? SyncState.Loaded : SyncState.Error;
                EventHandler handler = MountedChanged;
                if (changed && handler != null)
                    handler(this, EventArgs.Empty);
                return ok;
            }, completed, userState).Start(ExpectTaskState.Running);
        }

        internal void Reset()
        {
            syncState = SyncState.Initial;
        }

        internal void MarkDirty()
        {
            syncState = SyncState.Dirty;
        }

        private StorageSpaceInfo Read(AsyncTask task, StorageSpaceInfo storage)
        {
            StorageSpaceInfo read = new StorageSpaceInfo(storage.RootPath, storage.StoreMedium);
            if (device.Connection.IsSupportADB)
            {
                ADBStorageInfoTask df = new ADBStorageInfoTask(device.Connection.DeviceInfo.PSN, storage.RootPath, null, null);
                if (task.ExecuteTask(df))
                    read.Set((long)df.Size, (long)df.Used, (long)df.Free);
            }
            else if (device.Connection.IsLocalConnection && Directory.Exists(storage.RootPath))
            {
                DriveInfo drive = new DriveInfo(storage.RootPath);
                read.Set(drive.TotalSize, drive.TotalSize - drive.TotalFreeSpace, drive.AvailableFreeSpace);
            }
            return read;
        }

        /// <summary>
        /// One storage of the phone.
        /// </summary>
        private class StorageSpaceInfo : IStorageSpaceInfo
        {
            public StorageSpaceInfo(string rootPath, StoreMedium medium)
            {
                RootPath = rootPath;
                StoreMedium = medium;
                MountState = StorageMountState.Unmounted;
            }

            public string Name
            {
                get { return null; }
            }

            public long Total { get; private set; }

            public long Available { get; private set; }

            public long Used { get; private set; }

            public StoreMedium StoreMedium { get; private set; }

            public string RootPath { get; private set; }

            public StorageMountState MountState { get; private set; }

            public bool CanWrite
            {
                get { return MountState == StorageMountState.Mounted && StoreMedium != StoreMedium.MainMemory; }
            }

            public void Set(long total, long used, long available)
            {
                Total = total;
                Used = used;
                Available = available;
                MountState = StorageMountState.Mounted;
            }
        }
    }
}
