/*
 * MtpObject is the base for device items and holds the owning device, parent, full '/'-separated
 * path, object id and type. FolderPath and Name are cut from the full path at its last '/'.
 * MtpPlayList caches the entries of a playlist, and MtpStorage caches its space figures. All
 * access to the device goes through PlatformAdapter.
 */
using System.Collections.Generic;


namespace ZALRELIN.Device.MTP
{
    /// <summary>
    /// media transfer protocol 对象
    /// </summary>
    public class MtpObject
    {
        protected MtpDevice device;
        protected MtpObject parent;
        protected string fullpath;
        /// <summary>
        /// Protected so that derived classes can swap in the id that the device returns after a
        /// write.
        /// </summary>
        protected string objectid = string.Empty;
        protected MTP_File_Type mfile_type;

        /// <summary>
        /// Asks the adapter every time; the children are not cached.
        /// </summary>
        public List<MtpObject> GetChidrens()
        {
            return PlatformAdapter.GetMtpChidrens(this);
        }

        /// <summary>
        /// 创建一个对象 不能上传的时候创建 一般主要用于读取设备的时候建立
        /// </summary>
        /// <param name="device"></param>
        /// <param name="parent"></param>
        /// <param name="fullpath"></param>
        /// <param name="objectid"></param>
        public MtpObject(MtpDevice device, MtpObject parent, string fullpath, string objectid, MTP_File_Type filetype)
        {
            this.device = device;
            this.parent = parent;

            if (this.parent != null)
            {
                string parentpath = this.parent.FullPath;
                // Contains is a substring test at any position, not a prefix test: parent "/Music"
                // with "/Backup/Music/x" keeps the path as given, while "a.mp3" is joined to the
                // parent path.
                if (!fullpath.Contains(parentpath))
                {
                    this.fullpath = System.IO.UnixPath.Combine(parentpath, fullpath);
                }
                else
                {
                    this.fullpath = fullpath;
                }
            }
            else
            {
                this.fullpath = fullpath;
            }

            // A null or empty id is replaced by the device's counter id, so device must be
            // non-null in that case.
            if (string.IsNullOrEmpty(objectid))
            {
                this.objectid = device.GetMtpId();
            }
            else
            {
                this.objectid = objectid;
            }

            this.mfile_type = filetype;
        }

        /// <summary>
        /// 返回完整的文件路径或者文件夹路径
        /// </summary>
        public string FullPath
        {
            get { return fullpath; }
        }

        /// <summary>
        /// 返回设备对象
        /// </summary>
        public MtpDevice MTPDevice
        {
            get { return device; }
        }

        /// <summary>
        /// 返回父对象
        /// </summary>
        public MtpObject Parent
        {
            get { return parent; }
        }

        /// <summary>
        /// 返回文件夹路径
        /// </summary>
        public string FolderPath
        {
            get
            {
                // The test is > 0 rather than >= 0, so "/Music/a.mp3" gives "/Music", while
                // "/Music" (slash at index 0) and "a.mp3" (no slash) come back whole.
                if (fullpath.LastIndexOf(@"/") > 0)
                {
                    return fullpath.Substring(0, fullpath.LastIndexOf(@"/"));
                }

                return fullpath;
            }
        }

        /// <summary>
        /// 返回objectid
        /// </summary>
        public string ObjectID
        {
            get { return objectid; }
        }

        /// <summary>
        /// 返回文件名称
        /// </summary>
        public string Name
        {
            get
            {
                // For "/Music/a.mp3" (length 12, last slash at 6) this gives 12-6-1=5 and returns
                // "a.mp3"; a trailing slash gives 0 and an empty name; with no slash, -1 makes the
                // length the whole string.
                int length = fullpath.Length - fullpath.LastIndexOf(@"/") - 1;
                if (length > 0)
                {
                    return fullpath.Substring(fullpath.LastIndexOf(@"/") + 1, length);
                }

                return (System.String.Empty);
            }
        }

        /// <summary>
        /// 设置或者返回MTP FileType
        /// </summary>
        public MTP_File_Type FileType { get { return mfile_type; } set { mfile_type = value; } }
    }


    /// <summary>
    /// 播放列表对象
    /// </summary>
    public class MtpPlayList : MtpObject
    {
        /// <summary>
        /// Null until readMtpPlayList, createPlayList or updatePlayList(list) sets it.
        /// </summary>
        List<string> mPlayList;
        public MtpPlayList(MtpDevice device, MtpObject parent, string fullpath, string objectid)
            : base(device, parent, fullpath, objectid, MTP_File_Type.MTP_playlist)
        {
            mPlayList = null;
        }

        /// <summary>
        /// 返回播放列表
        /// </summary>
        public List<string> readMtpPlayList()
        {
            // The first non-null result is cached and the same list instance is returned, so a
            // caller's edits to it are what updatePlayList() later sends.
            if (null == mPlayList)
            {
                mPlayList = PlatformAdapter.ReadPlaylistFile(this);
            }

            return mPlayList;
        }

        /// <summary>
        /// 创建一个播放列表
        /// </summary>
        public bool createPlayList(List<string> playList)
        {
            string new_objectid;
            var ret= PlatformAdapter.WritePlaylistFile(this, playList, out new_objectid);
            // On success the object takes the new id, if there is one, and keeps a reference to
            // the caller's list as its cache.
            if (ret)
            {
                if (!string.IsNullOrEmpty(new_objectid))
                {
                    this.objectid = new_objectid;
                }
                mPlayList = playList;
            }
            return ret;
        }

        /// <summary>
        /// 更新一个播放列表
        /// </summary>
        public bool updatePlayList()
        {
            // Sends the cached list as it stands, including changes made through addPlayListItem.
            return PlatformAdapter.UpdatePlaylistFile(this, mPlayList);
        }

        public bool updatePlayList(List<string> playList)
        {
            mPlayList = playList;
            return PlatformAdapter.UpdatePlaylistFile(this, mPlayList);
        }

        public void addPlayListItem(List<string> playList)
        {
            // Changes only the local cache, which must already be set; the device sees the change
            // only after updatePlayList().
            mPlayList.AddRange(playList);
        }

        /// <summary>
        /// 添加一个播放项目
        /// </summary>
        public void addPlayListItem(string playList)
        {
            mPlayList.Add(playList);
        }

    }

    /// <summary>
    /// 存储对象
    /// </summary>
    public class MtpStorage : MtpObject
    {
        /// <summary>
        /// For both space fields, 0 means the value has not been fetched.
        /// </summary>
        ulong mTotalSpace;
        ulong mAvaiableSpace;

        public MtpStorage(MtpDevice device, MtpObject parent, string fullpath, string objectid)
            : base(device, parent, fullpath, objectid, MTP_File_Type.MTP_storage)
        {
        }

        /// <summary>
        /// 返回Storage总空间
        /// </summary>
        public ulong TotalSpace
        {
            get
            {
                // Once a non-zero total is read it is kept for the life of the object.
                if (mTotalSpace == 0)
                {
                    mTotalSpace = PlatformAdapter.GetStorageToTalSpace(this);
                }
                return mTotalSpace;
            }
        }

        /// <summary>
        /// 返回Storage可用空间
        /// </summary>
        public ulong AvaiableSpace
        {
            get
            {
                // The cached free space is never refreshed by the getter; only the setter can
                // change it.
                if (mAvaiableSpace == 0)
                {
                    mAvaiableSpace = PlatformAdapter.GetStorageAvaiableSpace(this);
                }
                return mAvaiableSpace;
            }

            set
            {
                mAvaiableSpace = value;
                // For a ulong, <= 0 means == 0; setting 0 stores 1, so the getter returns 1
                // instead of treating 0 as unknown and querying the device.
                if (mAvaiableSpace <= 0)
                    mAvaiableSpace = 1;
            }
        }
    }
}
