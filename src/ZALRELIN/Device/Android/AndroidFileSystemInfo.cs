/*
 * Shared base for Android files and folders: it keeps the owning FileManager2 and an optional
 * parent folder, and sends its work through that owner. Save only hands a task built by the
 * subclass to the owner's transaction, so nothing reaches the device until that transaction is
 * committed. Refresh re-reads the entry through the owner and copies its fields between BeginEdit
 * and EndEdit.
 */
using System.IO;

namespace ZALRELIN.Device.Android
{  
    /// <summary>
    /// Android平台的文件系统资源基类
    /// </summary>
    abstract class AndroidFileSystemInfo : BaseDeviceFileSystemInfo, IMobileItemSync, IDeviceFileSystemInfo
    {
        /// <summary>
        /// 所有者
        /// </summary>
        protected FileManager2 owner;
        /// <summary>
        /// 父文件夹
        /// </summary>
        protected AndroidDirectoryInfo parent;

        public AndroidFileSystemInfo(FileManager2 owner, AndroidDirectoryInfo parent, string path)
            : base(path)
        {
            this.owner = owner;
            this.parent = parent;
        }

        #region -- IMobileItemSync接口 --

        /// <summary>
        /// The task is not started here. It waits in the owner's transaction until Commit runs it,
        /// and the returned task lets the caller follow it.
        /// </summary>
        public IAsyncTask Save(SyncItemCompletedHandler completed, object userState)
        {
            AsyncTask task = GetSaveTask(completed, userState);
            this.owner.AddTaskDelayCommit(task);
            return task;
        }

        #endregion

        #region -- 继续IFileSystemInfo接口 --

        /// <summary>
        /// 删除
        /// </summary>
        void IFileSystemInfoDeletion.Delete()
        {
            owner.Delete(base.FullName);
        }

        #endregion

        #region -- 刷新 --

        /// <summary>
        /// 刷新状态
        /// </summary>
        public void Refresh()
        {
            // If the owner finds no entry for this path, nothing is changed and the old values
            // stay.
            IDeviceFileInfo fi = owner.GetFileInfo(base.FullName);
            if (fi != null)
            {
                base.BeginEdit();
                base.Name = fi.Name;
                base.Extension = System.IO.UnixPath.GetExtensionWithoutDot(fi.Name);
                base.CreationTime = fi.CreationTime;
                base.LastWriteTime = fi.LastWriteTime;
                base.FileType = fi.IsFolder ? FileSystemType.Folder : FileSystemType.File;
                // Read-only is set whenever the Write flag is absent, so an entry with no
                // attribute flags at all counts as read-only.
                base.IsReadOnly = !((fi.FileAttributes & FileAttribute.Write) == FileAttribute.Write);
                // Only file instances carry a length, so folders skip this step.
                AndroidFileInfo2 afi = this as AndroidFileInfo2;
                if (afi != null)
                {
                    afi.Length = fi.Length;
                }
                base.EndEdit();
            }
        }

        #endregion

        #region -- 属性 --

        /// <summary>
        /// 路径辅助类
        /// </summary>
        public IFileSystemPathUtils PathUtils
        {
            get { return UnixPathUtilsBase.Instance; }
        }

        /// <summary>
        /// 拥有者
        /// </summary>
        public FileManager2 Owner
        {
            get { return owner; }
        }

        /// <summary>
        /// 获取上级文件夹
        /// </summary>
        public AndroidDirectoryInfo Parent
        {
            get
            {
                // When no parent was given, one is built from the directory part of FullName and
                // cached. It gets a null parent itself, so each level further up is built only
                // when asked for.
                if (this.parent == null)
                {
                    parent = new AndroidDirectoryInfo(owner, null, System.IO.UnixPath.GetDirectoryName(base.FullName));
                }
                return this.parent;
            }
        }

        IDirectoryInfo IFileSystemInfo.Parent
        {
            get { return Parent; }
        }

        #endregion

        #region -- 抽象方法 --

        /// <summary>
        /// 获取保存任务
        /// </summary>
        /// <param name="completed">保存完成回调</param>
        /// <param name="userState">自定义状态</param>
        /// <returns>创建的保存任务</returns>
        public abstract AsyncTask GetSaveTask(SyncItemCompletedHandler completed, object userState);

        #endregion
    }
}
