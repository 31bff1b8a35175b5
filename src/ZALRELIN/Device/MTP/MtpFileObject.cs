/*
 * MtpFileObject adds file transfer to MtpObject: reading into a Stream, writing from a Stream and
 * deleting, all through PlatformAdapter. A successful write can give the object a new device id.
 * The file size is fetched lazily and cached.
 */
using System.IO;


namespace ZALRELIN.Device.MTP
{
    /// <summary>
    /// Media Transfer Protocol 文件类
    /// </summary>
    public class MtpFileObject : MtpObject
    {
        /// <summary>
        /// 0 means the size has not been fetched yet; the setter can preload it.
        /// </summary>
        long msize;
        public MtpFileObject(MtpDevice device, MtpObject parent, string fullpath, string objectid, MTP_File_Type filetype)
            : base(device, parent, fullpath, objectid, filetype)
        {

        }

        public Stream readMtpFile(AsyncTask task)
        {
            return PlatformAdapter.ReadFileToStream(this, task);
        }

        public bool writeMtpFile(AsyncTask task, Stream sourceStream)
        {
            string new_objectid;
            bool ret = PlatformAdapter.WriteMtpFile(this, task, sourceStream, out new_objectid);
            // The id changes only on success with a non-empty new id; otherwise the old id stays.
            if (ret && !string.IsNullOrEmpty(new_objectid))
            {
                this.objectid = new_objectid;
            }
            return ret;
        }

        public bool deleteMtpFile()
        {
            return PlatformAdapter.DeleteMtpFile(this);
        }

        public long FileSize
        {
            get
            {
                // A file whose real size is 0 is queried again on every read, since 0 also means
                // unknown.
                if (msize == 0)
                {
                    msize = PlatformAdapter.GetMtpFileSize(this);
                }
                return msize;
            }

            set { msize = value; }
        }
    }
}
