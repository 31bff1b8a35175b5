/*
 * Represents one iOS device, matched by the string given to the constructor, and follows its
 * attach and detach through DeviceListener events. Lockdown calls build a LockdownClient from the
 * current AMDeviceId when they first need one, connect, and only then forward the request. Task
 * schedulers, per-resource lock objects, the AFC file service, the air traffic service and a pool
 * of AFC services are also created on first use. They are stopped or dropped together on detach or
 * Dispose. Attach raises the Arrived event, and so does a detach from an attached state, so
 * subscribers re-read IsArrived each time.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using ZALRELIN.Serialization;
using ZALRELIN.Common;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class AMDevice : IDisposable
    {
        /// <summary>
        /// Holds the identifier with trailing NUL characters removed; attach and detach events are
        /// matched against it ignoring case.
        /// </summary>
        string psn;
        /// <summary>
        /// Null whenever the device is not attached; IsArrived, NewSession and every lockdown call
        /// test it before doing anything.
        /// </summary>
        AMDeviceId id;
        /// <summary>
        /// Pointer of a GCHandle to this object, allocated only by the Handle getter and freed in
        /// Dispose(true).
        /// </summary>
        IntPtr handle;
        /// <summary>
        /// Built on demand by Connect or AutoConnect from id. CloseLockdown sets it to null so the
        /// next call builds a client for whatever id is current then.
        /// </summary>
        LockdownClient lockdown;
        bool isDisposing = false;
        AMDeviceInfo info;
        DeviceArriveEventHandler arrived;
        AFCFileService fileService;
        AirTrafficService airTrafficService;
        /// <summary>
        /// Created on demand by GetScheduler under syncObject; holds one scheduler per key.
        /// </summary>
        Dictionary<AMDeviceSchedulerKey, IAsyncTaskScheduler> schedulers;
        /// <summary>
        /// One monitor object per resource key, created on demand and guarded by resSyncObject.
        /// </summary>
        Dictionary<AMDeviceResKey, object> resLocks;
        /// <summary>
        /// Built on the first read of InternalAFCServicePool and set back to null by
        /// StopAllService, so the next read builds a new pool.
        /// </summary>
        List<AFCFileService> afcFileServicePool;

        bool isHaveBackupAll = false;


        bool isBackuping = false;


        bool bQuickBackup;
        /// <summary>
        /// Guards the scheduler table and the lazy creation of Info.
        /// </summary>
        object syncObject = new object();
        /// <summary>
        /// Guards the resource lock table; the monitors themselves are entered outside it.
        /// </summary>
        object resSyncObject = new object();
        /// <summary>
        /// fileSyncObject and atcSyncObject serialize the replacement of the file service and the
        /// air traffic service.
        /// </summary>
        object fileSyncObject = new object();
        object atcSyncObject = new object();
        

        /// <summary>
        /// id is whatever FindDevice returns for the trimmed string, so a device that is already
        /// attached is usable at once; later changes arrive through the two handlers.
        /// </summary>
        public AMDevice(string psn)
        {
            this.psn = psn.TrimEnd('\x00');
            DeviceListener.Start();
            this.id = DeviceListener.Devices.FindDevice(this.psn);
            DeviceListener.Attached += new AMDeviceListChangeEventHandler(OnAttached);
            DeviceListener.Detached += new AMDeviceListChangeEventHandler(OnDeteached);
            bQuickBackup = false;
           
        }

        /// <summary>
        /// Dispose(false) does nothing, because all cleanup sits in the disposing branch.
        /// </summary>
        ~AMDevice()
        {
            this.Dispose(false);
        }

        public void Dispose()
        {
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Removing handlers built from new delegate instances works because delegates compare
        /// equal by target and method. isDisposing is set before services stop so the FileService
        /// and AirTrafficService getters stop starting new ones.
        /// </summary>
        protected void Dispose(bool disposing)
        {
            if (disposing)
            {
                DeviceListener.Attached -= new AMDeviceListChangeEventHandler(OnAttached);
                DeviceListener.Detached -= new AMDeviceListChangeEventHandler(OnDeteached);
                this.isDisposing = true;
                this.CloseLockdown();
                this.StopAllService();
                this.id = null;
                if (this.handle != IntPtr.Zero)
                {
                    GCHandle.FromIntPtr(this.handle).Free();
                    this.handle = IntPtr.Zero;
                }
            }
        }

        /// <summary>
        /// Schedulers are cleared from a snapshot array instead of by enumerating the dictionary.
        /// Each service field is read into a local first, so a concurrent replacement cannot turn
        /// it null between the check and the Stop call. The two service fields keep their stopped
        /// objects, and their getters restart only when Started is false.
        /// </summary>
        private void StopAllService()
        {
            if (this.schedulers != null)
            {
                IAsyncTaskScheduler[] destination = new IAsyncTaskScheduler[this.schedulers.Values.Count];
                this.schedulers.Values.CopyTo(destination, 0);
                foreach (IAsyncTaskScheduler scheduler in destination)
                {
                    scheduler.Clear();
                }
            }

            AirTrafficService ats = this.airTrafficService;
            if (ats != null)
            {
                ats.Stop();
            }


            AFCFileService afc = this.fileService;
            if (afc != null)
            {
                afc.Stop();
            }

            if (this.afcFileServicePool != null)
            {
                foreach (AFCFileService svr in this.afcFileServicePool)
                {
                    svr.Stop();
                }

                this.afcFileServicePool = null;
            }
        }

        /// <summary>
        /// The field is cleared before Dispose so any caller arriving meanwhile builds a new client
        /// instead of using the one being disposed.
        /// </summary>
        private void CloseLockdown()
        {
            LockdownClient client = this.lockdown;
            if (client != null)
            {
                this.lockdown = null;
                client.Dispose();
            }
        }

        /// <summary>
        /// Returns Undefined when no device is attached. Sessions, services and value reads and
        /// writes use this path; pairing calls use Connect.
        /// </summary>
        private LockdownErrorCode AutoConnect()
        {
            LockdownErrorCode success = LockdownErrorCode.Undefined;
            if ((this.lockdown == null) && (this.id != null))
            {
                this.lockdown = new LockdownClient(this.id);
            }
            if (this.lockdown != null)
            {
                success = this.lockdown.AutoConnect();

            }
            return success;
        }

        /// <summary>
        /// Like AutoConnect but calls the client's Connect; Undefined is returned when id is null.
        /// </summary>
        public LockdownErrorCode Connect()
        {
            LockdownErrorCode success = LockdownErrorCode.Undefined;
            if ((this.lockdown == null) && (this.id != null))
            {
                this.lockdown = new LockdownClient(this.id);
            }
            if (this.id != null)
            {
                success = this.lockdown.Connect();
            
            }
            return success;
        }

        /// <summary>
        /// Closes the connection but keeps the client object; only CloseLockdown drops it.
        /// </summary>
        public LockdownErrorCode DisConnect()
        {
            LockdownErrorCode success = LockdownErrorCode.Undefined;
            if (this.lockdown != null)
            {
                success = this.lockdown.Close();
            }
            return success;
        }

        public bool HavePairedRecord()
        {
            return ((this.id != null) && this.id.HavePairedRecord);
        }

        /// <summary>
        /// Each pairing operation runs Connect first and forwards only on Success; any other code,
        /// including Undefined when detached, is returned unchanged.
        /// </summary>
        public LockdownErrorCode ValidatePair()
        {
            LockdownErrorCode error = this.Connect();
            if ((error == LockdownErrorCode.Success) && (this.lockdown != null))
            {
                error = this.lockdown.ValidatePair();
            }
            return error;
        }

        public LockdownErrorCode CheckPair()
        {
            LockdownErrorCode error = this.Connect();
            if ((error == LockdownErrorCode.Success) && (this.lockdown != null))
            {
                error = this.lockdown.CheckPair();
            }
            return error;
        }

        public LockdownErrorCode Pair()
        {
            LockdownErrorCode error = this.Connect();
            if ((error == LockdownErrorCode.Success) && (this.lockdown != null))
            {
                error = this.lockdown.Pair();
            }
            return error;
        }

        public LockdownErrorCode Unpair()
        {
            LockdownErrorCode error = this.Connect();
            if ((error == LockdownErrorCode.Success) && (this.lockdown != null))
            {
                error = this.lockdown.Unpair();
            }
            return error;
        }

        public void InvalidEscrowBag()
        {
            if (this.id != null)
            {
                this.id.InvalidEscrowBag();
            }
        }

        public void InvalidHostID()
        {
            if (this.id != null)
            {
                this.id.InvalidHostID();
            }
        }

        /// <summary>
        /// Passes the HostID of the current id, so the session belongs to whatever device record is
        /// attached now.
        /// </summary>
        public LockdownErrorCode StartSession()
        {
            LockdownErrorCode error = this.AutoConnect();
            if ((error == LockdownErrorCode.Success) && (this.lockdown != null))
            {
                error = this.lockdown.StartSession(this.id.HostID);
            }
            return error;
        }

        public LockdownErrorCode StopSession()
        {
            LockdownErrorCode error = this.AutoConnect();
            if ((error == LockdownErrorCode.Success) && (this.lockdown != null))
            {
                error = this.lockdown.StopSession();
            }
            return error;
        }

        /// <summary>
        /// socket is set to null on every failure path so the out parameter is always assigned.
        /// </summary>
        public LockdownErrorCode StartService(string serviceName, out AppleSocket socket)
        {
            LockdownErrorCode error = this.AutoConnect();
            if ((error == LockdownErrorCode.Success) && (this.lockdown != null))
            {
                error = this.lockdown.StartService(serviceName, out socket);
            }
            else
            {
                socket = null;
            }
            return error;
        }

        public LockdownErrorCode GetValue(string domain, string key, out object value)
        {
            // Cleared first so callers see null when the connection fails.
            value = null;
            LockdownErrorCode error = this.AutoConnect();
            if ((error == LockdownErrorCode.Success) && (this.lockdown != null))
            {
                error = this.lockdown.GetValue(domain, key, out value);
            }
            return error;
        }

        public LockdownErrorCode SetValue(string domain, string key, object value)
        {
            LockdownErrorCode error = this.AutoConnect();
            if ((error == LockdownErrorCode.Success) && (this.lockdown != null))
            {
                error = this.lockdown.SetValue(domain, key, value);
            }
            return error;
        }

        public LockdownErrorCode RemoveValue(string domain, string key)
        {
            LockdownErrorCode error = this.AutoConnect();
            if ((error == LockdownErrorCode.Success) && (this.lockdown != null))
            {
                error = this.lockdown.RemoveValue(domain, key);
            }
            return error;
        }

        public NSPropertyList GetValuesWithSession(string domain)
        {
            // NewSession is null when no device is attached. The using statement allows that, and
            // null is returned then.
            using (Session session = this.NewSession)
            {
                if (session != null)
                {
                    return session.GetValues(domain);
                }
            }
            return null;
        }

        /// <summary>
        /// Because of the using block, the session is disposed even when the value is returned from
        /// inside it.
        /// </summary>
        public NSDictionary GetDictValueWithSession(string domain)
        {
            using (Session session = this.NewSession)
            {
                if (session != null)
                {
                    return session.GetDictValue(domain);
                }
            }
            return null;
        }

        public object GetValueWithSession(string domain, string key)
        {
            using (Session session = this.NewSession)
            {
                if (session != null)
                {
                    return session.GetValue(domain, key);
                }
            }
            return null;
        }

        public LockdownErrorCode SetValueWithSession(string domain, string key, object value)
        {
            using (Session session = this.NewSession)
            {
                if (session != null)
                {
                    return session.SetValue(domain, key, value);
                }
            }
            // NotConnected here marks a missing device, unlike the Undefined that the non-session
            // calls return.
            return LockdownErrorCode.NotConnected;
        }

        public LockdownErrorCode RemoveValueWithSession(string domain, string key)
        {
            using (Session session = this.NewSession)
            {
                if (session != null)
                {
                    return session.RemoveValue(domain, key);
                }
            }
            return LockdownErrorCode.NotConnected;
        }

        /// <summary>
        /// The listener raises this for every device, so only events whose PSN equals this one,
        /// ignoring case, are acted on.
        /// </summary>
        private void OnAttached(AMDeviceListChangeEventArgs e)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(e.Id.PSN, this.PSN))
            {
                this.SetArrived(e.Id);
            }
        }

        private void OnDeteached(AMDeviceListChangeEventArgs e)
        {
            if (StringComparer.OrdinalIgnoreCase.Equals(e.Id.PSN, this.PSN))
            {
               this.SetUnArrived();
            }
        }

        /// <summary>
        /// The old client was built for the previous id, so it is closed before id changes.
        /// Resetting isDisposing lets the service getters create services again.
        /// </summary>
        internal void SetArrived(AMDeviceId newId)
        {
            this.CloseLockdown();
            this.id = newId;
            this.isDisposing = false;
            this.OnArrived(new DeviceArriveEventArgs(this));
        }

        /// <summary>
        /// lastIsArrived is captured before id is cleared so Arrived fires only when the device
        /// really goes from attached to detached. PairRecord is cleared on the old id object before
        /// it is dropped.
        /// </summary>
        public void SetUnArrived()
        {
            bool lastIsArrived = this.IsArrived;
            this.CloseLockdown();
            AMDeviceId id = this.id;
            if (id != null)
            {
                id.PairRecord = null;
                this.id = null;
            }
            this.StopAllService();
            if (lastIsArrived)
            {
                this.OnArrived(new DeviceArriveEventArgs(this));
            }
        }

        private void OnArrived(DeviceArriveEventArgs e)
        {
            // Copied to a local so a handler removed on another thread between the check and the
            // call does not leave a null delegate to invoke.
            DeviceArriveEventHandler handler = this.arrived;
            if (handler != null)
            {
                handler(this, e);
            }
        }

        public bool AddTask(AMDeviceSchedulerKey key, ISchedulableAsyncTask task)
        {
            // A count of 1 selects a single-task scheduler when the key is new.
            return AddTask(key, 1, task);        
        }

        public bool AddTask(AMDeviceSchedulerKey key,int maxParallelTaskCount, ISchedulableAsyncTask task)
        {
            IAsyncTaskScheduler scheduler = GetScheduler(key, maxParallelTaskCount);
            return scheduler.Add(task);        
        }

        /// <summary>
        /// Example: a first call with key K and count 3 creates AsyncTaskParallelScheduler(3); a
        /// later call with K and 1 keeps that scheduler and sets its MaxParallelTaskCount to 1. If
        /// the first call used 1, a SingleAsyncTaskScheduler is stored, and later counts change it
        /// only if it also implements IParallelAsyncTaskScheduler.
        /// </summary>
        public IAsyncTaskScheduler GetScheduler(AMDeviceSchedulerKey key, int maxParallelTaskCount)
        {
            lock (this.syncObject)
            {
                if (this.schedulers == null)
                {
                    this.schedulers = new Dictionary<AMDeviceSchedulerKey, IAsyncTaskScheduler>();
                }
                IAsyncTaskScheduler scheduler = null;
                if (this.schedulers.TryGetValue(key, out scheduler))
                {
                    IParallelAsyncTaskScheduler ptask = scheduler as IParallelAsyncTaskScheduler;
                    if (ptask != null)
                    {
                        ptask.MaxParallelTaskCount = maxParallelTaskCount;
                    }
                }
                else
                {
                    if (maxParallelTaskCount == 1)
                    {
                        scheduler = new SingleAsyncTaskScheduler();
                    }
                    else
                    {
                        scheduler = new AsyncTaskParallelScheduler(maxParallelTaskCount);
                    }
                    this.schedulers.Add(key, scheduler);
                }
                return scheduler;
            }
        }

        /// <summary>
        /// The same key always yields the same object. BeginLockRes and EndLockRes call this while
        /// already holding resSyncObject, which works because Monitor locks are reentrant on one
        /// thread.
        /// </summary>
        public object GetResLock(AMDeviceResKey key)
        {
            lock (this.resSyncObject)
            {
                if (this.resLocks == null)
                {
                    this.resLocks = new Dictionary<AMDeviceResKey, object>();
                }
                object resLock = null;
                if (!this.resLocks.TryGetValue(key, out resLock))
                {
                    resLock = new object();
                    this.resLocks.Add(key, resLock);
                }
                return resLock;
            }
        }

        public void BeginLockRes(AMDeviceResKey keys)
        {
            List<object> resLockList = new List<object>();
            lock (this.resSyncObject)
            {
              // The keys are tested as flags, and the lock of every matching value is entered in
              // enum order.
              foreach  (AMDeviceResKey key in Enum.GetValues(typeof(AMDeviceResKey)))
              {
                    // Example: with keys A|B, (A|B)&A equals A, so A is taken. A member whose
                    // value is zero matches every mask, because keys & 0 is always 0.
                    if ((keys & key) == key)
                    {
                        resLockList.Add(GetResLock(key));
                    }
              }
            }
            // The monitors are entered after resSyncObject is released, so waiting for a busy
            // resource does not block other lock lookups. EndLockRes must be given the same keys
            // on the same thread, because Monitor.Exit throws if this thread does not own the
            // lock.
            foreach (object resLock in resLockList)
            {
                // Lock objects are entered in enum order, so callers that always go through this
                // method take shared resources in the same order.
                Monitor.Enter(resLock);
            }
        }

        public bool Reboot(DeviceShutdownKind kind)
        {
            try
            {
                // Both branches below overwrite rebooted. The device counts as rebooted only if the
                // reply Status is "Success".
                bool rebooted = (this.AutoConnect() == LockdownErrorCode.Success);
                if ((this.lockdown != null) && this.lockdown.IsRestoreService)
                {
                    rebooted = this.lockdown.RestoreReboot() == LockdownErrorCode.Success;
                }
                else
                {
                    // The diagnostics service name depends on the major iOS version: below 5 the
                    // older name is used.
                    string name = "com.apple.mobile.diagnostics_relay";
                    if (this.Info.ProductVersion.Major < 5)
                    {
                        name = "com.apple.iosdiagnostics.relay";
                    }
                    using (Service service = new Service(this, name))
                    {
                        rebooted = false;
                        if (service.Start())
                        {
                            NSDictionary request = new NSDictionary();
                            if (kind == DeviceShutdownKind.Reboot)
                            {
                                request.Add("Request", "Restart");
                            }
                            else
                            {
                                request.Add("Request", "Shutdown");
                            }
                            // The request is sent as an XML property list. A failed send leaves
                            // rebooted false and skips the reply.
                            rebooted = service.SendPacket(request, NSPropertyListFormat.Xml);
                            NSDictionary reply;
                            if (rebooted && service.ReceivePacket(out reply))
                            {
                                rebooted = (reply != null) && (reply.TryGetString("Status") == "Success");
                            }
                        }
                    }
                }
                return rebooted;
            }
            catch (System.Exception exp)
            {
                // Any exception is logged and reported as a failed reboot.
                Loger.WriteLine("Reboot failed: ",exp);
                return false;
            }
           
        }
        public  string GetBackupFilePath(string domain,string relativePath)
        {
            // The file id comes from BackupService for the domain and path, then goes through the
            // version-dependent layout below.
            string fileId = BackupService.GetBackupFileId(domain, relativePath);
            return GetBackupFilePath(fileId);
        }



        public string GetBackupFilePath(string fileId)
        {
            string filePath = null;
            // Example: on major version 10 or later, a 24-character id "ab0123456789012345678901"
            // becomes Combine("ab", id), a subfolder named by its first two characters. Ids of 20
            // characters or fewer, null or empty ids, and all ids on older versions are returned
            // as given. Reading Info creates AMDeviceInfo on first use.
            if (this.Info.ProductVersion.Major >= 10 && !string.IsNullOrEmpty(fileId) && fileId.Length > 20)
            {
                filePath = PathUtils.Combine(fileId.Substring(0, 2), fileId);
            }
            else
            {
                filePath = fileId;
            }

            return filePath;
        }

        public string GetFullBackupFilePath(string backupPath, string fileId)
        {
            // Joins the backup root with the relative path from GetBackupFilePath.
            return System.IO.Path.Combine(backupPath, GetBackupFilePath(fileId));
        }

        public string GetFullBackupFilePath(string backupPath, string domain,string relativePath)
        {
            return System.IO.Path.Combine(backupPath,GetBackupFilePath(domain,relativePath));
        }

        /// <summary>
        /// Must be given the same keys as the matching BeginLockRes, so it collects the same lock
        /// objects.
        /// </summary>
        public void EndLockRes(AMDeviceResKey keys)
        {
            List<object> resLockList = new List<object>();
            lock (this.resSyncObject)
            {
                foreach (AMDeviceResKey key in Enum.GetValues(typeof(AMDeviceResKey)))
                {
                    if ((keys & key) == key)
                    {
                        resLockList.Add(GetResLock(key));
                    }
                }
            }
            // Monitors are exited in the reverse order of entry.
            for (int i = resLockList.Count - 1; i >= 0; i--)
            {
                Monitor.Exit(resLockList[i]);
            }
        }

        /// <summary>
        /// A stored flag only; nothing else in this class reads it.
        /// </summary>
        public bool QuickBackup
        {
            get
            {
                return this.bQuickBackup;
            }
            set
            {
                this.bQuickBackup = value;
            }
        }

        public string PSN
        {
            get
            {
                return this.psn;
            }
            internal set
            {
                this.psn = value;
            }
        }

        public string UDID
        {
            get
            {
                // Goes through Info, so the first read creates the AMDeviceInfo object.
                return Info.UDID;
            }
        }

        public AMDeviceId Id
        {
            get
            {
                return this.id;
            }
        }


        /// <summary>
        /// Plain flags set and read by callers; this class never changes them itself.
        /// </summary>
        public bool IsBackuping
        {
            get
            {
                return this.isBackuping;
            }

            set
            {
                this.isBackuping = value;
            }
        }

        public bool IsHaveBackup
        {
            get
            {
                return this.isHaveBackupAll;
            }
            set
            {
                this.isHaveBackupAll = value;
            }
        }




        [Obsolete]
        public IntPtr Handle
        {
            get
            {
                if (this.handle == IntPtr.Zero)
                {
                    // A Normal GCHandle keeps this object reachable, so it cannot be finalized
                    // until Dispose(true) frees the handle.
                    this.handle = (IntPtr)GCHandle.Alloc(this, GCHandleType.Normal);
                }
                return this.handle;
            }
        }

        public Session NewSession
        {
            get
            {
                // Each read returns a new Session from the current id, and callers own and must
                // dispose it; null means no device is attached.
                if (this.id != null)
                {
                    return this.id.NewSession;
                }
                return null;
            }
        }

        internal Session NewSessionNoException
        {
            get
            {
                if (this.id != null)
                {
                    // Unlike NewSession, builds the Session directly and starts it with
                    // StartInternal(true) before returning.
                    Session se = new Session(this.id);
                    se.StartInternal(true);
                    return se;
                }
                return null;
            }
        }

        public AMDeviceInfo Info
        {
            get
            {
                // Created once under syncObject and kept across detach and reattach; the field is
                // never reset.
                lock (this.syncObject)
                {
                    if (this.info == null)
                    {
                        this.info = new AMDeviceInfo(this);
                    }
                    return this.info;
                }
            }
        }

        public bool IsArrived
        {
            get
            {
                return (this.id != null);
            }
        }

        public bool IsDisposing
        {
            get
            {
                return this.isDisposing;
            }
        }

        public AFCFileService FileService
        {
            get
            {
                // Fast path: a started service is returned without taking the lock.
                AFCFileService fileService = this.fileService;
                if ((fileService != null) && fileService.Started)
                {
                    return fileService;
                }
                // Only an attached, not-disposing device gets a new service; otherwise the stored
                // service, possibly stopped or null, is returned.
                if (this.IsArrived && !this.isDisposing)
                {
                    lock (this.fileSyncObject)
                    {
                        // The stale service is disposed before its replacement starts.
                        if (fileService != null)
                        {
                            fileService.Dispose();
                        }
                        fileService = new AFCFileService(this);
                        fileService.Start();
                        this.fileService = fileService;
                    }
                }
                return fileService;
            }
        }

        internal List<AFCFileService> InternalAFCServicePool
        {
            get
            {
                if (this.afcFileServicePool == null)
                {
                    this.afcFileServicePool = new List<AFCFileService>();
                    // Example: on a machine with 8 logical processors the pool holds 10 services.
                    // They are created here but not started.
                    int poolSize = Environment.ProcessorCount + 2;
                    for (int k = 0; k < poolSize; k++)
                    {
                        AFCFileService svr = new AFCFileService(this);
                        afcFileServicePool.Add(svr);
                    }
                }
                return this.afcFileServicePool;
            }
        }

        public AirTrafficService AirTrafficService
        {
            get
            {
                // Same pattern as FileService: a started instance is returned directly, and
                // otherwise a new one is started under atcSyncObject when the device is attached
                // and not disposing.
                AirTrafficService airTrafficService = this.airTrafficService;
                if (airTrafficService != null && airTrafficService.Started)
                {
                    return airTrafficService;
                }
                if (this.IsArrived && !this.isDisposing)
                {
                    lock (this.atcSyncObject)
                    {
                        airTrafficService = new AirTrafficService(this);
                        airTrafficService.Start();
                        this.airTrafficService = airTrafficService;
                    }
                }
                return airTrafficService;
            }
        }
        

        /// <summary>
        /// A new subscriber is called at once if the device is already attached, so it sees the
        /// current state without waiting for the next attach. Only that subscriber is called, not
        /// the others.
        /// </summary>
        public event DeviceArriveEventHandler Arrived
        {
            add
            {
                this.arrived += value;
                if (this.IsArrived)
                {
                    value(this, new DeviceArriveEventArgs(this));
                }
            }
            remove
            {
                this.arrived -= value;
            }
        }
    }


}
