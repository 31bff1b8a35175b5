/*
 * Runs the host side of a device backup or restore session over a BackupService. MessageLoop reads
 * device-link messages, advances progress and dispatches each one to a handler. The handlers write
 * uploaded files into the source directory, stream requested files back, answer free-space and
 * directory listing queries, create, move, copy or remove items, and turn the device's closing
 * status into ErrorCode and a success flag. File data travels as packets whose first byte is a
 * DataCode, and the transfer methods share one buffer. OnPreExecute must run before the loop,
 * because the manifest names and root folder name it sets are read by the handlers.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Collections;
using System.ComponentModel;
using ZALRELIN.Common;
using ZALRELIN.Serialization;
using System.Text;

namespace ZALRELIN.Device.IOS.Protocols
{
    /// <summary>
    /// Signature shared by the four file events; handlers may change the BackupFileEventArgs they
    /// receive, for example to redirect or cancel a file.
    /// </summary>
    public delegate void BackupFileEventHandler(object sender, BackupFileEventArgs e);

    /// <summary>
    /// Derived tasks customise the session through the virtual OnBefore/OnAfterDLMessage,
    /// OnCheckBackupFile and OpenBackupFile hooks and the file events. They start it by calling
    /// MessageLoop with their own service.
    /// </summary>
    public abstract class BaseBackupTask : AsyncTask
    {
        /// <summary>
        /// Device whose ProductVersion sets the iOS 10 and iOS 12 path rules and which receives
        /// this task as its scheduled backup.
        /// </summary>
        protected AMDevice device;
        /// <summary>
        /// Backup folder on the computer. Every device-relative path is made relative to
        /// rootFolderName and then resolved against this directory.
        /// </summary>
        protected IMutableDirectoryInfo source;
        /// <summary>
        /// When false, directory listings also include records parsed from the existing manifest,
        /// so the device can run an incremental backup against them.
        /// </summary>
        protected bool isFullBackup = true;
        protected BackupService backupService;
        /// <summary>
        /// Set to the device UDID in OnPreExecute. Device paths start with this folder name, and it
        /// is stripped before the paths are used under source.
        /// </summary>
        protected string rootFolderName;
        /// <summary>
        /// Every received file keyed by FileID, including files that were skipped or failed.
        /// MoveItems updates these entries, and GetContentsOfDirectory reports them back to the
        /// device.
        /// </summary>
        protected IDictionary<string, BackupedFileInfo> backupedFiles;
        /// <summary>
        /// Created on first use and filled only with received files whose BackupFileInfo reports
        /// Redirected.
        /// </summary>
        protected IDictionary<string, BackupedFileInfo> redirectedFiles;
        /// <summary>
        /// Manifest file names that are always accepted, with no hook or event call. It stays null
        /// until OnPreExecute fills it, so CheckIsManifestFile fails before then.
        /// </summary>
        protected IDictionary<string, string> manifestFiles;
        /// <summary>
        /// Cached records parsed from the manifest, keyed by file ID. The cache is cleared whenever
        /// a new manifest is received, so the next listing parses it again.
        /// </summary>
        protected IDictionary<string, MBFileRecord> mbdbfiles;
        /// <summary>
        /// Set once Manifest.mbdb or Manifest.db has been received in full. The 205/100 status rule
        /// reads it to decide whether a restore counts as a success.
        /// </summary>
        protected bool receivedManifestmbdb;
        /// <summary>
        /// Running totals over the whole session. Receive totals count every uploaded file, restore
        /// totals only files sent in full, and backup length only bytes written to disk.
        /// </summary>
        protected int totalReceiveFileCount;
        protected long totalReceiveFileLength;
        protected long totalBackupFileLength;
        protected int totalRestoreFileCount;
        protected long totalRestoreFileLength;

        protected bool isIOS10;
        // for iOS 12
        protected bool isIOS12;
        //for quick backup
        private byte[] buffer = new byte[512 * 1024];
        /// <summary>
        /// Time of the last TransferHeart step raised by BackupFilesFilter; it is reset each time
        /// that step fires.
        /// </summary>
        private System.DateTime curTime = System.DateTime.Now;

        /// <summary>
        /// Occurs when before file backup to computer.
        /// </summary>
        public event BackupFileEventHandler BeforeBackupFile;
        /// <summary>
        /// Occurs when after file backup to computer.
        /// </summary>
        public event BackupFileEventHandler AfterBackupFile;

        /// <summary>
        /// Occurs when [before file restore from computer].
        /// </summary>
        public event BackupFileEventHandler BeforeRestoreFile;

        /// <summary>
        /// Occurs when [after file restore from computer].
        /// </summary>
        public event BackupFileEventHandler AfterRestoreFile;

        /// <summary>
        /// Derives the version flags from the device's major version and registers this task with
        /// the device under the Backup key. The task is registered before the quick-backup state is
        /// reset.
        /// </summary>
        public BaseBackupTask(AMDevice device, IMutableDirectoryInfo source, SyncCompletedHandler completed, object userState)
            : base("Backup", completed, userState)
        {
            this.device = device;
            this.source = source;
            // Major 10 switches on two-level backup paths and the Manifest.db entry. Major 12
            // switches on the /.ba/ and /.b/ device path rewriting in ReceiveFile.
            this.isIOS10 = device.Info.ProductVersion.Major >= 10;
            this.isIOS12 = device.Info.ProductVersion.Major >= 12;
            this.backupedFiles = new Dictionary<string, BackupedFileInfo>();
            this.device.AddTask(AMDeviceSchedulerKey.Backup, this);
            //quick backup
            this.InitQuickBackupFiles();
        }

        /// <summary>
        /// Clears quick-backup mode and empties its name set, so a newly built task always starts
        /// as a normal backup.
        /// </summary>
        private void InitQuickBackupFiles()
        {
            this.isQuickBackup = false;
            this.quickBackupFiles = new Dictionary<string, string>();
            this.nQuickBackupFilesCount = 0;
        }

        /// <summary>
        /// Adds a backup hash name to the quick-backup set. Null or empty names are ignored, and
        /// duplicates collapse into one key, so quickBackupFiles.Count is the number of distinct
        /// names.
        /// </summary>
        public void AddQuickBackupFile(string hashname)
        {
            if (!string.IsNullOrEmpty(hashname))
            {
                this.quickBackupFiles[hashname] = hashname;
            }
        }

        /// <summary>
        /// Turns quick-backup mode on or off for BackupFilesFilter. The name set is left as it is.
        /// </summary>
        public void SetQuickBackup(bool bSet = true)
        {
            this.isQuickBackup = bSet;
        }

        /// <summary>
        /// Besides the base cancellation, stops the backup service if one has been assigned, which
        /// ends its exchange with the device.
        /// </summary>
        public override void Cancel()
        {
            base.Cancel();

            if (this.backupService != null)
            {
                this.backupService.Stop();
            }
        }

        /// <summary>
        /// Hides the base member, so callers holding a BaseBackupTask get the AMDevice passed to
        /// the constructor.
        /// </summary>
        public new AMDevice Device
        {
            get
            {
                return this.device;
            }
        }

        /// <summary>
        /// Hides the base member, so callers get the mutable backup directory.
        /// </summary>
        public new IMutableDirectoryInfo Source
        {
            get
            {
                return this.source;
            }
        }

        /// <summary>
        /// Builds the on-disk path for a backup key. On iOS 10 or later, a key longer than 20
        /// characters is placed under a folder named by its first two characters. For example, key
        /// "3d0d7e5f..." becomes "3d/3d0d7e5f..." using the platform separator. Shorter keys, empty
        /// keys and keys on older devices are returned as they are.
        /// </summary>
        public string GetBackupFilePath(string key)
        {
            // iOS10 - Adds two-level path
            if (this.isIOS10 && !string.IsNullOrEmpty(key) && key.Length > 20)
            {
                return System.IO.Path.Combine(key.Substring(0, 2), key);
            }
            return key;
        }

        #region class event handler

        /// <summary>
        /// Returning false skips the built-in handling of a message, so no reply is sent for it.
        /// OnAfterDLMessage still runs.
        /// </summary>
        protected virtual bool OnBeforeDLMessage(string messageName, NSArray array)
        {
            return true;
        }

        /// <summary>
        /// Runs after every array message, whether or not it was handled. An override can set
        /// hasCompleted to end MessageLoop after this message.
        /// </summary>
        protected virtual void OnAfterDLMessage(string messageName, NSArray array, ref bool hasCompleted)
        {

        }

        /// <summary>
        /// The default accepts every non-manifest file. Overrides can instead clear UseFile, set
        /// Cancel to abort the task, or change OutFileName to redirect the file.
        /// </summary>
        protected virtual void OnCheckBackupFile(BackupFileEventArgs e)
        {
            e.UseFile = true;
        }
        /// <summary>
        /// Default accepts every incremental-backup record.
        /// </summary>
        protected virtual bool OnCheckIncBackupFile(MBFileRecord fileRecord)
        {
            return true;
        }

        /// <summary>
        /// Resolves the file to read or write from OutFileName under source, so a redirect set by a
        /// hook or event takes effect here.
        /// </summary>
        protected virtual void OpenBackupFile(BackupFileEventArgs e)
        {
            e.FileInfo = this.source.GetFile(e.OutFileName);
        }

        /// <summary>
        /// Raises the <see cref="E:BeforeBackupFile"/> event.
        /// </summary>
        /// <param name="e">The <see cref="BackupFileEventArgs"/> instance containing the event data.</param>
        protected virtual void OnBeforeBackupFile(BackupFileEventArgs e)
        {
            var bf = this.BeforeBackupFile;
            if (bf != null)
            {
                bf(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:AfterBackupFile"/> event.
        /// </summary>
        /// <param name="e">The <see cref="BackupFileEventArgs"/> instance containing the event data.</param>
        protected virtual void OnAfterBackupFile(BackupFileEventArgs e)
        {
            var af = this.AfterBackupFile;
            if (af != null)
            {
                af(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:BeforeRestoreFile"/> event.
        /// </summary>
        /// <param name="e">The <see cref="BackupFileEventArgs"/> instance containing the event data.</param>
        protected virtual void OnBeforeRestoreFile(BackupFileEventArgs e)
        {
            var bf = this.BeforeRestoreFile;
            if (bf != null)
            {
                bf(this, e);
            }
        }

        /// <summary>
        /// Raises the <see cref="E:AfterRestoreFile"/> event.
        /// </summary>
        /// <param name="e">The <see cref="BackupFileEventArgs"/> instance containing the event data.</param>
        protected virtual void OnAfterRestoreFile(BackupFileEventArgs e)
        {
            var af = this.AfterRestoreFile;
            if (af != null)
            {
                af(this, e);
            }
        }
        #endregion class event handler
        #region protected function and members
        /// <summary>
        /// Maps a backup domain name to its root on the device. GetDomainFullPath uses it to turn a
        /// record's domain and relative path into an absolute device path.
        /// </summary>
        private static readonly Dictionary<string, string> domainPathMap = new Dictionary<string, string>
        {
            { "MediaDomain","/var/mobile" },
            { "HomeDomain","/var/mobile" },
            { "KeyboardDomain","/var/mobile" },
            { "KeychainDomain","/var/Keychains" },
            { "CameraRollDomain","/var/mobile" },
            { "MobileDeviceDomain","/var/MobileDevice" },
            { "DatabaseDomain","/var/db" },
            { "SystemPreferencesDomain","/var/preferences" },
            { "WirelessDomain","/var/wireless" },
            { "ManagedPreferencesDomain","/var/Managed Preferences" },
            { "AppDomainGroup-group.com.apple.notes","/var/mobile/Applications/group.com.apple.notes" },
        };

        /// <summary>
        /// Parameter sent in the status reply to a create-directory request.
        /// </summary>
        public const string EmptyParamStr = "___EmptyParameterString___";
        public const string ManifestmbdbFileName = "Manifest.mbdb";
        public const string ManifestdbFileName = "Manifest.db";

        /// <summary>
        /// iOS 12 and later report device paths under these short prefixes. ReceiveFile rewrites
        /// them to the older /var/ and /var/mobile/ forms before raising events.
        /// </summary>
        private const string iOS12PathPrefix = "/.ba/";
        private const string OldPathPrefix = "/var/";
        private const string iOS17PathPrefix = "/.b/";
        private const string OldiOS17PathPrefix = "/var/mobile/";


        /// <summary>
        /// For example, domain "HomeDomain" with path "Library/Notes" gives
        /// "/var/mobile/Library/Notes". An empty or unknown domain returns the path unchanged.
        /// </summary>
        public static string GetDomainFullPath(string domain, string path)
        {
            string fullPath = path;
            string domainPath;
            if (!string.IsNullOrEmpty(domain) && domainPathMap.TryGetValue(domain, out domainPath))
            {
                fullPath = System.IO.UnixPath.Combine(domainPath, path);
            }
            return fullPath;
        }

        /// <summary>
        /// Falls back to a fixed 128 GiB when the storage is not drive-backed, so the device is
        /// still given a positive free-space figure.
        /// </summary>
        protected virtual long GetFreeDiskSpace(IMutableDirectoryInfo storage)
        {
            long diskSize = 128L * 1024 * 1024 * 1024;
            var drive = storage as IDirectoryInfoDrive;
            if (drive != null)
            {
                diskSize = drive.DriveInfo.AvailableFreeSpace;
            }
            return diskSize;
        }

        /// <summary>
        /// Must run before MessageLoop. It sets the manifest names that CheckIsManifestFile needs
        /// and the root folder name that path mapping strips.
        /// </summary>
        protected override void OnPreExecute()
        {
            base.OnPreExecute();
            this.manifestFiles = new Dictionary<string, string>();
            this.manifestFiles.Add("Info.plist", "Info.plist");
            this.manifestFiles.Add("Status.plist", "Status.plist");
            this.manifestFiles.Add("Manifest.plist", "Manifest.plist");
            this.manifestFiles.Add(ManifestmbdbFileName, ManifestmbdbFileName);
            // Manifest.db is accepted only for devices at major version 10 or later, the same
            // threshold that turns on two-level paths.
            if (device.Info.ProductVersion.Major >= 10)
            {
                this.manifestFiles.Add(ManifestdbFileName, ManifestdbFileName);
            }
            this.rootFolderName = this.device.UDID;
        }

        //Quick backup
        protected Dictionary<string, string> quickBackupFiles;
        protected int nQuickBackupFilesCount;
        protected bool isQuickBackup;

        /// <summary>
        /// Reads the device's own progress fraction from the position each message type uses: index
        /// 2 for uploads, index 3 for the listed file operations. The value is mapped onto this
        /// task's share of overall progress. Messages of other types, and values that are not
        /// positive doubles, leave progress unchanged.
        /// </summary>
        private void UpdateProgress(NSArray array)
        {
            string messageName = array[0].ToString();
            object backupProgress = null;
            switch (messageName)
            {
                case DataLinkProto.DLMessageUploadFiles:
                    if (array.Count > 2)
                    {
                        backupProgress = array[2];
                    }
                    break;
                case DataLinkProto.DLMessageCreateDirectory:
                case DataLinkProto.DLMessageDownloadFiles:
                case DataLinkProto.DLContentsOfDirectory:
                case DataLinkProto.DLMessageMoveFiles:
                case DataLinkProto.DLMessageMoveItems:
                case DataLinkProto.DLMessageRemoveFiles:
                case DataLinkProto.DLMessageRemoveItems:
                    if (array.Count > 3)
                    {
                        backupProgress = array[3];
                    }
                    break;
            }
            if (backupProgress is double)
            {
                double devicePercent = (double)backupProgress;
                if (devicePercent > 0)
                {
                    // With startBackupPercent 10 and backupWeight 0.8, a device value of 50 gives
                    // 10 + 50 × 0.8 = 50.
                    double progress = this.startBackupPercent + devicePercent * backupWeight;
                    // The device can restart its count. When mapped progress would fall more than
                    // 2 points below the last reported value, the mapping is rebuilt so that the
                    // current device value lands on LastPercent and 100 lands at the end. For
                    // example, with LastPercent 60, a device value of 20 and
                    // RemainingProgressPercentage 40, weight becomes 40 / 80 = 0.5 and the start
                    // becomes 60 - 10 = 50.
                    if (progress + 2 < base.LastPercent)
                    {
                        Loger.Trace(string.Format("Backup progress from {0} back to {1}, with time:{2}", base.LastPercent, devicePercent, WorkingTime));
                        backupWeight = base.RemainingProgressPercentage / (100 - devicePercent);
                        startBackupPercent = base.LastPercent - devicePercent * backupWeight;
                        progress = base.LastPercent;
                    }
                    
                    base.OnProgress(progress);
                }
            }
        }

        /// <summary>
        /// Progress mapping state: reported percent = startBackupPercent + device value ×
        /// backupWeight. MessageLoop sets both, and UpdateProgress may rebase them.
        /// </summary>
        private double startBackupPercent;
        private double backupWeight;

        /// <summary>
        /// Receives packets until the device disconnects, sends a final status or a non-array
        /// packet, the task can no longer continue, or a receive or send fails. Each array message
        /// gets at most one reply. The return value is true only when a final status was accepted
        /// by the rules below; every other way out of the loop returns false.
        /// </summary>
        protected bool MessageLoop(BackupService service)
        {
            this.nQuickBackupFilesCount = 0;
            startBackupPercent = base.LastPercent;
            backupWeight = base.RemainWeight;

            // Holds back 0.1 of the remaining weight, so the device's own progress stops short of
            // the task's full share.
            if (backupWeight > 0.1)
            {
                backupWeight -= 0.1;
            }

            bool isOK = false;
            bool isComplete = false;
            NSPropertyList response;
            while (this.CanContinue && !isComplete && service.ReceiveBinaryPacket(out response))
            {
                NSPropertyList request = null;
                if (response.ContectType == NSDataType.Array)
                {
                    NSArray array = response.ContentArray;
                    UpdateProgress(array);
                    string messageName = array[0].ToString();
                    Loger.WriteFormat(LogLevel.Devices, "Backup Response {0}", messageName);
                    // Every handler maps device paths by stripping rootFolderName. Those that
                    // touch the disk first check the mapped path with IsInsideBackupFolder.
                    if (this.OnBeforeDLMessage(messageName, array))
                    {
                        switch (messageName)
                        {
                            case DataLinkProto.DLMessageUploadFiles:
                                this.ReceiveFiles(service);
                                request = service.GetStatusResponse();
                                break;
                            case DataLinkProto.DLMessageDownloadFiles:
                                this.ProcessDownloadFiles(service, response, out request);
                                break;
                            // The listing is built only for paths that stay inside the backup
                            // folder. A rejected path, or a listing that throws and returns null,
                            // gets a plain status reply with no content.
                            case DataLinkProto.DLContentsOfDirectory:
                                {
                                    string dirName = Convert.ToString(array[1]);
                                    dirName = this.source.PathUtils.GetSubDirectoryName(this.rootFolderName, dirName);
                                    NSDictionary content = IsInsideBackupFolder(dirName) ? this.GetContentsOfDirectory(dirName) : null;
                                    if (content != null)
                                    {
                                        request = service.GetStatusResponse(content);
                                    }
                                    else
                                    {
                                        request = service.GetStatusResponse();
                                    }
                                }
                                break;
                            // Reports free space in bytes on the backup storage and raises a step
                            // so observers can see the request.
                            case DataLinkProto.DLMessageGetFreeDiskSpace:
                                {
                                    long diskSize = this.GetFreeDiskSpace(this.source);
                                    this.OnStepChanging("BackupGetFreeDiskSpace", default(TaskStep));
                                    request = service.GetStatusResponse(diskSize);
                                }
                                break;
                            // An empty mapped path means the backup root itself, which is created
                            // and refreshed if missing. Other paths are created below source only
                            // if they stay inside the folder. The reply is always the same.
                            case DataLinkProto.DLMessageCreateDirectory:
                                {
                                    string path = Convert.ToString(array[1]);
                                    path = this.source.PathUtils.GetSubDirectoryName(this.rootFolderName, path);
                                    if (string.IsNullOrEmpty(path))
                                    {
                                        if (!this.source.Exists)
                                        {
                                            this.source.Create();
                                            this.source.Refresh();
                                        }
                                    }
                                    else if (!string.IsNullOrEmpty(path) && IsInsideBackupFolder(path))
                                    {
                                        this.source.CreateDirectory(path);
                                    }
                                    request = service.GetStatusResponse(BaseBackupTask.EmptyParamStr);
                                    break;
                                }
                            // A dictionary status ends the session. The device is sent a
                            // disconnect, ErrorCode and ErrorText are taken from the status, and a
                            // series of text and code rules then adjusts the success flag and the
                            // code. When the second element is missing or is not a dictionary,
                            // nothing is sent and the loop goes on.
                            case DataLinkProto.DLMessageProcessMessage:
                                {
                                    NSDictionary status = null;
                                    if (array.Count > 1)
                                    {
                                        status = array[1] as NSDictionary;
                                    }
                                    if (status != null)
                                    {
                                        service.SendDisconnect();
                                        isComplete = true;
                                        this.ErrorCode = status.TryGetValue(DeviceStatusCode.ErrorCode, -1);
                                        this.ErrorText = status.TryGetValue(DeviceStatusCode.ErrorDescription, string.Empty);
                                        string errorContent = status.TryGetValue(DeviceStatusCode.Content, string.Empty);
                                        // Starting point: success means code 0 and no
                                        // cancellation. The rules below can only lower or raise
                                        // this result.
                                        isOK = this.ErrorCode == 0 && !this.IsCancelled;

                                        //close the encryption backup
                                        if (this.ErrorText.Contains("No backup password set when required by device management"))
                                        {
                                            Loger.WriteLine(this.ErrorText, LogLevel.Error);

                                            isOK = false;
                                            ErrorCode = 207;
                                        }

                                        if (this.ErrorText.Contains("Invalid password when restoring encrypted backup"))
                                        {
                                            Loger.WriteLine(this.ErrorText, LogLevel.Error);

                                            isOK = false;
                                        }


                                        if ((this.ErrorCode == 205) || (this.ErrorCode == 100))
                                        {
                                            //Pop-up ERROR205 forced termination, we should default device restricted, iCloud restricted
                                            isOK = totalRestoreFileCount > 3 && receivedManifestmbdb // restore but never get Manifest.mbdb
                                                && (DirectoryInfoHelper.FileExists(source, BaseBackupTask.ManifestdbFileName) || DirectoryInfoHelper.FileExists(source, BaseBackupTask.ManifestmbdbFileName));
                                        }

                                        // Code 11 whose text mentions status.plist is counted as a
                                        // success despite the error.
                                        if ((this.ErrorCode == 11) && this.ErrorText.ToLower().Contains("status.plist"))
                                        {
                                            Loger.WriteLine("Backup up to mobile hard disk, set it successfully, and then repair ", LogLevel.Error);
                                            isOK = true;
                                        }

                                        if (this.ErrorCode != 0)
                                        {
                                            Loger.Trace("Backup error code: ", this.ErrorCode.ToString());
                                        }

                                        if (!string.IsNullOrEmpty(this.ErrorText))
                                        {
                                            Loger.Trace("Error description: ", this.ErrorText);
                                        }

                                        if (!string.IsNullOrEmpty(errorContent))
                                        {
                                            Loger.Trace("Error content: ", errorContent);
                                        }

                                        // Code 100 is remapped to -35 after the 205/100 success
                                        // rule has already used it. Any text containing
                                        // open_dprotected_np is also remapped to -35.
                                        if (this.ErrorCode == 100 || this.ErrorText.ToLower().Contains("open_dprotected_np"))
                                        {
                                            this.ErrorCode = -35;
                                        }
                                        // The break here leaves the switch case, so the
                                        // drive/device rules and the final -1 default are skipped
                                        // for code 22.
                                        if (this.ErrorCode == 22 || this.ErrorText.ToLower().Contains("encrypted backup mdm setting"))
                                        {
                                            this.ErrorCode = 22;
                                            break;
                                        }
                                        // Codes 105 and 106 are reassigned by whether the text
                                        // mentions the drive or the device. The drive case becomes
                                        // 105 and raises an InsufficientFreeDisk step sized at
                                        // twice the device's used data space. Text mentioning
                                        // neither leaves the code unchanged.
                                        if (this.ErrorCode == 105)
                                        {
                                            if (this.ErrorText.ToLower().Contains("drive"))
                                            {
                                                this.ErrorCode = 105;
                                                Loger.WriteLine("Step change InsufficientFreeDisk", LogLevel.Error);
                                                this.OnStepChanging(BackupEventArgs.ProgressStep.InsufficientFreeDisk, device.Info.UsedDataDiskSize * 2,"InsufficientFreeDisk");
                                            }
                                            else if (this.ErrorText.ToLower().Contains("device"))
                                            {
                                                this.ErrorCode = 106;
                                            }
                                        }
                                        if (this.ErrorCode == 106)
                                        {
                                            if (this.ErrorText.ToLower().Contains("device"))
                                            {
                                                this.ErrorCode = 106;
                                            }
                                            else if (this.ErrorText.ToLower().Contains("drive"))
                                            {
                                                this.ErrorCode = 105;
                                                Loger.WriteLine("Step change InsufficientFreeDisk", LogLevel.Error);
                                                this.OnStepChanging(BackupEventArgs.ProgressStep.InsufficientFreeDisk, device.Info.UsedDataDiskSize * 2, "InsufficientFreeDisk");
                                            }
                                        }
                                        // Ensures a failed session never ends with code 0; the 207
                                        // and text rules can produce that combination.
                                        if (!isOK && this.ErrorCode == 0)
                                        {
                                            this.ErrorCode = -1;
                                        }
                                    }
                                }
                                break;
                            // Each listed path is mapped and checked, then deleted as a file or
                            // link, or as a directory tree. Paths outside the folder and missing
                            // items are skipped.
                            case DataLinkProto.DLMessageRemoveFiles:
                            case DataLinkProto.DLMessageRemoveItems:
                                {
                                    NSArray items = array[1] as NSArray;
                                    if (items != null)
                                    {
                                        this.RemoveItems(items);
                                    }
                                    request = service.GetStatusResponse();

                                    break;
                                }
                            // The second element is expected to map each source path to its
                            // destination path.
                            case DataLinkProto.DLMessageMoveFiles:
                            case DataLinkProto.DLMessageMoveItems:
                                {
                                    NSDictionary items = array[1] as NSDictionary;
                                    this.MoveItems(items);
                                    request = service.GetStatusResponse();
                                    break;
                                }
                            // Both paths are mapped from device form before copying.
                            case DataLinkProto.DLMessageCopyItem:
                                {
                                    string srcItem = this.source.PathUtils.GetSubDirectoryName(this.rootFolderName, Convert.ToString(array[1]));
                                    string dstItem = this.source.PathUtils.GetSubDirectoryName(this.rootFolderName, Convert.ToString(array[2]));
                                    this.CopyItems(srcItem, dstItem);
                                    request = service.GetStatusResponse();
                                    break;
                                }
                            // Ends the loop without sending a reply.
                            case DataLinkProto.DLMessageDisconnect:
                                {
                                    isComplete = true;
                                    break;
                                }
                            // Unrecognised messages are acknowledged with a plain status so the
                            // device can continue.
                            default:
                                {
                                    request = service.GetStatusResponse();
                                    break;
                                }
                        }
                    }
                    this.OnAfterDLMessage(messageName, array, ref isComplete);
                }
                else
                {
                    // A packet that is not an array ends the loop as well.
                    isComplete = true;
                }

                // A failed send stops the loop, and MessageLoop returns whatever isOK holds at
                // that point.
                if (this.CanContinue && request != null && !service.SendBinaryPacket(request))
                {
                    break;
                }
            }

            return isOK;
        }

        /// <summary>
        /// A path is accepted when it has no drive-style colon and no ".." segment split on either
        /// slash. For example, "ab/../x" and "C:/x" are rejected, while "ab/cd" and an empty path
        /// are accepted.
        /// </summary>
        private static bool IsInsideBackupFolder(string path)
        {
            if (string.IsNullOrEmpty(path))
            {
                return true;
            }
            if (path.IndexOf(':') >= 0)
            {
                return false;
            }
            foreach (string part in path.Split('/', '\\'))
            {
                if (part == "..")
                {
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// For each pair of mapped paths that are both inside the folder: if the source names a
        /// known backed-up file, that entry's BackupFileName is updated, and an existing file is
        /// moved over the destination unless the entry is redirected. Only when neither step
        /// applies is the source treated as a directory.
        /// </summary>
        private void MoveItems(NSDictionary items)
        {
            foreach (var item in items)
            {
                string src = this.source.PathUtils.GetSubDirectoryName(this.rootFolderName, item.Key);
                string dst = this.source.PathUtils.GetSubDirectoryName(this.rootFolderName, Convert.ToString(item.Value));
                if (!string.IsNullOrEmpty(src) && !string.IsNullOrEmpty(dst) && IsInsideBackupFolder(src) && IsInsideBackupFolder(dst))
                {
                    bool handled = false;
                    var srcFile = this.source.GetFile(src);
                    if (srcFile != null)
                    {
                        BackupedFileInfo fileInfo;
                        string fileId = UnixPath.GetFileName(src);
                        // The entry is looked up by the last path segment, which is the file ID.
                        // The rename is recorded even when the file is no longer on disk.
                        if (this.backupedFiles.TryGetValue(fileId, out fileInfo))
                        {
                            fileInfo.BackupFileName = dst;
                            handled = true;
                        }
                        if (srcFile.Exists)
                        {
                            // A redirected file was written somewhere other than its backup name,
                            // so only its record is updated and nothing is moved.
                            if (fileInfo == null || !fileInfo.Redirected)
                            {
                                var dstFile = this.source.GetFile(dst);
                                if (dstFile.Exists)
                                {
                                    dstFile.Delete();
                                }
                                if (!dstFile.Parent.Exists)
                                {
                                    dstFile.Parent.Create();
                                }
                                srcFile.MoveTo(dstFile);
                                handled = true;
                            }
                        }
                    }
                    if (!handled)
                    {
                        var srcDir = this.source.GetDirectory(src);
                        if (srcDir != null && srcDir.Exists)
                        {
                            var dstDir = this.source.GetDirectory(dst);
                            // The destination tree is deleted before the directory is moved into
                            // its place.
                            dstDir.Delete(true);
                            srcDir.MoveTo(dstDir);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Copies a file only. Both paths must already be mapped and inside the folder, and a
        /// missing source or a directory source is ignored. The copy overwrites the destination.
        /// </summary>
        private void CopyItems(string sourcePath, string destPath)
        {
            if (!string.IsNullOrEmpty(sourcePath) && !string.IsNullOrEmpty(destPath)
                && IsInsideBackupFolder(sourcePath) && IsInsideBackupFolder(destPath))
            {
                var srcFile = this.source.GetFile(sourcePath);
                if (srcFile != null && srcFile.Exists)
                {
                    var dstFile = this.source.GetFile(destPath);
                    srcFile.CopyTo(dstFile, true);
                }
            }
        }

        private void RemoveItems(NSArray items)
        {
            foreach (object item in items)
            {
                string path = item as string;
                if (!string.IsNullOrEmpty(path))
                {
                    path = this.source.PathUtils.GetSubDirectoryName(this.rootFolderName, path);
                    if (!IsInsideBackupFolder(path))
                    {
                        continue;
                    }
                    // Only File, Link and Directory types are deleted; any other type leaves the
                    // item alone.
                    FileSystemType type = this.source.GetItemType(path);
                    switch (type)
                    {
                        case FileSystemType.File:
                        case FileSystemType.Link:
                            {
                                IMutableFileInfo fileInfo = this.source.GetFile(path);
                                if (fileInfo != null && fileInfo.Exists)
                                {
                                    fileInfo.Delete();
                                }
                            }
                            continue;
                        case FileSystemType.Directory:
                            {
                                IMutableDirectoryInfo dirInfo = this.source.GetDirectory(path);
                                if (dirInfo != null && dirInfo.Exists)
                                {
                                    dirInfo.Delete(true);
                                }
                            }
                            continue;
                    }
                }
            }
        }

        /// <summary>
        /// Same acceptance rules as CheckBackupFile but without raising BeforeBackupFile. The
        /// restore events are raised by the caller instead. Manifest files are always accepted.
        /// Other files go to OnCheckBackupFile, where Cancel fails the whole task.
        /// </summary>
        private bool CheckRestoreFile(BackupFileEventArgs e)
        {
            this.CheckIsManifestFile(e);
            if (!e.UseFile)
            {
                this.OnCheckBackupFile(e);

                if (e.Cancel)
                {
                    this.FireCompleted(false);
                    return false;
                }

                // A changed OutFileName marks the file as redirected.
                if (e.OutFileName != e.BackupFileName)
                {
                    e.FileType = BackupFileType.RedirectedFile;
                }
            }
            return e.UseFile;
        }

        /// <summary>
        /// For each requested path: sends the path, then either the file's data packets and a
        /// closing code, or an error packet if the file is rejected or outside the folder. A path
        /// whose send fails is skipped. After the list, a 0 is sent to end the batch, and the
        /// status packet goes out through MessageLoop.
        /// </summary>
        private bool ProcessDownloadFiles(BackupService service, NSPropertyList response, out NSPropertyList statusPacket)
        {
            var errorCodes = new System.Collections.Generic.List<string>();
            ICollection<string> filePaths = this.ParseDownloadFiles(response);
            int nCount = 0;
            foreach (string oriFilePath in filePaths)
            {
                if (!this.CanContinue)
                {
                    break;
                }
                if (Loger.Contain(LogLevel.Core))
                {
                    Loger.Info(string.Format("ProcessDownloadFile({0})", oriFilePath));
                }
                // While a parsed manifest is cached, the requested file ID is resolved to its
                // absolute device path so hooks and events see where the file belongs.
                var filePath = this.source.PathUtils.GetSubDirectoryName(this.rootFolderName, oriFilePath);
                var fileName = "";
                if (this.mbdbfiles != null)
                {
                    MBFileRecord record;
                    string fileId = this.source.PathUtils.GetFileName(filePath);
                    if (this.mbdbfiles.TryGetValue(fileId, out record))
                    {
                        fileName = GetDomainFullPath(record.Domain, record.Path);
                    }
                }
                if (service.SendPacket(Encoding.UTF8.GetBytes(oriFilePath)))
                {
                    var fileArgs = new BackupFileEventArgs(UnixPath.GetFileName(filePath), fileName, filePath, filePath, BackupFileType.Unknown, null);

                    if (IsInsideBackupFolder(filePath) && this.CheckRestoreFile(fileArgs))
                    {
                        this.OpenBackupFile(fileArgs);
                        this.OnBeforeRestoreFile(fileArgs);
                        bool isOK = this.SendFile(service, fileArgs.FileInfo);
                        this.OnAfterRestoreFile(fileArgs);
                        nCount++;
                        if (isOK)
                        {
                            // Restore totals grow only when the whole file and its success code
                            // were sent.
                            this.totalRestoreFileLength += fileArgs.FileInfo.Length;
                            this.totalRestoreFileCount++;
                        }
                    }
                    else
                    {
                        this.SendFileError(service, string.Empty, fileArgs.OutFileName);
                    }
                }
            }
            // Sent once after the whole batch, including when the list is empty.
            service.Send(0);
            bool complete = errorCodes.Count == 0;
            if (complete)
            {
                statusPacket = service.GetStatusResponse();
                return complete;
            }
            statusPacket = service.GetErrorPacket(errorCodes, -6, string.Empty);
            return complete;
        }

        /// <summary>
        /// Reads the second element of the message as an array of paths. Any other type gives an
        /// empty list, and each element is converted to text as it is.
        /// </summary>
        private ICollection<string> ParseDownloadFiles(NSPropertyList response)
        {
            List<string> files = new List<string>();
            NSArray array = response.ContentArray[1] as NSArray;
            if (array != null)
            {
                foreach (object path in array)
                {
                    files.Add(Convert.ToString(path));
                }
            }
            return files;
        }

        /// <summary>
        /// First byte of every file packet, telling data, end of file, local error or remote error
        /// apart.
        /// </summary>
        private enum DataCode : byte
        {
            Succes = 0,
            LocalError = 6,
            RemoteError = 11,
            Data = 12
        };

        /// <summary>
        /// Streams a file as packets of one code byte plus up to 524,287 payload bytes from the
        /// shared buffer, then one closing byte. A 1 MiB file, for example, goes as three data
        /// packets, the last carrying 2 bytes, then a success byte. A short read, an exception or a
        /// missing file gives an error packet and false.
        /// </summary>
        protected bool SendFile(BackupService service, IFileProvider fileSource)
        {
            bool isOK = false;
            if (fileSource.Exists)
            {
                try
                {
                    using (var reader = fileSource.OpenRead())
                    {
                        long readCount = 0;
                        buffer[0] = (byte)DataCode.Data;
                        int count;
                        // Cancellation stops the reads, and no closing code is sent afterwards.
                        while (!this.IsCancelled && (count = reader.Read(buffer, 1, buffer.Length - 1)) > 0)
                        {
                            if (!service.SendPacket(buffer, 0, count + 1))
                            {
                                break;
                            }
                            readCount += count;
                        }
                        // Success requires the total read to equal the stream length.
                        isOK = readCount == reader.Length;
                    }
                    // A failed closing-code send also turns the result false.
                    if (!this.IsCancelled)
                    {
                        DataCode dataCode = isOK ? DataCode.Succes : DataCode.LocalError;
                        isOK &= service.SendPacket(new byte[] { (byte)dataCode });
                    }
                }
                catch (Exception e)
                {
                    Loger.WriteLine("Send File Error: ", e);

                    this.SendFileError(service, string.Empty, fileSource.GetFileName());
                    isOK = false;
                }
            }
            else
            {
                this.SendFileError(service, string.Empty, fileSource.GetFileName());
                isOK = false;
            }
            return isOK;
        }

        /// <summary>
        /// Writes the error code byte and the UTF-8 message into the shared buffer and sends them
        /// as one packet. An empty message defaults to a "No such file or directory" text with the
        /// file name.
        /// </summary>
        private bool SendFileError(BackupService service, string errorText, string fileName)
        {
            if (string.IsNullOrEmpty(errorText))
            {
                errorText = "No such file or directory, " + fileName;
            }

            Loger.WriteError(errorText);

            buffer[0] = (byte)DataCode.LocalError;

            int length = Encoding.UTF8.GetBytes(errorText, 0, errorText.Length, buffer, 1);

            return service.SendPacket(buffer, 0, length + 1);
        }

        /// <summary>
        /// Reads pairs of packets, the device path and then the backup name, and receives one file
        /// per pair. A packet over 4096 bytes is treated as malformed and fails the task. A
        /// zero-length name packet, or no first packet, ends the batch. The result is false if any
        /// file failed.
        /// </summary>
        protected bool ReceiveFiles(BackupService service)
        {
            bool isOK = true;
            int workCount;
            int count;
            int nCount = 0;
            while (this.CanContinue && (count = service.ReceivePacket(buffer, 0, buffer.Length, out workCount)) > 0)
            {
                if (count > 4096)
                {
                    Loger.WriteLine("This Receive:", LogLevel.Error);
                    Loger.Write(ByteArrayHelper.ToHexString(BEBitConverter.GetBytes(count + workCount)), LogLevel.Error);
                    Loger.WriteLine(ByteArrayHelper.ToHexString(buffer, 0, Math.Min(count, 108), true), LogLevel.Error);

                    string errorString = Encoding.UTF8.GetString(buffer, 0, Math.Min(256, count));
                    Loger.WriteLine(string.Format("Receive Device FileName error, too long {0}.", count), LogLevel.Error);
                    if (!string.IsNullOrEmpty(errorString))
                    {
                        Loger.WriteLine(errorString, LogLevel.Error);
                    }
                    isOK = false;
                    this.FireCompleted(false);
                    break;
                }
                string devPath = Encoding.UTF8.GetString(buffer, 0, count);
                count = service.ReceivePacket(buffer, 0, buffer.Length, out workCount);
                if (count > 4096)
                {
                    string errorString = Encoding.UTF8.GetString(buffer, 0, Math.Min(256, count));
                    Loger.WriteLine(string.Format("Receive Backup FileName error, too long {0}.", count), LogLevel.Error);
                    if (!string.IsNullOrEmpty(errorString))
                    {
                        Loger.WriteLine(errorString, LogLevel.Error);
                    }
                    isOK = false;
                    this.FireCompleted(false);
                    break;
                }
                else if (count > 0)
                {
                    // Both strings are decoded from the shared buffer before ReceiveFile reuses it
                    // for data.
                    string backupHashFileName = Encoding.UTF8.GetString(buffer, 0, count);

                    isOK &= this.ReceiveFile(service, devPath, backupHashFileName);
                    nCount++;
                }
                else
                {
                    break;
                }
            }
            return isOK;
        }

        /// <summary>
        /// Maps the backup name to a path under source and normalises the device path. It then
        /// checks the file, writes accepted data to disk, and records the file in backupedFiles
        /// with its length. Rejected files and files whose creation throws are still read to the
        /// end, so the next packet lines up.
        /// </summary>
        private bool ReceiveFile(BackupService service, string fileName, string backupFileName)
        {
            string outFileName = backupFileName;
            long length = 0;
            if (Loger.Contain(LogLevel.Trace))
            {
                Loger.WriteFormat(LogLevel.Trace, "Receive File({0}, {1})", backupFileName, fileName);
            }
            // The root folder prefix is matched case-insensitively and stripped only when present.
            // Other names are used as they are.
            if (!string.IsNullOrEmpty(backupFileName) && backupFileName.StartsWith(this.rootFolderName, StringComparison.OrdinalIgnoreCase))
            {
                outFileName = this.source.PathUtils.GetSubDirectoryName(this.rootFolderName, backupFileName);
            }

            bool isOK = true;
            //device
            if (this.isIOS12 && !string.IsNullOrEmpty(fileName))
            {
                // "/.b/<segment>/rest" becomes "/var/mobile/rest". For example,
                // "/.b/1/Media/a.jpg" becomes "/var/mobile/Media/a.jpg". The search starts one
                // character past the prefix, so the segment has at least one character. With no
                // further slash the path is left alone.
                if (fileName.StartsWith(iOS17PathPrefix))
                {
                    int index = fileName.IndexOf("/", (iOS17PathPrefix.Length + 1));
                    if (index >= 0)
                    {
                        fileName = OldiOS17PathPrefix + fileName.Substring(index + 1);
                    };
                }
                else if (fileName.StartsWith(iOS12PathPrefix))
                {
                    // Only the leading prefix is replaced. For example, "/.ba/Library/x" becomes
                    // "/var/Library/x".
                    fileName = new StringBuilder(fileName).Replace(iOS12PathPrefix, OldPathPrefix, 0, iOS12PathPrefix.Length).ToString();
                }
            }
            // Removes every "Snapshot" folder segment in either slash form. For example,
            // "Snapshot/ab/abcd" becomes "ab/abcd".
            outFileName = outFileName.Replace("Snapshot\\", "").Replace("Snapshot/", "");

            var fileArgs = new BackupFileEventArgs(UnixPath.GetFileName(outFileName), fileName, outFileName, outFileName, BackupFileType.Unknown, null);
            // A hook may accept the file but clear OutFileName; that also sends the data to be
            // discarded.
            if (IsInsideBackupFolder(outFileName) && this.CheckBackupFile(fileArgs) && !string.IsNullOrEmpty(fileArgs.OutFileName))
            {
                // On a real file system, a redirected name whose full path would exceed the
                // maximum length is reset to the plain backup name.
                if (!source.IsVirtual && source.PathUtils.Combine(source.FullName, fileArgs.OutFileName).Length > source.PathUtils.MaxPathLength)
                {
                    fileArgs.OutFileName = outFileName;
                }
                // Records whether the stream was opened. An exception before that point still
                // drains the file data, while one after it does not.
                bool created = false;
                try
                {
                    this.OpenBackupFile(fileArgs);
                    using (Stream stream = fileArgs.FileInfo.Create())
                    {
                        created = true;
                        isOK = this.ReceiveFile(service, stream, fileName, out length);
                        totalBackupFileLength += length;
                    }
                    this.OnAfterBackupFile(fileArgs);
                    if (isOK)
                    {
                        if(fileArgs.FileType == BackupFileType.ManifestFile)
                        {
                            if (string.Equals(fileArgs.FileInfo.Name, ManifestmbdbFileName, StringComparison.OrdinalIgnoreCase) ||
                                string.Equals(fileArgs.FileInfo.Name, ManifestdbFileName, StringComparison.OrdinalIgnoreCase))
                            {
                                // Clearing the cache makes the next directory listing parse the
                                // new manifest.
                                this.receivedManifestmbdb = true;
                                this.mbdbfiles = null;
                            }
                        }

                        // Redirected files that were written are also kept in redirectedFiles,
                        // keyed by file ID.
                        if (fileArgs.FileInfo.Exists)
                        {
                            if (!OSUtils.IsAndroid)
                            {
                                fileArgs.FileInfo.CreationTime = DateTime.Now;
                            }
                            if (fileArgs.BackupFileInfo.Redirected)
                            {
                                if (this.redirectedFiles == null)
                                {
                                    this.redirectedFiles = new Dictionary<string, BackupedFileInfo>();
                                }
                                this.redirectedFiles[fileArgs.FileID] = fileArgs.BackupFileInfo;
                            }
                        }

                    }
                    else
                    {
                        Loger.WriteFormat(LogLevel.Warning, "Receive {0} File Error, try to delete temp file", fileName);
                        try
                        {
                            fileArgs.FileInfo.Delete();
                        }
                        catch (Exception e)
                        {
                            Loger.WriteLine("Delete File Error: " , e);
                        }
                        // Failed files are recorded too, after the partial file is deleted.
                        this.backupedFiles[fileArgs.FileID] = fileArgs.BackupFileInfo;
                    }
                }
                catch (Exception e)
                {
                    Loger.WriteLine("Receive Create File Error: ", e);
                    if (!created)
                    {
                        isOK = this.ReceiveFile(service, null, fileName, out length);
                    }
                }
            }
            else
            {
                // Rejected files are read with no stream, so their data is discarded but still
                // counted in length.
                isOK = this.ReceiveFile(service, null, fileName, out length);
            }
            // Every file, written, rejected or failed, is recorded with the bytes received and
            // counted in the receive totals.
            fileArgs.BackupFileInfo.Length = length;
            this.backupedFiles[fileArgs.FileID] = fileArgs.BackupFileInfo;
            this.totalReceiveFileCount++;
            this.totalReceiveFileLength += length;
            return isOK;
        }

        private bool ReceiveFile(BackupService service, Stream stream, out long length)
        {
            return ReceiveFile(service, stream, string.Empty, out length);
        }

        /// <summary>
        /// Reads packets until a success or remote-error code. Data packets are written without
        /// their code byte, and the rest of each packet beyond the buffer is drained with
        /// fixed-size reads. A write failure drops the stream but keeps reading, so the session
        /// stays in step. A null stream discards the data.
        /// </summary>
        private bool ReceiveFile(BackupService service, Stream stream, string fileName, out long length)
        {
            length = 0;
            bool isOK = true;
            int count;
            int workCount;
            bool recvEnd = false;
            // Used to stay silent about a remote error that arrives straight after data packets;
            // error text is logged only when no data came before it.
            var previousCode = DataCode.Succes;
            while (this.CanContinue && !recvEnd && (count = service.ReceivePacket(buffer, 0, buffer.Length, out workCount)) > 0)
            {
                var dataCode = (DataCode)buffer[0];
                switch (dataCode)
                {
                    // A remote error still returns true and ends this file.
                    case DataCode.RemoteError:
                        isOK = true;

                        if (previousCode != DataCode.Data)
                        {
                            Loger.WriteLine(string.Format("Encountered {0}, when read the file {1}",
                                Encoding.UTF8.GetString(buffer, 1, count - 1), fileName), LogLevel.Error);
                        }

                        // hack fix iPhone5 firmware 7.0 Read error, there are two or more Packet 
                        while (this.CanContinue && workCount > 0
                            && (count = service.Socket.FixSizeReceive(buffer, 0, Math.Min(workCount, buffer.Length))) > 0)
                        {
                            // Drains the remaining bytes of the error packet so the next receive
                            // starts at a packet boundary.
                            workCount -= count;
                        }

                        if (previousCode != DataCode.Data)
                        {
                            Loger.WriteLine(Encoding.UTF8.GetString(buffer, 1, workCount), LogLevel.Error);
                        }
                        recvEnd = true;
                        break;
                    case DataCode.Succes:
                        isOK = true;
                        recvEnd = true;
                        break;
                    case DataCode.Data:
                        // Adds the payload bytes held in the buffer after the code byte.
                        length += count - 1;
                        if (stream != null)
                        {
                            try
                            {
                                stream.Write(buffer, 1, count - 1);
                            }
                            catch (Exception e)
                            {
                                isOK = false;
                                Loger.Write("Write backup file Error: ", e);
                                stream = null;
                            }
                        }
                        while (this.CanContinue && workCount > 0
                            && (count = service.Socket.FixSizeReceive(buffer, 0, Math.Min(workCount, buffer.Length))) > 0)
                        {
                            if (stream != null)
                            {
                                try
                                {
                                    stream.Write(buffer, 0, count);
                                }
                                catch (Exception e)
                                {
                                    isOK = false;
                                    Loger.Write("Write backup file Error: ", e);
                                    stream = null;
                                }
                            }
                            workCount -= count;
                        }

                        break;
                    // An unknown code fails the task. The loop does not set recvEnd here, so it
                    // stops only when the task can no longer continue or the receive returns
                    // nothing.
                    default:
                        isOK = false;
                        Loger.WriteLine(string.Format("Encountered unknown data packet {0:x}, length = {1}, when read the file {2}",
                            dataCode, count, Encoding.UTF8.GetString(buffer, 1, count - 1), fileName), LogLevel.Error);
                        Loger.WriteLine("This Receive:", LogLevel.Error);
                        Loger.Write(ByteArrayHelper.ToHexString(BEBitConverter.GetBytes(count + workCount)), LogLevel.Error);
                        Loger.WriteLine(ByteArrayHelper.ToHexString(buffer, 0, Math.Min(count, 108), true), LogLevel.Error);

                        isOK = false;
                        this.FireCompleted(false);
                        break;
                }
                previousCode = dataCode;
            }
            // Only file-backed streams get their creation time set, and only on success.
            var fileStream = stream as FileStream;
            if (isOK && fileStream != null)
            {
                fileStream.SetCreationTime(DateTime.Now);
            }
            return isOK;
        }

        /// <summary>
        /// Decides whether the device should send a file: 1 requests it and 0 skips it. In quick
        /// mode the result is -1 once every quick name has been counted, unless this name matches
        /// again, which gives 1.
        /// </summary>
        protected int BackupFilesFilter(string devpath, string backuphashname)
        {
            Loger.WriteLine(string.Format("{0} === {1}", devpath, backuphashname), LogLevel.Trace);
            Loger.WriteLine(string.Format("Total quick files count is: {0}, current count is: {1}", this.quickBackupFiles.Count, this.nQuickBackupFilesCount), LogLevel.Trace);

            //Heart
            TimeSpan span = DateTime.Now - this.curTime;
            // Uses the minutes component of the elapsed time. When it reaches 3, a TransferHeart
            // step is raised and the timer restarts, so observers see activity during long
            // filtering.
            if (span.Minutes >= 3)
            {
                this.OnStepChanged("TransferHeart", "TransferHeart", TaskCompletedStatus.InProcess);
                this.curTime = DateTime.Now;
                Loger.WriteLine("Backup heart=====================================" + this.curTime.ToString(), LogLevel.Error);
            }
            //end

            backuphashname = !string.IsNullOrEmpty(backuphashname) && backuphashname.Length > 40 ? backuphashname.Substring(backuphashname.Length - 40) : Path.GetFileName(backuphashname);
            // The backup name has been cut to its last 40 characters, or to its file name when
            // shorter. That is the form in which quick names are looked up.
            int isReqFile = 0;
            if (this.isQuickBackup)
            {
                // When the count has reached the set size, progress is forced to 100. An empty
                // quick set reaches this on the first call.
                if (this.nQuickBackupFilesCount >= this.quickBackupFiles.Count)
                {
                    isReqFile = -1;
                    base.OnProgress(100);
                    Loger.WriteLine("All quick backup files is completed", LogLevel.Error);
                }

                if (IsQuickBackupCheckFiles(devpath, backuphashname))
                {
                    this.nQuickBackupFilesCount++;
                    isReqFile = 1;
                    // For example, the 3rd match out of 12 names reports 25 percent. Names matched
                    // twice are counted twice.
                    double foundFraction = (double)this.nQuickBackupFilesCount / this.quickBackupFiles.Count;
                    base.OnProgress(foundFraction * 100);
                    Loger.WriteLine("Find quick backup file: " + backuphashname, LogLevel.Error);
                }
            }
            else
            {
                // don't require fileid which is start string is /var/mobile/Media/DCIM
                if (!devpath.StartsWith("/var/mobile/Media/DCIM") && !devpath.StartsWith("/var/mobile/Media/PhotoData"))
                {
                    // Outside quick mode, every path is requested except those under the camera
                    // roll media and photo data folders.
                    isReqFile = 1;
                }
            }

            return isReqFile;
        }

        /// <summary>
        /// True only when the trimmed hash name was added with AddQuickBackupFile; the device path
        /// is not used.
        /// </summary>
        protected bool IsQuickBackupCheckFiles(string devpath, string backuphashname)
        {
            bool rc = false;
            string devpathbuf = string.Empty;
            if (this.quickBackupFiles.TryGetValue(backuphashname, out devpathbuf) && !string.IsNullOrEmpty(devpathbuf))
            {
                rc = true;
            }
            return rc;
        }

        private void CheckIsManifestFile(BackupFileEventArgs e)
        {
            string msg;
            // Manifest files are identified only by their file name, which is matched against the
            // names set in OnPreExecute.
            e.UseFile = this.manifestFiles.TryGetValue(e.FileID, out msg);
            if (e.UseFile)
            {
                e.FileType = BackupFileType.ManifestFile;
            }
        }

        /// <summary>
        /// Non-manifest files go to OnCheckBackupFile and then the BeforeBackupFile event, so
        /// handlers see the hook's decision and can override it. Cancel from either fails the whole
        /// task and rejects the file.
        /// </summary>
        private bool CheckBackupFile(BackupFileEventArgs e)
        {
            this.CheckIsManifestFile(e);
            if (!e.UseFile)
            {
                this.OnCheckBackupFile(e);
                this.OnBeforeBackupFile(e);
                if (e.Cancel)
                {
                    this.FireCompleted(false);
                    return false;
                }
                if (e.OutFileName != e.BackupFileName)
                {
                    e.FileType = BackupFileType.RedirectedFile;
                }
            }
            return e.UseFile;
        }

        /// <summary>
        /// Builds a name-to-attributes listing from three sources, where later entries overwrite
        /// earlier ones with the same key. First come manifest records, only for incremental
        /// backups and only for the root. Then come files received in this directory, keyed by ID.
        /// Last come the items actually on disk, keyed by name. Any exception gives null.
        /// </summary>
        private NSDictionary GetContentsOfDirectory(string dirName)
        {
            try
            {
                IDictionary<string, MBFileRecord> mbdbfiles = null;
                NSDictionary metadatas = new NSDictionary();
                if (!this.isFullBackup)
                {
                    mbdbfiles = this.mbdbfiles;
                    if (mbdbfiles == null)
                    {
                        // The manifest is parsed once and cached until a new manifest is received.
                        var manifestFileInfo = MbdbFileParser.GetManifestFileInfo(device, source, false);
                        if (manifestFileInfo.Exists)
                        {
                            MbdbFileParser parser = new MbdbFileParser(manifestFileInfo);
                            mbdbfiles = this.mbdbfiles = parser.Files;
                        }
                    }
                    // Only regular-file records are listed, and only when the root is requested.
                    if (mbdbfiles != null && mbdbfiles.Count > 0 && string.IsNullOrEmpty(dirName) && string.IsNullOrEmpty(UnixPath.GetDirectoryName(dirName)))
                    {
                         foreach (MBFileRecord item in mbdbfiles.Values)
                         {
                             if (this.IsCancelled)
                             {
                                 break;
                             }
                             if (item.FileType == MbdbFileType.File)
                             {
                                 metadatas[item.Key] = this.GetContentInfo(item);
                             }
                         }
                    }
                }
                foreach (var pair in this.backupedFiles)
                {
                    if (this.source.PathUtils.GetDirectoryName(pair.Value.BackupFileName) == dirName)
                    {
                        metadatas[pair.Value.FileId] = this.GetContentInfo(pair.Value);
                    }
                }
                // An empty directory name lists the backup root itself.
                IDirectoryInfo dir = this.source;
                if (!string.IsNullOrEmpty(dirName))
                {
                    dir = this.source.GetDirectory(dirName);
                }
                if (dir.Exists)
                {
                    foreach (IFileSystemInfo item in dir.GetContents(SearchContentOptions.IncludeDirectories | SearchContentOptions.IncludeFiles))
                    {
                        metadatas[item.Name] = this.GetContentInfo(item);
                    }
                }
                return metadatas;
            }
            catch (Exception e)
            {
                Loger.WriteLine("Parse Manifest.mbdb Error: ", e);
            }
            return null;
        }

        #endregion protected function and members

        #region protected function

        /// <summary>
        /// Uses the file on disk when it exists. Otherwise it reports the time and length stored in
        /// the record as a regular file.
        /// </summary>
        private NSDictionary GetContentInfo(BackupedFileInfo fileInfo)
        {
            if (fileInfo.FileInfo != null && fileInfo.FileInfo.Exists)
            {
                return this.GetContentInfo(fileInfo.FileInfo);
            }

            NSDictionary attrs = new NSDictionary();
            attrs.Add(DataLinkProto.DLFileModificationDate, fileInfo.LastWriteTime);
            attrs.Add(DataLinkProto.DLFileSize, fileInfo.Length);
            attrs.Add(DataLinkProto.DLFileType, DataLinkProto.DLFileTypeRegular);
            return attrs;
        }

        private NSDictionary GetContentInfo(IFileSystemInfo itemInfo)
        {
            NSDictionary attrs = new NSDictionary();
            attrs.Add(DataLinkProto.DLFileModificationDate, itemInfo.LastWriteTime);
            string fileType = DataLinkProto.DLFileTypeUnknown;
            // Only regular files report a size. Directories, links and unknown types report 0.
            long fileSize = 0;
            switch (itemInfo.FileType)
            {
                case FileSystemType.Directory:
                    fileType = DataLinkProto.DLFileTypeDirectory;
                    break;
                case FileSystemType.File:
                    fileType = DataLinkProto.DLFileTypeRegular;
                    IFileInfo fileInfo = itemInfo as IFileInfo;
                    if (fileInfo != null)
                    {
                        fileSize = fileInfo.Length;
                    }
                    break;
                case FileSystemType.Link:
                    fileType = DataLinkProto.DLFileTypeLink;
                    break;
            }
            attrs.Add(DataLinkProto.DLFileSize, fileSize);
            attrs.Add(DataLinkProto.DLFileType, fileType);

            return attrs;
        }

        /// <summary>
        /// Reports the record's own time, length and type. Types other than file, folder and
        /// symlink map to unknown.
        /// </summary>
        private NSDictionary GetContentInfo(MBFileRecord item)
        {
            NSDictionary attrs = new NSDictionary();
            attrs.Add(DataLinkProto.DLFileModificationDate, item.TimeModified);
            attrs.Add(DataLinkProto.DLFileSize, item.FileLength);
            string fileType;
            if (item.FileType == MbdbFileType.File)
            {
                fileType = DataLinkProto.DLFileTypeRegular;
            }
            else if (item.FileType == MbdbFileType.Folder)
            {
                fileType = DataLinkProto.DLFileTypeDirectory;
            }
            else if (item.FileType == MbdbFileType.Symlink)
            {
                fileType = DataLinkProto.DLFileTypeLink;
            }
            else
            {
                fileType = DataLinkProto.DLFileTypeUnknown;
            }
            attrs.Add(DataLinkProto.DLFileType, fileType);

            return attrs;
        }

        /// <summary>
        /// Describes a directory with the current time and size 0; the name argument is not used.
        /// </summary>
        private NSDictionary GetContentDirInfo(string dirName)
        {
            NSDictionary attrs = new NSDictionary();
            attrs.Add(DataLinkProto.DLFileModificationDate, DateTime.Now);
            attrs.Add(DataLinkProto.DLFileSize, 0);
            attrs.Add(DataLinkProto.DLFileType, DataLinkProto.DLFileTypeDirectory);

            return attrs;
        }

        /// <summary>
        /// Builds an Info.plist from live device details, stamped with the current time and a fresh
        /// GUID on every call.
        /// </summary>
        protected NSPropertyList GetInfoPList()
        {
            var info = this.device.Info;
            var plist = new NSDictionary();
            plist.Add("Build Version", info.BuildVersion);
            plist.Add("Device Name", info.DeviceName);
            plist.Add("Display Name", info.DisplayName);
            plist.Add("GUID", Guid.NewGuid().ToString("N").ToUpper());
            plist.Add("IMEI", info.IMEI);
            plist.Add("MEID", info.MEID);
            plist.Add("Last Backup Date", DateTime.Now);
            plist.Add("Product Name", info.Model);
            plist.Add("Product Type", info.ProductType);
            plist.Add("Product Version", info.ProductVersion.ToString());
            plist.Add("Serial Number", info.SerialNumber);
            plist.Add("Target Identifier", info.UDID);
            plist.Add("Target Type", "Device");
            plist.Add("Unique Identifier", this.device.UDID.ToUpper());
            var itunesVersion = AppleMobileDevice.iTunesVersion;
            // When no installed version can be read, a fixed version string is written instead.
            if (itunesVersion.Major <= 0)
            {
                itunesVersion = new Version(12, 5, 4, 42);
            }
            plist.Add("iTunes Version", itunesVersion.ToString());
            return new NSPropertyList(plist);
        }

        /// <summary>
        /// Get the iOS Inc backup status plist.
        /// </summary>
        protected NSPropertyList GetIncBackupStatusPlist()
        {
            return this.GetBackupStatusPList(false);
        }

        /// <summary>
        /// Get the iOS full backup status plist.
        /// </summary>
        protected NSPropertyList GetFullBackupStatusPList()
        {
            return this.GetBackupStatusPList(true);
        }

        /// <summary>
        /// The status carries a fresh UUID and the current date, and its version string depends on
        /// whether the device is at major version 11 or later.
        /// </summary>
        protected NSPropertyList GetBackupStatusPList(bool isfullBackup)
        {
            var plist = new NSDictionary();
            plist.Add(DeviceStatusCode.BackupState, "new");
            plist.Add(DeviceStatusCode.Date, DateTime.Now);
            plist.Add(DeviceStatusCode.IsFullBackup, isfullBackup);
            plist.Add(DeviceStatusCode.SnapshotState, "finished");
            plist.Add(DeviceStatusCode.UUID, Guid.NewGuid().ToString("d"));
            var version = device.Info.ProductVersion.Major >= 11 ? "3.2" : "2.4";
            plist.Add(DeviceStatusCode.Version, version);
            return new NSPropertyList(plist);
        }

        /// <summary>
        /// Same layout as GetBackupStatusPList, but it marks an empty backup that is still
        /// uploading and is always flagged as full.
        /// </summary>
        protected NSPropertyList GetBackupEmptyStatusPList()
        {
            var plist = new NSDictionary();
            plist.Add(DeviceStatusCode.BackupState, "empty");
            plist.Add(DeviceStatusCode.Date, System.DateTime.Now);
            plist.Add(DeviceStatusCode.IsFullBackup, true);
            plist.Add(DeviceStatusCode.SnapshotState, "uploading");
            plist.Add(DeviceStatusCode.UUID, System.Guid.NewGuid().ToString("d"));
            var version = device.Info.ProductVersion.Major >= 11 ? "3.2" : "2.4";
            plist.Add(DeviceStatusCode.Version, version);
            return new NSPropertyList(plist);
        }
        #endregion protected function and members
    }
}
