/*
 * Coordinates call features for an Android device: the call-history list, the blocked-number list,
 * incoming-call notifications and device commands sent over the device session. Incoming calllog
 * messages are parsed into CallInEventArgs and raised through CallInNotification. Before a save,
 * PrepareSave either succeeds at once, loads the history and blocked list one after the other, or
 * clears the whole call log on the device. The choice depends on the purpose and the list's sync
 * state.
 */
using System;

using ZALRELIN.Device;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using System.Xml;

namespace ZALRELIN.Device.Android
{
    internal class CallManager : ICallManager, IMobilePrepareSaveSync
    {
        /// <summary>
        /// Reports support for call-log access and number blocking.
        /// </summary>
        const CallCapacitabilities capacitabilities = CallCapacitabilities.callLog
            | CallCapacitabilities.block;

        AndroidDevice device;
        CallItemList list;
        BlockedCallList blockedCalls;

        public CallManager(AndroidDevice device)
        {
            this.device = device;

            this.list = new CallItemList(this);
            this.blockedCalls = new BlockedCallList(this);

            // Subscribes at construction to messages whose body namespace is calllog.
            this.device.Session.PacketDispatcher.AddHandler("/msg/body[@ns='calllog']", OnCallIn);
        }

        /// <summary>
        /// Only the call-history list is reset; the blocked list keeps its items.
        /// </summary>
        internal void Reset()
        {
            this.list.Reset();
        }

        internal void MarkDirty()
        {
            this.list.MarkDirty();
        }

        private void OnCallIn(object sender, XmlElement packet)
        {
            if (packet == null)
            {
                return;
            }

            MsgResponsePacket msg = new MsgResponsePacket(packet, typeof(CallInMsgBody));
            CallInMsgBody body = msg.Body as CallInMsgBody;
            if (body != null && body.item != null)
            {
                string number = body.item.number;
                string name = body.item.name;

                // The body action is passed on as its integer value.
                OnCallInNotification(new CallInEventArgs(number, name, (int)body.action));
            }
        }

        private void OnCallInNotification(CallInEventArgs e)
        {
            // Copying the delegate first keeps a handler removed on another thread from turning it
            // null between the check and the call.
            CallInEventHandler callin = CallInNotification;
            if (callin != null)
            {
                callin(this, e);
            }
        }

        public IAsyncTask ClearAll(SyncCompletedHandler completed, object userState)
        {
            // Sends a single remove for the whole calllog media type rather than one per item.
            return Session.SendIQPacket(
                new IQPacket(IQPacketType.set, new MediaIQQuery("calllog", MediaAction.remove)),
                this.OnClearAll, completed, userState);
        }

        private void OnClearAll(object sender, IQResponseEventArgs e)
        {
            if (e.State == IQResponseType.response)
            {
                // On success the local list is emptied and counts as synced, so no reload follows.
                this.list.ListClear();
                this.list.SyncState = SyncState.Success;
            }
            else
            {
                this.list.SyncState = SyncState.Error;
            }
        }

        private IAsyncTask Load(SyncCompletedHandler callback, object userState)
        {
            // Runs OnLoadWork as the task body with no per-item callback.
            AsyncTask task = new AsyncTask(this.OnLoadWork, null, callback, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// Loads the call history first, then the blocked numbers, one after the other on the same
        /// task. The result is true only if both loads report true.
        /// </summary>
        private bool OnLoadWork(AsyncTask task, object userState)
        {
            bool ret = true;
            IAsyncTask task1 = this.list.Load(null, userState);
            ret &= task.ExecuteTask(task1);

            // The blocked list is loaded with no callback or user state; only the outer task
            // reports completion.
            IAsyncTask task2 = this.blockedCalls.Load(null, null);
            ret &= task.ExecuteTask(task2);
            return ret;
        }

        public IAsyncTask PrepareSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            switch (purpose)
            {
                case PurposeOfPrepareSave.SaveOnly:
                    return new DummyAsyncTask(true, completed, userState);
                // A list already loaded successfully is reused; any other state, such as None,
                // Dirty or Error, triggers a full load of both lists.
                case PurposeOfPrepareSave.SaveWithList:
                    if (this.list.SyncState == SyncState.Success)
                    {
                        return new DummyAsyncTask(true, completed, userState);
                    }
                    else
                    {
                        ZALRELIN.Common.Loger.WriteLine("Android calllog loading", ZALRELIN.Common.LogLevel.All);
                        return this.Load(completed, userState);
                    }
                // SaveAll clears the device's call log first, and OnClearAll marks the local list
                // as synced.
                case PurposeOfPrepareSave.SaveAll:
                    return this.ClearAll(completed, userState);
                default:
                    throw new ArgumentOutOfRangeException("Purpose");
            }
        }

        /// <summary>
        /// Nothing is checked after saving; a null task is returned.
        /// </summary>
        public IAsyncTask CheckSave(PurposeOfPrepareSave purpose, SyncCompletedHandler completed, object userState)
        {
            return null;
        }

        public event CallInEventHandler CallInNotification;

        public AndroidDevice Device
        {
            get { return this.device; }
        }

        public Session Session
        {
            get { return this.device.Session; }
        }

        public ICallItemList CallLog
        {
            get { return this.list; }
        }

        public CallCapacitabilities Capacitabilities
        {
            get { return capacitabilities; }
        }

        public IBlockedCallList BlockedList
        {
            get { return this.blockedCalls; }
        }

        /// <summary>
        /// Sends a hangup query with no response handler and no user state.
        /// </summary>
        public IAsyncTask Hangup(SyncCompletedHandler completed)
        {
            return this.Session.SendIQPacket(IQPacketType.set, new CallQuery(MediaAction.hangup), completed, null);
        }
    }
}
