using System;
using System.Collections.Generic;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The phone's messages, by thread and all together. A load reads every thread and message
    /// (get on ns "sms"); a save of either list writes what changed in both (SaveSmsTask): the
    /// changed threads and messages in one batch, new and deleted ones each by itself. Before a
    /// transfer's save (IMobilePrepareSaveSync) it loads the messages to compare with, or removes
    /// them from the phone.
    /// </summary>
    internal class SMSManager : ISmsManager, IMobilePrepareSaveSync
    {
        private readonly AndroidDevice device;
        private readonly SmsThreadList threads;
        private readonly SmsItemList allSms;

        public SMSManager(AndroidDevice device)
        {
            this.device = device;
            threads = new SmsThreadList(this);
            allSms = new SmsItemList(this, null);
        }

        public event SmsNotificationEventHandler SmsNotification;

        public AndroidDevice Device
        {
            get { return device; }
        }

        public ISmsThreadList Threads
        {
            get { return threads; }
        }

        public ISmsItemList AllSms
        {
            get { return allSms; }
        }

        internal SmsItemList AllSmsList
        {
            get { return allSms; }
        }

        public SmsCapacitabilities Capacitabilities
        {
            get { return SmsCapacitabilities.Thread | SmsCapacitabilities.MMS | SmsCapacitabilities.MultiRecipients | SmsCapacitabilities.SendMsg; }
        }

        public int SMSCount
        {
            get { return allSms.Count; }
        }

        internal SyncState SyncState { get; private set; }

        /// <summary>
        /// A message for the phone to send, put in its outbox: in the thread of toNumber (a new
        /// one when there is none), saved at once.
        /// </summary>
        public ISmsItem SendSms(string toNumber, string content, SmsType smsType, SyncCompletedHandler completed, out IAsyncTask task)
        {
            SmsThread thread = (SmsThread)threads.Find(new string[] { toNumber }) ?? (SmsThread)threads.Add(0, new string[] { toNumber }, DateTime.Now);
            return thread.SendSms(toNumber, content, smsType, completed, out task);
        }

        internal IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            SyncState = SyncState.Loading;
            return device.Session.SendIQPacket(new IQPacket(IQPacketType.get, new IQQuery("sms")), OnLoad, completed, userState);
        }

        private void OnLoad(object sender, IQResponseEventArgs e)
        {
            if (e.State != IQResponseType.response)
            {
                SyncState = SyncState.Error;
                return;
            }
            SmsBatchResponse response = e.GetResponse<SmsBatchResponse>();
            lock (threads.SyncRoot)
            {
                threads.ListClear();
                allSms.ListClear();
                foreach (SmsThreadNode node in response.thread ?? new SmsThreadNode[0])
                {
                    SmsThread thread = new SmsThread(this, node);
                    threads.ListAdd(thread);
                    thread.AcceptChanges();
                }
                foreach (SmsNode node in response.sms ?? new SmsNode[0])
                {
                    SmsThread thread = (SmsThread)threads.Find(node.threadid);
                    SmsItem sms = new SmsItem(this, thread, node);
                    if (thread != null)
                        thread.ItemList.ListAdd(sms);
                    allSms.ListAdd(sms);
                    sms.AcceptChanges();
                }
                threads.IncVersion();
                allSms.IncVersion();
            }
            SyncState = SyncState.Loaded;
        }

        /// <summary>
        /// The changed threads first, then the changed messages.
        /// </summary>
        internal IAsyncTask Save(SyncCompletedHandler completed, SyncItemCompletedHandler itemCompleted, object userState)
        {
            List<IQQueryTask> tasks = new List<IQQueryTask>();
            foreach (SmsThread thread in threads.GetChanges())
                tasks.Add(thread.GetSaveTask(itemCompleted, userState));
            foreach (SmsItem sms in allSms.GetChanges())
                tasks.Add(sms.GetSaveTask(itemCompleted, userState));
            return Save(tasks, completed, userState);
        }

        internal IAsyncTask Save(ICollection<IQQueryTask> tasks, SyncCompletedHandler completed, object userState)
        {
            SyncState = SyncState.Saving;
            SaveSmsTask task = new SaveSmsTask(this, tasks, completed, userState);
            task.Completed += delegate(object sender, SyncCompletedEventArgs e) { SyncState = e.IsSuccessCompleted ? SyncState.Loaded : SyncState.Error; };
            task.Start();
            return task;
        }

        /// <summary>
        /// Removes every thread and message on the phone through the app; the lists are emptied
        /// once it answers.
        /// </summary>
        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            return device.Session.SendIQPacket(new IQPacket(IQPacketType.set, new MediaIQQuery("sms", MediaAction.remove)), OnClearAll, completed, userState);
        }

        private void OnClearAll(object sender, IQResponseEventArgs e)
        {
            if (e.State != IQResponseType.response)
            {
                SyncState = SyncState.Error;
                return;
            }
            lock (threads.SyncRoot)
            {
                threads.ListClear();
                allSms.ListClear();
                threads.IncVersion();
                allSms.IncVersion();
            }
            SyncState = SyncState.Loaded;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return IMobilePrepareSaveSyncHelper.PrepareSave(purpose, SyncState == SyncState.Loaded, Load, ClearAll, completed, userState);
        }

        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        internal void Reset()
        {
            SyncState = SyncState.Initial;
            threads.ListClear();
            allSms.ListClear();
        }

        internal void MarkDirty()
        {
            SyncState = SyncState.Dirty;
        }

        /// <summary>
        /// The save of a new or deleted thread or message: an add or a remove of its own, not part
        /// of the batch. When the phone answered, taken gets the answer (an add's has the phone's
        /// id), the change is accepted, and itemCompleted gets the outcome.
        /// </summary>
        internal IQQueryTask GetSingleTask(IDataItem item, IQQuery query, Action<SmsBatchResponse> taken, SyncItemCompletedHandler itemCompleted, object userState)
        {
            return new IQQueryTask(new IQPacket(IQPacketType.set, query), delegate(object sender, IQResponseEventArgs e)
            {
                bool ok = e.State == IQResponseType.response;
                if (ok)
                {
                    if (taken != null)
                        taken(e.GetResponse<SmsBatchResponse>());
                    item.AcceptChanges();
                }
                if (itemCompleted != null)
                {
                    itemCompleted(item, new SyncItemCompletedEventArgs(userState, item, ok ? SyncResult.Success : SyncResult.Fail, e.ErrorCode, e.ErrorText,
                        query.action == MediaAction.add ? SyncItemAction.Add : SyncItemAction.Remove));
                }
            }, null, null, userState) { Session = device.Session };
        }
    }
}
