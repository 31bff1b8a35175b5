using System.Linq;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// How much of each kind of data the phone's app holds: contacts, call log and calendar events
    /// by the total its paged answers carry, messages (SMS and MMS) by reading them. The kinds the app
    /// does not serve stay unloaded, at 0.
    /// </summary>
    internal class Statistics : IDataStatistics
    {
        private const int PageSize = 500;

        private readonly AndroidDevice device;
        private readonly StatItem contacts = new StatItem(), sms = new StatItem(), mms = new StatItem(), msg = new StatItem(),
            calllog = new StatItem(), events = new StatItem(), none = new StatItem();
        private SyncState syncState;

        public Statistics(AndroidDevice device)
        {
            this.device = device;
        }

        public IStatItem Contacts { get { return contacts; } }

        public IStatItem Sms { get { return sms; } }

        public IStatItem MMS { get { return mms; } }

        public IStatItem Msg { get { return msg; } }

        public IStatItem Calllog { get { return calllog; } }

        public IStatItem Events { get { return events; } }

        public IStatItem AppInfo { get { return none; } }

        public IStatItem Photos { get { return none; } }

        public IStatItem Musics { get { return none; } }

        public IStatItem Medias { get { return none; } }

        public IStatItem Playlists { get { return none; } }

        public IStatItem Movies { get { return none; } }

        public IStatItem Books { get { return none; } }

        public IStatItem Cameras { get { return none; } }

        public IStatItem Recordings { get { return none; } }

        public IStatItem Ringtones { get { return none; } }

        public IStatItem UserData { get { return none; } }

        public IStatItem Pictures { get { return none; } }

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
            get { return MobileSyncSupports.Load; }
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            syncState = SyncState.Loading;
            MultiIQQueryTask load = new MultiIQQueryTask(device.Session, delegate(object sender, SyncCompletedEventArgs e)
            {
                syncState = e.IsSuccessCompleted ? SyncState.Loaded : SyncState.Error;
            }, completed, userState);
            Count(load, "contact", contacts);
            Count(load, "calllog", calllog);
            Count(load, "event", events);
            load.Add(new IQPacket(IQPacketType.get, new IQQuery("sms")), delegate(object sender, IQResponseEventArgs e)
            {
                if (e.State != IQResponseType.response)
                {
                    Failed(sms, mms, msg);
                    return;
                }
                SmsNode[] all = e.GetResponse<SmsBatchResponse>().sms ?? new SmsNode[0];
                int multimedia = all.Count(m => m.parts != null && m.parts.Length > 0);
                Loaded(mms, multimedia);
                Loaded(sms, all.Length - multimedia);
                Loaded(msg, all.Length);
            }, userState);
            load.Start();
            return load;
        }

        internal void Reset()
        {
            syncState = SyncState.Initial;
            foreach (StatItem item in new[] { contacts, sms, mms, msg, calllog, events })
            {
                item.Count = 0;
                item.SyncState = SyncState.Initial;
            }
        }

        internal void MarkDirty()
        {
            syncState = SyncState.Dirty;
            foreach (StatItem item in new[] { contacts, sms, mms, msg, calllog, events })
                item.MarkDirty();
        }

        private static void Count(MultiIQQueryTask load, string kind, StatItem item)
        {
            load.Add(new IQPacket(IQPacketType.get, new IQQuery(kind, PageSize)), delegate(object sender, IQResponseEventArgs e)
            {
                if (e.State == IQResponseType.response)
                    Loaded(item, e.Total);
                else
                    Failed(item);
            }, null);
        }

        private static void Loaded(StatItem item, int count)
        {
            item.Count = count;
            item.IsDirtied = false;
            item.SyncState = SyncState.Loaded;
        }

        private static void Failed(params StatItem[] items)
        {
            foreach (StatItem item in items)
                item.SyncState = SyncState.Error;
        }
    }
}
