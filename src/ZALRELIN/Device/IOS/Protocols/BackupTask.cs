/*
 * Runs one iOS device backup into the source directory by handing the transfer to BackupThirdTask.
 * It wraps that call in the device flags IsBackuping and IsHaveBackup and in the steps
 * BackupBegin, BackupCompleted and BackupEnd. Outside quick mode, the backup only counts as done
 * when a manifest database file is present afterwards. CreateInfoList holds the logic that chooses
 * between a full and an incremental backup and prepares the plist metadata for either case.
 */
namespace ZALRELIN.Device.IOS.Protocols
{
    using System;
    using System.IO;
    using ZALRELIN.Common;
    using ZALRELIN.Serialization;

    public class BackupTask : BaseBackupTask
    {
        /// <summary>
        /// Option flags; of these, only ForceFullBackup is tested, in CreateInfoList.
        /// </summary>
        private AppleBackupOptions options;

        public BackupTask(AMDevice device, IMutableDirectoryInfo source, AppleBackupOptions options, SyncCompletedHandler completed, object userState)
            : base(device, source, completed, userState)
        {
            this.options = options;
        }

        /// <summary>
        /// Chooses full or incremental mode and leaves the matching plist files in source. Nothing
        /// happens when CanContinue is false.
        /// </summary>
        private void CreateInfoList()
        {
            if (CanContinue)
            {
                // 计算备份模式
                this.isFullBackup = (options & AppleBackupOptions.ForceFullBackup) == AppleBackupOptions.ForceFullBackup
                    || !source.FileExists(ManifestmbdbFileName) && !source.FileExists(ManifestdbFileName);
                if (!isFullBackup)
                {
                    // 判断备份类型
                    IMutableFileInfo statusFile = source.GetFile("Status.plist");
                    // An incremental backup needs a non-empty Status.plist. A missing or empty one
                    // switches to full mode.
                    if (statusFile.Exists && statusFile.Length > 0)
                    {
                        try
                        {
                            NSDictionary dict;
                            using (Stream stream = statusFile.OpenRead())
                            {
                                dict = NSDictionary.FromStream(stream);
                            }
                            // Any SnapshotState other than "finished" switches to full mode, and
                            // so does a missing key. A null dictionary leaves the mode unchanged.
                            if (dict != null && dict.TryGetString("SnapshotState") != "finished")
                            {
                                this.isFullBackup = true;
                            }
                        }
                        catch (Exception ex)
                        {
                            Loger.Write(ex);
                            // An unreadable status file is deleted and refreshed so its state
                            // reflects the delete, and full mode is chosen.
                            statusFile.SafeDelete();
                            statusFile.Refresh();
                            this.isFullBackup = true;
                        }
                    }
                    else
                    {
                        this.isFullBackup = true;
                    }

                    if (!isFullBackup)
                    {
                        if (!statusFile.Exists || statusFile.Length <= 0)
                        {
                            using (Stream stream = statusFile.Create())
                            {
                                NSPropertyList statusPList;
                                if (isFullBackup)
                                {
                                    statusPList = GetFullBackupStatusPList();
                                }
                                else
                                {
                                    statusPList = GetIncBackupStatusPlist();
                                }
                                statusPList.Save(stream, NSPropertyListFormat.Binary);
                            }
                        }

                        // In incremental mode, Manifest.plist is rebuilt from the device only when
                        // it is missing or empty. A non-empty file is kept.
                        statusFile = source.GetFile("Manifest.plist");
                        if (!statusFile.Exists || statusFile.Length <= 0)
                        {
                            using (Stream stream = statusFile.Create())
                            {
                                PListHelper.SavePlistFile(BackupService.GetManifestPlist(device, false), stream);
                            }
                        }

                        statusFile = source.GetFile("Info.plist");
                        if (!statusFile.Exists || statusFile.Length <= 0)
                        {
                            using (Stream stream = statusFile.Create())
                            {
                                // Info.plist is written as XML, while the incremental status plist
                                // above is saved as binary.
                                GetInfoPList().Save(stream, format: NSPropertyListFormat.Xml);
                            }
                        }
                    }
                }

                if (isFullBackup)
                {
                    // Full mode removes all five metadata files, including both manifest
                    // databases, then writes an empty status plist as XML.
                    source.DeleteFile("Info.plist");

                    source.DeleteFile("Status.plist");

                    source.DeleteFile("Manifest.plist");

                    source.DeleteFile(ManifestmbdbFileName);

                    source.DeleteFile(ManifestdbFileName);

                    // create status file
                    var f = source.GetFile("Status.plist");
                    if (!f.Exists || f.Length <= 0)
                    {
                        using (Stream stream = f.Create())
                        {
                            NSPropertyList statusPList = GetBackupEmptyStatusPList();
                            statusPList.Save(stream, format: NSPropertyListFormat.Xml);
                        }
                    }
                }

            }
        }

        #region iOS13

        /// <summary>
        /// Polls every 200 ms while the device reports a passcode and the task can continue. The
        /// DoPasswordComplete step with LockScreeniOS13 is raised only if the device is unlocked
        /// when the loop ends. If it ends through cancellation while still locked, no step is sent.
        /// </summary>
        private void CheckLockScreeniOS13()
        {
            while (device.Info.PasswordProtected && CanContinue)
            {
                Sleep(200);
            }

            if (!device.Info.PasswordProtected)
            {
                var inStep = new AsyncTaskStepEventArgs(this, this, "DoPasswordComplete", BackupErrorCode.LockScreeniOS13, string.Empty, default(TaskCompletedStatus));
                OnStepChanged(inStep);
            }
        }

        /// <summary>
        /// Scales the child's percentage by RemainWeight before reporting it. For example, 50 with
        /// a RemainWeight of 0.8 reports 40.
        /// </summary>
        public void OnBackupProgress(object sender, System.ComponentModel.ProgressChangedEventArgs e)
        {
            OnProgress(e.ProgressPercentage * RemainWeight);
        }

        /// <summary>
        /// Clears ErrorCode, then runs BackupThirdTask with the shared BackupFilesFilter and no
        /// completion handler. The child's weight in overall progress is RemainWeight, and its
        /// success becomes this method's result.
        /// </summary>
        private bool BackupiOS13()
        {
            bool result = false;

            Loger.WriteLine("iOS13 backup start", LogLevel.Debug);
            Loger.WriteLine("Quick Backup is:" + isQuickBackup.ToString(), LogLevel.Debug);

            base.ErrorCode = 0;
            BackupThirdTask backupTask = new BackupThirdTask(device, source, BackupFilesFilter, null, null);
            result = ExecuteTask(backupTask, RemainWeight);//备份

            Loger.WriteLine("Tools backup result is: " + result.ToString(), LogLevel.Debug);
            return result;
        }

        /// <summary>
        /// 备份任务完成回调
        /// </summary>
        private void OnSyncCompleted(object sender, SyncCompletedEventArgs e)
        {
            Loger.WriteLine("iOS13 Backup complete, result is: " + e.Result.ToString(), LogLevel.Debug);
        }

        #endregion

        #region iOS12.x

        private bool BackupiOS12()
        {
            return true;
        }

#endregion

        protected override bool OnWork(object workUserState)
        {
            // Returns success without doing anything while a backup is running or after one has
            // succeeded for this device.
            if (device.IsBackuping || device.IsHaveBackup)
            {
                return true;
            }

            Loger.Warn(" BackupTask.OnWork begin ");

            OnStepChanged("BackupBegin", "BackupBegin", TaskCompletedStatus.Success);

            bool result = false;
            // The flag is set before the try block. Because exceptions from BackupiOS13 are
            // caught, the reset further down is always reached.
            device.IsBackuping = true;
            try
            {
                result = BackupiOS13();//备份
            }
            catch (Exception ex)
            {
                Loger.WriteLine("Backup failed: ", ex);
                result = false;
            }


            // Outside quick mode, a missing manifest database marks the backup as failed, whatever
            // the tools library reported.
            if (!isQuickBackup)
            {
                if (!source.FileExists(ManifestdbFileName) && !source.FileExists(ManifestmbdbFileName))
                {
                    result = false;
                    Loger.WriteLine("Backup failed: not backup manifest.db, dir path is: " + source.FullName, LogLevel.Debug);
                }
                else if (result)
                {
                    result = true;
                    base.ErrorCode = 0;
                    // Success overwrites any error text and code left by the child task. In quick
                    // mode they are kept as the child left them.
                    this.ErrorText = "Basckup success";
                }
            }
            string StepName = "Load iphone data completed";

            if (result)
            {
                // The BackupCompleted step carries error code 0 on success. On failure it carries
                // the current ErrorCode and ErrorText.
                OnStepChanged("BackupCompleted", StepName, 0, "Backup Success", TaskCompletedStatus.Success);
                Loger.WriteLine("Call backup stepchange: " + StepName, LogLevel.Debug);
            }
            else
            {
                StepName = "Load iphone data failed";
                OnStepChanged("BackupCompleted", StepName, base.ErrorCode, this.ErrorText, TaskCompletedStatus.Failed);
                Loger.WriteLine("Call backup stepchange: " + StepName, LogLevel.Debug);
            }
            Loger.WriteLine("backup result is: " + result.ToString(), LogLevel.Debug);
            // Set only on success, so a later OnWork call on this device returns early only after
            // a completed backup.
            device.IsHaveBackup = result;
            device.IsBackuping = false;
            // BackupEnd is raised on both outcomes, after the device flags have been updated.
            OnStepChanged("BackupEnd", "BackupEnd", result ? TaskCompletedStatus.Success : TaskCompletedStatus.Failed);
            return result;
        }

        /// <summary>
        /// Lets the base class finish first, then logs totals for received and saved files. A
        /// failed status also logs its error code and text.
        /// </summary>
        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            base.OnCompleted(e);

            Loger.Trace(string.Format("Backup {0} completed, total {1} files {2} received, {3} files {4} saved, with time:{5}",
                CompletedStatus, totalReceiveFileCount, totalReceiveFileLength.ToBinaryBytesString(),
                backupedFiles.Count, totalBackupFileLength.ToBinaryBytesString(), WorkingTime));
            if (e.Status == TaskCompletedStatus.Failed)
            {
                Loger.Error(string.Format("errorCode:{0}, errorText:{1}", e.ErrorCode, e.ErrorText));
            }
        }

    }
}
