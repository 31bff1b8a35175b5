/*
 * Runs a phone-to-phone transfer that splits its content tasks into AFC file transfers and other
 * content transfers, and runs the two groups side by side. OnWork checks that both devices are
 * online and measures the source's used storage. It then pulls every IAfcTransferTask out of Tasks
 * into a HuaWeiAfcTransferTask and either runs that task alone or runs ParallelAfcDBTask, which
 * pairs it with DBLoadTransferTask and then runs an AlarmClock task last. After their bulk copy
 * the AFC tasks go back into Tasks unless cancelled, so the Total* sums and the failure summary
 * count them again. OnProgress rewrites remaining-time figures from estimates built on storage
 * used and fixed transfer speeds, and cache clearing may run at the end unless the task was
 * cancelled.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Threading;
using System.Timers;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.IOS;

namespace ZALRELIN.Device.Transfer {
    /// <summary>
    /// 使用新AFC传输的传输
    /// </summary>
    public class OTGHuaWeiDeviceTransferTask : MultiTransferTask, IMobileDeviceTransferTask, IMobileTransferTask {
        /// <summary>
        /// Content types handed to the constructor and exposed unchanged through Contents;
        /// TaskContents is instead recomputed from whatever tasks Tasks holds at that moment.
        /// </summary>
        protected TransferContentType contents;
        /// <summary>
        /// Wraps all AFC content tasks, stays null when Tasks held none, and is rebuilt on every
        /// OnWork call. ParallelAfcDBTask compares against this reference to pick the AFC weight.
        /// </summary>
        private HuaWeiAfcTransferTask huaWeiAfcTransferTask;
        /// <summary>
        /// Bytes used on the source, filled in OnWork; both the space check and the remaining-time
        /// estimate read it, and a value of zero or less means no estimate is made.
        /// </summary>
        private long sourceDeviceStorageUsed = 0;
        /// <summary>
        /// True when every content task was an AFC task; OnWork then skips the parallel path, and
        /// the estimate applies the AFC speed to the whole used size.
        /// </summary>
        private bool isOnlyAfcTask = false;
        /// <summary>
        /// Set once GetAfcContentTasks meets any AFC task and never cleared. With quick backup and
        /// no known AFC size it lowers the backup speed in the estimate.
        /// </summary>
        private bool afcTaskChoose = false;
        /// <summary>
        /// Cached full-transfer estimate. TimeSpan zero means not yet computed, so OnProgress keeps
        /// retrying until a nonzero estimate comes back.
        /// </summary>
        private TimeSpan remainingTimeSpan = TimeSpan.FromSeconds(0d);
        /// <summary>
        /// AFC byte total. SetAfcTransferSize sets a start value, GetAfcContentTasks adds each AFC
        /// type's size from the source statistics, and the space check and time estimate read the
        /// result.
        /// </summary>
        private long afctransfersize = 0;
        /// <summary>
        /// Multiplier for the heartbeat progress value; nothing in this class changes it, so each
        /// tick reports 0.1.
        /// </summary>
        private int ntimeload = 1;
        /// <summary>
        /// Heartbeat timer, created on first use in OnWork for iOS sources and stopped once the
        /// storage probe returns.
        /// </summary>
        private System.Timers.Timer timer = null;
        /// <summary>
        /// Last AFC need size seen by OnProgress, so the AFC time is recomputed only when that size
        /// changes.
        /// </summary>
        private long lastAfcNeedAllSize = 0;
        public OTGHuaWeiDeviceTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice,
            TransferContentType contents, TransferOptions options, SyncCompletedHandler completed, System.Object userState)
            : base(sourceDevice, destDevice, options, completed, userState) {
            // The content tasks are the caller's to add; a lost phone cancels the transfer, a
            // successful one reports 100.
            this.contents = contents;
            CompleteProgress = true;
            if (sourceDevice != null) {
                // Paired with the removals in Dispose, so a disposed task no longer reacts when
                // either phone drops.
                sourceDevice.Connection.Losted += OnConnectionLosted;
            }
            if (destDevice != null) {
                destDevice.Connection.Losted += OnConnectionLosted;
            }
        }
        /// <summary>
        /// 回收资源
        /// </summary>
        /// <param name="disposing"></param>
        protected override void Dispose(bool disposing) {
            if (sourceDevice != null) {
                sourceDevice.Connection.Losted -= OnConnectionLosted;//源设备断开连接就取消任务
            }
            if (destDevice != null) {
                destDevice.Connection.Losted -= OnConnectionLosted;//目的设备断线，取消任务
            }
            base.Dispose(disposing);
        }

        void OnConnectionLosted(object sender, EventArgs e) {
            this.Cancel();
        }
        /// <summary>
        /// Overwrites the AFC byte total. GetAfcContentTasks adds to this field during OnWork, so a
        /// value set before the run becomes the base that the per-type sizes are added to.
        /// </summary>
        public void SetAfcTransferSize(long afcsize) {
            this.afctransfersize = afcsize;
        }
        /// <summary>
        /// 记录设备信息
        /// </summary>
        private void LogDevicesInfo() {
            // Each device block is skipped when its device is null, and each info group when its
            // info object is null, so partial information still logs what exists.
            if (sourceDevice != null) {
                IDeviceBaseInfo sdBase = sourceDevice.Connection.DeviceInfo;
                if (sdBase != null) {
                    Loger.Trace(String.Format("Source device id:{0}", sdBase.Id));
                    Loger.Trace(String.Format("Source device manufacturer:{0}", sdBase.Manufacturer));
                    Loger.Trace(String.Format("Source device model:{0}", sdBase.Model));
                    // The serial number is passed through AndroidTrimLength before it reaches the
                    // log instead of being logged as read.
                    string sn = System.StringUtils.AndroidTrimLength(sdBase.PSN, 4, true);
                    Loger.Trace(String.Format("Source device sn:{0}", sn));
                    Loger.Trace(String.Format("Source device name:{0}", sdBase.DisplayName));
                    Loger.Trace(String.Format("Source device os:{0}", sdBase.OSPlatform.ToString()));
                }
                IDeviceInfo sInfo = sourceDevice.DeviceInfo;
                if (sInfo != null) {
                    Loger.Trace(String.Format("Source device version:{0}", sInfo.OSVersion));
                    Loger.Trace(String.Format("Source device carrier:{0}", sInfo.Carrier));
                    Loger.Trace(String.Format("Source device locale:{0}", sInfo.Locale));
                    Loger.Trace(String.Format("Source device battery:{0}", sInfo.BatteryLevel));
                    Loger.Trace(String.Format("Source device timezone:{0}", sInfo.TimeZone));
                }
            }
            if (destDevice != null) {
                IDeviceBaseInfo ddBase = destDevice.Connection.DeviceInfo;
                if (ddBase != null) {
                    Loger.Trace(String.Format("Dest device id:{0}", ddBase.Id));
                    Loger.Trace(String.Format("Dest device manufacturer:{0}", ddBase.Manufacturer));
                    Loger.Trace(String.Format("Dest device model:{0}", ddBase.Model));
                    string sn = System.StringUtils.AndroidTrimLength(ddBase.PSN, 4, true);
                    Loger.Trace(String.Format("Dest device sn:{0}", sn));
                    Loger.Trace(String.Format("Dest device name:{0}", ddBase.DisplayName));
                    Loger.Trace(String.Format("Dest device os:{0}", ddBase.OSPlatform.ToString()));
                }
                IDeviceInfo dInfo = destDevice.DeviceInfo;
                if (dInfo != null) {
                    Loger.Trace(String.Format("Dest device version:{0}", dInfo.OSVersion));
                    Loger.Trace(String.Format("Dest device carrier:{0}", dInfo.Carrier));
                    Loger.Trace(String.Format("Dest device battery:{0}", dInfo.BatteryLevel));
                    Loger.Trace(String.Format("Dest device locale:{0}", dInfo.Locale));
                    Loger.Trace(String.Format("Dest device timezone:{0}", dInfo.TimeZone));
                }
            }
            // TaskContents is the OR of the types of the tasks now in Tasks, which can differ from
            // the contents given to the constructor.
            Loger.Trace(String.Format("Transfer contents {0}", TaskContents));
            Loger.Trace(String.Format("Transfer options: {0}", options));
        }
        /// <summary>
        /// 连接设备
        /// </summary>
        private bool CheckDeviceIsOnline() {
            // Source and destination are handled differently: a failed source reconnect ends the
            // check with false, while a failed destination reconnect is logged and reported as
            // success so the transfer still goes ahead.
            bool isok = true;
            if (!sourceDevice.Connection.IsOnline) {
                Loger.Warn("MobileDeviceTransferTask sourceDevice is Offline");
                // An offline device gets a connect task that is run inline with weight zero, so
                // reconnecting takes no share of progress. If BeginConnect returns null there is
                // nothing to wait on and the result stays true.
                IAsyncTask connectTask = sourceDevice.Connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null);
                if (connectTask != null) {
                    isok = ExecuteTask(connectTask, 0d);
                    if (!isok) {
                        return isok;
                    }
                }
            }
            if (!destDevice.Connection.IsOnline) {
                Loger.Warn("MobileDeviceTransferTask destDevice is Offline");
                IAsyncTask connectTask = destDevice.Connection.BeginConnect(DeviceConnectionToStatus.Connected, IntPtr.Zero, ConnectionOptions.None, null, null);
                if (connectTask != null) {
                    isok = ExecuteTask(connectTask, 0d);
                    if (!isok) {//不中断跟事务传输
                        isok = true;
                        Loger.Error("MobileDeviceTransferTask.OnWork destDevice is offline error.try Transfer!!!");
                    }
                }
            }
            return isok;
        }
        protected override void OnPreExecute() {
            base.OnPreExecute();
            List<AppDocumentTransferTask> appTasks = new List<AppDocumentTransferTask>();
            foreach (var item in Tasks) {
                IContentTransferTask task = (IContentTransferTask)item;
                // Every task present before execution gets this class's StepChanged filter; OnWork
                // detaches and reattaches it before cleanup so the handler is not added twice.
                task.StepChanged += new IAsyncTaskStepEventHandler(OnStepChanged);
                AppDocumentTransferTask doc = task as AppDocumentTransferTask;
                if (doc != null) {
                    appTasks.Add(doc);
                }
            }
        }

        void OnStepChanged(object sender, IAsyncTaskStepEventArgs e) {
            IAsyncTaskControl item = sender as IAsyncTaskControl;
            // Drops steps from direct children that are not Running. Steps from running children,
            // from deeper tasks, or from senders that are not IAsyncTaskControl are passed on.
            if (item != null && item.ParentTask == this && item.State != AsyncTaskState.Running) {
                //并行任务的子任务状态改变不通知对应的进度状态
            } else {
                base.OnStepChanged(e);
            }
        }
        private void DoTimer(object sender, ElapsedEventArgs e) {
            // Heartbeat: each tick reports a TransferHeart step and a fixed progress value, so
            // listeners keep seeing activity while the source storage is probed.
            base.OnStepChanged("TransferHeart", "TransferHeart", TaskCompletedStatus.Succeed);
            base.OnProgress(0.1 * ntimeload);
            Loger.WriteLine("Device LoadInfo heart=====================================" + System.DateTime.Now.ToString(), LogLevel.WarnHint);
        }
        /// <summary>
        /// 执行任务
        /// </summary>
        /// <param name="workUserState">任务状态</param>
        protected override bool OnWork(object workUserState) {
            // The result stays true only if the online check passes and each executed part
            // succeeds; the cleanup loop folds every task's result in with &=.
            bool pendding = true;
            Loger.Trace("Transfer begin");
            LogDevicesInfo();
            Loger.Trace("Transfer check device is online");
            // An offline source that cannot be reconnected ends the run here with ErrorText set,
            // before any task starts and before any cache is cleared.
            pendding = CheckDeviceIsOnline();
            Loger.Trace("After Transfer check device is online: " + pendding.ToString());
            if (!pendding) {
                Loger.WriteLine("Device is not online,  please reconnect", LogLevel.WarnHint);
                this.ErrorText = "Device is not online";
                return pendding;
            }
            try {
                try {
                    // Only iOS sources get the heartbeat. Failures while starting it or reading
                    // the display name are logged and do not stop the transfer.
                    if (sourceDevice.Connection is ZALRELIN.Device.IOS.IIOSDeviceConnection) {
                        if (timer == null) {
                            // The interval is 30 * 1000 milliseconds and repeats; the timer is
                            // built once per instance and restarted on later runs.
                            timer = new System.Timers.Timer(30 * 1000);
                            timer.AutoReset = true;
                            timer.Enabled = true;
                            timer.Elapsed += DoTimer;
                        }
                        timer.Start();
                        var iosConn = (ZALRELIN.Device.IOS.IIOSDeviceConnection)sourceDevice.Connection;
                        Loger.WriteLine("Source device is: " + iosConn.BaseDevice.Info.DisplayName, LogLevel.WarnHint);
                    }
                } catch (System.Exception e) {
                    Loger.WriteLine("Load source device info failed: ", e);
                }
                //加载源设备数据
                Loger.Trace("Transfer start get source storage used");
                // Read from cache; see GetSourceStorageUsed for the fallbacks. The timer is
                // stopped right after, whether or not this run started it.
                sourceDeviceStorageUsed = GetSourceStorageUsed(SyncLoadKind.FromCache, 0);
                if (timer != null) {
                    timer.Stop();
                }
                Loger.Trace("End Transfer start get source storage used: " + sourceDeviceStorageUsed);
                // Reset so OnProgress recomputes the estimate from this run's storage figure and
                // AFC size.
                remainingTimeSpan = TimeSpan.FromSeconds(0);
                //检查任务里面是否存在Afc任务
                huaWeiAfcTransferTask = null;
                // AFC tasks leave Tasks before anything runs, so the DB path never copies them;
                // HuaWeiAfcTransferTask adds them back after its bulk copy.
                List<IAfcTransferTask> afcTasks = GetAfcContentTasks();
                if (afcTasks != null) {
                    foreach (var afcTask in afcTasks) {
                        Tasks.Remove(afcTask);
                    }
                    if (afcTasks.Count > 0) {
                        huaWeiAfcTransferTask = new HuaWeiAfcTransferTask(this, afcTasks);
                    }
                }
                isOnlyAfcTask = false;
                // Example: if every task was an AFC task, Tasks is now empty and isOnlyAfcTask
                // becomes true; a single non-AFC task left behind keeps the parallel path.
                if (huaWeiAfcTransferTask != null && Tasks.Count <= 0) {
                    isOnlyAfcTask = true;
                }
                Loger.Trace("Transfer start run tasks");
                // In the mixed path CheckSpace(0) always returns true, so only CanContinue decides
                // whether the parallel task runs with 0.96 of the weight; a shortfall only raises
                // an InsufficientSpace step.
                if (isOnlyAfcTask) {
                    Loger.Trace("Transfer start only afc task");
                    // The AFC need size replaces the storage figure, so the AFC-only estimate uses
                    // the bytes the AFC copy will move. Reading it also creates the perform task
                    // if needed.
                    sourceDeviceStorageUsed = huaWeiAfcTransferTask.CalculNeedAllSize;
                    // RemainWeight gives the AFC task all the progress not yet used.
                    pendding = ExecuteTask(huaWeiAfcTransferTask, RemainWeight);
                    Loger.Trace("Transfer end only afc task");
                } else {
                    //不管存在不存在Afc 任务
                    if (CheckSpace(0) && CanContinue) {
                        //并行点在这  ，开始进入并行加载
                        pendding = ExecuteTask(new ParallelAfcDBTask(this), 0.96);
                    }
                    // After the parallel run, each task still in Tasks, including AFC tasks put
                    // back, has its cleanup task run with weight zero; a failed cleanup makes the
                    // overall result false.
                    foreach (IContentTransferTask task in Tasks) {
                        task.StepChanged -= OnStepChanged;
                        task.StepChanged += OnStepChanged;
                        pendding &= ExecuteTask(task.Cleanup(ExpectTaskState.None, null, null), 0d);
                    }
                }
                // Cancels the AFC wrapper when the whole transfer was cancelled, on either path.
                if (IsCancelled && huaWeiAfcTransferTask != null) {
                    huaWeiAfcTransferTask.Cancel();
                }
            } finally {
                Loger.WriteLine("End transfer tasks, start delete cache", LogLevel.WarnHint);
                // Runs even when the try part throws. A failure summary is built only when there
                // is no specific error text yet or the text is the generic "Error".
                if (string.IsNullOrEmpty(this.ErrorText)
                    || this.ErrorText == "Error")
                {
                    string taskErrorText = string.Empty;
                    // Example: failed Music and Videos tasks give "Music,Videos transfer error".
                    // If no ContentTransferTask failed, ErrorText is left as it was.
                    foreach (IAsyncTask task in Tasks)
                    {
                        ContentTransferTask contentTask = task as ContentTransferTask;
                        if ((contentTask != null) && contentTask.IsFailure)
                        {
                            if (0 < taskErrorText.Length)
                            {
                                taskErrorText += ",";
                            }
                            taskErrorText += contentTask.ContentType.ToString();
                        }
                    }
                    if (0 < taskErrorText.Length)
                    {
                        taskErrorText += " transfer error";
                        this.ErrorText = taskErrorText;
                    }
                }
                // Cache is cleared when ClearCacheFilesOnCompleted is set, or when
                // ClearCacheFilesOnSuccess is set and the succeeded count reaches the total.
                // Because && binds tighter than ||, the first flag alone is enough; with zero
                // items counted both counts are zero and the success branch also applies.
                if (!IsCancelled) {
                    if ((options & TransferOptions.ClearCacheFilesOnCompleted) == TransferOptions.ClearCacheFilesOnCompleted ||
                        (TotalSucceededCount >= TotalTransferCount) && ((options & TransferOptions.ClearCacheFilesOnSuccess) == TransferOptions.ClearCacheFilesOnSuccess)) {
                        Loger.WriteLine("Transfer completed to clear cache files", LogLevel.WarnHint);
                        // These two steps bracket the cache clearing so listeners see its start
                        // and its end.
                        OnStepChanged("TransferDataCompleted", "CleanCacheFiles", TaskCompletedStatus.Succeed);
                        Sleep(1000);//防止Ios底层崩溃
                        // Clearing runs synchronously with the remaining weight, inside the
                        // finally block, so it also runs after an exception in the try part unless
                        // the task is cancelled.
                        Loger.WriteLine("start delete cache====================", LogLevel.WarnHint);
                        //存在这代码点在做点恢复操作，其他的点在库的析构里面删除，可能都会有在运行的情况下被清理掉cache文件夹
                        ExecuteTask(ClearCacheFiles(ExpectTaskState.None, TransferClearCacheFilesOptions.Default, null, null), RemainWeight);
                        Loger.WriteLine("End delete cache====================", LogLevel.WarnHint);
                        OnStepChanged("TransferDataCompleted", "CleanCacheFilesCompleted", TaskCompletedStatus.Succeed);
                    }
                }
            }
            Loger.WriteLine("========================OTGHuaWeiDeviceTransfer end=================", LogLevel.WarnHint);
            return pendding;
        }
        /// <summary>
        /// 任务完成提示
        /// </summary>
        /// <param name="e">任务完成后的事件返回状态</param>
        protected override void OnCompleted(SyncCompletedEventArgs e) {
            // The summary is skipped only when the task was cancelled with state None; the failure
            // count and size are totals minus succeeded values.
            if (!IsCancelledAndStateNone) {
                Loger.Trace(String.Format(
                        "Transfer {0} completed, totalCount:{1}, totalSize:{2}, succeededCount:{3}, "
                        + "succeededSize:{4}, failuredCount:{5}, failuredSize:{6}, dupicatedCount:{7}, with time:{8}",
                        CompletedStatus.ToString(), TotalTransferCount, LongUtils.ToBinaryBytesString(TotalTransferSize), TotalSucceededCount,
                        LongUtils.ToBinaryBytesString(TotalSucceededSize), (TotalTransferCount - TotalSucceededCount), LongUtils.ToBinaryBytesString(TotalTransferSize - TotalSucceededSize), TotalDuplicatedCount, WorkingTime));
            }
            Loger.Flush();
            base.OnCompleted(e);
            // When this process runs on Android and the destination is a local connection, both
            // devices are reset after completion; a destination without reset support is
            // disconnected instead.
            if (OSUtils.IsAndroid) {
                var desConn = destDevice.Connection as IAndroidDeviceConnection;
                if (desConn != null && desConn.IsLocalConnection) {
                    IMobileResetSync mrs = sourceDevice as IMobileResetSync;
                    if (mrs != null) {
                        mrs.Reset();
                    }
                    mrs = destDevice as IMobileResetSync;
                    if (mrs != null) {
                        mrs.Reset();
                    } else {
                        destDevice.Connection.DisConnect(null, null);
                    }
                }
            }
        }
        protected override void OnProgress(ProgressChangedEventArgs e) {
            CancelableProgressChangedEventArgs pe = e as CancelableProgressChangedEventArgs;
            if (pe != null) {
                // The estimate is computed lazily from the first cancelable progress event and
                // retried while it is zero, for example while the used size is still unknown.
                if (remainingTimeSpan == TimeSpan.FromSeconds(0)) {
                    remainingTimeSpan = this.RemainingTimeBySpaceSize(afctransfersize);
                }
                TimeSpan remainingTime = pe.RemainingTime;
                if (remainingTimeSpan != TimeSpan.FromSeconds(0)) {
                    // Scales the full estimate by the unfinished fraction: a 600 second estimate
                    // at 25 percent gives 600 × 0.75 = 450 seconds. With no estimate, the incoming
                    // remaining time is kept.
                    remainingTime = TimeSpan.FromSeconds(remainingTimeSpan.TotalSeconds * ((100 - pe.HiProgressPercentage) / 100d));
                }
                // In the mixed path, when the AFC need size changes, the AFC time at the default
                // speed replaces the remaining time if it is larger. This raise applies only to
                // the event where the size changed.
                if (isOnlyAfcTask == false && huaWeiAfcTransferTask != null && huaWeiAfcTransferTask.NeedAllSize > 0 && lastAfcNeedAllSize != huaWeiAfcTransferTask.NeedAllSize) {
                    lastAfcNeedAllSize = huaWeiAfcTransferTask.NeedAllSize;
                    // Example at the default 31457280 bytes per second: a need of 3221225472 bytes
                    // gives 102 seconds after integer division.
                    TimeSpan afcTimeSpan = AfcTransferRemainingTime(huaWeiAfcTransferTask.NeedAllSize);
                    if (afcTimeSpan > remainingTime) {
                        remainingTime = afcTimeSpan;
                    }
                }
                // A new event carries the rewritten remaining time; other event types pass through
                // unchanged.
                CancelableProgressChangedEventArgs se = new CancelableProgressChangedEventArgs(pe.HiProgressPercentage, pe.ElapsedTime, remainingTime, pe.UserState);
                base.OnProgress(se);
            } else {
                base.OnProgress(e);
            }
        }
        //得到AFC传输任务
        private List<IAfcTransferTask> GetAfcContentTasks() {
            // Side effects: it sets afcTaskChoose and adds each AFC task's type size to
            // afctransfersize, so every call adds the sizes again.
            List<IAfcTransferTask> afcTasks = new List<IAfcTransferTask>();
            foreach (var item in Tasks) {
                if (item is IAfcTransferTask) {
                    IAfcTransferTask afctask = (IAfcTransferTask)item;
                    afcTaskChoose = true;
                    afctransfersize += GetContentTypeSize(afctask.ContentType);
                    afcTasks.Add(afctask);
                }
            }
            return afcTasks;
        }
        /// <summary>
        /// Takes the first matching branch in the order photos, camera videos, music, videos, so a
        /// combined flag gets only the first matching size. Camera video size is Photos size minus
        /// Pictures size. The result is 0 when statistics are missing or no branch matches.
        /// </summary>
        private long GetContentTypeSize(TransferContentType contentType) {
            long size = 0;
            if (sourceDevice != null && sourceDevice.Statistics != null) {
                if ((contentType & TransferContentType.CameraPhotos) == TransferContentType.CameraPhotos) {
                    size = sourceDevice.Statistics.Pictures.Size;
                } else if ((contentType & TransferContentType.CameraVideos) == TransferContentType.CameraVideos) {
                    size = sourceDevice.Statistics.Photos.Size - sourceDevice.Statistics.Pictures.Size;
                } else if ((contentType & TransferContentType.Music) == TransferContentType.Music) {
                    size = sourceDevice.Statistics.Musics.Size;
                } else if ((contentType & TransferContentType.Videos) == TransferContentType.Videos) {
                    size = sourceDevice.Statistics.Movies.Size;
                }
            }
            return size;
        }
        public TransferContentType TaskContents {
            get {
                // None when Tasks is empty.
                TransferContentType contents = TransferContentType.None;
                foreach (IContentTransferTask task in Tasks) {
                    contents |= task.ContentType;
                }
                return contents;
            }
        }
        public TransferContentType Contents {
            get { return contents; }
        }
        public Int32 TotalTransferCount {
            get {
                // Each Total* property sums one per-task figure over Tasks and skips zero or
                // negative values. AFC tasks are missing from these sums while they are out of
                // Tasks.
                Int32 totalTransferCount = 0;
                foreach (IContentTransferTask task in Tasks) {
                    Int32 transferCount = task.TransferCount;
                    if (transferCount > 0) {
                        totalTransferCount += transferCount;
                    }
                }
                return totalTransferCount;
            }
        }

        public Int64 TotalTransferSize {
            get {
                Int64 totalTransferSize = 0;
                foreach (IContentTransferTask task in Tasks) {
                    Int64 transferSize = task.TransferSize;
                    if (transferSize > 0) {
                        totalTransferSize += transferSize;
                    }
                }
                return totalTransferSize;
            }
        }

        public Int32 TotalProcessedCount {
            get {
                Int32 totalProcessedCount = 0;
                foreach (IContentTransferTask task in Tasks) {
                    Int32 ProcessedCount = task.ProcessedCount;
                    if (ProcessedCount > 0) {
                        totalProcessedCount += ProcessedCount;
                    }
                }
                return totalProcessedCount;
            }
        }

        public Int64 TotalProcessedSize {
            get {
                Int64 totalProcessedSize = 0;
                foreach (IContentTransferTask task in Tasks) {
                    Int64 ProcessedSize = task.ProcessedSize;
                    if (ProcessedSize > 0) {
                        totalProcessedSize += ProcessedSize;
                    }
                }
                return totalProcessedSize;
            }
        }

        public Int32 TotalSucceededCount {
            get {
                Int32 totalSucceededCount = 0;
                foreach (IContentTransferTask task in Tasks) {
                    Int32 succeededCount = task.SucceededCount;
                    if (succeededCount > 0) {
                        totalSucceededCount += succeededCount;
                    }
                }
                return totalSucceededCount;
            }
        }

        public Int64 TotalSucceededSize {
            get {
                Int64 totalSucceededSize = 0;
                foreach (IContentTransferTask task in Tasks) {
                    Int64 succeededSize = task.SucceededSize;
                    if (succeededSize > 0) {
                        totalSucceededSize += succeededSize;
                    }
                }
                return totalSucceededSize;
            }
        }



        public Int32 TotalContentCount {
            get {
                Int32 totalContentCount = 0;
                foreach (IContentTransferTask task in Tasks) {
                    Int32 contentCount = task.ContentCount;
                    if (contentCount > 0) {
                        totalContentCount += contentCount;
                    }
                }
                return totalContentCount;
            }
        }

        public Int64 TotalContentSize {
            get {
                Int64 totalContentSize = 0;
                foreach (IContentTransferTask task in Tasks) {
                    Int64 contentSize = task.ContentSize;
                    if (contentSize > 0) {
                        totalContentSize += contentSize;
                    }
                }
                return totalContentSize;
            }
        }
        /// <summary>
        /// Same rule as the other totals: only positive per-task duplicate counts are added.
        /// </summary>
        public Int32 TotalDuplicatedCount {
            get {
                Int32 totalDuplicatedCount = 0;
                foreach (IContentTransferTask task in Tasks) {
                    Int32 duplictedCount = task.DuplicatedCount;
                    if (duplictedCount > 0) {
                        totalDuplicatedCount += duplictedCount;
                    }
                }
                return totalDuplicatedCount;
            }
        }
        public event ProgressChangedEventHandler LoadProgressChanged;
        public void AddLoadTask(IAsyncTask loadTask) {
        }


        public IAsyncTask ClearCacheFiles(ExpectTaskState expectState, TransferClearCacheFilesOptions options, SyncCompletedHandler completed, object userState) {
            // OnClearCacheFiles is combined ahead of the caller's handler, so the source reset
            // runs first; a null completed leaves only the reset. The task starts at once with
            // expectState.
            return new ClearTransferCacheFilesTask(options, new SyncCompletedHandler(OnClearCacheFiles) + completed, userState).Start(expectState);
        }

        private void OnClearCacheFiles(object sender, SyncCompletedEventArgs e) {
            // Only the source is reset, and only when it supports IMobileResetSync.
            IMobileResetSync srs = sourceDevice as IMobileResetSync;
            if (srs != null) {
                srs.Reset();
            }
        }
        /// <summary>
        /// 估计剩余时间，根据选中的类型
        /// </summary>
        /// <returns></returns>
        public TimeSpan EstimatingRemainingTime(TransferContentType choosedTypes) {
            return TimeSpan.FromSeconds(0);
        }
        /// <summary>
        /// Whole seconds only: size is divided by speed in integer arithmetic, so less than one
        /// second's worth of data yields zero.
        /// </summary>
        private TimeSpan AfcTransferRemainingTime(long totalSize, long speed = 60 * 1024 * 1024 / 2) {
            return TimeSpan.FromSeconds(totalSize / speed);
        }
        private System.Version ProductTypeToVersion(string iOSProductType) {
            // Searches case-insensitively for "iphone", then "ipad", then "ipod", and parses the
            // text after the first prefix found, with commas turned into dots. Example:
            // "iPhone10,3" gives Version 10.3. An empty type, no prefix, or a tail System.Version
            // cannot parse (such as a single number "iPhone10") gives 12.1.
            string iphone = "iphone";
            string ipad = "ipad";
            string ipod = "ipod";
            string prefix = iphone;
            System.Version version = new System.Version(12, 1);
            if (!string.IsNullOrEmpty(iOSProductType)) {
                int index = iOSProductType.ToLower().IndexOf(iphone);
                if (index < 0) {
                    prefix = ipad;
                    index = iOSProductType.ToLower().IndexOf(ipad);
                    if (index < 0) {
                        prefix = ipod;
                        index = iOSProductType.ToLower().IndexOf(ipod);
                    }
                }
                if (index >= 0) {
                    try {
                        version = new System.Version(System.StringUtils.SafeReplace(iOSProductType.Substring(index + prefix.Length), ",", "."));
                    } catch (System.Exception e) {
                        Loger.WriteLine("ProductTypeToVersion failed: ", e);
                        version = new System.Version(12, 1);
                    }
                }
            }
            return version;
        }
        public TimeSpan RemainingTimeBySpaceSize(long afctransfersize) {
            TimeSpan remainingTime = TimeSpan.FromSeconds(0);
            // No estimate is made when the used size is unknown. The result stays zero, which
            // OnProgress treats as not yet computed.
            if (sourceDeviceStorageUsed > 0) {
                bool quickBackup = false;
                // Speeds are in bytes per second. iOS sources whose parsed product major number is
                // below 12 use the lower 20 and 80 MiB rates.
                long afcSpeed = 25 * 1024 * 1024;
                long backupSpeed = 100 * 1024 * 1024;
                // Only iOS connections supply the quick backup flag; other sources keep false and
                // use the AFC rate for the whole size.
                if (sourceDevice.Connection is ZALRELIN.Device.IOS.IIOSDeviceConnection) {
                    var iosConn = (ZALRELIN.Device.IOS.IIOSDeviceConnection)sourceDevice.Connection;
                    quickBackup = iosConn.BaseDevice.QuickBackup;
                    if (iosConn.BaseDevice.Info != null && !string.IsNullOrEmpty(iosConn.BaseDevice.Info.ProductType) && ProductTypeToVersion(iosConn.BaseDevice.Info.ProductType).Major < 12) {
                        afcSpeed = 20 * 1024 * 1024;
                        backupSpeed = 80 * 1024 * 1024;
                    }
                }
                // In the mixed path the longer of the AFC and backup times wins, and the result is
                // never below 300 seconds.
                TimeSpan minTime = TimeSpan.FromSeconds(300);
                if (isOnlyAfcTask) {
                    remainingTime = AfcTransferRemainingTime(sourceDeviceStorageUsed, afcSpeed);
                } else {
                    TimeSpan afcTime = TimeSpan.FromSeconds(0);
                    TimeSpan backupTime = TimeSpan.FromSeconds(0);
                    // The parameter here shadows the field of the same name. Example: 2 GiB of AFC
                    // data at 25 MiB/s gives 81 s, and 32 GiB used with quick backup at 100 MiB/s
                    // gives 327 s. The result is 327 s, above the 300 s floor.
                    if (afctransfersize > 0) {
                        afcTime = AfcTransferRemainingTime(afctransfersize, afcSpeed);
                        Loger.WriteLine("Estimate afc transfer time: " + afcTime.ToString(), LogLevel.WarnHint);
                    } else if (afcTaskChoose && quickBackup) {
                        backupSpeed = 50 * 1024 * 1024;
                    }
                    long usedSize = sourceDeviceStorageUsed;
                    if (usedSize > 0) {
                        if (quickBackup) {
                            backupTime = TimeSpan.FromSeconds(usedSize / backupSpeed);
                            Loger.WriteLine("Estimate quick backup transfer time: " + backupTime.ToString(), LogLevel.WarnHint);
                        } else {
                            backupTime = TimeSpan.FromSeconds(usedSize / afcSpeed);
                            Loger.WriteLine("Estimate backup transfer time: " + backupTime.ToString(), LogLevel.WarnHint);
                        }
                    }
                    remainingTime = backupTime > afcTime ? backupTime : afcTime;
                    remainingTime = minTime > remainingTime ? minTime : remainingTime;
                    Loger.WriteLine("Estimate transfer time is: " + remainingTime.ToString(), LogLevel.WarnHint);
                }
            } else {
                Loger.WriteLine("Load used size is 0", LogLevel.WarnHint);
            }
            return remainingTime;
        }
        /// <summary>
        /// Bucket estimate: AFC-only uses the default AFC speed on the used size; otherwise it
        /// returns a fixed time by used size. For example, 12 GiB falls in the 10 GiB bucket and
        /// gives 1500 seconds. Exactly 40 GiB gets 2700, since the top bucket is strictly above 40
        /// GiB, and a negative size falls to 300.
        /// </summary>
        public TimeSpan RemainingTimeBySpaceSize() {
            TimeSpan remainingTime = TimeSpan.FromSeconds(0);
            if (sourceDeviceStorageUsed != 0) {
                if (isOnlyAfcTask) {
                    remainingTime = AfcTransferRemainingTime(sourceDeviceStorageUsed);
                } else if (sourceDeviceStorageUsed > 40L * 1024 * 1024 * 1024) {
                    remainingTime = TimeSpan.FromSeconds(3660);
                } else if (sourceDeviceStorageUsed >= 20L * 1024 * 1024 * 1024) {
                    remainingTime = TimeSpan.FromSeconds(2700);
                } else if (sourceDeviceStorageUsed >= 10L * 1024 * 1024 * 1024) {
                    remainingTime = TimeSpan.FromSeconds(1500);
                } else if (sourceDeviceStorageUsed >= 5L * 1024 * 1024 * 1024) {
                    remainingTime = TimeSpan.FromSeconds(900);
                } else if (sourceDeviceStorageUsed >= 1L * 1024 * 1024 * 1024) {
                    remainingTime = TimeSpan.FromSeconds(600);
                } else {
                    remainingTime = TimeSpan.FromSeconds(300);
                }
            }
            return remainingTime;
        }
        /// <summary>
        /// Returns the first task whose type contains every bit of contentType, or null if none
        /// does. Passing None matches the first content task.
        /// </summary>
        public IContentTransferTask GetContentTask(TransferContentType contentType) {
            foreach (IAsyncTask item in Tasks) {
                IContentTransferTask task = item as IContentTransferTask;
                if (task != null && (task.ContentType & contentType) == contentType) {
                    return task;
                }
            }
            return null;
        }
        public IAsyncTask LoadContent(ExpectTaskState expectState, SyncLoadKind loadKind, TransferLoadContentMode loadMode, MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState) {
            // OnLoadCompleted is combined ahead of the caller's handler, and the load task
            // receives the live Tasks collection.
            return new MobileDeviceLoadTask(sourceDevice, Tasks, loadKind, loadMode, loadWay, new SyncCompletedHandler(OnLoadCompleted) + completed, userState).Start(expectState);
        }
        private void OnLoadCompleted(object sender, SyncCompletedEventArgs e) {
            // Totals are logged only for a load that was not cancelled; a cancelled load logs just
            // its status and elapsed time.
            if (!e.Cancelled) {
                Loger.Trace(String.Format("OTGHuaWeiDeviceTransferTask Transfer load {0}, totalCount:{1}, totalSize:{2}, with time:{3}",
                    e.Status, TotalContentCount, LongUtils.ToBinaryBytesString(TotalContentSize), e.ElapsedTime));
            } else {
                Loger.Trace(String.Format("OTGHuaWeiDeviceTransferTask Transfer load {0}, with time {1}", e.Status, e.ElapsedTime));
            }
            Loger.Flush();
        }
        protected long GetDestStorageAvailable(SyncLoadKind loadKind, StoreMedium medium, double weight) {
            // -1 means no storage of the requested medium was found. Since -1 is below any
            // positive need, CheckSpace counts it as insufficient.
            long available = -1;
            // curTask holds the storage load while it runs and is cleared afterwards; the load
            // uses the caller's weight.
            curTask = IMobileReadSyncHelper.Load(destDevice.StorageInfos, loadKind);
            ExecuteTask(curTask, weight);
            curTask = null;
            IStorageSpaceInfo storage = IStorageSpaceInfosHelper.GetStorage(destDevice.StorageInfos, medium);
            if (storage != null) {
                available = storage.Available;
            }
            return available;
        }
        protected long GetSourceStorageUsed(SyncLoadKind loadKind, double weight) {
            // Starts from the card's used bytes. Media statistics are loaded only when their size
            // is not yet positive, waiting with a limit of 60000, and the media size is then
            // subtracted. If the result goes negative, the user-data size is used. Example: 50 GiB
            // used minus 30 GiB media gives 20 GiB.
            long used = 0;
            try {
                if (sourceDevice.StorageInfos != null) {
                    IStorageSpaceInfo card = sourceDevice.StorageInfos.Card;
                    if (card != null) {
                        used = card.Used;
                    }
                }
                try {
                    if (sourceDevice.Statistics != null && sourceDevice.Statistics.Medias != null && sourceDevice.Statistics.Medias.Size <= 0) {
                        IMobileReadSyncHelper.Load(sourceDevice.Statistics).WaitDone(60000);
                        used -= sourceDevice.Statistics.Medias.Size;
                        if (used < 0) {
                            used = sourceDevice.Statistics.UserData.Size;
                        }
                    }
                } catch (System.Exception e) {
                    Loger.WriteLine("GetSourceStorageUsed load afcsize failed:", e);
                }
                // iOS fallback when nothing usable was found. Any exception is logged and the
                // value reached so far is returned, so callers may get zero.
                if (used <= 0 && sourceDevice.Connection is ZALRELIN.Device.IOS.IIOSDeviceConnection) {
                    used = ((ZALRELIN.Device.IOS.IIOSDeviceConnection)sourceDevice.Connection).BaseDevice.Info.UsedDataDiskSize;
                }
            } catch (System.Exception e) {
                Loger.WriteLine("GetSourceStorageUsed failed: ", e);
            }
            return used;
        }
        /// <summary>
        /// Used for the AFC need. It reports SpaceNeed and InsufficientSpace steps but returns true
        /// in every case, so the caller always moves on to its CanContinue check.
        /// </summary>
        private bool CheckSpace(long needSize, double weight) {
            if (needSize > 0) {
                OnStepChanging("SpaceNeed", needSize);
                if (CanContinue) {
                    long available = GetDestStorageAvailable(SyncLoadKind.FromCache, StoreMedium.Card, weight);
                    Loger.Warn(String.Format("CheckSpace2, need:{0}, available:{1}", LongUtils.ToBinaryBytesString(needSize), LongUtils.ToBinaryBytesString(available)));
                    if (available < needSize) {
                        OnStepChanging("InsufficientSpace", TaskStep.None);
                    }
                }
            }
            return true;
        }
        public virtual bool CheckSpace(double weight) {
            // When the summed transfer size is under 10 bytes, the need falls back to the source's
            // used storage, loading it first if it is not yet known.
            long needSize = TotalTransferSize;
            if (needSize < 10) {
                if (sourceDeviceStorageUsed <= 0) {
                    sourceDeviceStorageUsed = GetSourceStorageUsed(SyncLoadKind.FromCache, weight);
                }
                needSize = sourceDeviceStorageUsed;
            }
            // For an iOS source with quick backup the need becomes the AFC size plus 1 GiB; for
            // example, 3 GiB of AFC data gives 4 GiB needed, whatever the summed sizes were.
            if (sourceDevice.Connection is ZALRELIN.Device.IOS.IIOSDeviceConnection && ((ZALRELIN.Device.IOS.IIOSDeviceConnection)sourceDevice.Connection).BaseDevice.QuickBackup) {
                needSize = 0;
                needSize += afctransfersize;
                needSize += 1024L * 1024 * 1024;
            }
            // A zero need skips the destination query entirely. Returns true in every case; a
            // shortfall is reported only through the InsufficientSpace step.
            if (needSize > 0) {
                OnStepChanging("SpaceNeed", needSize);
                if (CanContinue) {
                    long available = GetDestStorageAvailable(SyncLoadKind.FromCache, StoreMedium.Card, weight);
                    Loger.Warn(String.Format("CheckSpace, need:{0}, available:{1}", LongUtils.ToBinaryBytesString(needSize), LongUtils.ToBinaryBytesString(available)));
                    if (available < needSize) {
                        OnStepChanging("InsufficientSpace", TaskStep.None);
                    }
                }
            }
            return true;
        }
        /// <summary>
        /// Preparation chain with fixed shares of its weight: the content check gets 0.04, the
        /// forced source load with thumbnails 0.9, and the destination content load 0.06. The two
        /// loads run only if the check passes.
        /// </summary>
        private class HuaWeiLoadTask : AsyncTask {
            private OTGHuaWeiDeviceTransferTask parentTask;
            public HuaWeiLoadTask(OTGHuaWeiDeviceTransferTask oTGHuaWeiDeviceTransferTask) : this(oTGHuaWeiDeviceTransferTask, null, null) { }
            public HuaWeiLoadTask(OTGHuaWeiDeviceTransferTask oTGHuaWeiDeviceTransferTask, SyncCompletedHandler completed, System.Object userState) {
                Name = "HuaWeiLoadTask";
                this.parentTask = oTGHuaWeiDeviceTransferTask;
            }
            protected override bool OnWork(Object workUserState) {
                bool isok = true;
                Loger.Trace("HuaWeiLoadTask.OnWork begin.");
                isok = ExecuteTask(new TransferCheckTask(parentTask.Tasks, true), 0.04);
                Loger.Trace("HuaWeiLoadTask TransferCheckTask over =" + isok.ToString());
                if (isok) {
                    IAsyncTask loadTask = parentTask.LoadContent(ExpectTaskState.None, SyncLoadKind.ForceNetwork, TransferLoadContentMode.ContentForPrepareTransferNoCheck, MobileResLoadWay.WithThumbnail, null, null);
                    isok = ExecuteTask(loadTask, 0.9);
                    Loger.Trace("HuaWeiLoadTask parentTask.LoadContent over =" + isok.ToString());
                    LoadDestDeviceContentTask loadDestDeviceContentTask = new LoadDestDeviceContentTask(parentTask.destDevice, parentTask.Tasks, null, null);
                    // The returned value is the destination load's result, because it is assigned
                    // over the source load's result.
                    isok = ExecuteTask(loadDestDeviceContentTask, 0.06);
                }
                Loger.Trace("HuaWeiLoadTask.OnWork over.");
                return isok;
            }
        }
        /// <summary>
        /// 华为 AFCTransfer BD 113数据库有问题，成员是关系，数据错误导致异常
        /// 方案：先执行Afc 任务，然后再执行DB任务，
        /// </summary>
        private class HuaWeiAfcTransferTask : AsyncTask {
            private OTGHuaWeiDeviceTransferTask parentTask;
            private List<IAfcTransferTask> afcTransferTasks;
            public AfcPerformTransferTask afcPerformTransferTask = null;
            public HuaWeiAfcTransferTask(OTGHuaWeiDeviceTransferTask oTGHuaWeiDeviceTransferTask, List<IAfcTransferTask> afcTransferTasks) {
                this.parentTask = oTGHuaWeiDeviceTransferTask;
                this.afcTransferTasks = afcTransferTasks;
                Name = "HuaWeiAfcTransferTask";
            }

            /// <summary>
            /// 初始化传输结构
            /// </summary>
            private void InitPerformTransfer() {
                // Builds the perform task only once. If the source is not an IAFCDevice or has no
                // AFCServicePool, it stays null, OnWork returns false, and NeedAllSize stays -1.
                Loger.WriteLine("AfcTransferTask OTG init preform=====", LogLevel.WarnHint);
                if (afcPerformTransferTask == null) {
                    var iafcDevice = parentTask.sourceDevice as IAFCDevice;
                    if (iafcDevice != null) {
                        if (iafcDevice.AFCServicePool != null) {
                            //防止连接新机因为存储一样毫秒级不一样
                            string tempServiceKey = parentTask.sourceDevice.DeviceInfo.SerialNumber + "_";
                            // The progress and completion handlers attach only here, so they are
                            // registered once per perform task.
                            afcPerformTransferTask = new AfcPerformTransferTask(iafcDevice, afcTransferTasks, tempServiceKey, null, null);
                            afcPerformTransferTask.AutoStart = false;//防止WUL 传输BaseTask ，由外部执行
                            afcPerformTransferTask.Completed += OnAfcTasks_Completed;
                            afcPerformTransferTask.ProgressChanged += OnAfcTransferTask_ProgressChanged;
                        } else {
                            Loger.Warn("HuaWeiAfcTransferTask.InitPerformTransfer iafcDevice.AFCServicePool==null.");
                        }
                    } else {
                        Loger.Warn("HuaWeiAfcTransferTask.InitPerformTransfer iafcDevice==null.");
                    }
                }
            }

            /// <summary>
            /// Order of work: build the perform task, measure the AFC need, report that need, copy
            /// in bulk with 0.8 of the weight, then run the individual AFC tasks in the rest. The
            /// result comes from the bulk copy alone; when the parent cannot continue, nothing runs
            /// and false is returned.
            /// </summary>
            protected override bool OnWork(object workUserState) {
                bool isok = false;
                InitPerformTransfer();
                if (afcPerformTransferTask != null) {
                    Loger.Warn("HuaWeiAfcTransferTask afcPerformTransferTask.CheckTransferSize begin.");
                    afcPerformTransferTask.CheckTransferSize();
                    Loger.Warn("HuaWeiAfcTransferTask afcPerformTransferTask.CheckTransferSize over.");
                    if (parentTask.CheckSpace(afcPerformTransferTask.NeedAllSize, 0d)) {
                        //如果前面的操作没有被取消，才执行afc传输
                        if (parentTask.CanContinue) {
                            Loger.WriteLine("HuaWeiAfcTransferTask will Execute afcPerformTransferTask ", LogLevel.WarnHint);
                            isok = ExecuteTask(afcPerformTransferTask, 0.8);
                            // Runs even when the bulk copy failed, unless this task was cancelled.
                            LateAfcTransferTasks(afcTransferTasks);
                        } else {
                            Loger.WriteLine("HuaWeiAfcTransferTask OTGHuaWeiDeviceTransferTask CanContinue is false ====", LogLevel.WarnHint);
                        }
                    } else {
                        Loger.Warn("HuaWeiAfcTransferTask.OnWork CheckSpace fale.");
                    }
                }
                return isok;
            }
            //将afcTransferTasks 任务添加到Tasks 里面去
            private void LateAfcTransferTasks(List<IAfcTransferTask> afcTransferTasks) {
                if (!IsCancelled) {
                    if (afcTransferTasks != null) {
                        // The remaining weight is split evenly: 0.2 over four tasks gives 0.05
                        // each. Each task rejoins the parent's Tasks before it runs, so parent
                        // totals include it; once cancellation is seen, later items are neither
                        // added nor run.
                        double itemWeight = RemainWeight / afcTransferTasks.Count;
                        foreach (var item in afcTransferTasks) {
                            if (!IsCancelled) {
                                parentTask.Tasks.Add(item);
                                ExecuteTask(item, itemWeight);
                            }
                        }
                    }
                } else {
                    // If already cancelled, every AFC task is cancelled instead, and none of them
                    // returns to the parent's Tasks.
                    if (afcTransferTasks != null) {
                        foreach (IAsyncTask task in afcTransferTasks) {
                            task.Cancel();
                        }
                    }
                }
            }
            /// <summary>
            /// 转换进度到总进度来。
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void OnAfcTransferTask_ProgressChanged(object sender, ProgressChangedEventArgs e) {
            }
            /// <summary>
            /// 记录完成时间
            /// </summary>
            /// <param name="sender"></param>
            /// <param name="e"></param>
            private void OnAfcTasks_Completed(object sender, SyncCompletedEventArgs e) {
            }

            /// <summary>
            /// Returns -1 before the perform task exists; OnProgress ignores values that are not
            /// positive.
            /// </summary>
            public long NeedAllSize {
                get {
                    if (afcPerformTransferTask != null) {
                        return afcPerformTransferTask.NeedAllSize;
                    }
                    return -1;
                }
            }
            /// <summary>
            /// Unlike NeedAllSize, it builds the perform task and measures before reading, and
            /// returns 0 when no perform task could be built.
            /// </summary>
            public long CalculNeedAllSize {
                get {
                    InitPerformTransfer();
                    if (afcPerformTransferTask != null) {
                        afcPerformTransferTask.CheckTransferSize();
                        return afcPerformTransferTask.NeedAllSize;
                    }
                    return 0;
                }
            }
        }
        /// <summary>
        /// 数据库加载任务
        /// </summary>
        private class DBLoadTransferTask : MultiAsyncTask {
            private OTGHuaWeiDeviceTransferTask parentTask;
            public DBLoadTransferTask(OTGHuaWeiDeviceTransferTask oTGHuaWeiDeviceTransferTask) {
                this.parentTask = oTGHuaWeiDeviceTransferTask;
            }
            protected override bool OnWork(object workUserState) {
                bool isok = true;
                Loger.Trace("DBLoadTransferTask.OnWork begin.");
                // Copies the parent's tasks into its own list, skipping AlarmClock, which
                // ParallelAfcDBTask runs afterwards. AFC tasks were removed from the parent's
                // Tasks beforehand, so they are not copied here.
                foreach (IAsyncTask task in parentTask.Tasks) {
                    if ((task as ContentTransferTask).ContentType == TransferContentType.AlarmClock) {
                        Loger.Trace("DBLoadTransferTask.OnWork find AlarmClock,Delayed transfer");
                    } else {
                        this.Tasks.Add(task);
                    }
                }
                // The load step gets 0.7 of this task's weight. A failed load still lets the
                // transfers run, but the result stays false.
                isok = ExecuteTask(new HuaWeiLoadTask(parentTask), 0.7);
                Loger.Trace("DBLoadTransferTask HuaWeiLoadTask over=" + isok.ToString());

                var maxParallelism = BaseConfig.Instance.Transfer.MultiTypeParallelism;
                Loger.Trace("DBLoadTransferTask.OnWork will DoExecuteTasks . " + maxParallelism.ToString());
                // The parent's ParallelTransfer flag chooses parallel or serial, and the parallel
                // limit comes from configuration.
                isok &= DoExecuteTasks(parentTask.ParallelTransfer, maxParallelism);
                return isok;
            }
            /// <summary>
            /// 重写并行任务模式， 将多媒体传输统一成一个任务，避免分开传输过慢
            /// </summary>
            /// <param name="maxParallelism"></param>
            /// <returns></returns>
            protected override bool DoParallelExecuteTasks(int maxParallelism) {
                Boolean result = true;
                Int32 taskCount = Tasks.Count;
                // Holds back 0.01 of the weight, never going below zero.
                double allRemainWeight = Math.Max(0, RemainWeight - 0.01);
                Queue<IAsyncTask> queue = new Queue<IAsyncTask>();
                MultiAsyncTask appMergeTask = null;
                MultiAsyncTask mediaMergeTask = null;
                // Grouping: any task with an AllAppFiles bit joins one app group, a task whose
                // type lies wholly inside AllMedia joins one media group, and others queue alone.
                // The app test comes first, so a task with both kinds of bits goes to the app
                // group. Each group is queued where its first member appeared.
                foreach (IContentTransferTask task in Tasks) {
                    //所有App文档单独传输
                    if ((task.ContentType & TransferContentType.AllAppFiles) != 0) {
                        if (appMergeTask == null) {
                            appMergeTask = new MultiAsyncTask();
                            queue.Enqueue(appMergeTask);
                        }
                        appMergeTask.Add(task);
                        continue;
                    } else if ((task.ContentType & TransferContentType.AllMedia) == task.ContentType) {
                        //所有媒体文件一起传输
                        CheckAddMediaTask(queue, ref mediaMergeTask, task);
                        continue;
                    }
                    queue.Enqueue(task);
                }
                // With a single queue entry, the original task list runs serially instead, for
                // example when every task is media.
                if (queue.Count == 1) {
                    result &= DoSerialExecuteTasks();
                    return result;
                }
                // Groups are recognised as IMultiAsyncTask values that are not content tasks, and
                // their members run one after another inside one worker. Every member or
                // standalone task is weighted against the original task count, not the queue
                // length.
                var mainTask = ParallelTask.ForEach(queue, maxParallelism, task => {
                    IMultiAsyncTask mst = task as IMultiAsyncTask;
                    if (!(task is IContentTransferTask) && mst != null) {
                        foreach (IAsyncTask subtask in mst.Tasks) {
                            double weight = GetItemWeight(subtask, taskCount, allRemainWeight);
                            bool pedding = DoExecuteTask(subtask, weight);
                            result &= pedding;
                        }
                        return;
                    }
                    double itemWeight = GetItemWeight(task, taskCount, allRemainWeight);
                    bool isOK = DoExecuteTask(task, itemWeight);
                    result &= isOK;
                });
                // Weight zero here because the members already took their shares.
                ExecuteTask(mainTask, 0d);
                return result;
            }
            /// <summary>
            /// Creates and queues the media group on first use; ref carries the group back to the
            /// caller's loop.
            /// </summary>
            private void CheckAddMediaTask(Queue<IAsyncTask> queue, ref MultiAsyncTask mediaMergeTask, IContentTransferTask task) {
                if (mediaMergeTask == null) {
                    mediaMergeTask = new MultiAsyncTask();
                    queue.Enqueue(mediaMergeTask);
                }
                mediaMergeTask.Tasks.Add(task);
            }
        }
        /// <summary>
        /// 并行AFC  和DB加载任务
        /// </summary>
        private class ParallelAfcDBTask : MultiAsyncTask {

            private OTGHuaWeiDeviceTransferTask parentTask;
            public ParallelAfcDBTask(OTGHuaWeiDeviceTransferTask oTGHuaWeiDeviceTransferTask) {
                this.parentTask = oTGHuaWeiDeviceTransferTask;
            }
            /// <summary>
            /// The AFC task gets 0.2 and the DB task 0.78 of the total, leaving 0.02 unassigned.
            /// Example: a total of 0.5 gives 0.1 and 0.39. A task count of zero gives zero.
            /// </summary>
            public override double GetItemWeight(IAsyncTask task, Int32 taskCount, double totalWeight) {
                //相当于计算出时间之后在分配
                double timeWeight = 0;
                if (taskCount > 0) {
                    if (task == parentTask.huaWeiAfcTransferTask) {
                        timeWeight = totalWeight * 0.2;
                    } else {
                        timeWeight = totalWeight * 0.78;
                    }
                } else {
                    timeWeight = 0;
                }
                return timeWeight;
            }

            protected override bool OnWork(Object workUserState) {
                bool isok = true;
                //第三步首先获取回来文件
                if (parentTask.huaWeiAfcTransferTask != null) {
                    // With an AFC task, it and the DB task run in parallel, at most two at once;
                    // without one, the DB task runs alone.
                    Tasks.Add(parentTask.huaWeiAfcTransferTask);
                    Tasks.Add(new DBLoadTransferTask(parentTask));
                    //并行操作
                    isok &= DoExecuteTasks(true, 2);//加载数据库和传输多媒体任务，放在父线程并行执行
                } else {
                    isok = ExecuteTask(new DBLoadTransferTask(parentTask));
                }
                // Afterwards the first AlarmClock task in the parent's Tasks runs on its own,
                // after the loads and transfers; the break stops at that first one.
                foreach (IAsyncTask task in parentTask.Tasks) {
                    if ((task as ContentTransferTask).ContentType == TransferContentType.AlarmClock) {
                        Loger.Trace("ParallelAfcDBTask.OnWork AlarmClock transfer");
                        isok &= ExecuteTask(task);
                        break;
                    }
                }
                return isok;
            }
        }
    }
}
