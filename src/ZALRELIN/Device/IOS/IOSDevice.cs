using System;
using System.Drawing;
using System.IO;
using ZALRELIN.Configuration;
using ZALRELIN.Device.iCloudBackupAndSync;
using ZALRELIN.Device.IOS.Protocols;

namespace ZALRELIN.Device.IOS
{
    /// <summary>
    /// An iPhone: its photos come from its camera roll over AFC; its contacts, notes, Safari
    /// history and bookmarks from its backup, made by BackupTask into BackupFolder (in backup mode
    /// when a transfer loads them). It offers no other data; those managers are null.
    /// </summary>
    public class IOSDevice : IMobileDevice, IAFCDevice, IMobileBackupMode, IMobileResetSync
    {
        private readonly IOSDeviceConnection connection;
        private readonly IOSDeviceInfo info;
        private IOSContactManager contactManager;
        private IOSPhotoManager photoManager;
        private BrowserHistoryManager historyManager;
        private IOSBookmarkManager bookmarkManager;
        private IOSNotesManager notesManager;
        private IOSBackupManager backupManager;
        private IOSStorageInfos storageInfos;

        public IOSDevice(IOSDeviceConnection connection)
        {
            this.connection = connection;
            this.info = new IOSDeviceInfo(connection.BaseDevice);
        }

        public AMDevice BaseDevice
        {
            get { return this.connection.BaseDevice; }
        }

        /// <summary>
        /// Where the phone's backup is made and read: its UDID's folder in the default iOS backup
        /// folder.
        /// </summary>
        public IMutableDirectoryInfo BackupFolder
        {
            get { return new MutableDirectoryInfo(Path.Combine(BaseConfig.Instance.WorkingDirectory.DefaultIOSBackupFolder, this.BaseDevice.UDID)); }
        }

        /// <summary>
        /// The named files of the backup ("HomeDomain/Library/..."), copied out of it into the
        /// device's cache folder by domain and path, where the backup readers open them.
        /// </summary>
        internal iCloudBackupAndSyncDevice GetBackupView(params string[] files)
        {
            string folder = Path.Combine(BaseConfig.Instance.WorkingDirectory.iOSCachePath, this.BaseDevice.UDID, "Backup");
            foreach (string file in files)
            {
                int slash = file.IndexOf('/');
                string stored = this.BaseDevice.GetFullBackupFilePath(this.BackupFolder.FullName, file.Substring(0, slash), file.Substring(slash + 1));
                string copy = Path.Combine(folder, file.Replace('/', Path.DirectorySeparatorChar));
                if (File.Exists(stored))
                {
                    Directory.CreateDirectory(Path.GetDirectoryName(copy));
                    File.Copy(stored, copy, true);
                }
            }
            return new iCloudBackupAndSyncDevice(new BackupFileInfo(folder), this.BaseDevice.Info.ProductVersion);
        }

        public IMobileBackupManager BackupManager
        {
            get { return this.backupManager ?? (this.backupManager = new IOSBackupManager(this)); }
        }

        /// <summary>
        /// A load of the backup waits for the backup being made, when there is one.
        /// </summary>
        internal void WaitBackup(AsyncTask task)
        {
            ((IOSBackupManager)this.BackupManager).Wait(task);
        }

        public IDeviceConnection Connection
        {
            get { return this.connection; }
        }

        public DeviceCapacitabilities Capacitabilities
        {
            get { return DeviceCapacitabilities.Contact | DeviceCapacitabilities.Photo | DeviceCapacitabilities.Notes
                    | DeviceCapacitabilities.BrowserHistory | DeviceCapacitabilities.BrowserMark; }
        }

        public IDeviceInfo DeviceInfo
        {
            get { return this.info; }
        }

        public IContactManager ContactManager
        {
            get { return this.contactManager ?? (this.contactManager = new IOSContactManager(this)); }
        }

        public IPhotoManager PhotoManager
        {
            get { return this.photoManager ?? (this.photoManager = new IOSPhotoManager(this)); }
        }

        /// <summary>
        /// Safari's history; its Load reads History.db of the backup, copied out afresh each time
        /// the manager is asked for.
        /// </summary>
        public IBrowserHistoryManager BrowserHistoryManager
        {
            get
            {
                iCloudBackupAndSyncDevice view = this.GetBackupView("HomeDomain/Library/Safari/History.db");
                return this.historyManager ?? (this.historyManager = new BrowserHistoryManager(view));
            }
        }

        public INotesManager NotesManager
        {
            get { return this.notesManager ?? (this.notesManager = new IOSNotesManager(this)); }
        }

        public IBrowserMarkManager BrowserMarkManager
        {
            get { return this.bookmarkManager ?? (this.bookmarkManager = new IOSBookmarkManager(this)); }
        }

        /// <summary>
        /// The phone's file services, one per transfer running at once.
        /// </summary>
        public object AFCServicePool
        {
            get { return this.BaseDevice.InternalAFCServicePool; }
        }

        public void AFCDisConnect()
        {
            foreach (AFCFileService service in this.BaseDevice.InternalAFCServicePool)
            {
                service.Stop();
            }
        }

        /// <summary>
        /// Whether Find My iPhone is on, which keeps a backup from being restored to the phone.
        /// </summary>
        public bool FindMyiPhone
        {
            get { return true.Equals(this.BaseDevice.GetValueWithSession("com.apple.fmip", "IsAssociated")); }
        }

        public Bitmap GetScreenshot()
        {
            return null;
        }

        public bool IsStorageExists
        {
            get { return false; }
        }

        public IDaemonManager DaemonManager { get { return null; } }
        public IDeviceSettings Settings { get { return null; } }
        public IDataStatistics Statistics { get { return null; } }
        public IStorageSpaceInfos StorageInfos { get { return this.storageInfos ?? (this.storageInfos = new IOSStorageInfos(this.BaseDevice)); } }
        public IFileManager FileManager { get { return null; } }
        public ISmsManager SmsManager { get { return null; } }
        public IMusicManager MusicManager { get { return null; } }
        public IVideoManager VideoManager { get { return null; } }
        public IAppManager AppManager { get { return null; } }
        public IMediaLibManager MediaManager { get { return null; } }
        public ICallManager CallManager { get { return null; } }
        public ICalendarManager CalendarManager { get { return null; } }
        public IAlarmClockManager AlarmManager { get { return null; } }
        public IRingtoneManager RingtoneManager { get { return null; } }
        public IRecordingManager RecordingManager { get { return null; } }
        public IVoicemailManager VoicemailManager { get { return null; } }
        public IReminderManager ReminderManager { get { return null; } }
        public IAppDocumentManager AppDocumentManager { get { return null; } }
        public IWhatsappManager WhatsappManager { get { return null; } }
        public IWeChatManager WeChatManager { get { return null; } }
        public IAppListManager AppListManager { get { return null; } }

        /// <summary>
        /// Forgets the backup made (the next backup task makes it again) and what was read from it.
        /// </summary>
        public void Reset()
        {
            this.BaseDevice.IsHaveBackup = false;
            this.contactManager = null;
            this.notesManager = null;
            this.historyManager = null;
            this.bookmarkManager = null;
        }

        public void Dispose()
        {
            this.BaseDevice.Dispose();
        }
    }
}
