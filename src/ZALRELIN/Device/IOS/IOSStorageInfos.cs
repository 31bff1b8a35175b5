using System;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone's storage as its lockdown values (com.apple.disk_usage) tell it when loaded: one
    /// data partition, which is its memory and its card, from the root of its media tree; it has
    /// no external card.
    /// </summary>
    internal class IOSStorageInfos : IStorageSpaceInfos
    {
        private readonly AMDevice device;
        private Info data = new Info(0, 0);
        private SyncState syncState = SyncState.Initial;

        public IOSStorageInfos(AMDevice device)
        {
            this.device = device;
        }

        public event EventHandler MountedChanged;

        public IStorageSpaceInfo Memory { get { return this.data; } }
        public IStorageSpaceInfo Card { get { return this.data; } }
        public IStorageSpaceInfo ExternalCard { get { return null; } }
        public MobileSyncMethods SupportSyncMethods { get { return MobileSyncMethods.Read; } }
        public SyncState SyncState { get { return this.syncState; } }
        public MobileSyncSupports SyncSupports { get { return MobileSyncSupports.Load; } }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = new AsyncTask((t, state) =>
            {
                this.data = new Info(Convert.ToInt64(this.device.GetValueWithSession("com.apple.disk_usage", "TotalDataCapacity")),
                    Convert.ToInt64(this.device.GetValueWithSession("com.apple.disk_usage", "TotalDataAvailable")));
                this.syncState = SyncState.Loaded;
                return true;
            }, null, completed, userState);
            task.Start();
            return task;
        }

        private class Info : IStorageSpaceInfo
        {
            public Info(long total, long available)
            {
                this.Total = total;
                this.Available = available;
            }

            public string Name { get { return "Data"; } }
            public long Total { get; private set; }
            public long Available { get; private set; }
            public long Used { get { return this.Total - this.Available; } }
            public StoreMedium StoreMedium { get { return StoreMedium.Memory; } }
            public string RootPath { get { return "/"; } }
            public StorageMountState MountState { get { return StorageMountState.Mounted; } }
            public bool CanWrite { get { return true; } }
        }
    }
}
