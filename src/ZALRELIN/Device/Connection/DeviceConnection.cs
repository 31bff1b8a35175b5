using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Connection
{
    /// <summary>
    /// The link to one phone. BeginConnect runs the connect task of the subclass
    /// (GetBeginConnectTask) and, once it succeeded, offers the connection to FinalConnection
    /// handlers; the steps of both come out as ConnectStepChanged, and the NeedReplug and NeedAuth
    /// steps set TipStatus so a prompt is raised once. Whoever watches the phone come and go calls
    /// OnPlugged and OnLosted.
    /// </summary>
    public abstract class DeviceConnection : IDeviceConnection, IDeviceConnectionEvents, IDeviceConnectionEventsPreventing, IDeviceConnectionInner
    {
        private readonly DeviceBaseInfo deviceInfo;
        private readonly DeviceConnectionMode mode;
        private readonly Stack<PreventingEvents> preventing = new Stack<PreventingEvents>();
        private volatile AsyncTask connectTask;

        protected DeviceConnection(DeviceBaseInfo deviceInfo, DeviceConnectionMode mode)
        {
            this.deviceInfo = deviceInfo;
            this.mode = mode;
            Status = DeviceConnectionStatus.NotConnected;
        }

        public event EventHandler Plugged;

        public event EventHandler Losted;

        public event EventHandler DisConnected;

        public event EventHandler<ConnectionStepChangedEventArgs> ConnectStepChanged;

        public event EventHandler<DeviceConnectionEventArgs> FinalConnection;

        public DeviceBaseInfo DeviceInfo
        {
            get { return deviceInfo; }
        }

        IDeviceBaseInfo IDeviceConnection.DeviceInfo
        {
            get { return deviceInfo; }
        }

        public DeviceConnectionMode Mode
        {
            get { return mode; }
        }

        public DeviceConnectionStatus Status { get; set; }

        public DeviceConnectionTipStatus TipStatus { get; set; }

        public bool IsReady
        {
            get { return Status >= DeviceConnectionStatus.Normal; }
        }

        public bool IsOnline
        {
            get { return Status >= DeviceConnectionStatus.Online; }
        }

        public bool IsConnecting
        {
            get
            {
                AsyncTask task = connectTask;
                return task != null && !task.IsCompleted;
            }
        }

        /// <summary>
        /// A cautious 1 MiB a second for a link whose speed is not known.
        /// </summary>
        public virtual double ReadTransferRate
        {
            get { return 1048576.0; }
        }

        public virtual double WriteTransferRate
        {
            get { return 1048576.0; }
        }

        public PreventingEvents PreventingEvents
        {
            get
            {
                PreventingEvents events = PreventingEvents.None;
                lock (preventing)
                {
                    foreach (PreventingEvents e in preventing)
                        events |= e;
                }
                return events;
            }
        }

        public void BeginPreventEvents(PreventingEvents events)
        {
            lock (preventing)
                preventing.Push(events);
        }

        public void EndPreventEvents(bool refresh)
        {
            lock (preventing)
            {
                if (preventing.Count > 0)
                    preventing.Pop();
            }
            if (refresh)
                deviceInfo.Refresh();
        }

        /// <summary>
        /// What is ready before connecting.
        /// </summary>
        public abstract DeviceConnectPrepareStatus ConnectPrepareCheck();

        /// <summary>
        /// The whole connect of this kind of connection, up to toStatus.
        /// </summary>
        public abstract AsyncTask GetBeginConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState);

        /// <summary>
        /// The last step of a connect: open the link once the phone is ready.
        /// </summary>
        public abstract AsyncTask GetConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState);

        protected abstract bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, IntPtr wndOwner, ConnectionOptions options);

        public IAsyncTask BeginConnect(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = AsyncTask.NewTask("Connect", delegate(AsyncTask t)
            {
                if (!t.ExecuteTask(GetBeginConnectTask(toStatus, wndOwner, options, null, null), 1))
                    return false;
                DeviceConnectionEventArgs e = new DeviceConnectionEventArgs(t, toStatus, Status);
                EventHandler<DeviceConnectionEventArgs> handler = FinalConnection;
                if (handler != null)
                {
                    handler(this, e);
                    Status = e.Status;
                }
                return toStatus != DeviceConnectionToStatus.FinalConnect || Status == DeviceConnectionStatus.FinalConnect;
            }, completed, userState);
            task.StepChanged += OnConnectStepChanged;
            connectTask = task;
            task.Start();
            return task;
        }

        public AsyncTask GetWaitReadyTask(WaitReadyState expectState, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("WaitReady", delegate(AsyncTask t) { return DoWaitReady(t, expectState, wndOwner, options); }, completed, userState);
        }

        public AsyncTask GetRetryAuthTask(SyncCompletedHandler completed, object userState)
        {
            return AsyncTask.NewTask("RetryAuth", delegate(AsyncTask t) { return DoRetryAuth(t, userState); }, completed, userState);
        }

        /// <summary>
        /// Asks the phone again to trust this computer; false where the link has no such step.
        /// </summary>
        protected virtual bool DoRetryAuth(IAsyncTaskExecution task, object userState)
        {
            return false;
        }

        public IAsyncTask DisConnect(SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = AsyncTask.NewTask("DisConnect", delegate(AsyncTask t)
            {
                if (!DoDisConnect(t, userState))
                    return false;
                if (IsOnline)
                    Status = DeviceConnectionStatus.NotConnected;
                EventHandler handler = DisConnected;
                if (handler != null)
                    handler(this, EventArgs.Empty);
                return true;
            }, completed, userState);
            task.Start();
            return task;
        }

        protected virtual bool DoDisConnect(IAsyncTaskExecution task, object userState)
        {
            return true;
        }

        public IAsyncTask Eject(EjectDeviceOptions options, SyncCompletedHandler completed, object userState)
        {
            AsyncTask task = AsyncTask.NewTask("Eject", delegate(AsyncTask t) { return DoEject(t, options); }, completed, userState);
            task.Start();
            return task;
        }

        /// <summary>
        /// The phone is let go: it counts as lost.
        /// </summary>
        protected virtual bool DoEject(IAsyncTaskExecution task, EjectDeviceOptions options)
        {
            OnLosted();
            return true;
        }

        /// <summary>
        /// Called as a connect task begins, and with its end: OnConnected only when it left the
        /// phone online, OnEndConnected always.
        /// </summary>
        protected virtual void OnBeginConnected(AsyncTask task)
        {
        }

        protected virtual void OnConnected(DeviceConnectingEventArgs e)
        {
        }

        protected virtual void OnEndConnected(DeviceConnectingEventArgs e)
        {
        }

        protected internal void OnPlugged()
        {
            EventHandler handler = Plugged;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        protected internal void OnLosted()
        {
            Status = DeviceConnectionStatus.NotConnected;
            EventHandler handler = Losted;
            if (handler != null)
                handler(this, EventArgs.Empty);
        }

        private void OnConnectStepChanged(object sender, IAsyncTaskStepEventArgs e)
        {
            if (object.Equals(e.Step, TaskStep.NeedReplug) || object.Equals(e.Step, TaskStep.WaitReplug))
                TipStatus = DeviceConnectionTipStatus.NeedReplug;
            else if (object.Equals(e.Step, TaskStep.NeedAuth))
                TipStatus = DeviceConnectionTipStatus.NeedAuth;
            EventHandler<ConnectionStepChangedEventArgs> handler = ConnectStepChanged;
            if (handler != null)
                handler(this, new ConnectionStepChangedEventArgs(e.Name ?? string.Empty, e.Step is ConnectionStep ? (ConnectionStep)e.Step : ConnectionStep.None));
        }
    }
}
