/*
 * Runs a USB device's connection process. USBConnectTask takes the device through a series of
 * checking passes, waits for it to become ready, and may run a DriverProcessTask in the background
 * while the actual connect task runs. A pass repeats while the connection status is not Normal,
 * and from the second pass on a node that is not working gets a replug request through
 * DoFixOffline. While a driver install task runs, the connection keeps it in a shared field, so
 * callers of WaitDriverInstallDone can wait for it. When the connect task completes, it pushes the
 * result to the collectors, and the read and write rates follow the node's USB speed.
 */
using System;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device.Connection
{
    using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;

    public abstract class USBDeviceConnection : DeviceConnection, IUSBDeviceConnection
    {
        /// <summary>
        /// Set by DriverInstallStart and cleared by DriverInstallFinish, and null when no install
        /// is registered. Readers copy it to a local first, because the completion handler can
        /// clear it between the check and the use.
        /// </summary>
        private IAsyncTask driverTask = null;

        public USBDeviceConnection(USBDeviceBaseInfo usbBaseInfo)
            : base(usbBaseInfo, DeviceConnectionMode.IO)
        {
            
        }

        /// <summary>
        /// Starts the task at once. GetFixOfflineTask returns the same work unstarted, so a parent
        /// can run it through ExecuteTask, as OnWork does.
        /// </summary>
        public IAsyncTask FixOffline(bool blockEvents)
        {
            AsyncTask task = GetFixOfflineTask(blockEvents);
            task.Start();
            return task;
        }

        public AsyncTask GetFixOfflineTask(bool blockEvents)
        {
            return AsyncTask.NewTask<bool>(string.Empty, this.DoFixOffline, blockEvents, null, null);
        }

        /// <summary>
        /// Asks the node for a replug state change and waits up to 30 s. If the change finishes in
        /// time, it pauses 1 s, waits up to 3 s for pending install events, and refreshes the node
        /// and the device info. It returns whether the state change finished in time.
        /// </summary>
        protected virtual bool DoFixOffline(IAsyncTaskExecution task, bool blockEvents)
        {
            Common.Loger.WriteLine(string.Format("DoFixOffline({0})", DeviceInfo.Id));
            if (blockEvents)
            {
                this.BeginPreventEvents(PreventingEvents.All);
            }
            try
            {
                bool ret = task.WaitTaskDone(DeviceInfo.DeviceNode.ChangeState(DeviceNodeStateChange.NeedReplug), 30000);
                if(ret)
                {
                    task.Sleep(1000);
                    WaitForPendingInstallEvents(task, 3000);
                }

                if (ret)
                {
                    DeviceInfo.DeviceNode.Refresh();
                    DeviceInfo.Refresh();
                }

                return ret;
            }
            finally
            {
                // Event blocking is undone here, so it ends even when a wait throws or the task is
                // cancelled.
                if (blockEvents)
                {
                    this.EndPreventEvents(true);
                }
            }
        }

        /// <summary>
        /// Polls the helper in 20 ms slices until it reports anything other than Timeout, the time
        /// runs out, or the task is cancelled; a null task never cancels. The result is true only
        /// if the last poll returned Success, so an msec of 0 returns false without polling. The
        /// TickCount subtraction stays correct across the counter's wraparound.
        /// </summary>
        public bool WaitForPendingInstallEvents(IAsyncTaskExecution task, int msec)
        {
            bool ret = false;
            int beginTime = Environment.TickCount;
            while (Environment.TickCount - beginTime < msec && (task == null || !task.IsCancelled))
            {
                WaitResult waitRes = DeviceHelper.WaitNoPendingInstallEvents(DeviceInfo.Id, 20);
                ret = (waitRes == WaitResult.Success);
                if (waitRes != WaitResult.Timeout)
                {
                    break;
                }
            }

            return ret;
        }

        protected virtual void DriverInstallStart(IAsyncTask task)
        {
            this.driverTask = task;
        }

        protected virtual void DriverInstallFinish(IAsyncTask task)
        {
            this.driverTask = null;
        }

        /// <summary>
        /// Returns true when no driver install is registered. Otherwise it waits through the parent
        /// task when one is given, or directly on the install task, and returns whether that wait
        /// ended done.
        /// </summary>
        public bool WaitDriverInstallDone(IAsyncTaskExecution parentTask, int milliseconds)
        {
            bool bDone = true;
            IAsyncTask drvTask = driverTask;
            if (drvTask != null)
            {
                if (parentTask != null)
                {
                    bDone = parentTask.WaitTaskDone(drvTask, milliseconds);
                }
                else
                {
                    bDone = drvTask.WaitDone(milliseconds);
                }
            }
            return bDone;
        }

        /// <summary>
        /// Announces the WaitReady step only when there is a parent task and the connection is not
        /// ready and not in Reseting or Reserving. It always returns true.
        /// </summary>
        public virtual bool DriverInitialize(IAsyncTaskExecution parentTask, bool installSuccess)
        {
            if(parentTask != null && !this.IsReady && this.Status != DeviceConnectionStatus.Reseting && this.Status != DeviceConnectionStatus.Reserving)
            {
                parentTask.OnStepChanging("WaitReady", TaskStep.WaitReady);
            }
            return true;
        }

        public override AsyncTask GetBeginConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
        {
            return new USBConnectTask(this, toStatus, wndOwner, options, completed, userState);
        }

        /// <summary>
        /// The steps run in order: disconnect, eject the node, then the base eject. Each later step
        /// runs only if the earlier ones succeeded, and the first failure is the result.
        /// </summary>
        protected override bool DoEject(IAsyncTaskExecution task, EjectDeviceOptions options)
        {
            bool bSucceed = DoDisConnect(task, null);
            if(bSucceed)
            {
                bSucceed = DeviceInfo.DeviceNode.Eject(options);
            }
            if(bSucceed)
            {
                bSucceed = base.DoEject(task, options);
            }
            return bSucceed;
        }

        /// <summary>
        /// Speeds not listed in the switch keep defaultRate, which the two rate properties take
        /// from the base class.
        /// </summary>
        private double GetUSBTransferRate(double defaultRate)
        {
            double rate = defaultRate;
            switch (DeviceInfo.DeviceNode.DeviceSpeed)
            {
                case USBDeviceSpeed.Low:
                    rate = 196608.0;
                    break;
                case USBDeviceSpeed.Full:
                    rate = 1572864.0;
                    break;
                case USBDeviceSpeed.High:
                    rate = 31457280.0;
                    break;
                case USBDeviceSpeed.Super:
                    rate = 41943040.0;
                    break;
            }
            return rate;
        }

        public override double ReadTransferRate
        {
            get
            {
                double rate = base.ReadTransferRate;
                return GetUSBTransferRate(rate);
            }
        }

        public override double WriteTransferRate
        {
            get
            {
                double rate = base.WriteTransferRate;
                return GetUSBTransferRate(rate);
            }
        }

        public IUSBDeviceBaseInfo DeviceInfo
        {
            // The cast throws if the base info does not implement IUSBDeviceBaseInfo.
            get { return (IUSBDeviceBaseInfo)base.DeviceInfo; }
        }

        /// <summary>
        /// Subscribes to the connection's step events when it is built and unsubscribes in
        /// OnCompleted. It remembers the last non-empty step name so the failure report can say
        /// where the connect stopped.
        /// </summary>
        public class USBConnectTask : AsyncTask
        {
            private USBDeviceConnection connection;
            private DeviceConnectionToStatus toStatus = DeviceConnectionToStatus.Normal;
            private string lastStep;
            private IntPtr wndOwner = IntPtr.Zero;
            private ConnectionOptions options = ConnectionOptions.None;
            /// <summary>
            /// Progress mapping for the driver task: downloadStartPercent is this task's percent
            /// when the install began, and downloadProgressWeight is the install's share of the
            /// range.
            /// </summary>
            private double downloadStartPercent = 0.0;
            private double downloadProgressWeight = 0.0;
            private AsyncTask downloadInstallTask = null;

            public USBConnectTask(USBDeviceConnection connection, DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
                : base(completed, userState)
            {
                this.connection = connection;
                this.toStatus = toStatus;
                this.wndOwner = wndOwner;
                this.options = options;
                connection.ConnectStepChanged += this.OnStepChanged;
            }

            public override void Cancel()
            {
                // The driver install runs as its own task, so cancelling this task must cancel it
                // separately.
                base.Cancel();
                CancelDownload();
            }

            private void CancelDownload()
            {
                AsyncTask task = this.downloadInstallTask;
                if (task != null)
                {
                    task.Cancel();
                }
            }

            protected override void OnCompleted(SyncCompletedEventArgs e)
            {
                base.OnCompleted(e);
                connection.ConnectStepChanged -= this.OnStepChanged;
                // A driver install still running when the connect ends is cancelled here, so it
                // does not outlive the connect.
                CancelDownload();

                // send connect result.
                string error = e.ErrorText;
                int errorCode = e.ErrorCode;
                // Success always reports an empty error and code 0, whatever the args hold, and
                // counts as reaching the target (a device's FinalConnect comes after this task).
                if (e.IsSuccessCompleted)
                {
                    error = string.Empty;
                    errorCode = 0;
                }
                // On success the reported target is the status actually reached, cast to the
                // target type; on failure it is the target that was requested.
                WSCollector.GetInstance().PushConnect(this.connection.DeviceInfo, this.connection.Status, e.IsSuccessCompleted ? (DeviceConnectionToStatus)this.connection.Status : this.toStatus, this.lastStep, error, errorCode, IsCancelled);

                if (!e.IsSuccessCompleted)
                {
                    if (string.IsNullOrEmpty(error))
                    {
                        // When a failure has no error text, the status name is used as the tracked
                        // error.
                        error = this.connection.Status.ToString();
                    }
                    Syromex.DataCollect.GATracker.Instance.TrackEvent("Connect_Behaviour", "ConnectFailed", error);
                }
            }

            private void OnStepChanged(object sender, ConnectionStepChangedEventArgs e)
            {
                // A step with an empty name leaves lastStep unchanged.
                if (e.Name.Length > 0)
                    lastStep = e.Name;
                switch (e.Step)
                {
                    case ConnectionStep.InstallDriverGuard:
                        Syromex.DataCollect.GATracker.Instance.TrackEvent("Connect_Behaviour", "Connect_InstallGuard", "InstallGuard");
                        break;

                    case ConnectionStep.InstallDriverGuardFinished:
                        Syromex.DataCollect.GATracker.Instance.TrackEvent("Connect_Behaviour", "Connect_InstallGuard", "StartGuard");
                        break;

                    case ConnectionStep.ConnectDriverGuardFinished:
                        Syromex.DataCollect.GATracker.Instance.TrackEvent("Connect_Behaviour", "Connect_InstallGuard", "ConnectGuard");
                        break;
                }
            }

            private void DownloadAndInstallDriver(DeviceConnectPrepareStatus prepareStatus, double progressWeight, int showDebugTimes)
            {
                // Recording the current percent first lets the child's 0–100 progress map onto the
                // rest of this task's bar.
                this.downloadStartPercent = LastPercent;
                this.downloadProgressWeight = progressWeight;
                this.downloadInstallTask = new DriverProcessTask(this, connection, prepareStatus, showDebugTimes, wndOwner, OnDownloadInstallCompleted, null);
                downloadInstallTask.ProgressChanged += OnDownloadInstallProgress;
                downloadInstallTask.StepChanged += OnDownloadStepChanged;

                downloadInstallTask.Start();
                // The connection is told about the install only after Start, so
                // WaitDriverInstallDone sees a task that is already running.
                connection.DriverInstallStart(downloadInstallTask);
            }

            private void OnDownloadInstallCompleted(object sender, SyncCompletedEventArgs e)
            {
                // Child tasks are cancelled and the connection's registration is cleared before
                // the field is nulled, so waiters stop referring to the finished install.
                CancelChildrenTasks();
                connection.DriverInstallFinish(this.downloadInstallTask);
                this.downloadInstallTask = null;
                string result;
                if (e.IsSuccessCompleted)
                {
                    result = "success";
                }
                else result = "fail";
                Syromex.DataCollect.GATracker.Instance.TrackEvent("Connect_Behaviour", "Connect_InstallDriver", result);
            }

            private void OnDownloadStepChanged(object sender, IAsyncTaskStepEventArgs e)
            {
                OnStepChanged(e);
            }

            private void OnDownloadInstallProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
            {
                // Example: with a start of 10, a weight of 0.5 and the child at 40, the result is
                // 10 + round(20) = 30. It is reported only if it is above LastPercent, so the bar
                // never moves back.
                double percent = this.downloadStartPercent + Math.Round(this.downloadProgressWeight * e.ProgressPercentage);
                if (percent > LastPercent)
                {
                    OnProgress(percent);
                }
            }

            /// <summary>
            /// Returns false when no install is registered; otherwise it blocks and returns the
            /// result of WaitDone.
            /// </summary>
            private bool WaitDriverDone()
            {
                AsyncTask task = this.downloadInstallTask;
                return task != null && task.WaitDone();
            }

            protected override bool OnWork(object workUserState)
            {
                // Normal and PrepareUpgrading count as done while the connection is Connecting or
                // Connected, but Recovery counts as done only when it is Connected. Either case
                // returns true before any hooks run.
                if (this.toStatus == DeviceConnectionToStatus.Normal || this.toStatus == DeviceConnectionToStatus.PrepareUpgrading)
                {
                    if(connection.Status == DeviceConnectionStatus.Connecting || connection.Status == DeviceConnectionStatus.Connected)
                    {
                        return true;
                    }
                }
                else if(this.toStatus == DeviceConnectionToStatus.Recovery)
                {
                    if(connection.Status == DeviceConnectionStatus.Connected)
                    {
                        return true;
                    }
                }
                connection.OnBeginConnected(this);
                try
                {
                    DeviceWorkingMode mode = this.connection.DeviceInfo.WorkingMode;
                    switch (mode)
                    {
                        case DeviceWorkingMode.Normal:
                        case DeviceWorkingMode.Boot:
                        case DeviceWorkingMode.Flash:
                        case DeviceWorkingMode.Repair:
                            connection.Status = DeviceConnectionStatus.Downloading;
                            break;
                    }

                    int tryIndex = 0;
                    bool bSuccess = false;
                    int showDebugTimes = 0;
                    // The first pass always runs. Later passes run only while the task can
                    // continue, nothing has succeeded, and the status is still not Normal.
                    while (this.CanContinue && !bSuccess && (tryIndex == 0 || connection.Status != DeviceConnectionStatus.Normal))
                    {
                        tryIndex++;
                        OnProgress(5);
                        double weight = 1.0;

                        connection.TipStatus = DeviceConnectionTipStatus.Normal;
                        connection.Status = DeviceConnectionStatus.Checking;
                        OnStepChanging("Checking", TaskStep.Checking);

                        // Waits up to 20 s, and cancelling this task stops the wait.
                        WaitForPendingInstallEvents(20000);

                        OnStepChanged(0.05);

                        if (IsCancelled)
                        {
                            return false;
                        }

                        IDeviceNodeInfo node = connection.DeviceInfo.DeviceNode;
                        IDeviceNodeInfo childNode = connection.DeviceInfo.FindExpectInterface();
                        // Repair is tried only from the second pass on, when the node does not
                        // work or is dodgy, or when the expected interface node does not work.
                        if (node != null && tryIndex > 1
                            && (node.Status == DeviceNodeStatus.NotWork 
                                || node.Status == DeviceNodeStatus.Dodgy
                                || (childNode != null && childNode.Status == DeviceNodeStatus.NotWork)))
                        {
                            // A successful repair starts a new pass, which checks and connects
                            // again.
                            bool bFixed = ExecuteTask(connection.GetFixOfflineTask(true),0.0);
                            if (bFixed)
                            {
                                continue;
                            }

                            // When the fix fails, the status becomes NotFind and the task waits
                            // for a replug. A failed wait ends the connect with false; otherwise a
                            // new pass begins.
                            connection.Status = DeviceConnectionStatus.NotFind;
                            OnStepChanging("NeedReplug", TaskStep.WaitReplug);
                            WaitReplugTask replugTask = new WaitReplugTask(connection);
                            if(!ExecuteTask(replugTask, 0.0))
                            {
                                return false;
                            }
                            continue;
                        }

                        DeviceConnectPrepareStatus prepareStatus = connection.ConnectPrepareCheck();
                        OnStepChanged(0.1);
                        weight -= 0.2;

                        // With OnlyWaitReady, no driver install starts, and a failed ready wait
                        // ends the connect with false after the 3 s pause.
                        bool onlyWait = ((options & ConnectionOptions.OnlyWaitReady) == ConnectionOptions.OnlyWaitReady);
                        if (!IsCancelled && (prepareStatus & DeviceConnectPrepareStatus.Connected) != DeviceConnectPrepareStatus.Connected)
                        {
                            connection.Status = DeviceConnectionStatus.WaitingReady;
                            showDebugTimes++;
                            if(!ExecuteTask(connection.GetWaitReadyTask(WaitReadyState.VirtualSerialMTP, wndOwner, options, null, null), 0.0))
                            {
                                if (IsCancelled)
                                {
                                    break;
                                }
                                Sleep(3000);
                                if (onlyWait)
                                {
                                    return false;
                                }
                            }

                            if (IsCancelled)
                            {
                                break;
                            }

                            // Keeps a Normal status that was reached during the wait, because
                            // Normal is what stops further passes.
                            if(connection.Status != DeviceConnectionStatus.Normal)
                            {
                                connection.Status = DeviceConnectionStatus.Checking;
                            }

                            OnStepChanging("Checking", TaskStep.Checking);
                            // This wait allows up to 120 s, much longer than the first check,
                            // since drivers may still be installing after the device became ready.
                            WaitForPendingInstallEvents(120000);

                            if (IsCancelled)
                            {
                                break;
                            }

                            prepareStatus = connection.ConnectPrepareCheck();
                        }

                        if (!IsCancelled && !onlyWait )
                        {
                            // A driver install starts only when the status is not Normal, the
                            // prepare check lacks the Normal flag, and the node is available. It
                            // then runs alongside the connect task below.
                            if (connection.Status != DeviceConnectionStatus.Normal
                                && (prepareStatus & DeviceConnectPrepareStatus.Normal) != DeviceConnectPrepareStatus.Normal
                                && node != null && node.IsAvailable)
                            {
                                connection.Status = DeviceConnectionStatus.Reseting;
                                weight -= 0.5;
                                DownloadAndInstallDriver(prepareStatus, 0.5, showDebugTimes);
                            }
                        }

                        if (IsCancelled)
                        {
                            break;
                        }

                        AsyncTask connectTask = connection.GetConnectTask(this.toStatus, wndOwner, options, null, null);
                        // The connect task gets whatever progress weight remains.
                        bSuccess = ExecuteTask(connectTask, string.Empty, 0, RemainWeight);
                        
                        // If the connect failed, this waits for any driver install. The loop ends
                        // when the connect succeeded or there was no install (or its wait returned
                        // false), provided the status is not Reserving, a fresh prepare check
                        // still matches, and that check has the Connected flag. Example: if the
                        // connect failed but the install completed, a new pass starts.
                        if ((bSuccess || !WaitDriverDone()) && (
                            connection.Status != DeviceConnectionStatus.Reserving
                            && connection.ConnectPrepareCheck() == prepareStatus
                            && (prepareStatus & DeviceConnectPrepareStatus.Connected) == DeviceConnectPrepareStatus.Connected)
                            )
                        {
                            break;
                        }
                    }

                    return bSuccess;
                }
                finally
                {
                    // A Checking status left when the task ends, whether by cancel, break or an
                    // exception, becomes NotConnected before listeners are told.
                    if (connection.Status == DeviceConnectionStatus.Checking)
                    {
                        connection.Status = DeviceConnectionStatus.NotConnected;
                    }

                    DeviceConnectingEventArgs e = new DeviceConnectingEventArgs(this, connection.Status, IsCancelled);
                    // OnConnected runs only for an online connection, but OnEndConnected always
                    // pairs with the OnBeginConnected call above.
                    if(connection.IsOnline)
                    {
                        connection.OnConnected(e);
                    }
                    connection.OnEndConnected(e);

                    // Starts the cloud driver collector only after a Connected result, and not for
                    // the Primitive or VIP platforms.
                    if (connection.Status == DeviceConnectionStatus.Connected && connection.DeviceInfo.OSPlatform != MobilePlatformID.Primitive && connection.DeviceInfo.OSPlatform != MobilePlatformID.VIP)
                    {
                        new ZALRELIN.Device.DriverManager.CloudDriverCollectorTask(connection.DeviceInfo.Id,connection.DeviceInfo.Brand,connection.DeviceInfo.Model).Start();
                    }
                }
            }

            private void WaitForPendingInstallEvents(int msec)
            {
                // Passes this task, so cancelling the connect also ends the wait.
                this.connection.WaitForPendingInstallEvents(this, msec);
            }
        }
    }
}
