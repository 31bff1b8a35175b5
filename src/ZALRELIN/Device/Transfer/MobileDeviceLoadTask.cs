/*
 * Drives loading of source-device content for a set of content transfer tasks, picking a sequence
 * from TransferLoadContentMode. Most sequences are a check pass, then a load pass through one of
 * three nested task types, then a TransferPrepareTask for the prepare modes. Before any mode runs,
 * device statistics are loaded to seed the time estimate and, when backup loads are expected, to
 * report the space needed. The nested tasks split content tasks into those read straight from the
 * device and those read from a device backup. The backup route needs backup mode switched on, a
 * load started per task, the backup run, and a wait for parsing. Every step shares one tasks
 * collection whose entries are cast to IContentTransferTask.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using ZALRELIN.Common;


namespace ZALRELIN.Device.Transfer
{
    internal class MobileDeviceLoadTask : AsyncTask
    {
        #region Class Members

        private IMobileDevice sourceDevice;
        private ICollection<IAsyncTask> tasks;
        private TransferLoadContentMode loadMode;
        private SyncLoadKind loadKind;
        private MobileResLoadWay loadWay;
        #endregion

        #region Constructors and Destructor
        /// <summary>
        /// Stores its arguments for the mode methods. The same tasks collection is passed on to
        /// every check, load and prepare task they create.
        /// </summary>
        public MobileDeviceLoadTask(IMobileDevice sourceDevice, ICollection<IAsyncTask> tasks,
            SyncLoadKind loadKind,
            TransferLoadContentMode loadMode,
            MobileResLoadWay loadWay,
            SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.sourceDevice = sourceDevice;
            this.tasks = tasks;
            this.loadMode = loadMode;
            this.loadKind = loadKind;
            this.loadWay = loadWay;
        }
        #endregion

        #region AsyncTask overrides

        /// <summary>
        /// LoadDataStats runs first for every mode, but its result is ignored, so a statistics
        /// failure only leaves the estimate unset. A mode not listed here returns false without
        /// loading anything.
        /// </summary>
        protected override bool OnWork(object workUserState)
        {
            LoadDataStats();
            switch (loadMode)
            {
                case TransferLoadContentMode.Content:                    
                    return DoLoadContent();
                case TransferLoadContentMode.BackupContent:     
                    return DoLoadBackupContent();
                case TransferLoadContentMode.ContentForPrepareTransfer:
                    return DoLoadContentForPrepareTransfer();
                case TransferLoadContentMode.BackupContentForPrepareTransfer:
                    return DoLoadBackupContentForPrepareTransfer();
                case TransferLoadContentMode.Count:
                    return DoLoadCount();
                case TransferLoadContentMode.ContentForPrepareTransferNoCheck:
                    return DoPrepareTransferNoCheck();
                default:
                    return false;
            }
        }

        /// <summary>
        /// The check runs with needAllOk true and zero weight and stops at the first failed content
        /// task. The backup load then takes 0.9 of the weight and prepare takes the rest. Each step
        /// runs only if everything before it succeeded.
        /// </summary>
        private bool DoLoadBackupContentForPrepareTransfer()
        {
            bool loadFlag = ExecuteTask(new TransferCheckTask(tasks, true), 0.0);
            if (loadFlag)
            {
                loadFlag &= ExecuteTask(new MobileDeviceLoadTask.LoadBackupContentTask(sourceDevice, tasks, loadKind, loadWay), 0.9);
                if (loadFlag)
                {
                    loadFlag &= ExecuteTask(new TransferPrepareTask(tasks), RemainWeight);
                }
            }           
            return loadFlag;
        }

        /// <summary>
        /// Same sequence as the backup variant, but LoadContentTask loads directly first and hands
        /// backup-capable tasks to a LoadBackupContentTask only when some exist.
        /// </summary>
        private bool DoLoadContentForPrepareTransfer()
        {
            bool loadFlag = ExecuteTask(new TransferCheckTask(tasks, true), 0.0);
            if (loadFlag)
            {
                loadFlag &= ExecuteTask(new MobileDeviceLoadTask.LoadContentTask(sourceDevice, tasks, loadKind, loadWay), 0.9);
                if (loadFlag)
                {                   
                    loadFlag &= ExecuteTask(new TransferPrepareTask(tasks), RemainWeight);
                }
            }
            return loadFlag;
        }

        /// <summary>
        /// Uses the load-only check with zero weight, then gives all the remaining weight to
        /// LoadContentTask. No prepare step follows.
        /// </summary>
        private bool DoLoadContent()
        {
            bool loadFlag = ExecuteTask(new TransferCheckLoadTask(tasks, true), 0.0);
            if (loadFlag)
            {
                loadFlag = ExecuteTask(new MobileDeviceLoadTask.LoadContentTask(sourceDevice, tasks, loadKind, loadWay), RemainWeight);
            }
            return loadFlag;
        }

        /// <summary>
        /// Goes straight to the backup route after the load check, so content tasks without the
        /// backup way are not loaded here.
        /// </summary>
        private bool DoLoadBackupContent()
        {
            bool loadFlag = ExecuteTask(new TransferCheckLoadTask(tasks, true), 0.0);
            if (loadFlag)
            {
                loadFlag = ExecuteTask(new MobileDeviceLoadTask.LoadBackupContentTask(sourceDevice, tasks, loadKind, loadWay), RemainWeight);
            }
            return loadFlag;
        }

        /// <summary>
        /// The check runs with needAllOk false, so it visits every content task even after one
        /// fails. Its ANDed result still decides whether the count load runs.
        /// </summary>
        private bool DoLoadCount()
        {
            bool loadFlag = ExecuteTask(new TransferCheckLoadTask(tasks, false), 0.0);
            if (loadFlag)
            {
                loadFlag = ExecuteTask(new MobileDeviceLoadTask.LoadCountTask(sourceDevice, tasks, loadKind, loadWay), RemainWeight);
            }
            return loadFlag;
        }

        /// <summary>
        /// Skips the check pass entirely. The load gets 0.7 of the weight and prepare gets the
        /// remainder.
        /// </summary>
        private bool DoPrepareTransferNoCheck()
        {
            bool loadFlag = ExecuteTask(new MobileDeviceLoadTask.LoadContentTask(sourceDevice, tasks, loadKind, loadWay), 0.7);
            if (loadFlag)
            {
                loadFlag &= ExecuteTask(new TransferPrepareTask(tasks), RemainWeight);
            }
            return loadFlag;
        }

        /// <summary>
        /// Loads the device statistics with zero weight, then sums file counts and sizes for the
        /// content types present in tasks. With backup loads pending, it seeds the estimator with
        /// backup bytes, the connection read rate and a base time, and announces the space needed.
        /// Otherwise it estimates from the direct-load file count. NotImplementedException and
        /// NotSupportedException are logged, and the method returns false.
        /// </summary>
        private bool LoadDataStats()
        {
            bool loadFlag = false;
            try
            {
                if (sourceDevice.Statistics != null)
                {
                    IAsyncTask statTask = IMobileReadSyncHelper.Load(sourceDevice.Statistics, SyncLoadKind.Normal);
                    loadFlag = ExecuteTask(statTask, 0.0);
                    if (loadFlag)
                    {
                        IDataStatistics srcStats = sourceDevice.Statistics;
                        int files = 0;
                        long size = 0;

                        //phone
                        if (Contains(TransferContentType.AppDocuments | TransferContentType.AppList))
                        {
                            files += srcStats.AppInfo.Count;
                        }
                        if (Contains(TransferContentType.Photos))
                        {
                            files += srcStats.Pictures.Count;
                            size += srcStats.Pictures.Size;
                        }
                        if (Contains(TransferContentType.Music))
                        {
                            files += srcStats.Musics.Count;
                            size += srcStats.Musics.Size;
                        }
                        if (Contains(TransferContentType.Ringtones))
                        {
                            files += srcStats.Ringtones.Count;
                            size += srcStats.Ringtones.Size;
                        }
                        //ios/wp store video in Media directory
                        if (Contains(TransferContentType.Videos))
                        {
                            // Videos are taken as the media entries that are not music, so 500
                            // media entries with 300 music entries give 200 video files.
                            files += srcStats.Medias.Count - srcStats.Musics.Count;
                            size += srcStats.Medias.Size - srcStats.Musics.Size;
                        }
                        if (Contains(TransferContentType.Recordings))
                        {
                            files += srcStats.Recordings.Count;
                            size += srcStats.Recordings.Size;
                        }

                        // The same backup eligibility that the load step uses decides which
                        // estimate is used.
                        int backupTaskCount = GetBackupTaskCount();
                        Loger.Trace(string.Format(@"Transfer load no backup content, files:{0}, size:{1}",
                            files, LongUtils.ToBinaryBytesString(size)));                       
                        if (backupTaskCount > 0)
                        {                                                     
                            // The backup estimate counts user data, camera, ringtone and recording
                            // entries, not the direct-load sums above.
                            long backupDataSize = srcStats.UserData.Size;
                            long backupCameraSize = srcStats.Cameras.Size;
                            long backupRingtonesSize = srcStats.Ringtones.Size;
                            long backupRecordingsSize = srcStats.Recordings.Size;
                            long backupSize = backupDataSize  + backupRecordingsSize + backupRingtonesSize + backupCameraSize;
                            
                            int backupFiles = srcStats.UserData.Count
                                     + srcStats.Recordings.Count + srcStats.Ringtones.Count + srcStats.Cameras.Count;

                            // One minute, plus 0.022 s per backup file, plus one second per
                            // hundred direct-load files. files / 100 is integer division, so 5,000
                            // backup files and 250 other files give 60 + 110 + 2 = 172 seconds.
                            TimeSpan backupTime = TimeSpan.FromMinutes(1) + TimeSpan.FromSeconds(backupFiles * 0.022) + TimeSpan.FromSeconds(files / 100);

                            EstimatingInit(backupSize, sourceDevice.Connection.ReadTransferRate, backupTime);
                            Loger.Trace(string.Format(@"Transfer load backup content, files:{0}, size:{1}, camera:{2}, ringtone:{3}, recording:{4}", backupFiles,
                                LongUtils.ToBinaryBytesString(backupSize), 
                                LongUtils.ToBinaryBytesString(backupCameraSize), LongUtils.ToBinaryBytesString(backupRingtonesSize),
                                LongUtils.ToBinaryBytesString(backupRecordingsSize)));
                            Loger.Trace(@"Estimating remaining time:" + this.EstimatingRemainingTime().ToString());
                            // The space reported counts user data and camera bytes only. Ringtone
                            // and recording bytes enter the estimate above but not this figure.
                            long dstContentsize = backupDataSize + backupCameraSize;
                            OnStepChanging("SpaceNeed", dstContentsize);                            
                        }
                        else
                        {
                            // Without pending backups, the estimate rests on the summed
                            // direct-load file count alone.
                            EstimatingInit(files, 100);
                            Loger.Trace(@"Estimating remaining time:" + this.EstimatingRemainingTime().ToString());
                        }
                    }
                    else
                    {
                        Loger.Trace("Transfer load estimating info failure.");
                    }                    
                }
            }
            catch (NotImplementedException ex)
            {
                Loger.Error(ex);
            }
            catch (NotSupportedException ex)
            {
                Loger.Error(ex);
            }
            return loadFlag;
        }
        #endregion
        /// <summary>
        /// Returns true as soon as any content task's type shares a bit with the given flags.
        /// Entries that are not IContentTransferTask are skipped, and an empty collection gives
        /// false.
        /// </summary>
        public bool Contains(TransferContentType contentType)
        {
            foreach (IAsyncTask task in tasks)
            {
                IContentTransferTask contentTask = task as IContentTransferTask;
                if (contentTask != null && (contentTask.ContentType & contentType) != 0)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Counts content tasks that can still continue, have not loaded, and whose source manager
        /// has the backup load way. The count is zero unless the load way is Unknown or includes
        /// Backup and the device supports backup mode.
        /// </summary>
        private int GetBackupTaskCount()
        {
            int backupTaskCount = 0;
            if (loadWay == MobileResLoadWay.Unknown || (loadWay & MobileResLoadWay.Backup) == MobileResLoadWay.Backup)
            {
                if (sourceDevice as IMobileBackupMode != null)
                {
                    foreach (IContentTransferTask contentTask in tasks)
                    {
                        if (CanContinue && contentTask.CanContinue && !contentTask.HasLoaded
                            && IMobileResManagerHelper.HaveLoadWays(contentTask.SourceContentManager, MobileResLoadWays.Backup))
                        {
                            backupTaskCount++;
                        }
                    }
                }
            }            
            return backupTaskCount;
        }

        #region LoadContentTask Class

        /// <summary>
        /// Loads content tasks straight from the device first, then hands backup-capable ones to a
        /// LoadBackupContentTask and relays that child's progress as its own.
        /// </summary>
        class LoadContentTask : AsyncTask
        {
            private IMobileDevice sourceDevice;
            private ICollection<IAsyncTask> tasks;
            private SyncLoadKind loadKind;
            private MobileResLoadWay loadWay;
            public LoadContentTask(IMobileDevice sourceDevice, ICollection<IAsyncTask> tasks,
                SyncLoadKind loadKind, MobileResLoadWay loadWay)               
            {
                this.sourceDevice = sourceDevice;
                this.tasks = tasks;       
                this.loadKind = loadKind;
                this.loadWay = loadWay;
            }

            #region AsyncTask overrides

            protected override bool OnWork(object workUserState)
            {
                return DoLoadContent();
            }

            /// <summary>
            /// Unlike the outer count, this one also requires CanLoad, and for a Full load kind it
            /// counts tasks that have already loaded.
            /// </summary>
            private int GetBackupTaskCount()
            {
                int backupTaskCount = 0;
                if (MobileResLoadWayHelper.IsUnknownOrInclude(loadWay, MobileResLoadWay.Backup))
                {
                    if (sourceDevice as IMobileBackupMode != null)
                    {
                        foreach (IContentTransferTask contentTask in tasks)
                        {
                            if (CanContinue && contentTask.CanContinue && contentTask.CanLoad())
                            {
                                if (loadKind == SyncLoadKind.Full || !contentTask.HasLoaded)
                                {                                    
                                    if (contentTask.SourceHaveLoadWays(MobileResLoadWays.Backup))
                                    {
                                        backupTaskCount++;
                                    }
                                }
                            }
                        }
                    }
                }
                return backupTaskCount;
            }

            private bool DoLoadContent()
            {
                bool loadFlag = true;
                Loger.Trace("LoadContentTask.DoLoadContent begin.");
                int backupTaskCount = GetBackupTaskCount();
                // Every task not counted as backup goes into the direct-load count, including
                // tasks later skipped as already loaded, so each share is the weight divided over
                // all of them.
                int nobackupTaskCount = tasks.Count - backupTaskCount;
                Loger.Trace(string.Format("LoadContentTask.DoLoadContent backupTaskCount={0},nobackupTaskCount={1}", backupTaskCount, nobackupTaskCount));
                if (CanContinue && nobackupTaskCount > 0)
                {
                    // Direct loads share 0.15 when backups follow, or the whole weight when none
                    // do. Three direct tasks with backups pending get 0.05 each.
                    double weight = 0.15;
                    if (backupTaskCount == 0)
                    {
                        weight = 1;
                    }
                    double itemWeight = weight / nobackupTaskCount;
                    foreach (IContentTransferTask contentTask in tasks)
                    {
                        if (CanContinue && contentTask.CanContinue && !contentTask.HasLoaded)
                        {
                            // A task loads directly when its manager lacks the backup way, or,
                            // when no backups are pending, when it has any of Full, Quick or
                            // Tranditional.
                            if ((backupTaskCount == 0 && IMobileResManagerHelper.HaveLoadWays(contentTask.SourceContentManager, 
                                (MobileResLoadWays)(MobileResLoadWay.Full | MobileResLoadWay.Quick | MobileResLoadWay.Tranditional)))
                                || !IMobileResManagerHelper.HaveLoadWays(contentTask.SourceContentManager, MobileResLoadWays.Backup))
                            {
                                IAsyncTask task = null;
                                // Ipad with 4.2 can't get camera video file by fileconetent service.
                                // Ipad with 4.1 and lower can't get valid camera file size by mount service.
                                // When getting camera video file via mount service, also need get size via fileconetent service.
                                if (contentTask.ContentType == TransferContentType.Photos && contentTask.SourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
                                {
                                    task = contentTask.LoadCount(loadKind, (MobileResLoadWay)(MobileResLoadWay.Full | MobileResLoadWay.Quick | MobileResLoadWay.Tranditional), null, "LoadCameraVideo");
                                }
                                else
                                {
                                    task = contentTask.LoadContent(loadKind, (MobileResLoadWay)(MobileResLoadWay.Full | MobileResLoadWay.Quick | MobileResLoadWay.Tranditional));
                                }
                                if (task != null)
                                {
                                    Loger.Trace(string.Format("LoadContentTask.DoLoadContent will load={0}",contentTask.ContentType.ToString()));                                    
                                    // Results are ANDed, so one failed load fails the whole task
                                    // while the remaining loads still run.
                                    loadFlag &= ExecuteTask(task, itemWeight);
                                }
                            }
                        }
                    }
                }
                if (backupTaskCount > 0)
                {
                    // The backup child runs with no explicit weight, and its percentage is
                    // forwarded through OnLoadBackupProgress. It gets the same tasks, load kind
                    // and load way.
                    MobileDeviceLoadTask.LoadBackupContentTask temp = new LoadBackupContentTask(sourceDevice, tasks, loadKind, loadWay);                                      temp.ProgressChanged += new ProgressChangedEventHandler(OnLoadBackupProgress);
                    Loger.Trace("LoadContentTask.DoLoadContent will start LoadBackupContentTask");
                    loadFlag &= ExecuteTask(temp);
                }
                Loger.Trace("LoadContentTask.DoLoadContent over.");
                return loadFlag;
            }
            /// <summary>
            /// Passes the backup child's percentage straight through as this task's own progress.
            /// </summary>
            public void OnLoadBackupProgress(object sender, ProgressChangedEventArgs e)
            {
                OnProgress(e.ProgressPercentage);
            }
            #endregion
        }

        #endregion

        #region LoadBackupContentTask Class

        /// <summary>
        /// Reads backup-capable content from a device backup. It enters backup mode, starts a load
        /// for each eligible task, runs the backup, then waits for the loads to parse it.
        /// </summary>
        class LoadBackupContentTask : AsyncTask
        {
            private IMobileDevice sourceDevice;
            private ICollection<IAsyncTask> tasks;
            private SyncLoadKind loadKind;
            private MobileResLoadWay loadWay;
            /// <summary>
            /// Null until LoadBackupContent runs, so an early Cancel only cancels this task itself.
            /// </summary>
            private ICollection<IAsyncTask> loadBackupTasks;

            private double backupWeight;
            public LoadBackupContentTask(IMobileDevice sourceDevice, ICollection<IAsyncTask> tasks,
                SyncLoadKind loadKind, MobileResLoadWay loadWay)                
            {
                this.sourceDevice = sourceDevice;
                this.tasks = tasks;
                this.loadKind = loadKind;
                this.loadWay = loadWay;                
            }

            #region IAsyncTask Overrides

            /// <summary>
            /// Cancels this task, then every load already started, so the parse wait ends along
            /// with the backup.
            /// </summary>
            public override void Cancel()
            {
                base.Cancel();
                if (loadBackupTasks != null)
                {
                    foreach (IAsyncTask task in loadBackupTasks)
                    {
                        task.Cancel();
                    }
                }
            }

            protected override bool OnWork(object workUserState)
            {
                return LoadBackupContent();
            }

            /// <summary>
            /// Any exception in the sequence is logged and makes the result false instead of
            /// propagating.
            /// </summary>
            private bool LoadBackupContent()
            {
                bool loadFlag = true;
                Loger.Trace("LoadBackupContentTask.LoadBackupContent beign ");
                try
                {
                    IMobileBackupMode backupMode = sourceDevice as IMobileBackupMode;
                    if (backupMode != null && CanContinue)
                    {
                        // Created before any load starts, so Cancel can reach each load as soon as
                        // it is added.
                        loadBackupTasks = new List<IAsyncTask>();

                        IMobileBackupModeHelper.EnterBackupMode(backupMode);

                        foreach (IContentTransferTask transferTask in tasks)
                        {
                            // A task is eligible when it can continue, has not loaded, and its
                            // manager has the backup way. Each load starts before the backup and
                            // is kept so it can be waited on and cancelled.
                            if (CanContinue && transferTask.CanContinue && !transferTask.HasLoaded
                                && IMobileResManagerHelper.HaveLoadWays(transferTask.SourceContentManager, MobileResLoadWays.Backup))
                            {
                                IAsyncTask task = transferTask.LoadContent(loadKind, loadWay);
                                if (task != null)
                                {
                                    Loger.Trace(string.Format("LoadBackupContentTask.LoadBackupContent will add={0}",transferTask.ContentType.ToString()));                                   
                                    WaitTaskDone(task, 0, 0);
                                    loadBackupTasks.Add(task);
                                }
                            }
                        }
                        int loadBackupTaskCount = loadBackupTasks.Count;
                        if (CanContinue && loadBackupTaskCount > 0)
                        {                            
                            // A bounded 10000 wait comes before the backup starts, and one
                            // progress increment is counted once it returns.
                            WaitAll(loadBackupTasks, 10000);//get backup size may slow
                            OnProgressIncrement(1);
                        }
                        IAsyncTask backupTask = IMobileBackupModeHelper.GetBackupTask(backupMode, !IsCancelled);
                        backupTask.ProgressChanged += new ProgressChangedEventHandler(OnBackupProgress);
                        // Keeps 0.1 of the remaining weight for the parse wait. With a remaining
                        // weight of 1, the backup gets 0.9.
                        backupWeight = RemainWeight - 0.1;
                        if (backupTask != null)
                        {
                            Loger.Trace("LoadBackupContentTask.LoadBackupContent will start srcBackupMode.GetBackupTask ");
                            loadFlag = ExecuteTask(backupTask, backupWeight);
                        }

                        if (CanContinue && loadBackupTaskCount > 0)
                        {
                            OnStepChanging("ParseBackupContent", TaskStep.Prepare);
                            // A time limit of -1 waits without end for the loads to parse the
                            // backup. The parse result is ANDed with the backup's.
                            loadFlag &= WaitAll(loadBackupTasks, -1, RemainWeight);
                        }
                    }
                }
                catch (Exception ex)
                {
                    Loger.WriteLine("LoadBackupContent failed: ", ex);
                    loadFlag = false;
                }			
                Loger.Trace("LoadBackupContentTask.LoadBackupContent over "+loadFlag.ToString());
                return loadFlag;
            }

            /// <summary>
            /// Relays the backup task's percentage as this task's progress. It is attached before
            /// the backup runs.
            /// </summary>
            public void OnBackupProgress(object sender, ProgressChangedEventArgs e)
            {
                OnProgress(e.ProgressPercentage);
            }

            #endregion
        }

        #endregion

        #region LoadCountTask Class
        /// <summary>
        /// Counts items instead of loading them, in the same two phases as the load path: direct
        /// counts first, then backup counts driven by a device backup run. Cancel forwards to the
        /// backup counts already started.
        /// </summary>
        class LoadCountTask : AsyncTask
        {
            private IMobileDevice sourceDevice;
            private ICollection<IAsyncTask> tasks;
            private SyncLoadKind loadKind;
            private MobileResLoadWay loadWay;
            private ICollection<IAsyncTask> loadBackupTasks;

            public LoadCountTask(IMobileDevice sourceDevice, ICollection<IAsyncTask> tasks,SyncLoadKind loadKind, MobileResLoadWay loadWay)
            {                
                this.sourceDevice = sourceDevice;
                this.tasks = tasks;
                this.loadKind = loadKind;
                this.loadWay = loadWay;
            }

            public override void Cancel()
            {
                base.Cancel();
                if (loadBackupTasks != null)
                {
                    foreach (IAsyncTask task in loadBackupTasks)
                    {
                        task.Cancel();
                    }
                }
            }

            protected override bool OnWork(object workUserState)
            {
                return DoLoadCount();
            }

            private bool DoLoadCount()
            {
                bool loadFlag = true;
             
                int backupTaskCount = 0;
                IMobileBackupMode backupMode = sourceDevice as IMobileBackupMode;
                // Same eligibility as the outer GetBackupTaskCount, recomputed here against the
                // current cancel state.
                if (loadWay == MobileResLoadWay.Unknown || (loadWay & MobileResLoadWay.Backup) == MobileResLoadWay.Backup)
                {                   
                    if (backupMode != null)
                    {
                        foreach (IContentTransferTask contentTask in tasks)
                        {
                            if (CanContinue && contentTask.CanContinue && !contentTask.HasLoaded
                                && IMobileResManagerHelper.HaveLoadWays(contentTask.SourceContentManager, MobileResLoadWays.Backup))
                            {
                                backupTaskCount++;
                            }
                        }
                    }
                }

                int nobackupTaskCount = tasks.Count - backupTaskCount;
                if (CanContinue && nobackupTaskCount > 0)
                {
                    // Direct counts share 0.15 when backups follow, otherwise the full weight,
                    // split evenly over the non-backup tasks.
                    double weight = 0.15;
                    if (backupTaskCount == 0)
                    {
                        weight = 1;
                    }
                    double itemWeight = weight / nobackupTaskCount;
                    foreach (IContentTransferTask contentTask in tasks)
                    {
                        if (CanContinue && contentTask.CanContinue && !contentTask.HasLoaded
                            && ((backupTaskCount == 0 && IMobileResManagerHelper.HaveLoadWays(contentTask.SourceContentManager,
                                (MobileResLoadWays)(MobileResLoadWay.Full | MobileResLoadWay.Quick | MobileResLoadWay.Tranditional)))
                                || !IMobileResManagerHelper.HaveLoadWays(contentTask.SourceContentManager, MobileResLoadWays.Backup)))
                        {
                            IAsyncTask task = null;
                            // Ipad with 4.2 can't get camera video file by fileconetent service.
                            // Ipad with 4.1 and lower can't get valid camera file size by mount service.
                            // When getting camera video file via mount service, also need get size via fileconetent service.
                            if (contentTask.ContentType == TransferContentType.Photos && contentTask.SourceDevice.DeviceInfo.OSPlatform == MobilePlatformID.iOS)
                            {
                                // Direct counts pass MobileResLoadWay.Unknown rather than explicit
                                // way flags. iOS photo tasks again add the LoadCameraVideo
                                // argument.
                                task = contentTask.LoadCount(loadKind, MobileResLoadWay.Unknown, null, "LoadCameraVideo");
                            }
                            else
                            {
                                task = contentTask.LoadCount(loadKind, MobileResLoadWay.Unknown);
                            }
                            if (task != null)
                            {                                
                                loadFlag &= ExecuteTask(task, itemWeight);
                            }
                        }
                    }
                }

                // The backup phase needs backup mode support and at least one eligible task.
                // Backup mode is entered only here, after the direct counts have run.
                if (backupMode != null && CanContinue && backupTaskCount > 0)
                {
                    IMobileBackupModeHelper.EnterBackupMode(backupMode);
                    loadBackupTasks = new List<IAsyncTask>();

                    foreach (IContentTransferTask contentTask in tasks)
                    {
                        if (CanContinue && contentTask.CanContinue && !contentTask.HasLoaded
                            && IMobileResManagerHelper.HaveLoadWays(contentTask.SourceContentManager, MobileResLoadWays.Backup))
                        {
                            // Each backup count asks only for the Backup way and is kept for the
                            // waits and for Cancel.
                            IAsyncTask task = contentTask.LoadCount(loadKind, MobileResLoadWay.Backup);
                            if (task != null)
                            {
                                WaitTaskDone(task, 0, 0);
                                loadBackupTasks.Add(task);
                            }
                        }
                    }
                    // Recounted from the counts actually started, since LoadCount may return null.
                    // The waits below use this figure.
                    backupTaskCount = loadBackupTasks.Count;                    
                    if (CanContinue && backupTaskCount > 0)
                    {                        
                        // A bounded wait of 10000 before the backup starts, followed by one
                        // progress step.
                        WaitAll(loadBackupTasks, 10000);
                        OnProgressIncrement(1);
                    }

                    {
                        IAsyncTask backupTask = IMobileBackupModeHelper.GetBackupTask(backupMode, !IsCancelled);
                        {
                            // Leaves 0.1 of the remaining weight for the final parse wait.
                            double backupWeight = RemainWeight - 0.1;
                            if (backupTask != null)
                            {
                                loadFlag = ExecuteTask(backupTask, backupWeight);
                            }
                            if (CanContinue && backupTaskCount > 0)
                            {
                                // A time limit of -1 waits without end for the backup counts, with
                                // all weight still left.
                                loadFlag &= WaitAll(loadBackupTasks, -1, RemainWeight);
                            }

                        }
                    }
                }
                return loadFlag;
            }
        }
        #endregion
    } 

}
