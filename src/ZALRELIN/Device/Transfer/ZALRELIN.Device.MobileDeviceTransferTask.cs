/*
 * Runs a transfer of selected content from one mobile device to another by building one child task
 * per requested content type and driving those children through connection, checks, loading,
 * execution and cleanup. The constructor fills base.Tasks from the content flags, OnPreExecute
 * hooks the children's step events, and OnWork reconnects the devices, moves AFC-capable children
 * into a background transfer, loads content to estimate time, checks destination space, and runs
 * the rest serially or in parallel groups. Progress weight is split between the background AFC
 * work, an optional destination-content load for an Android source with an Apple destination, and
 * the remaining children. Estimates computed after the content load set both the per-child
 * progress weights and the remaining-time figure. If either device's connection is lost, the whole
 * transfer is cancelled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Device.Android;
using ZALRELIN.Serialization;

namespace ZALRELIN.Device.Transfer
{
    /// <summary>
    /// Collects per-content child tasks in base.Tasks. Every Total* property and every estimate
    /// walks that list on each read, so each reflects only the children present at that moment.
    /// This matters because OnWork takes AFC children out of the list and puts them back only near
    /// its end.
    /// </summary>
    public class MobileDeviceTransferTask : MultiTransferTask, IMobileDeviceTransferTask, IMobileTransferTask, IAsyncTask, IAsyncResult, IAsyncTaskEvents, ISyncTaskEvents, IDisposable, IMultiAsyncTask
    {
        /// <summary>
        /// Either device may be null here: the event hookups and the Android-to-Apple check skip a
        /// null device. OnWork, however, dereferences both devices without checks, so a running
        /// transfer needs both.
        /// </summary>
        public MobileDeviceTransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferContentType contents, TransferOptions options, SyncCompletedHandler completed, object userState)
            : base(sourceDevice, destDevice, options, completed, userState)
        {
            this.contents = contents;

            // Hooks the connection-loss event of each device so that losing either link cancels
            // the transfer. Dispose removes these same handlers.
            if (sourceDevice != null)
                this.sourceDevice.Connection.Losted += new EventHandler(OnConnectionLosted);
            if (destDevice != null)
                this.destDevice.Connection.Losted += new EventHandler(OnConnectionLosted);

            CompleteProgress = true;

            // Only an Android source with an Apple destination turns on the extra
            // destination-content load and the estimate cache used in EstimatingRemainingTime.
            // MinValue marks that cache as empty.
            if (destDevice != null && sourceDevice != null
                && destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Apple
                && sourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
            {
                isAndoridToIOS = true;
                cacheEstimateRemainingTime = TimeSpan.MinValue;
            }

            // Children are built once, here, so the contents passed to the constructor fix which
            // content tasks exist for the life of this object.
            InitTasks();
        }

        /// <summary>
        /// Removing with a freshly created delegate works because delegates compare equal by target
        /// and method. This undoes the subscriptions made in the constructor before base disposal
        /// runs.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (sourceDevice != null)
                sourceDevice.Connection.Losted -= new EventHandler(OnConnectionLosted);

            if (destDevice != null)
                destDevice.Connection.Losted -= new EventHandler(OnConnectionLosted);

            base.Dispose(disposing);
        }

        /// <summary>
        /// Runs on whichever thread raises the loss event. It only requests cancellation; OnWork
        /// picks that up through its IsCancelled and CanContinue checks.
        /// </summary>
        private void OnConnectionLosted(object sender, EventArgs e)
        {
            Cancel();
        }

        /// <summary>
        /// 初始化任务
        /// </summary>
        private void InitTasks()
        {
            // A mask of None, or any value at or below zero, leaves the child list empty and adds
            // no tasks.
            if (contents <= 0)
                return;
            // Each block adds a child only if every bit of its type is requested and no existing
            // child already covers any of those bits. The order of these blocks becomes the order
            // of base.Tasks, and so the order in which children run serially.
            if (NeedAddContentTask(TransferContentType.Contacts))
            {
                IContentTransferTask task = new ContactsTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.Messages))
            {
                IContentTransferTask task = new MessagesTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.CallLogs))
            {
                IContentTransferTask task = new CalllogsTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.Calendar))
            {
                IContentTransferTask task = new CalendarsTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.Reminders))
            {
                IContentTransferTask task = new RemindersTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            // Photos, CameraPhotos and CameraVideos form an else-if chain, so this chain creates
            // at most one of the three children, and Photos wins. For example, requesting Photos
            // together with CameraVideos adds only a PhotosTransferTask here.
            if (NeedAddContentTask(TransferContentType.Photos))
            {
                IContentTransferTask task = new PhotosTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }
            else if (NeedAddContentTask(TransferContentType.CameraPhotos))
            {
                IContentTransferTask task = new CameraPhotosTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }
            else if (NeedAddContentTask(TransferContentType.CameraVideos))
            {
                IContentTransferTask task = new CameraVideosTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.Music))
            {
                IContentTransferTask task = new MusicTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.Videos))
            {
                IContentTransferTask task = new VideosTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.Apps))
            {
                IContentTransferTask task = new AppsTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.AppData))
            {
                IContentTransferTask task = new AppDataTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }


            if (NeedAddContentTask(TransferContentType.Ringtones))
            {
                IContentTransferTask task = new RingtonesTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }


            if (NeedAddContentTask(TransferContentType.Recordings))
            {
                IContentTransferTask task = new RecordingsTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.Voicemail))
            {
                IContentTransferTask task = new VoicemailTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.BrowserMark))
            {
                IContentTransferTask task = new BookmarkTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }


            if (NeedAddContentTask(TransferContentType.BrowserHistory))
            {
                IContentTransferTask task = new BrowserHistoryTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.Notes))
            {
                IContentTransferTask task = new NotesTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }


            if (NeedAddContentTask(TransferContentType.WeChat))
            {
                IContentTransferTask task = new WeChatTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }


            if (NeedAddContentTask(TransferContentType.BlockedList))
            {
                IContentTransferTask task = new BlockedListTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }


            if (NeedAddContentTask(TransferContentType.AppList))
            {
                IContentTransferTask task = new AppListTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }


            if (NeedAddContentTask(TransferContentType.AlarmClock))
            {
                IContentTransferTask task = new AlarmClockTransferTask(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }

            if (NeedAddContentTask(TransferContentType.Wallpaper))
            {
                IContentTransferTask task = new WallpaperSettingTransfer(this.sourceDevice, this.destDevice
                    , options, null, null);
                base.Tasks.Add(task);
            }


            // All app-file types share one AppDocumentTransferTask, which receives the full
            // contents mask. It is added when any AllAppFiles bit is requested, not only when all
            // are, and skipped if some child already covers one of those bits.
            if (((contents & TransferContentType.AllAppFiles) != 0) && !Contains(TransferContentType.AllAppFiles))
            {
                IContentTransferTask task = new AppDocumentTransferTask(sourceDevice, destDevice
                    , null, contents, options, null, null);
                base.Tasks.Add(task);
            }
        }

        /// <summary>
        /// While a child of this task is still running, its step events are suppressed; they are
        /// forwarded once the child reports Completed. Events from any other sender, or from a
        /// sender that is not an IAsyncTaskControl, pass straight through to OnStepChanged(e).
        /// </summary>
        private void OnStepChanged(object sender, IAsyncTaskStepEventArgs e)
        {
            IAsyncTaskControl task = sender as IAsyncTaskControl;
            if (task != null && task.ParentTask == this && task.State != AsyncTaskState.Completed)
                return;
            OnStepChanged(e);
        }

        /// <summary>
        /// Runs before OnWork and subscribes to every child's StepChanged. Each child must
        /// implement IAsyncTaskEvents, because the cast result is used without a null check.
        /// </summary>
        protected override void OnPreExecute()
        {
            base.OnPreExecute();

            List<AppDocumentTransferTask> list = new List<AppDocumentTransferTask>();
            foreach (IAsyncTask task in base.Tasks)
            {
                IAsyncTaskEvents taskEvents = task as IAsyncTaskEvents;
                taskEvents.StepChanged += new IAsyncTaskStepEventHandler(OnStepChanged);

                AppDocumentTransferTask appDocTask = taskEvents as AppDocumentTransferTask;
                if (appDocTask != null)
                    list.Add(appDocTask);
            }

            // The app-document merge transfer is created only when two or more
            // AppDocumentTransferTask children are found; with one or none, no merge transfer is
            // built.
            if (list.Count > 1)
                this.appdocMergeTask = new AppDocumentMergeTransfer(this.sourceDevice, this.destDevice, list);
        }

        /// <summary>
        /// Runs a refresh of the destination's storage info as a sub-task with the given progress
        /// weight, keeping it in curTask while it runs. It then reads the available bytes for the
        /// requested medium. It returns -1 when no matching storage is found; -1 is below any
        /// positive need, so the caller then reports insufficient space.
        /// </summary>
        protected long GetDestStorageAvailable(SyncLoadKind loadKind, StoreMedium medium, double weight)
        {
            long result = -1;
            IAsyncTask read = IMobileReadSyncHelper.Load((IMobileReadSync)this.destDevice.StorageInfos, loadKind);
            curTask = read;
            base.ExecuteTask(read, weight);
            curTask = null;

            IStorageSpaceInfo info = IStorageSpaceInfosHelper.GetStorage(this.destDevice.StorageInfos, medium);
            if (info != null)
            {
                result = info.Available;
            }
            return result;
        }

        /// <summary>
        /// The size checked is the summed child transfer sizes plus the background AFC need; for
        /// example, 3 GB of children plus 1 GB of AFC gives 4 GB. Nothing is checked when that
        /// total is zero or less. In this class the method returns true on every path: a shortfall
        /// only raises the InsufficientSpace step, and whether work continues is left to later
        /// CanContinue checks.
        /// </summary>
        public virtual bool CheckSpace(double weight)
        {
            long transferSize = this.TotalTransferSize;
            if (afcPerformTransferTask != null)
            {
                transferSize += afcPerformTransferTask.NeedAllSize;
            }

            if (transferSize > 0)
            {
                // SpaceNeed is announced before the storage query, and the query is skipped if
                // handling that step leaves the task unable to continue.
                this.OnStepChanging("SpaceNeed", transferSize);
                if (base.CanContinue)
                {
                    long available = GetDestStorageAvailable(SyncLoadKind.WithoutSave, StoreMedium.Internal, weight);
                    Loger.Warn(string.Format("CheckSpace, need:{0}, available:{1}", transferSize.ToBinaryBytesString(), available.ToBinaryBytesString()));

                    if (available < transferSize)
                    {
                        this.OnStepChanging("InsufficientSpace", default(TaskStep));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Same check as the public overload, but for an explicit size and logged under its own
        /// tag. OnWork uses it for the AFC portion alone, before the main children have been sized.
        /// </summary>
        private bool CheckSpace(long needSize, double weight)
        {
            if (needSize > 0)
            {

                this.OnStepChanging("SpaceNeed", needSize);
                if (base.CanContinue)
                {
                    long available = GetDestStorageAvailable(SyncLoadKind.WithoutSave, StoreMedium.Internal, weight);
                    Loger.Warn(string.Format("CheckSpace2, need:{0}, available:{1}", needSize.ToBinaryBytesString(), available.ToBinaryBytesString()));

                    if (available < needSize)
                    {
                        this.OnStepChanging("InsufficientSpace", default(TaskStep));
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Writes a trace of both devices' identity and state, then the requested contents and
        /// options, at the start of OnWork. Each block is skipped when its device or info object is
        /// null.
        /// </summary>
        private void LogDevicesInfo()
        {
            Loger.Trace("Transfer begin");

            if (sourceDevice != null)
            {
                IDeviceBaseInfo source = sourceDevice.Connection.DeviceInfo;
                if (source != null)
                {
                    Loger.Trace(string.Format("Source device id:{0}", source.Id));
                    Loger.Trace(string.Format("Source device manufacturer:{0}", source.Manufacturer));
                    Loger.Trace(string.Format("Source device model:{0}", source.Model));
                    // The serial number goes through StringUtils.AndroidTrimLength with these
                    // arguments before it is logged, rather than being written exactly as read.
                    string psn = StringUtils.AndroidTrimLength(source.PSN, 4, true);
                    Loger.Trace(string.Format("Source device sn:{0}", psn));
                    Loger.Trace(string.Format("Source device name:{0}", source.DisplayName));
                    Loger.Trace(string.Format("Source device os:{0}", source.OSPlatform.ToString()));
                }

                IDeviceInfo info = sourceDevice.DeviceInfo;
                if (info != null)
                {
                    Loger.Trace(string.Format("Source device version:{0}", info.OSVersion));
                    Loger.Trace(string.Format("Source device carrier:{0}", info.Carrier));
                    Loger.Trace(string.Format("Source device locale:{0}", info.Locale));
                    Loger.Trace(string.Format("Source device battery:{0}", info.BatteryLevel));
                    Loger.Trace(string.Format("Source device timezone:{0}", info.TimeZone));
                }
            }

            if (destDevice != null)
            {
                IDeviceBaseInfo dest = destDevice.Connection.DeviceInfo;
                if (dest != null)
                {
                    Loger.Trace(string.Format("Dest device id:{0}", dest.Id));
                    Loger.Trace(string.Format("Dest device manufacturer:{0}", dest.Manufacturer));
                    Loger.Trace(string.Format("Dest device model:{0}", dest.Model));
                    string psn = StringUtils.AndroidTrimLength(dest.PSN, 4, true);
                    Loger.Trace(string.Format("Dest device sn:{0}", psn));
                    Loger.Trace(string.Format("Dest device name:{0}", dest.DisplayName));
                    Loger.Trace(string.Format("Dest device os:{0}", dest.OSPlatform.ToString()));
                }

                IDeviceInfo info = destDevice.DeviceInfo;
                if (info != null)
                {
                    Loger.Trace(string.Format("Dest device version:{0}", info.OSVersion));
                    Loger.Trace(string.Format("Dest device carrier:{0}", info.Carrier));
                    Loger.Trace(string.Format("Dest device battery:{0}", info.BatteryLevel));
                    Loger.Trace(string.Format("Dest device locale:{0}", info.Locale));
                    Loger.Trace(string.Format("Dest device timezone:{0}", info.TimeZone));
                }
            }


            // TaskContents is the union of the child tasks' types, which can differ from the mask
            // passed to the constructor, for example when an else-if branch in InitTasks dropped a
            // type.
            Loger.Trace(string.Format("Transfer contents {0}", TaskContents));
            Loger.Trace(string.Format("Transfer options: {0}", options));
        }

        /// <summary>
        /// Acts only when the destination is Android. It runs an adb shell force-stop for the named
        /// package against the destination serial, and discards any exception so the caller is
        /// never interrupted.
        /// </summary>
        private void ADBKillGuard()
        {
            if (destDevice.DeviceInfo.OSPlatform == MobilePlatformID.Android)
            {
                try
                {
                    string ret = string.Empty;
                    string cmd = "shell am force-stop com.example.connector";
                    Loger.Warn("MobileDeviceTransferTask ADBKillGuard:" + cmd + "," + destDevice.DeviceInfo.SerialNumber);
                    AdbHelper.Execute(null, cmd, destDevice.DeviceInfo.SerialNumber, out ret);
                }
                catch (Exception)
                {
                }
            }

        }

        /// <summary>
        /// Returns whether every step succeeded. Most results are AND-combined, so one failure
        /// makes the result false while later steps still run. Everything set up after the
        /// reconnects is undone in the finally block, even when a step throws.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            bool completed = true;
            LogDevicesInfo();

            // A failed reconnect of the source ends the work at once. This happens before
            // keep-alives and restore mode are set up, so the finally block below is not entered.
            if (!this.sourceDevice.Connection.IsOnline)
            {
                Loger.Warn("MobileDeviceTransferTask sourceDevice is Offline");
                IAsyncTask connTask = this.sourceDevice.Connection.BeginConnect(DeviceConnectionToStatus.ReadyForTransfer, IntPtr.Zero, 0, null, null);
                if (connTask != null)
                {
                    completed = base.ExecuteTask(connTask, 0);
                    if (!completed)
                    {
                        return completed;
                    }
                }
            }

            // Unlike the source, a failed reconnect of the destination is only logged and the
            // transfer is still attempted. completed stays false until it is overwritten by the
            // TransferCheckTask result, if that step is reached.
            if (!this.destDevice.Connection.IsOnline)
            {
                Loger.Warn("MobileDeviceTransferTask destDevice is Offline");
                IAsyncTask connTask = this.destDevice.Connection.BeginConnect(DeviceConnectionToStatus.ReadyForTransfer, IntPtr.Zero, 0, null, null);
                if (connTask != null)
                {
                    completed = base.ExecuteTask(connTask, 0);
                    if (!completed)
                    {
                        Loger.Error("MobileDeviceTransferTask.OnWork destDevice is offline error.try Transfer!!!");
                    }
                }
            }
            Loger.Warn("MobileDeviceTransferTask OnWork.");

            // Estimate state is reset on every run, so the Android-to-Apple cache in
            // EstimatingRemainingTime starts empty and load-phase mode is off.
            isLoadEstimate = false;
            cacheEstimateRemainingTime = TimeSpan.MinValue;

            // Keep-alives and restore mode are set up before the try so that the finally block can
            // release them in a fixed order: destination keep-alive, then the restore task, then
            // the source keep-alive.
            IMobileKeepAlive sourceKeepAlive = DeviceConnectionHelper.BeginKeepAlive(this.sourceDevice);
            IMobileKeepAlive destKeepAlive = DeviceConnectionHelper.BeginKeepAlive(this.destDevice);

            IMobileRestoreMode destRestoreMode = this.destDevice as IMobileRestoreMode;
            if (destRestoreMode != null)
            {
                IMobileRestoreModeHelper.EnterRestoreMode(destRestoreMode);
            }

            try
            {
                // When the destination's info supports assignment, it takes the source's info. It
                // is then saved to the destination as its own sub-task with no progress weight.
                IMobileAssignable destAssignInfo = destDevice.DeviceInfo as IMobileAssignable;
                if (destAssignInfo != null)
                {
                    destAssignInfo.Assign(sourceDevice.DeviceInfo);
                }

                IMobileWriteSync destWrite = destDevice.DeviceInfo as IMobileWriteSync;
                if (destWrite != null)
                {
                    curTask = IMobileSyncHelper.Save(destWrite);
                    if (curTask != null)
                    {
                        completed &= base.ExecuteTask(curTask, 0);
                    }
                    curTask = null;
                }

                // The AFC state is reset for each run. The completion flag is set by
                // OnAfcTasks_Completed and polled in the wait loop below, so it must start false.
                this.parallelAfcCompleted = false;
                this.afcPerformTransferTask = null;
                Loger.WriteLine("AfcTransferTask MobileDeviceTransferTask", LogLevel.Privacy);

                // Children that implement IAfcTransferTask are taken out of base.Tasks. They then
                // neither run in the main pass nor count toward TotalTransferSize in the space
                // check. They are executed and put back after the main pass.
                List<IAfcTransferTask> parallelTasks = GetAfcContentTasks();
                if (parallelTasks != null)
                {
                    foreach (IAfcTransferTask subTask in parallelTasks)
                        base.Tasks.Remove(subTask);

                    if (parallelTasks.Count > 0)
                    {
                        IAFCDevice sourceAFC = sourceDevice as IAFCDevice;

                        // The background AFC transfer needs the source to expose an AFC service
                        // pool. Otherwise the removed children are not started here and are only
                        // run near the end of OnWork.
                        if (sourceAFC != null && sourceAFC.AFCServicePool != null)
                        {
                            // The source serial plus an underscore is passed to the AFC transfer
                            // as its name prefix.
                            string prefixName = sourceDevice.DeviceInfo.SerialNumber + "_";
                            afcPerformTransferTask = new AfcPerformTransferTask(sourceAFC,
                                parallelTasks, prefixName,
                                null, null);
                            // AutoStart is off so that the size check can run first. Completion
                            // and progress are hooked before Start so that no event is missed.
                            afcPerformTransferTask.AutoStart = false;
                            (afcPerformTransferTask as BaseAsyncTask).Completed += new SyncCompletedHandler(OnAfcTasks_Completed);
                            (afcPerformTransferTask as BaseAsyncTask).ProgressChanged += new ProgressChangedEventHandler(OnAfcTransferTask_ProgressChanged);

                            afcPerformTransferTask.CheckTransferSize();
                            if (CheckSpace(afcPerformTransferTask.NeedAllSize, 0))
                            {
                                if (base.CanContinue)
                                {
                                    afcPerformTransferTask.Start();

                                    // The AFC share of progress is its fraction of all children
                                    // times the remaining weight, and that share is subtracted
                                    // from AllocatedWeight. For example, 2 AFC children, 6 others
                                    // and RemainWeight 0.8 give 2 / 8 * 0.8 = 0.2. The cast to
                                    // double keeps the division from truncating to zero.
                                    this.afcWeight = (double)parallelTasks.Count / (base.Tasks.Count + parallelTasks.Count) * base.RemainWeight;
                                    base.AllocatedWeight -= afcWeight;
                                }
                                else
                                {
                                    // When the space step stops the transfer, the AFC work is
                                    // never started, so the flag is set here to keep the wait loop
                                    // below from blocking.
                                    parallelAfcCompleted = true;
                                }
                            }
                        }
                    }
                }

                // Returning here skips every main child but still runs the finally block.
                if (!base.CanContinue)
                    return completed;


                // TransferCheckTask runs over the remaining children first, and its result
                // replaces completed rather than combining with it. When it fails, no content is
                // loaded or transferred, and control falls through to the AFC wait and the finally
                // block.
                completed = base.ExecuteTask(new TransferCheckTask(base.Tasks, true), 0);
                if (completed)
                {
                    if (isAndoridToIOS)
                    {
                        // Android-to-Apple only: 0.4 of progress is reserved for loading the
                        // destination's existing content, which runs right before the main
                        // children.
                        iosBackupWeight = 0.4;
                        this.loadIOSDeviceContentTask =
                            new LoadDestDeviceContentTask(destDevice, base.Tasks, null, null);
                    }

                    // The load task reports through OnLoadCompleted, which calls InitEstimates on
                    // success. When the load does not complete, InitEstimates is called here
                    // instead, so that weights and estimates are still built from whatever is
                    // known.
                    if (EstimateRemaining)
                    {
                        {
                            IAsyncTask loadTask =
                                LoadContent(ExpectTaskState.ScheduleCompleted, default(SyncLoadKind)
                                , TransferLoadContentMode.ContentForPrepareTransferNoCheck
                                , MobileResLoadWay.AccurateEnum, null, null);
                            (loadTask as ISyncTaskEvents).ProgressChanged += new ProgressChangedEventHandler(OnLoadProgressChanged);

                            bool subTaskCompleted = base.ExecuteTask(loadTask, 0);
                            // The load phase is over, so the default load allowance is dropped
                            // from estimates and the estimate cache restarts.
                            isLoadEstimate = false;
                            cacheEstimateRemainingTime = TimeSpan.MinValue;
                            if (subTaskCompleted == false)
                            {
                                InitEstimates();
                            }
                        }
                    }

                    // CheckSpace(0) resolves to the single-argument overload with a weight of 0.
                    // In this class that overload always returns true, so entry depends only on
                    // CanContinue below.
                    if (CheckSpace(0))
                    {
                        if (base.CanContinue)
                        {
                            // The destination-content load is cleared after it runs, so Cancel and
                            // EstimatingRemainingTime stop referring to it.
                            if (this.loadIOSDeviceContentTask != null)
                            {
                                base.ExecuteTask(this.loadIOSDeviceContentTask, iosBackupWeight);
                                this.loadIOSDeviceContentTask = null;
                            }
                            int multiTypeParallelism = BaseConfig.Instance.Transfer.MultiTypeParallelism;
                            completed &= DoExecuteTasks(this.ParallelTransfer, multiTypeParallelism);
                        }
                    }

                    // Cleanup runs for every remaining child, whatever its outcome. Removing the
                    // handler before adding it keeps the subscription made in OnPreExecute from
                    // being doubled.
                    foreach (IContentTransferTask curtask in base.Tasks)
                    {
                        curtask.StepChanged -= new IAsyncTaskStepEventHandler(OnStepChanged);
                        curtask.StepChanged += new IAsyncTaskStepEventHandler(OnStepChanged);

                        completed &= base.ExecuteTask(curtask.Cleanup(ExpectTaskState.ScheduleCompleted, null, null), 0);
                    }
                }

                // Waits in 10 ms steps for the background AFC transfer to report completion,
                // leaving early on cancellation. There is no wait when no AFC transfer was
                // created.
                while (!base.IsCancelled && this.afcPerformTransferTask != null && !this.parallelAfcCompleted)
                {
                    base.Sleep(10);
                }

                if (base.IsCancelled)
                {
                    if (this.afcPerformTransferTask != null)
                        this.afcPerformTransferTask.Cancel();
                }

                // Each removed AFC child is passed to ExecuteTask with no weight and put back in
                // base.Tasks. The Total* properties, the error-text building below and the
                // completion log then include them again.
                if (parallelTasks != null)
                {
                    foreach (IAfcTransferTask subTask in parallelTasks)
                    {
                        base.ExecuteTask(subTask, 0);
                        base.Tasks.Add(subTask);
                    }
                }
            }
            finally
            {
                // When no specific error text is set, or only the generic "Error", failed content
                // children are listed by type. For example, failed Contacts and Photos give
                // "Contacts,Photos transfer error". The text is left unchanged when no child
                // failed.
                if ((string.IsNullOrEmpty(this.ErrorText) || this.ErrorText == "Error")
                    )
                {
                    string errorText = "";
                    foreach (IAsyncTask czTask in base.Tasks)
                    {
                        ContentTransferTask nTask = czTask as ContentTransferTask;
                        if (nTask != null && nTask.IsFailure)
                        {
                            if (errorText.Length > 0)
                                errorText += ",";
                            errorText += nTask.ContentType.ToString();
                        }
                    }
                    if (errorText.Length > 0)
                    {
                        errorText += " transfer error";
                        this.ErrorText = errorText;
                    }
                }

                // The destination keep-alive is released before the restore task runs; the source
                // keep-alive is released only after it.
                if (destKeepAlive != null)
                {
                    destKeepAlive.Dispose();
                    destKeepAlive = null;
                }

                if (destRestoreMode != null)
                {
                    // The restore task is told whether the transfer ended without cancellation,
                    // and it runs even after a failed step.
                    curTask = destRestoreMode.RestoreManager.GetRestoreTask(!base.IsCancelled, null, null);
                    completed &= base.ExecuteTask(curTask, 0);
                    curTask = null;
                }

                if (sourceKeepAlive != null)
                {
                    sourceKeepAlive.Dispose();
                    sourceKeepAlive = null;
                }

                // For an iTunes destination, the connection is closed and waited on, and a full
                // garbage collection is forced. On cancellation the backup info is also deleted,
                // with any error only logged.
                if (destDevice.Connection.DeviceInfo.OSPlatform == MobilePlatformID.iTunes)
                {
                    IAsyncTask disConnectTask = curTask = destDevice.Connection.DisConnect(null, null);
                    if (disConnectTask != null)
                    {
                        disConnectTask.WaitDone();
                    }
                    curTask = null;
                    System.GC.Collect();

                    if (base.IsCancelled)
                    {
                        try
                        {
                            IBackupDeviceBaseInfo baseInfo = destDevice.Connection.DeviceInfo as IBackupDeviceBaseInfo;
                            if (baseInfo != null)
                            {
                                baseInfo.Delete();
                            }
                        }
                        catch (Exception e)
                        {
                            Loger.Write(e);
                        }
                    }
                }

                // Cache files are cleared only when the transfer was not cancelled.
                // ClearCacheFilesOnCompleted always clears them; ClearCacheFilesOnSuccess clears
                // them only when the succeeded count reaches the total. So 100 of 100 clears, 99
                // of 100 does not, and 0 of 0 also counts.
                if (!base.IsCancelled)
                {
                    if ((options & TransferOptions.ClearCacheFilesOnCompleted) == TransferOptions.ClearCacheFilesOnCompleted
                        || (this.TotalSucceededCount >= this.TotalTransferCount && (options & TransferOptions.ClearCacheFilesOnSuccess) == TransferOptions.ClearCacheFilesOnSuccess))
                    {
                        Loger.WriteLine("Transfer completed to clear cache files", LogLevel.Privacy);

                        base.OnStepChanged("TransferDataCompleted", "CleanCacheFiles", TaskCompletedStatus.Completed);
                        // The pause comes between announcing the clean step and starting it. The
                        // clear task then takes all remaining progress weight.
                        base.Sleep(1000);
                        base.ExecuteTask(this.ClearCacheFiles(ExpectTaskState.ScheduleCompleted, TransferClearCacheFilesOptions.Default, null, null), base.RemainWeight);

                        base.OnStepChanged("TransferDataCompleted", "CleanCacheFilesCompleted", TaskCompletedStatus.Completed);
                    }
                }
            }
            return completed;
        }

        /// <summary>
        /// AFC progress increments are scaled by the AFC share. For example, an increment of 0.1
        /// with afcWeight 0.2 adds 0.02 to overall progress.
        /// </summary>
        private void OnAfcTransferTask_ProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            IProgressChangedEventArgs progressArgs = e as IProgressChangedEventArgs;
            if (progressArgs != null)
            {
                base.OnProgressIncrement(afcWeight * progressArgs.ProgressIncrement);
            }
        }

        /// <summary>
        /// Cancels the base work, then any background AFC transfer and destination-content load
        /// still held in fields, since these run outside the main child execution.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();
            if (this.afcPerformTransferTask != null)
                this.afcPerformTransferTask.Cancel();
            if (this.loadIOSDeviceContentTask != null)
                this.loadIOSDeviceContentTask.Cancel();
        }

        /// <summary>
        /// Returns an empty list, never null, when no child implements IAfcTransferTask.
        /// </summary>
        private List<IAfcTransferTask> GetAfcContentTasks()
        {
            List<IAfcTransferTask> parallelTasks = new List<IAfcTransferTask>();

            foreach (IAsyncTask task in base.Tasks)
            {
                IAfcTransferTask afcTask = task as IAfcTransferTask;
                if (afcTask != null)
                {
                    parallelTasks.Add(afcTask);
                }
            }
            return parallelTasks;
        }



        /// <summary>
        /// Raised by the AFC transfer when it finishes, possibly on another thread. It only sets
        /// the flag polled by OnWork's wait loop.
        /// </summary>
        private void OnAfcTasks_Completed(object sender, SyncCompletedEventArgs e)
        {
            this.parallelAfcCompleted = true;
        }

        private void OnLoadProgressChanged(object sender, ProgressChangedEventArgs e)
        {
            OnLoadProgressChanged(e);
        }

        /// <summary>
        /// Forwards content-load progress to LoadProgressChanged subscribers with this task as the
        /// sender. The handler is copied to a local before the null check.
        /// </summary>
        protected virtual void OnLoadProgressChanged(ProgressChangedEventArgs e)
        {
            ProgressChangedEventHandler handler = LoadProgressChanged;
            if (handler != null)
                handler.Invoke(this, e);
        }

        /// <summary>
        /// The summary log is skipped for a task that was cancelled with no state. Failure figures
        /// are totals minus successes, so 100 total and 97 succeeded logs 3 failed.
        /// </summary>
        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            if (!base.IsCancelledAndStateNone)
            {
                Loger.Trace(string.Format("Transfer {0} completed, totalCount:{1}, totalSize:{2}, succeededCount:{3}, succeededSize:{4}, failuredCount:{5}, failuredSize:{6}, dupicatedCount:{7}, with time:{8}",
                    base.CompletedStatus.ToString(), this.TotalTransferCount, this.TotalTransferSize.ToBinaryBytesString(),
                    this.TotalSucceededCount, this.TotalSucceededSize.ToBinaryBytesString(), this.TotalTransferCount - this.TotalSucceededCount, (this.TotalTransferSize - this.TotalSucceededSize).ToBinaryBytesString(),
                    this.TotalDuplicatedCount, base.WorkingTime));
            }
            Loger.Flush();
            base.OnCompleted(e);

            // After completion, on an Android host with a local destination connection, each
            // device that supports reset is reset, and the destination is disconnected if it
            // cannot be reset.
            if (OSUtils.IsAndroid)
            {
                IAndroidDeviceConnection connection = destDevice.Connection as IAndroidDeviceConnection;
                if (connection != null && connection.IsLocalConnection)
                {
                    IMobileResetSync srcReset = sourceDevice as IMobileResetSync;
                    if (srcReset != null)
                        srcReset.Reset();

                    IMobileResetSync destReset = destDevice as IMobileResetSync;
                    if (destReset != null)
                        destReset.Reset();
                    else
                        destDevice.Connection.DisConnect(null, null);
                }
            }
        }

        /// <summary>
        /// Builds a queue from the children. Every child with an app-file bit joins one shared
        /// group, children whose type lies wholly inside AllMedia join a second shared group, and
        /// every other child is queued alone. Each group is enqueued at the point where its first
        /// member appears.
        /// </summary>
        protected override bool DoParallelExecuteTasks(int maxParallelism)
        {
            bool completed = true;
            int taskCount = base.Tasks.Count;
            // A hundredth of the weight is held back: RemainWeight 0.5 leaves 0.49 to share, and
            // anything at or below 0.01 leaves 0.
            double allRemainWeight = Math.Max(0, base.RemainWeight - 0.01);

            var queue = new Queue<IAsyncTask>();
            // This local hides the field of the same name, so the group built here is separate
            // from the merge transfer made in OnPreExecute.
            MultiAsyncTask appdocMergeTask = null;
            MultiAsyncTask mediaMergeTask = null;

            foreach (IContentTransferTask task in base.Tasks)
            {
                if ((task.ContentType & TransferContentType.AllAppFiles) != 0)
                {
                    if (appdocMergeTask == null)
                    {
                        appdocMergeTask = new MultiAsyncTask();
                        queue.Enqueue(appdocMergeTask);
                    }
                    appdocMergeTask.Add(task);
                }
                else if ((task.ContentType & TransferContentType.AllMedia) == task.ContentType)
                {
                    CheckAddMediaTask(queue, ref mediaMergeTask, task);
                }
                else
                {
                    queue.Enqueue(task);
                }
            }

            // A single queue entry, which may be one merged group, runs instead through
            // DoSerialExecuteTasks over all children.
            if (queue.Count == 1)
            {
                completed &= DoSerialExecuteTasks();
            }
            else
            {
                // Up to maxParallelism entries run at once. Inside a group the members run one
                // after another, so a group occupies a single slot. Each member's weight is
                // computed against the full child count, not the group size.
                var mediaTask = ParallelTask.ForEach<IAsyncTask>(queue, maxParallelism, task =>
                {
                    IMultiAsyncTask multiTask = task as IMultiAsyncTask;
                    // A content child that also implements IMultiAsyncTask runs as one unit rather
                    // than being expanded into its members.
                    if (task is IContentTransferTask || multiTask == null)
                    {
                        double itemWeight = GetItemWeight(task, taskCount, allRemainWeight);
                        var subCompleted = DoExecuteTask(task, itemWeight);
                        completed &= subCompleted;
                    }
                    else
                    {
                        foreach (var subTask in multiTask.Tasks)
                        {
                            double itemWeight = GetItemWeight(subTask, taskCount, allRemainWeight);
                            var subCompleted = DoExecuteTask(subTask, itemWeight);
                            completed &= subCompleted;
                        }
                    }
                });

                // The parallel loop itself runs as a sub-task with no extra weight, because each
                // member reports progress with its own weight.
                ExecuteTask(mediaTask, 0);
            }

            return completed;
        }

        /// <summary>
        /// Creates the shared media group on first use and enqueues it at that point; later media
        /// children are only added to its Tasks list.
        /// </summary>
        private void CheckAddMediaTask(Queue<IAsyncTask> queue, ref MultiAsyncTask mediaMergeTask, IContentTransferTask task)
        {
            if (mediaMergeTask == null)
            {
                mediaMergeTask = new MultiAsyncTask();
                queue.Enqueue(mediaMergeTask);
            }
            mediaMergeTask.Tasks.Add(task);
        }

        /// <summary>
        /// Uses the estimate-based factor from InitEstimates when the total estimate is known and
        /// the task has an entry, scaled by the weight being shared: a factor of 0.75 with 0.9 to
        /// share gives 0.675. Otherwise the base split by task count applies.
        /// </summary>
        public override double GetItemWeight(IAsyncTask task, int taskCount, double totalWeight)
        {
            double itemWeightFactor;
            if (totalEstimateRemainingTime != TimeSpan.MaxValue && itemWeightDict.TryGetValue(task, out itemWeightFactor))
            {
                return itemWeightFactor * totalWeight;
            }
            return base.GetItemWeight(task, taskCount, totalWeight);
        }

        /// <summary>
        /// Sums each child's estimate after calling EstimatingInit. One unknown estimate (MaxValue)
        /// makes the total unknown and stops the loop, so no weights are stored. Otherwise each
        /// child with a known estimate gets its share of the total, with a floor of 0.01: 30 s and
        /// 90 s of 120 s give 0.25 and 0.75, and 0.5 s gives 0.004, raised to 0.01.
        /// </summary>
        private void InitEstimates()
        {
            TimeSpan totalTime = TimeSpan.Zero;
            foreach (IContentTransferTask task in base.Tasks)
            {
                task.EstimatingInit();
                TimeSpan etime = task.EstimatingRemainingTime();
                Loger.Trace(string.Format("Transfer {0} estimating remaining time:{1}", task.ContentType, etime < TimeSpan.MaxValue ? etime.ToString() : "unknown"));
                if (etime != TimeSpan.MaxValue)
                {
                    totalTime = totalTime.Add(etime);
                }
                else
                {
                    totalTime = TimeSpan.MaxValue;
                    break;
                }
            }

            if (totalTime > TimeSpan.Zero && totalTime != TimeSpan.MaxValue)
            {
                double secondsTotal = totalTime.TotalSeconds;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    TimeSpan etime = task.EstimatingRemainingTime();
                    if (etime != TimeSpan.MaxValue)
                    {
                        double itemWeight = Math.Max(0.01, etime.TotalSeconds / secondsTotal);
                        itemWeightDict[task] = itemWeight;
                    }
                }
            }
            totalEstimateRemainingTime = totalTime;

            // Progress is reset to zero only when no AFC share has been assigned. afcWeight is set
            // only when an AFC transfer starts and OnWork never clears it, so a share from an
            // earlier run still counts here.
            if (afcWeight == 0)
                OnProgress(0);

            totalTime = EstimatingRemainingTime();
            Loger.Trace(string.Format("Transfer estimating remaining time:{0}", totalTime < TimeSpan.MaxValue ? totalTime.ToString() : "unknown"));
        }

        public override TimeSpan EstimatingRemainingTime()
        {
            return EstimatingRemainingTime(TransferContentType.All);
        }

        /// <summary>
        /// Only unfinished children are counted, filtered to those sharing a bit with the chosen
        /// types unless All is asked for. Any counted child with an unknown estimate makes the
        /// result MaxValue at once, and estimates of zero or less add nothing.
        /// </summary>
        public TimeSpan EstimatingRemainingTime(TransferContentType choosedTypes)
        {
            TimeSpan totalTime = TimeSpan.FromSeconds(0);
            // With parallel transfer and more than one child, estimates go through a
            // ParallelTaskTimeHelper built with the smaller of 5 and the configured parallelism.
            // Otherwise they are added up one after another.
            if (ParallelTransfer && base.Tasks.Count > 1)
            {
                var helper = new ParallelTaskTimeHelper(Math.Min(5, BaseConfig.Instance.Transfer.MultiTypeParallelism));
                foreach (IContentTransferTask task in base.Tasks)
                {
                    if (!task.IsCompleted)
                    {
                        if (choosedTypes == TransferContentType.All || (task.ContentType & choosedTypes) != 0)
                        {
                            var estimatedTime = task.EstimatingRemainingTime();
                            if (estimatedTime == TimeSpan.MaxValue)
                            {
                                return TimeSpan.MaxValue;
                            }
                            else if (estimatedTime > TimeSpan.Zero)
                            {
                                helper.AddTask(estimatedTime);
                            }
                        }
                    }
                }

                totalTime = helper.FinalTotalTaskTime;
            }
            else
            {
                foreach (IContentTransferTask task in base.Tasks)
                {
                    if (!task.IsCompleted)
                    {
                        if (choosedTypes == TransferContentType.All || (task.ContentType & choosedTypes) != 0)
                        {
                            var estimatedTime = task.EstimatingRemainingTime();
                            if (estimatedTime == TimeSpan.MaxValue)
                            {
                                return TimeSpan.MaxValue;
                            }
                            else if (estimatedTime > TimeSpan.Zero)
                            {
                                totalTime = totalTime.Add(estimatedTime);
                            }
                        }
                    }
                }
            }
            // Android-to-Apple only. While the source load is estimating, a fixed default for the
            // destination load is added, plus the destination load task's own estimate while that
            // task exists. Outside the load phase, the smallest total seen since OnWork's reset is
            // kept and returned, so the figure never rises: with a cache of 120 s, a new 150 s
            // returns 120 s, and a new 100 s is stored and returned.
            if (isAndoridToIOS)
            {
                if (isLoadEstimate)
                {
                    totalTime = totalTime.Add(TimeSpan.FromSeconds(LoadDestDeviceContentTask.DefEstimateSeconds));
                }
                if (loadIOSDeviceContentTask != null)
                {
                    totalTime = totalTime.Add(loadIOSDeviceContentTask.EstimatingRemainingTime());
                }

                if (!isLoadEstimate)
                {
                    if (cacheEstimateRemainingTime == TimeSpan.MinValue || cacheEstimateRemainingTime > totalTime)
                    {
                        cacheEstimateRemainingTime = totalTime;
                    }
                    if (cacheEstimateRemainingTime < totalTime)
                    {
                        totalTime = cacheEstimateRemainingTime;
                    }
                }
            }

            return totalTime;
        }

        protected override void OnProgress(ProgressChangedEventArgs e)
        {
            base.OnProgress(e);
        }

        /// <summary>
        /// The first child to start whose source manager supports BackupLoad and has not loaded yet
        /// triggers a single backup-content load for the whole transfer, run under SyncRoot.
        /// hasBackuped is set before the load, so later children skip this step.
        /// </summary>
        protected override void PreExecuteTask(IAsyncTask subTask)
        {
            base.PreExecuteTask(subTask);

            if (this.hasBackuped == false)
            {
                lock (base.SyncRoot)
                {
                    IContentTransferTask contentTask = subTask as IContentTransferTask;
                    if (contentTask != null && contentTask.SourceContentManager.HaveLoadWays(MobileResLoadWays.BackupLoad) && !contentTask.HasLoaded)
                    {
                        this.hasBackuped = true;
                        IAsyncTask loadBackupTask =
                            LoadContent(ExpectTaskState.ScheduleCompleted, default(SyncLoadKind)
                            , TransferLoadContentMode.BackupContent, MobileResLoadWay.AccurateEnum, null, null);
                        base.ExecuteTask(loadBackupTask, 0);
                    }
                }
            }
        }

        /// <summary>
        /// 是否需要添加内容传输任务
        /// </summary>
        /// <param name="contentType">当前传输的内容</param>
        private bool NeedAddContentTask(TransferContentType contentType)
        {
            // True only when every bit of contentType is requested and no child shares any of its
            // bits. For example, if Contacts is requested but a child already covers Contacts, the
            // result is false, which stops duplicate children.
            return ((contents & contentType) == contentType && !Contains(contentType));
        }

        /// <summary>
        /// 是否存在当前内容的传输任务
        /// </summary>
        /// <param name="contentType">当前传输的内容</param>
        public bool Contains(TransferContentType contentType)
        {
            // Matches on any shared bit, so asking about a combined mask returns true when any
            // child covers any part of it.
            foreach (IAsyncTask task in base.Tasks)
            {
                IContentTransferTask ctts = task as IContentTransferTask;
                if (ctts != null && (ctts.ContentType & contentType) != 0)
                    return true;
            }
            return false;
        }

        /// <summary>
        /// Unlike Contains, the child must cover every bit asked for. The first such child in list
        /// order is returned, or null when there is none.
        /// </summary>
        public IContentTransferTask GetContentTask(TransferContentType contentType)
        {
            foreach (IAsyncTask task in base.Tasks)
            {
                IContentTransferTask ctts = task as IContentTransferTask;
                if (ctts != null && (ctts.ContentType & contentType) == contentType)
                    return ctts;
            }
            return null;
        }

        /// <summary>
        /// Collects every child that shares any bit with the mask, in list order; the list is empty
        /// when none match.
        /// </summary>
        private ICollection<IContentTransferTask> GetContentTasks(TransferContentType contentType)
        {
            List<IContentTransferTask> tasks = new List<IContentTransferTask>();
            foreach (IAsyncTask task in base.Tasks)
            {
                IContentTransferTask ctts = task as IContentTransferTask;
                if (ctts != null && (ctts.ContentType & contentType) != 0)
                    tasks.Add(ctts);
            }
            return tasks;
        }

        /// <summary>
        /// Starts a source-content load over all current children and returns the running task.
        /// OnLoadCompleted is combined ahead of the caller's handler; a null caller handler leaves
        /// just OnLoadCompleted. For Android-to-Apple it puts EstimatingRemainingTime into
        /// load-phase mode, which OnWork turns off after the load.
        /// </summary>
        public IAsyncTask LoadContent(ExpectTaskState expectState, SyncLoadKind loadKind, TransferLoadContentMode loadMode
            , MobileResLoadWay loadWay, SyncCompletedHandler completed, object userState)
        {
            if (isAndoridToIOS)
            {
                isLoadEstimate = true;
            }

            return new MobileDeviceLoadTask(this.sourceDevice, base.Tasks
                , loadKind, loadMode, loadWay,
                (SyncCompletedHandler)Delegate.Combine(new SyncCompletedHandler(OnLoadCompleted), completed), userState).Start(expectState);
        }

        /// <summary>
        /// The event args must be a BaseAsyncTaskCompletedEventArgs because of the direct cast.
        /// Load totals are logged unless the load was cancelled, and weights and estimates are
        /// built through InitEstimates only when the load succeeded.
        /// </summary>
        private void OnLoadCompleted(object sender, SyncCompletedEventArgs e)
        {
            if (!((BaseAsyncTaskCompletedEventArgs)e).Cancelled)
            {
                Loger.Trace(string.Format("Transfer load {0}, totalCount:{1}, totalSize:{2}, with time:{3}",
                    e.Status, TotalContentCount, TotalContentSize.ToBinaryBytesString(), e.ElapsedTime));
            }
            else
            {
                Loger.Trace(string.Format("Transfer load {0}, with time {1}", e.Status, e.ElapsedTime));
            }
            Loger.Flush();
            if (e.IsSuccessCompleted)
            {
                InitEstimates();
            }
        }

        /// <summary>
        /// Starts a cache-clearing task. When it completes, the source device is reset if it
        /// supports reset, and then the caller's handler runs.
        /// </summary>
        public IAsyncTask ClearCacheFiles(ExpectTaskState expectState, TransferClearCacheFilesOptions options,
            SyncCompletedHandler completed, object userState)
        {
            return new ClearTransferCacheFilesTask(options,
                (SyncCompletedHandler)Delegate.Combine(new SyncCompletedHandler(OnClearCacheFiles), completed), userState).Start(expectState);
        }

        private void OnClearCacheFiles(object sender, SyncCompletedEventArgs e)
        {
            IMobileResetSync srcReset = sourceDevice as IMobileResetSync;
            if (srcReset != null)
                srcReset.Reset();
        }

        /// <summary>
        /// Static form that needs no transfer instance. On completion it resets every device in
        /// DeviceManager.Devices that supports reset, holding the collection's SyncRoot lock while
        /// it iterates.
        /// </summary>
        public static IAsyncTask ClearTransferCacheFiles(ExpectTaskState expectState, TransferClearCacheFilesOptions options,
            SyncCompletedHandler completed, object userState)
        {
            return new ClearTransferCacheFilesTask(options,
                (SyncCompletedHandler)Delegate.Combine(new SyncCompletedHandler(OnGlobalClearCacheFiles), completed), userState).Start(expectState);
        }

        private static void OnGlobalClearCacheFiles(object sender, SyncCompletedEventArgs e)
        {
            lock (DeviceManager.Devices.SyncRoot)
            {
                foreach (object deviceObj in DeviceManager.Devices)
                {
                    IMobileResetSync reset = deviceObj as IMobileResetSync;
                    if (reset != null)
                        reset.Reset();
                }
            }
        }

        public void AddLoadTask(IAsyncTask loadTask)
        {
            loadTasks.Add(loadTask);
        }

        #region IMobileTransferTask Members
        /// <summary>
        /// Setting a different destination pushes it to every child; each child must implement
        /// IMobileTransferTask because of the direct cast. Setting the same device does nothing.
        /// </summary>
        public override IMobileDevice DestDevice
        {
            get { return base.DestDevice; }
            set
            {
                if (value != DestDevice)
                {
                    base.DestDevice = value;
                    foreach (IAsyncTask task in base.Tasks)
                    {
                        ((IMobileTransferTask)task).DestDevice = value;
                    }
                }
            }
        }
        #endregion

        #region IContentTransferTask Members

        /// <summary>
        /// Recomputed on each read as the bitwise union of the child types. AFC children are left
        /// out of it while they are removed during OnWork.
        /// </summary>
        public TransferContentType TaskContents
        {
            get
            {
                TransferContentType taskContent = TransferContentType.None;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    taskContent |= task.ContentType;
                }
                return taskContent;
            }
        }

        public TransferContentType Contents
        {
            get { return contents; }
        }

        /// <summary>
        /// A single static 120 by 120 value shared by all instances; because it is a public field,
        /// any assignment changes it for every reader.
        /// </summary>
        public static Size TransferThumbnailSize = new Size(120, 120);

        /// <summary>
        /// Each Total* property walks the children on every read and adds only positive values, so
        /// a child reporting 0 or -1 contributes nothing.
        /// </summary>
        public int TotalTransferCount
        {
            get
            {
                int transferCount = 0;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    int count = task.TransferCount;
                    if (count > 0)
                    {
                        transferCount += count;
                    }
                }
                return transferCount;
            }
        }

        public long TotalTransferSize
        {
            get
            {
                long transferSize = 0;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    long size = task.TransferSize;
                    if (size > 0)
                    {
                        transferSize += size;
                    }
                }
                return transferSize;
            }
        }

        public int TotalProcessedCount
        {
            get
            {
                int processedCount = 0;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    int count = task.ProcessedCount;
                    if (count > 0)
                    {
                        processedCount += count;
                    }
                }
                return processedCount;
            }
        }

        public long TotalProcessedSize
        {
            get
            {
                long processedSize = 0;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    long size = task.ProcessedSize;

                    if (size > 0)
                    {
                        processedSize += size;
                    }
                }
                return processedSize;
            }
        }

        /// <summary>
        /// Compared with TotalTransferCount in OnWork to decide ClearCacheFilesOnSuccess, and in
        /// OnCompleted to derive the failure count.
        /// </summary>
        public int TotalSucceededCount
        {
            get
            {
                int succeededCount = 0;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    int count = task.SucceededCount;
                    if (count > 0)
                    {
                        succeededCount += count;
                    }
                }
                return succeededCount;
            }
        }

        public long TotalSucceededSize
        {
            get
            {
                long succeededSize = 0;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    long size = task.SucceededSize;
                    if (size > 0)
                    {
                        succeededSize += size;
                    }
                }
                return succeededSize;
            }
        }

        /// <summary>
        /// The content figures are the ones OnLoadCompleted logs after a load; they are kept
        /// separate from the transfer figures used for space and completion.
        /// </summary>
        public int TotalContentCount
        {
            get
            {
                int contentCount = 0;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    int count = task.ContentCount;
                    if (count > 0)
                    {
                        contentCount += count;
                    }
                }
                return contentCount;
            }
        }

        public long TotalContentSize
        {
            get
            {
                long contentSize = 0;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    long size = task.ContentSize;
                    if (size > 0)
                    {
                        contentSize += size;
                    }
                }
                return contentSize;
            }
        }

        public int TotalDuplicatedCount
        {
            get
            {
                int duplicatedCount = 0;
                foreach (IContentTransferTask task in base.Tasks)
                {
                    int count = task.DuplicatedCount;
                    if (count > 0)
                    {
                        duplicatedCount += count;
                    }
                }
                return duplicatedCount;
            }
        }
        #endregion

        #region IMobileDeviceTransferTask Members

        /// <summary>
        /// Raised through OnLoadProgressChanged with the progress of the content load that OnWork
        /// starts when EstimateRemaining is set.
        /// </summary>
        public event ProgressChangedEventHandler LoadProgressChanged;

        #endregion


        /// <summary>
        /// The requested content mask, exactly as given to the constructor. InitTasks,
        /// NeedAddContentTask and Contents read it.
        /// </summary>
        protected TransferContentType contents;
        private AppDocumentMergeTransfer appdocMergeTask;
        private bool hasBackuped;
        /// <summary>
        /// Each child's share of the estimated total, filled by InitEstimates and read by
        /// GetItemWeight. Keys are the task objects themselves.
        /// </summary>
        private Dictionary<IAsyncTask, double> itemWeightDict = new Dictionary<IAsyncTask, double>();
        /// <summary>
        /// The sum of child estimates, or MaxValue when any is unknown. GetItemWeight ignores the
        /// dictionary while this is MaxValue.
        /// </summary>
        private TimeSpan totalEstimateRemainingTime;
        /// <summary>
        /// Written by the AFC completion handler and polled by OnWork's wait loop.
        /// </summary>
        private bool parallelAfcCompleted;

        private AfcPerformTransferTask afcPerformTransferTask;
        /// <summary>
        /// The fraction of overall progress given to the AFC transfer, set only when that transfer
        /// is started.
        /// </summary>
        private double afcWeight;
        private LoadDestDeviceContentTask loadIOSDeviceContentTask;
        /// <summary>
        /// Set to 0.4 only for Android-to-Apple transfers and used as the weight of the
        /// destination-content load.
        /// </summary>
        private double iosBackupWeight;
        List<IAsyncTask> loadTasks = new List<IAsyncTask>();

        private bool isAndoridToIOS;
        private bool isLoadEstimate;
        /// <summary>
        /// The smallest Android-to-Apple estimate seen since the last reset; MinValue means the
        /// cache is empty.
        /// </summary>
        private TimeSpan cacheEstimateRemainingTime;
    }
}
