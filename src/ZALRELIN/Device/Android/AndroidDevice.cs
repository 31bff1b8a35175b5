/*
 * Wraps one Android device connection and exposes its data areas (media, contacts, messages,
 * files, apps, settings and more) through lazily created manager objects. The constructor wires
 * connection and session events, so connection state drives the device: a final connect runs an
 * ADB or Wi-Fi setup task, a lost link marks every cached manager dirty, and a dropped session can
 * trigger one reconnect attempt. The session's heart check keeps the daemon running while restore
 * or keep-alive mode is active. Managers are created on first property access and share this
 * device instance, so reset and dirty-marking only reach those already created.
 */
using System;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Device.Android;
using ZALRELIN.Device.Android.Protocols;
using ZALRELIN.Device.Android.Protocols.Packets;
using ZALRELIN.Configuration;
using System.Drawing;
using ZALRELIN.Device.Android.Protocols.TelephonyPhonebook;
using ZALRELIN.Device;

namespace ZALRELIN.Device.Android
{
    internal class AndroidDevice : IMobileDevice, IDisposable, IMobileRestoreMode, IMobileKeepAliveMode, IMobileResetSync, IDeviceMediaScanner
    {
        private IAndroidDeviceConnection connection;
        private DaemonManager daemonManager;
        private AndroidDeviceInfo deviceInfo;

        private SessionManager sessionMgr;
        private PhotoManager photoMgr;
        private MusicManager musicMgr;
        private VideoManager movieMgr;
        private ContactManager contactMgr;
        private SMSManager smsMgr;
        private FileManager2 fileMgr;
        private AppManager appMgr;
        private CallManager callLogMgr;
        private CalendarManager calendarMgr;
        private StorageSpaceInfos storageInfos;
        private Statistics statistics;
        private DeviceSettingManager settingsMgr;
        private MediaManager mediaManager;
        private RestoreManager restoreManager;
        private KeepAliveManager keepAliveManager;
        private BookmarkManager bookmarkManager;
        private AlarmClockManager alarmclockMgr;
        private NotesManager notesManager;
        private RingtoneManager ringtoneManager;
        private AppListManager appListManager;
        private RecordingManager recordingManager;
        private VoicemailManager voicemailManager;
        private AppDocumentManager appDocumentManager;
        private ReminderManager reminderManager;

        /// <summary>
        /// Wires connection and session events, then builds the session manager, device info and
        /// statistics eagerly; every other manager is left null until first requested.
        /// </summary>
        public AndroidDevice(IAndroidDeviceConnection connection)
        {
            this.connection = connection;

            // Removing before adding leaves exactly one OnLosted subscription from this instance
            // on the connection; the other connection handlers are added without that guard.
            this.connection.Losted -= OnLosted;
            this.connection.Losted += OnLosted;
            this.connection.FinalConnection += OnFinalConnect;
            this.connection.DisConnected += OnDisConnected;

            this.sessionMgr = new SessionManager(connection);
            // The session exists as soon as SessionManager is constructed, so its events can be
            // hooked here before any connect happens.
            this.sessionMgr.Session.HeartCheck += OnSessionHeartCheck;
            this.sessionMgr.Session.BeginSession += OnBeginSession;
            this.sessionMgr.Session.DisConnected += this.OnSessionDisConnected;
            this.deviceInfo = new AndroidDeviceInfo(this, connection.DeviceInfo);
            this.statistics = new Statistics(this);
        }

        /// <summary>
        /// Dispose(false) does nothing, so the finalizer path releases no managers and leaves the
        /// session manager undisposed; only an explicit Dispose cleans up.
        /// </summary>
        ~AndroidDevice()
        {
            Dispose(false);
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Resets the created managers before disposing the session manager, so any manager reset
        /// that needs the session still has it.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                ResetAll();
                this.sessionMgr.Dispose();
            }
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        /// <summary>
        /// Acts only when the connection targets FinalConnect; any other target status leaves the
        /// event untouched. ADB support picks the connect path.
        /// </summary>
        private void OnFinalConnect(object sender, DeviceConnectionEventArgs e)
        {
            if (e.ToStatus == DeviceConnectionToStatus.FinalConnect)
            {
                if (this.connection.IsSupportADB)
                {
                    ADBConnect(sender, e);
                }
                else
                {
                    this.WiFiConnect(sender, e) ;
                }
            }
        }
        /// <summary>
        /// Runs the ADB connect task synchronously through the event's task runner and copies its
        /// resulting status back into the event args for the caller.
        /// </summary>
        private void ADBConnect(object sender, DeviceConnectionEventArgs e)
        {
            ADBConnectTask task = new ADBConnectTask(this, this.connection);
            e.Task.ExecuteTask(task, null, 0, 1);
            e.Status = task.Status;

            // Reads the daemonManager field rather than the lazy DaemonManager property, so it
            // depends on the daemon manager having been created earlier through that property.
            this.daemonManager.StartUpdateMGADaemon();
        }
        /// <summary>
        /// Same pattern as ADBConnect without the daemon update step, for connections that lack ADB
        /// support.
        /// </summary>
        private void WiFiConnect(object sender, DeviceConnectionEventArgs e)
        {
            WiFiConnectTask task = new WiFiConnectTask(this, this.connection);
            e.Task.ExecuteTask(task, null, 0, 1);
            e.Status = task.Status;
        }

        private void OnBeginSession(object sender, EventArgs e)
        {
        }

        /// <summary>
        /// A lost link only marks cached data dirty through Reset; managers stay alive so they can
        /// be reused once the device comes back.
        /// </summary>
        private void OnLosted(object sender, EventArgs e)
        {
            this.Reset();
        }

        /// <summary>
        /// A transport-level disconnect closes the command session so it does not outlive its
        /// connection.
        /// </summary>
        private void OnDisConnected(object sender, EventArgs e)
        {
            AndroidLoger.ActionLog("AndroidDevice OnDisConnected!");
            sessionMgr.CloseCommandSession();
        }

        /// <summary>
        /// Session loss first tears down the connection, then, for local connections flagged for
        /// reconnection, makes a single attempt to connect again.
        /// </summary>
        private void OnSessionDisConnected(object sender, EventArgs e)
        {
            AndroidLoger.ActionLog("AndroidDevice OnSessionDisConnected!");

            connection.DisConnect(null, null);

            if (this.connection.IsLocalConnection && this.sessionMgr.Session.IsNeedReconnect)
            {
                AndroidLoger.ActionLog("AndroidDevice OnSessionDisConnected reconnected");
                // The flag is cleared before reconnecting, so a session that drops again during
                // this attempt cannot start a second reconnect from the same flag.
                this.sessionMgr.Session.IsNeedReconnect = false;

                // A new connect is started only when none is in progress, and the wait is capped
                // at 30000 milliseconds (30 seconds); IsOnline is then checked to log the outcome
                // either way.
                if (!connection.IsConnecting)
                    connection.BeginConnect(DeviceConnectionToStatus.FinalConnect, IntPtr.Zero, ConnectionOptions.None, null, null).WaitDone(30000);
                else
                    AndroidLoger.ActionLog("AndroidDevice is connecting.");
                if (this.connection.IsOnline)
                {
                    AndroidLoger.ActionLog("AndroidDevice OnSessionDisConnected reconnected true!");
                }
                else
                {
                    AndroidLoger.ActionLog("AndroidDevice OnSessionDisConnected reconnected false!");
                }

            }

        }

        private void OnSessionHeartCheck(object sender, EventArgs e)
        {
            this.OnRestoreModeHeart(sender);
        }

        /// <summary>
        /// Calls the full Reset on the eleven managers listed here, used during Dispose; managers
        /// never created are null and skipped, and managers not listed are left as they are.
        /// </summary>
        private void ResetAll()
        {
            if (deviceInfo != null)
                deviceInfo.Reset();

            if (photoMgr != null)
                photoMgr.Reset();

            if (musicMgr != null)
                musicMgr.Reset();

            if (movieMgr != null)
                movieMgr.Reset();

            if (contactMgr != null)
                contactMgr.Reset();

            if (smsMgr != null)
                smsMgr.Reset();

            if (appMgr != null)
                appMgr.Reset();

            if (callLogMgr != null)
                callLogMgr.Reset();

            if (calendarMgr != null)
                calendarMgr.Reset();

            if (storageInfos != null)
                storageInfos.Reset();

            if (statistics != null)
                statistics.Reset();
        }

        /// <summary>
        /// Marks every created manager listed here dirty instead of resetting it. Null checks skip
        /// managers never requested. fileMgr, mediaManager, restoreManager, keepAliveManager and
        /// daemonManager are not touched.
        /// </summary>
        public void Reset()
        {
            if (deviceInfo != null)
                deviceInfo.MarkDirty();

            if (photoMgr != null)
                photoMgr.MarkDirty();

            if (musicMgr != null)
                musicMgr.MarkDirty();

            if (movieMgr != null)
                movieMgr.MarkDirty();

            if (contactMgr != null)
                contactMgr.MarkDirty();

            if (smsMgr != null)
                smsMgr.MarkDirty();

            if (appMgr != null)
                appMgr.MarkDirty();

            if (callLogMgr != null)
                callLogMgr.MarkDirty();

            if (calendarMgr != null)
                calendarMgr.MarkDirty();

            if (storageInfos != null)
                storageInfos.MarkDirty();

            if (statistics != null)
                statistics.MarkDirty();

            if (reminderManager != null)
            {
                reminderManager.MarkDirty();
            }

            if (notesManager != null)
            {
                notesManager.MarkDirty();
            }

            if (bookmarkManager != null)
            {
                bookmarkManager.MarkDirty();
            }

            if (alarmclockMgr != null)
                alarmclockMgr.MarkDirty();

            if (ringtoneManager != null)
                ringtoneManager.MarkDirty();
            
            if (appListManager != null)
            {
                appListManager.MarkDirty();
            }

            if (recordingManager != null)
            {
                recordingManager.MarkDirty();
            }

            if (voicemailManager != null)
            {
                voicemailManager.MarkDirty();
            }

            if (appDocumentManager != null)
            {
                appDocumentManager.MarkDirty();
            }

            if (settingsMgr != null)
                settingsMgr.MarkDirty();
        }

        /// <summary>
        /// Runs on each session heart check but only does work while restore or keep-alive mode is
        /// active.
        /// </summary>
        private void OnRestoreModeHeart(object sender)
        {
            if (this.IsRestoreMode)
            {
                if (connection.IsOnline)
                {
                    // While online with ADB, the daemon is started on every heartbeat; exceptions
                    // are swallowed so a failed start does not break heart-check handling.
                    if (this.connection.IsSupportADB)
                    {
                        try
                        {
                            DaemonManager.Start(null, null);
                        }
                        catch (Exception) { }
                    }
                }
                else
                {
                    // An offline device cannot stay in restore mode, so the restore manager is
                    // told to leave it.
                    this.RestoreManager.LeaveRestoreMode(false);
                }
            }
        }

        /// <summary>
        /// Requires the connection status to be FinalConnect, otherwise throws
        /// InvalidOperationException before any task is created; the returned task comes from the
        /// shared operator running on this device's session.
        /// </summary>
        public IAsyncTask ResetFactory(SyncCompletedHandler completed, object userState)
        {
            if (connection.Status != DeviceConnectionStatus.FinalConnect)
                throw new InvalidOperationException("Only online device can be reset");


            IAsyncTask t=
                ZALRELIN.Device.Android.Protocols.OthersOperator.ResetFactory(this.Session, null,
                completed, userState);
            return t;
        }


        /// <summary>
        /// True when the primary card reports a positive total, else when the external card does.
        /// Example: Card.Total 0 and ExternalCard.Total greater than 0 gives true; both cards null
        /// gives false.
        /// </summary>
        public bool IsStorageExists
        {
            get
            {
                bool isExists = false;
                if (this.StorageInfos.Card != null)
                {
                    isExists = this.StorageInfos.Card.Total > 0;
                }
                // The field is safe to read here because the StorageInfos property used just above
                // has already created it.
                if (!isExists && this.storageInfos.ExternalCard != null)
                    isExists = this.StorageInfos.ExternalCard.Total > 0;
                return isExists;
            }
        }

        /// <summary>
        /// Combines restore mode and keep-alive mode; a manager that was never created counts as
        /// false, and this getter does not create either one.
        /// </summary>
        public bool IsRestoreMode
        {
            get
            {
                bool ret = false;
                if (restoreManager != null)
                {
                    ret |= restoreManager.InRestoreMode;
                }
                if (keepAliveManager != null)
                {
                    ret |= keepAliveManager.InKeepAliveMode;
                }                
                return ret;
            }
        }

        /// <summary>
        /// Returns null when ADB is unsupported or when capture throws, since the exception is
        /// swallowed; otherwise the bitmap is rotated according to the lowercased model string and
        /// its shape.
        /// </summary>
        public Bitmap GetScreenshot()
        {
            if (!connection.IsSupportADB)
                return null;
            Screenshot screenShot = new ZALRELIN.Device.Android.Protocols.TelephonyPhonebook.Screenshot(
                deviceInfo.PSN);
            
            Bitmap bm = null;
            try
            {
                bm = screenShot.GetScreenshot();
            }
            catch
            {
            }
            if (bm != null)
            {
                string model = deviceInfo.Model.ToLower();

                // A model containing "a500" gets a 90-degree turn and returns at once, skipping
                // every other rule.
                if (model.Contains("a500"))
                {
                    bm.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    return bm;
                }

                // The 180-degree turn does not swap width and height, so the landscape check below
                // still applies. Example: an 800x480 capture from a "v880" model is turned 180,
                // stays 800x480, then is turned 90 to 480x800.
                if (model.Contains("v880") || model.Contains("p7500"))
                {
                    bm.RotateFlip(RotateFlipType.Rotate180FlipNone);
                }
                // A square image counts as landscape here and is rotated too.
                if (bm.Width >= bm.Height)
                {
                    if (model.Contains("p1000"))
                    {
                        bm.RotateFlip(RotateFlipType.Rotate270FlipNone);
                    }
                    else
                    {
                        bm.RotateFlip(RotateFlipType.Rotate90FlipNone);
                    }
                }
            }


            return bm;
        }

        /// <summary>
        /// Lets other classes in the assembly close the command session without reaching into the
        /// session manager.
        /// </summary>
        internal void CloseCommandSession()
        {
            sessionMgr.CloseCommandSession();            
        }

        #region IDeviceMediaScanner
        /// <summary>
        /// Returns the scanner task for the path with no completion callback or user state; the
        /// caller is expected to run it.
        /// </summary>
        public IAsyncTask MediaScanner(string path)
        {
            return MediaOperator.GetMediaScannerTask(this.Session, path, null, null);
        }

        /// <summary>
        /// A null session is only logged; the scan call is still made with that null session.
        /// </summary>
        public void PerformMediaScanner(string path)
        {
            if (this.Session == null)
                Loger.WriteLine("Android PerformMediaScanner session is null");
            MediaOperator.PerformMediaScanner(this.Session, path);
        }

        #endregion
        
        #region IMobileDevice Members

        IDeviceConnection IMobileDevice.Connection
        {
            get { return connection; }
        }

        public IAndroidDeviceConnection Connection
        {
            get { return connection; }
        }

        public AndroidDeviceInfo DeviceInfo
        {
            get { return (AndroidDeviceInfo)deviceInfo; }
        }

        IDeviceInfo IMobileDevice.DeviceInfo
        {
            get { return deviceInfo; }
        }

        /// <summary>
        /// Created on first access and reused afterwards; ADBConnect and SupportStreamMode read the
        /// backing field directly and rely on this having run first.
        /// </summary>
        public DaemonManager DaemonManager
        {
            get 
            {
                if (daemonManager == null)
                {
                    daemonManager = new DaemonManager(this);
                }
                return daemonManager;
            }
        }

        IDaemonManager IMobileDevice.DaemonManager
        {
            get { return this.DaemonManager; }
        }


        /// <summary>
        /// Rebuilt on every read from the current connection: a fixed base set, plus flags for
        /// local connections, USB mode and ADB support.
        /// </summary>
        public DeviceCapacitabilities Capacitabilities
        {
            get 
            {
                DeviceCapacitabilities capacity= DeviceCapacitabilities.PhotoManager | 
                    DeviceCapacitabilities.MusicManager |
                    DeviceCapacitabilities.ContactManager | 
                    DeviceCapacitabilities.SmsManager |
                    DeviceCapacitabilities.CallLogManager | 
                    DeviceCapacitabilities.CalendarManager |
                    DeviceCapacitabilities.FileManager | 
                    DeviceCapacitabilities.AppManager |
                    DeviceCapacitabilities.VideoManager |
                    DeviceCapacitabilities.MediaLibManager|
                    DeviceCapacitabilities.PlatformManager
                    ;

                // Backup, restore, settings and statistics capabilities are offered only over a
                // local connection.
                if (connection.IsLocalConnection)
                {
                    capacity |= DeviceCapacitabilities.Backup | DeviceCapacitabilities.Restore |
                        DeviceCapacitabilities.DeviceIconv0 | DeviceCapacitabilities.AppDataIconv0 |
                        DeviceCapacitabilities.Storagev0 | 
                        DeviceCapacitabilities.DeviceSettings |
                        DeviceCapacitabilities.Statistics;
                }

                if (connection.Mode == DeviceConnectionMode.USBConnection)
                {
                    // In USB mode the connection's DeviceInfo must implement IUSBDeviceBaseInfo;
                    // the "as" cast would otherwise yield null and the next line would throw
                    // NullReferenceException.
                    IUSBDeviceBaseInfo deviceinfo=this.connection.DeviceInfo as IUSBDeviceBaseInfo;
                    IDeviceNodeInfo dnInfo=deviceinfo.DeviceNode.WpdNode as IDeviceNodeInfo;
                    // Screenshot is offered only when the WPD node implements IDeviceNodeInfo,
                    // while CfgSetting and WpdKernel are added for any USB connection.
                    if (dnInfo != null)
                    {
                        capacity |= DeviceCapacitabilities.Screenshot;
                    }
                    capacity |= DeviceCapacitabilities.CfgSetting;
                    capacity |= DeviceCapacitabilities.WpdKernel;
                }
                if (this.connection.IsSupportADB)
                {
                    capacity |= DeviceCapacitabilities.AndroidShellKernel;
                }
                // ShareFileKernel is added for every connection mode.
                capacity |= DeviceCapacitabilities.ShareFileKernel;
                return capacity;
            }
        }

        public SessionManager SessionMgr
        {
            get { return this.sessionMgr; }
        }

        public Session Session
        {
            get { return this.sessionMgr.Session; }
        }

        /// <summary>
        /// Reads the daemonManager field directly, so it throws if the DaemonManager property has
        /// not yet created the manager.
        /// </summary>
        internal bool SupportStreamMode
        {
            get {
                return daemonManager.SupportStreamMode; 
            }
        }

        IStorageSpaceInfos IMobileDevice.StorageInfos
        {
            get { return this.StorageInfos; }
        }

        public string SDCardRoot
        {
            get { return this.StorageInfos.SDCardRoot; }
        }

        /// <summary>
        /// Joins the SD card root with the Transfer section's DataFolder setting, falling back to
        /// "itransfer" when the setting is absent.
        /// </summary>
        public string SDCardRootTransfer
        {
            get 
            {
                return Path.Combine(this.StorageInfos.SDCardRoot,
                    BaseConfig.Instance.GetSection("Transfer")

                    .ReadValue("DataFolder", "itransfer"));
            }
        }

        /// <summary>
        /// Created on first access; IsStorageExists and SDCardRoot both go through this property,
        /// so reading them creates the storage info object.
        /// </summary>
        public StorageSpaceInfos StorageInfos
        {
            get
            {
                if (this.storageInfos == null)
                    this.storageInfos = new StorageSpaceInfos(this);
                return this.storageInfos;
            }
        }

        /// <summary>
        /// Already built in the constructor; the null check only matters if the field were ever
        /// cleared.
        /// </summary>
        public Statistics Statistics
        {
            get
            {
                if (this.statistics == null)
                    statistics = new Statistics(this);
                return statistics;
 
            }
        }

        IDataStatistics IMobileDevice.Statistics
        {
            get { return this.Statistics; }
        }

        public IDeviceSettings Settings
        {
            get
            {
                if (settingsMgr == null)
                    settingsMgr = new DeviceSettingManager(this);
                return settingsMgr;
            }
        }

        /// <summary>
        /// Created on first access. Like every lazy getter in this class, creation is
        /// unsynchronized, so concurrent first calls could each build an instance.
        /// </summary>
        public FileManager2 FileManager
        {
            get
            {
                if (this.fileMgr == null)
                    this.fileMgr = new FileManager2(this);
                return fileMgr;
            }
        }

        IFileManager IMobileDevice.FileManager
        {
            get { return this.FileManager; }
        }

        public IAppManager AppManager
        {
            get
            {
                if (this.appMgr == null)
                    this.appMgr = new AppManager(this);
                return appMgr;
            }
        }

        public ContactManager ContactManager
        {
            get
            {
                if (this.contactMgr == null)
                    this.contactMgr = new ContactManager(this);
                return this.contactMgr;
            }
        }

        IContactManager IMobileDevice.ContactManager
        {
            get { return this.ContactManager; }
        }

        public ISmsManager SmsManager
        {
            get
            {
                if (this.smsMgr == null)
                    this.smsMgr = new SMSManager(this);
                return this.smsMgr;
            }
        }

        public IPhotoManager PhotoManager
        {
            get
            {
                if (this.photoMgr == null)
                    this.photoMgr = new PhotoManager(this);
                return this.photoMgr;
            }
        }

        IMusicManager IMobileDevice.MusicManager
        {
            get { return this.MusicManager; }
        }
        public MusicManager MusicManager
        {
            get
            {
                if (this.musicMgr == null)
                    this.musicMgr = new MusicManager(this);
                return this.musicMgr;
            }
        }

        public IVideoManager VideoManager
        {
            get
            {
                if (this.movieMgr == null)
                    this.movieMgr = new VideoManager(this);
                return this.movieMgr;
            }
        }
        public IMediaLibManager MediaManager
        {
            get
            {
                if (this.mediaManager == null)
                    this.mediaManager = new MediaManager(this);
                return this.mediaManager;
            }
        }

        ICalendarManager IMobileDevice.CalendarManager
        {
            get { return this.CalendarManager; }
        }
        public CalendarManager CalendarManager
        {
            get
            {
                if (this.calendarMgr == null)
                    this.calendarMgr = new CalendarManager(this);
                return this.calendarMgr;
            }
        }

        public ICallManager CallManager
        {
            get
            {
                if (this.callLogMgr == null)
                    this.callLogMgr = new CallManager(this);
                return this.callLogMgr;
            }
        }


        public IRingtoneManager RingtoneManager
        {
            get
            {
                if(this.ringtoneManager==null)
                    this.ringtoneManager=new RingtoneManager(this);
                return this.ringtoneManager;
            }
        }

        public IBrowserMarkManager BrowserMarkManager
        {
            get 
            {
                if (this.bookmarkManager == null)
                {
                    this.bookmarkManager = new BookmarkManager(this);
                }
                return this.bookmarkManager;
            }
        }

        /// <summary>
        /// Browser history is not supported for this device; reading the property always throws
        /// NotSupportedException.
        /// </summary>
        public IBrowserHistoryManager BrowserHistoryManager
        {
            get { throw new NotSupportedException(); }
        }

        public INotesManager NotesManager
        {
            get 
            {
                if (this.notesManager == null)
                {
                    this.notesManager = new NotesManager(this);
                }
                return this.notesManager; 
            }
        }

        public IRecordingManager RecordingManager
        {
            get
            {
                if (this.recordingManager == null)
                {
                    this.recordingManager = new RecordingManager(this);
                }
                return this.recordingManager; 
            }
        }

        public IVoicemailManager VoicemailManager
        {
            get
            {
                if (this.voicemailManager == null)
                {
                    this.voicemailManager = new VoicemailManager(this);
                }
                return this.voicemailManager;                
            }
        }

        public IReminderManager ReminderManager
        {
            get 
            {
                if (this.reminderManager == null)
                {
                    this.reminderManager = new ReminderManager(this);
                }
                return this.reminderManager; 
            }
        }

        public IAppDocumentManager AppDocumentManager
        {
            get 
            {
                if (this.appDocumentManager == null)
                {
                    this.appDocumentManager = new AppDocumentManager(this);
                }
                return this.appDocumentManager;
            }
        }   

        /// <summary>
        /// Lazily created; IsRestoreMode reads the backing field, so keep-alive mode counts only
        /// after this getter has run.
        /// </summary>
        public IMobileKeepAliveManager KeepAliveManager
        {
            get
            {
                if (this.keepAliveManager == null)
                    this.keepAliveManager = new KeepAliveManager(this);
                return this.keepAliveManager;
            }
        }

        /// <summary>
        /// Lazily created; OnRestoreModeHeart goes through this property, so a heartbeat while
        /// offline in restore mode can create the manager.
        /// </summary>
        public RestoreManager RestoreManager
        {
            get
            {
                if (this.restoreManager == null)
                    this.restoreManager = new RestoreManager(this);
                return this.restoreManager;
            }
        }

        IMobileRestoreManager IMobileRestoreMode.RestoreManager
        {
            get { return this.RestoreManager; }
        }

        /// <summary>
        /// WhatsApp data is not supported for this device; reading the property always throws
        /// NotSupportedException.
        /// </summary>
        public IWhatsappManager WhatsappManager
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// WeChat data is not supported for this device; reading the property always throws
        /// NotSupportedException.
        /// </summary>
        public IWeChatManager WeChatManager
        {
            get { throw new NotSupportedException(); }
        }

        /// <summary>
        /// Created on first access; once it exists, Reset marks it dirty, but ResetAll does not
        /// reset it.
        /// </summary>
        public IAlarmClockManager AlarmManager
        {
            get
            {
                if (this.alarmclockMgr == null)
                {
                    this.alarmclockMgr = new AlarmClockManager(this);
                }
                return this.alarmclockMgr;
            }
        }

        /// <summary>
        /// Created on first access; once it exists, Reset marks it dirty, but ResetAll does not
        /// reset it.
        /// </summary>
        public IAppListManager AppListManager
        {
            get
            {
                if (this.appListManager == null)
                {
                    this.appListManager = new AppListManager(this);
                }
                return this.appListManager;
            }
        }
        #endregion

    }
}
