/*
 * Android file management built on FileManager: drive listing, directory listing, a transaction
 * that holds save tasks until commit, and reading and writing XML property lists through the
 * inherited Exists and Open. DriveList fills itself from the device's storage information and
 * makes an AndroidDriveInfo for each mounted storage. Its Find maps any path to the drive whose
 * root holds it. Save tasks from files and folders arrive through AddTaskDelayCommit and run when
 * Commit is called.
 */
using System;
using System.Collections.Generic;
using System.IO;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// Android平台的文件管理类
    /// </summary>
    class FileManager2 : FileManager, IFileManager2
    {
        #region -- 字段 --

        /// <summary>
        /// Created empty in the constructor and filled only by Load, so Find returns null before
        /// the first load completes.
        /// </summary>
        private DriveList drives;
        /// <summary>
        /// Holds the tasks queued by AddTaskDelayCommit until Commit. It is shared by every file
        /// item that has this manager as owner.
        /// </summary>
        private Transaction transaction;

        #endregion

        #region -- 构造函数 --

        public FileManager2(AndroidDevice device)
            : base(device)
        {
            this.drives = new DriveList(this);
            this.transaction = new Transaction();
        }

        #endregion

        #region -- IFileManager2接口 --

        /// <summary>
        /// 路径处理相关功能
        /// </summary>
        public IFileSystemPathUtils PathUtils
        {
            get { return UnixPathUtilsBase.Instance; }
        }

        /// <summary>
        /// 驱动器相关功能
        /// </summary>
        public IDeviceDriveList Drives
        {
            get { return drives; }
        }

        /// <summary>
        /// 枚举文件系统内容
        /// </summary>
        public IDeviceFileInfoList GetContents(string path, string searchPattern)
        {
            // A fresh directory object with no parent is made on each call, so nothing is cached
            // between listings.
            AndroidDirectoryInfo dirInfo = new AndroidDirectoryInfo(this, null, path);
            IDeviceFileInfoList list = dirInfo.GetContents(searchPattern);
            return list;
        }

        #region -- 事务管理 --

        /// <summary>
        /// 开始文件事务操作
        /// </summary>
        /// <remarks>文件事务操作其实只是解决了在事务过程中打开了多个传输通道，事务结束后一次关闭的问题</remarks>
        public bool BeginTransaction()
        {
            // Always returns true, whatever the transaction's state.
            this.transaction.Begin();
            return true;
        }

        /// <summary>
        /// 回滚文件事务
        /// </summary>
        /// <remarks>文件事务操作其实只是解决了在事务过程中打开了多个传输通道，事务结束后一次关闭的问题</remarks>
        public void Rollback()
        {
            transaction.Rollback();
        }

        /// <summary>
        /// 添加一个事务任务，等提交时再执行
        /// </summary>
        /// <param name="task">要添加的任务</param>
        public void AddTaskDelayCommit(AsyncTask task)
        {
            // The task is handed to the transaction without being started here. Commit is what
            // runs the held tasks.
            this.transaction.AddTaskDelayCommit(task);
        }

        /// <summary>
        /// 提交文件事务操作
        /// </summary>
        /// <remarks>文件事务操作其实只是解决了在事务过程中打开了多个传输通道，事务结束后一次关闭的问题</remarks>
        public IAsyncTask Commit(int batchCount, SyncCompletedHandler completed, object userState)
        {
            // The batch count, completion handler and user state go straight to the transaction,
            // which returns the task tracking the commit.
            return this.transaction.Commit(batchCount, completed, userState);
        }

        /// <summary>
        /// 获取文件事务处理状态
        /// </summary>
        /// <remarks>文件事务操作其实只是解决了在事务过程中打开了多个传输通道，事务结束后一次关闭的问题</remarks>
        public bool InTransaction
        {
            get { return this.transaction.InTransaction; }
        }

        /// <summary>
        /// 批量保存越多，保存速度越快
        /// </summary>
        /// <remarks>Pocket PC平台下，0表示24576；iOS平台下，表示16项；Android平台下-1能极大提高速度</remarks>
        public int BatchCount
        {
            // Always -1 on this platform. The inherited remark treats it as the fastest batch
            // setting.
            get { return -1; }
        }

        #endregion

        #region -- 读写plist文件 --

        /// <summary>
        /// 从文件中加载plist格式的对象（注意：支持的plist类型有限）
        /// </summary>
        /// <typeparam name="T">要加载的对象的类型</typeparam>
        /// <param name="fileName">要加载的文件名</param>
        /// <returns>加载的你对象，失败返回null</returns>
        public T LoadPList<T>(string fileName)
        {
            // A missing file or an unloadable plist gives null, which becomes default(T). For a
            // value type the result is therefore its zero value, not null.
            object res = LoadPList(fileName, typeof(T));
            return (T)(res != null ? res : default(T));
        }

        /// <summary>
        /// 从文件中加载plist格式的对象（注意：支持的plist类型有限）
        /// </summary>
        /// <typeparam name="T">要加载的对象的类型</typeparam>
        /// <param name="fileName">要加载的文件名</param>
        /// <param name="content">对象</param>
        /// <returns>加载是否成功</returns>
        public bool LoadPList<T>(string fileName, out T content)
        {
            // Returns false, with content set to default(T), when nothing was loaded.
            object res = LoadPList(fileName, typeof(T));
            if (res != null)
            {
                content = (T)res;
                return true;
            }
            content = default(T);
            return false;
        }

        /// <summary>
        /// 从文件中加载plist格式的对象（注意：支持的plist类型有限）
        /// </summary>
        /// <param name="fileName">要加载的文件名</param>
        /// <param name="typeInfo">要加载的对象的类型</param>
        /// <returns>加载的你对象，失败返回null</returns>
        public object LoadPList(string fileName, Type typeInfo)
        {
            ZALRELIN.Serialization.NSDictionary dictionary = null;
            // If the file does not exist, no stream is opened and null is returned.
            if (Exists(fileName))
            {
                using (Stream stream = Open(fileName, FileStreamAccess.Read, FileOptions.RandomAccess))
                {
                    // The file is read as an XML plist, and the stream is closed before
                    // deserialisation starts.
                    dictionary = ZALRELIN.Serialization.NSDictionary.FromStream(stream, ZALRELIN.Serialization.NSPropertyListFormat.Xml);
                }
            }
            if (dictionary != null)
            {
                ZALRELIN.Serialization.PListSerializer serializer = new ZALRELIN.Serialization.PListSerializer();
                return serializer.Deserialize(dictionary, typeInfo);
            }
            return null;
        }

        /// <summary>
        /// 从文件中加载plist格式的对象（注意：支持的plist类型有限）
        /// </summary>
        /// <param name="fileName">要加载的文件名</param>
        /// <param name="content">对象</param>
        /// <param name="typeInfo">content的类型</param>
        public void LoadPList(string fileName, Type typeInfo, object content)
        {
            ZALRELIN.Serialization.NSDictionary dictionary = null;
            if (Exists(fileName))
            {
                using (Stream stream = Open(fileName, FileStreamAccess.Read, FileOptions.RandomAccess))
                {
                    dictionary = ZALRELIN.Serialization.NSDictionary.FromStream(stream, ZALRELIN.Serialization.NSPropertyListFormat.Xml);
                }
            }
            // Fills the given object in place. When nothing could be loaded, the object is left
            // untouched and no failure is reported.
            if (dictionary != null)
            {
                ZALRELIN.Serialization.PListSerializer serializer = new ZALRELIN.Serialization.PListSerializer();
                serializer.Deserialize(dictionary, content, typeInfo);
            }
        }

        /// <summary>
        /// 保存对象到文件（注意：支持的plist类型有限）
        /// </summary>
        /// <param name="fileName">要保存的文件名</param>
        /// <param name="content">要保存的对象</param>
        /// <return>true表示保存成功，否则表示失败</return>
        public bool SavePList(string fileName, object content)
        {
            // The runtime type of content is used, so content must not be null here.
            return SavePList(fileName, content.GetType(), content);
        }

        /// <summary>
        /// 保存对象到文件（注意：支持的plist类型有限）
        /// </summary>
        /// <param name="fileName">要保存的文件名</param>
        /// <param name="contentType">要保存的对象的类型</param>
        /// <param name="content">要保存的对象</param>
        /// <return>true表示保存成功，否则表示失败</return>
        public bool SavePList(string fileName, Type contentType, object content)
        {
            ZALRELIN.Serialization.PListSerializer serializer = new ZALRELIN.Serialization.PListSerializer();
            ZALRELIN.Serialization.NSDictionary dictionary = new ZALRELIN.Serialization.NSDictionary();
            serializer.Serialize(dictionary, contentType, content);
            // The file is opened with CreateNew and written as XML. The method returns true
            // whenever no exception escapes.
            using (Stream stream = Open(fileName, FileStreamAccess.CreateNew, FileOptions.None))
            {
                dictionary.Save(stream, ZALRELIN.Serialization.NSPropertyListFormat.Xml);
            }
            return true;
        }

        #endregion

        #endregion
    }

    /// <summary>
    /// Android平台的驱动器枚举接口
    /// </summary>
    class DriveList : List<IDeviceDriveInfo>, IDeviceDriveList
    {
        private FileManager2 owner;

        /// <summary>
        /// Set to Loaded by each LoadWorker run, while SyncVersion goes up by one, so a changed
        /// version shows that a reload happened.
        /// </summary>
        private SyncState syncState;
        private int syncVersion;

        public DriveList(FileManager2 owner)
        {
            this.owner = owner;
        }

        /// <summary>
        /// 查找指定路径的驱动器
        /// </summary>
        /// <param name="path">驱动器或者驱动器下的任何一个路径</param>
        /// <returns>查找到的驱动器，未找到时返回null</returns>
        public IDeviceDriveInfo Find(string path)
        {
            // With roots /storage and /storage/emulated/0, the path /storage/emulated/0/DCIM lies
            // under both, and the second root is chosen. A path under no root gives null.
            IDeviceDriveInfo found = null;
            foreach (IDeviceDriveInfo drive in this)
            {
                // An exact root match wins; otherwise the drive with the deepest root containing
                // the path is chosen.
                if (owner.PathUtils.PathEqual(path, drive.RootDirectory.FullName))
                    return drive;
                if (IsUnderRoot(path, drive.RootDirectory.FullName)
                    && (found == null || drive.RootDirectory.FullName.Length > found.RootDirectory.FullName.Length))
                    found = drive;
            }
            return found;
        }

        /// <summary>
        /// A slash is appended to the root before an ordinal, case-sensitive prefix test, so
        /// /sdcard2/a is not counted as under /sdcard. Empty or null input gives false.
        /// </summary>
        private static bool IsUnderRoot(string path, string root)
        {
            if (string.IsNullOrEmpty(path) || string.IsNullOrEmpty(root))
                return false;
            string prefix = root.EndsWith("/") ? root : root + "/";
            return path.StartsWith(prefix, StringComparison.Ordinal);
        }

        public IAsyncTask Load(SyncCompletedHandler completed, object userState)
        {
            // The task is started at once and returned so the caller can follow it. LoadWorker
            // does the filling.
            AsyncTask task = AsyncTask.NewTask(string.Empty, LoadWorker, null, completed, userState);
            task.Start();

            return task;
        }

        #region -- IMobileReadSync Members --

        private bool LoadWorker(AsyncTask task, object userState)
        {
            StorageSpaceInfos storages = owner.Device.StorageInfos;
            // Storage information is loaded first through the running task, and only then is the
            // list cleared and rebuilt.
            task.ExecuteTask(storages.Load(SyncLoadKind.Complete));

            this.Clear();

            AndroidDriveInfo info;
            IStorageSpaceInfo storage = storages.Memory;
            // Internal memory, card and external card are checked in that order, and only mounted
            // ones become drives. The list therefore holds zero to three entries in that order.
            if (storage.MountState == StorageMountState.Mounted)
            {
                base.Add(info = new AndroidDriveInfo(this.owner, storage));
            }
            storage = storages.Card;
            if (storage.MountState == StorageMountState.Mounted)
            {
                base.Add(info = new AndroidDriveInfo(this.owner, storage));

            }
            storage = storages.ExternalCard;
            if (storage.MountState == StorageMountState.Mounted)
            {
                base.Add(info = new AndroidDriveInfo(this.owner, storage));
            }

            this.syncState = SyncState.Loaded;
            this.syncVersion++;

            return true;
        }

        public SyncState SyncState
        {
            get { return this.syncState; }
        }

        public int SyncVersion
        {
            get { return this.syncVersion; }
        }

        public MobileSyncSupports SyncSupports
        {
            get { return MobileSyncSupports.AsyncLoad; }
        }

        public MobileSyncMethods SupportSyncMethods
        {
            get { return MobileSyncMethods.Read | MobileSyncMethods.SyncWithTask; }
        }

        #endregion
    }

    /// <summary>
    /// Android平台的驱动器信息
    /// </summary>
    class AndroidDriveInfo : IDeviceDriveInfo
    {
        private FileManager2 owner;

        private string name;
        private long totalSize;
        private long totalFreeSpace;
        private long availableFreeSpace;
        private bool isReady;
        private StoreMedium medium;
        private IDeviceDirectoryInfo rootDirectory;

        public AndroidDriveInfo(FileManager2 owner, IStorageSpaceInfo storage)
        {
            this.owner = owner;
            // Both free-space values are taken from Available, so they are always equal.
            this.totalSize = storage.Total;
            this.totalFreeSpace = storage.Available;
            this.availableFreeSpace = storage.Available;
            // Only mounted storages reach this constructor from LoadWorker, so drives built there
            // are always ready.
            this.isReady = storage.MountState == StorageMountState.Mounted;
            this.rootDirectory = new AndroidDirectoryInfo(owner, null, storage.RootPath);
            this.medium = storage.StoreMedium;
            this.name = storage.Name;
            // A storage with no name gets System for main memory and Card for either store kind.
            // Any other medium keeps its empty or null name.
            if (string.IsNullOrEmpty(this.name))
            {
                switch (storage.StoreMedium)
                {
                    case StoreMedium.MainMemory:
                        this.name = "System";
                        break;
                    case StoreMedium.PrimitiveStore:
                    case StoreMedium.ExternalStore:
                        this.name = "Card";
                        break;
                    default:
                        break;
                }
            }
        }

        #region -- IDeviceDriveInfo接口 --

        /// <summary>
        /// 驱动器的根目录
        /// </summary>
        public IDeviceDirectoryInfo RootDirectory
        {
            get { return this.rootDirectory; }
        }

        IDirectoryInfo IDriveInfo.RootDirectory
        {
            get { return RootDirectory; }
        }

        public long TotalSize
        {
            get { return this.totalSize; }
        }

        public long TotalFreeSpace
        {
            get { return this.totalFreeSpace; }
        }

        public long AvailableFreeSpace
        {
            get { return this.availableFreeSpace; }
        }

        public string Name
        {
            get { return this.name; }
        }

        public string VolumeLabel
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// 驱动器类型
        /// </summary>
        public DriveType DriveType
        {
            // Every drive reports Removable, whatever its medium.
            get { return DriveType.Removable; }
        }

        /// <summary>
        /// 格式化驱动器的格式名称
        /// </summary>
        public string DriveFormat
        {
            get { return string.Empty; }
        }

        /// <summary>
        /// 媒体类型
        /// </summary>
        public StoreMedium StoreMedium
        {
            get { return this.medium; }
        }

        /// <summary>
        /// 驱动器是否已就绪
        /// </summary>
        public bool IsReady
        {
            get { return this.isReady; }
        }

        #endregion
    }
}
