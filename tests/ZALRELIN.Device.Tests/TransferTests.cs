using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using Xunit;
using ZALRELIN.Device.Connection;
using ZALRELIN.Device.Transfer;

namespace ZALRELIN.Device.Tests
{
    /// <summary>
    /// A call log moved between two phones by MobileDeviceTransferTask. No device of the project
    /// is built yet, so each phone is a stand-in: its connection is the project's
    /// VirtualDeviceConnection, its call log a DataItemList the transfer reads and writes, and the
    /// rest of the phone answers only what a transfer asks (Fake).
    /// </summary>
    public class TransferTests
    {
        private const int Timeout = 20000;
        private const long MB = 1024 * 1024;

        /// <summary>
        /// An interface that answers its property reads from the values given, a load with a task
        /// done, and anything else with nothing.
        /// </summary>
        public class Fake : DispatchProxy
        {
            private Dictionary<string, object> values;

            public static T Create<T>(params object[] nameValues)
            {
                T proxy = Create<T, Fake>();
                Fake fake = (Fake)(object)proxy;
                fake.values = new Dictionary<string, object>();
                for (int i = 0; i < nameValues.Length; i += 2)
                    fake.values[(string)nameValues[i]] = nameValues[i + 1];
                return proxy;
            }

            protected override object Invoke(MethodInfo method, object[] args)
            {
                object value;
                if (method.Name.StartsWith("get_") && values.TryGetValue(method.Name.Substring(4), out value))
                    return value;
                if (method.ReturnType == typeof(IAsyncTask))
                    return new DummyAsyncTask(true, null);
                return method.ReturnType.IsValueType && method.ReturnType != typeof(void) ? Activator.CreateInstance(method.ReturnType) : null;
            }
        }

        private class Link : VirtualDeviceConnection
        {
            public Link(string id)
                : base(new DeviceBaseInfo(id, id, id, "Maker", "Brand", "Model", MobilePlatformID.Android, null, null, false), DeviceConnectionMode.USB)
            {
                Status = DeviceConnectionStatus.Online;
            }

            public void Lose()
            {
                OnLosted();
            }

            public override AsyncTask GetConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
            {
                return GetBeginConnectTask(toStatus, wndOwner, options, completed, userState);
            }

            protected override bool DoConnect(IAsyncTaskExecution task, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options)
            {
                return true;
            }

            protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, IntPtr wndOwner, ConnectionOptions options)
            {
                return true;
            }
        }

        private class Call : DataItem<Call.CallRecord>, ICallItem
        {
            public class CallRecord : DataRecord
            {
                public string Number;
                public DateTime Time;
                public TimeSpan Duration;
                public CallType CallType;
                public string ContactName;
            }

            public Call(string number, DateTime time, TimeSpan duration, CallType callType)
            {
                Record.Number = number;
                Record.Time = time;
                Record.Duration = duration;
                Record.CallType = callType;
            }

            public int Id { get { return 0; } }
            public string Number { get { return Record.Number; } }
            public DateTime Time { get { return Record.Time; } }
            public TimeSpan Duration { get { return Record.Duration; } }
            public CallType CallType { get { return Record.CallType; } }
            public string ContactName { get { return Record.ContactName; } set { Record.ContactName = value; } }

            public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
            {
                throw new NotSupportedException("the log saves its calls together");
            }
        }

        /// <summary>
        /// A phone's call log: a load that waits for Release, and a save that keeps what was added.
        /// </summary>
        private class CallLog : DataItemList<Call, ICallItem>, ICallItemList
        {
            public readonly ManualResetEvent Loading = new ManualResetEvent(false);
            public readonly ManualResetEvent Release = new ManualResetEvent(true);

            public SyncState SyncState { get; private set; }

            public MobileSyncMethods SupportSyncMethods
            {
                get { return MobileSyncMethods.Read | MobileSyncMethods.Write; }
            }

            public MobileSyncSupports SyncSupports
            {
                get { return MobileSyncSupports.LoadAndSave; }
            }

            public int Saved
            {
                get { return this.Count(call => call.ItemState == DataItemState.Unchanged); }
            }

            public ICallItem Add(string number, DateTime time, TimeSpan duration, CallType calltype)
            {
                Call call = new Call(number, time, duration, calltype);
                Add(call);
                return call;
            }

            public ICallItem Find(int id)
            {
                return null;
            }

            public IAsyncTask Load(SyncCompletedHandler completed, object userState)
            {
                return AsyncTask.NewTask("Load", delegate(AsyncTask task)
                {
                    Loading.Set();
                    Release.WaitOne();
                    SyncState = SyncState.Loaded;
                    return true;
                }, completed, userState).Start(ExpectTaskState.Running);
            }

            public IAsyncTask Save(SyncCompletedHandler completed, object userState)
            {
                return AsyncTask.NewTask("Save", delegate(AsyncTask task)
                {
                    AcceptChanges();
                    return true;
                }, completed, userState);
            }

            public IAsyncTask Save(SyncCompletedHandler allCompleted, SyncItemCompletedHandler itemCompleted, object userState)
            {
                return Save(allCompleted, userState);
            }
        }

        private class Calls : ICallManager, IMobileResDBSize
        {
            public Calls(CallLog log, long dbSize)
            {
                CallLog = log;
                DBSize = dbSize;
            }

            public ICallItemList CallLog { get; private set; }
            public IBlockedCallList BlockedList { get { return null; } }
            public CallCapacitabilities Capacitabilities { get { return CallCapacitabilities.callLog; } }
            public long DBSize { get; private set; }
            public event CallInEventHandler CallInNotification { add { } remove { } }

            public IAsyncTask Hangup(SyncCompletedHandler completed)
            {
                return null;
            }
        }

        private static IMobileDevice Phone(Link link, CallLog log, long logSize, long available)
        {
            IStorageSpaceInfo memory = Fake.Create<IStorageSpaceInfo>("StoreMedium", StoreMedium.Memory, "Available", available, "CanWrite", true);
            return Fake.Create<IMobileDevice>(
                "Connection", link,
                "DeviceInfo", Fake.Create<IDeviceInfo>("OSPlatform", MobilePlatformID.Android, "SerialNumber", link.DeviceInfo.Id),
                "Capacitabilities", DeviceCapacitabilities.CallLogs,
                "CallManager", new Calls(log, logSize),
                "StorageInfos", Fake.Create<IStorageSpaceInfos>("Memory", memory));
        }

        private static CallLog LogOf(int calls)
        {
            CallLog log = new CallLog();
            for (int i = 0; i < calls; i++)
                log.Add("555-010" + i, new DateTime(2024, 1, 1, 9, i, 0), TimeSpan.FromSeconds(30 + i), CallType.Incomming);
            log.AcceptChanges();
            return log;
        }

        /// <summary>
        /// The content needs 10 MB: with less room on the destination the transfer reports
        /// InsufficientSpace before it moves anything, so the handler that stops it leaves the
        /// destination untouched; with room enough no shortage is reported and the calls arrive.
        /// </summary>
        [Theory]
        [InlineData(1, true)]
        [InlineData(100, false)]
        public void SpaceShortageIsReportedBeforeAnyItemMoves(long availableMB, bool shortage)
        {
            CallLog source = LogOf(3);
            CallLog dest = new CallLog();
            List<object> spaceNeed = new List<object>();
            bool insufficient = false;
            MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(
                Phone(new Link("source"), source, 10 * MB, 0), Phone(new Link("dest"), dest, 0, availableMB * MB),
                TransferContentType.CallLogs, TransferOptions.None, null, null);
            transfer.StepChanged += delegate(object sender, IAsyncTaskStepEventArgs e)
            {
                if (e.Name == "InsufficientSpace")
                {
                    insufficient = true;
                    transfer.Cancel();
                }
            };

            transfer.Start();
            transfer.WaitDone(Timeout);

            Assert.True(transfer.IsCompleted);
            Assert.Equal(shortage, insufficient);
            Assert.Equal(!shortage, transfer.IsSuccessCompleted);
            Assert.Equal(shortage ? 0 : 3, dest.Saved);
            Assert.Equal(shortage ? 0 : 3, dest.Count);
        }

        /// <summary>
        /// The destination is lost while the source's content is loading: the transfer ends
        /// cancelled and saves nothing on the destination.
        /// </summary>
        [Fact]
        public void LostConnectionCancelsTheTransfer()
        {
            CallLog source = LogOf(3);
            source.Release.Reset();
            CallLog dest = new CallLog();
            Link destLink = new Link("dest");
            List<SyncCompletedEventArgs> completions = new List<SyncCompletedEventArgs>();
            MobileDeviceTransferTask transfer = new MobileDeviceTransferTask(
                Phone(new Link("source"), source, 10 * MB, 0), Phone(destLink, dest, 0, 100 * MB),
                TransferContentType.CallLogs, TransferOptions.None, delegate(object sender, SyncCompletedEventArgs e) { completions.Add(e); }, null);

            transfer.Start();
            Assert.True(source.Loading.WaitOne(Timeout));
            destLink.Lose();
            source.Release.Set();
            transfer.WaitDone(Timeout);

            Assert.True(transfer.IsCompleted);
            Assert.True(transfer.IsCancelled);
            Assert.False(transfer.IsSuccessCompleted);
            Assert.True(Assert.Single(completions).Cancelled);
            Assert.Empty(dest);
        }
    }
}
