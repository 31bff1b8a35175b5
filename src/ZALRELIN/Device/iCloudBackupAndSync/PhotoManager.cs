using System.Collections.Generic;
using System.Data.SQLite;
using System.IO;
using ZALRELIN.Common;
using ZALRELIN.Common.Data;

namespace ZALRELIN.Device.iCloudBackupAndSync
{
    /// <summary>
    /// The iCloud photo library of a device: its camera folder, filled from the web service
    /// (PhotosTask) or from the photos the native sync library downloads (UpdatePhoto).
    /// </summary>
    class PhotoManager : IMobileResManager
    {
        private const string selectPhotoSql = "select RowID, file_name, file_created, file_size, is_video, reserve, recordName from photos where RowID > @last order by RowID";
        private readonly iCloudBackupAndSyncDevice device;
        private readonly PhotoFolderList folders;
        private int lastRowId;

        public PhotoManager(iCloudBackupAndSyncDevice device)
        {
            this.device = device;
            this.folders = new PhotoFolderList(this);
        }

        public iCloudBackupAndSyncDevice Device
        {
            get { return device; }
        }

        public PhotoFolderList Folders
        {
            get { return folders; }
        }

        /// <summary>
        /// Adds to the camera folder the photos the native library has downloaded since the last
        /// call (rows of the photos table of the account's WebSyncData.db, the files in the
        /// library's Photos folder) and returns them; null when there is none new or no database.
        /// </summary>
        public List<IPhoto> UpdatePhoto()
        {
            string syncPath = iCloudBackupAndSyncManager.DownloadFolderPath + iCloudBackupAndSyncManager.LoginAccountId + "//sync//";
            if (!File.Exists(syncPath + "WebSyncData.db"))
            {
                return null;
            }
            List<IPhoto> photos = new List<IPhoto>();
            using (SqliteHelper helper = new SqliteHelper(syncPath + "WebSyncData.db"))
            {
                foreach (photoIcloud row in helper.ExecuteDataListWithNoCache<photoIcloud>(selectPhotoSql, new SQLiteParameter("@last", lastRowId)))
                {
                    lastRowId = row.RowID;
                    Photo photo = folders.CameraFolder.Items.Add(row.file_name, row.is_video != 0 ? MediaType.Video : MediaType.Image,
                        DateTimeUtils.DateTimeFromEpoch((long)row.file_created), DateTimeUtils.DateTimeFromEpoch((long)row.file_created), row.recordName, false);
                    photo.UID = row.recordName;
                    photo.Size = row.file_size;
                    photo.Path = Path.Combine(syncPath + "WebSyncMedia", "Photos", row.file_name);
                    photo.Record.storeMedium = StoreMedium.File;
                    photo.AcceptChanges();
                    photos.Add(photo);
                }
            }
            return photos.Count > 0 ? photos : null;
        }

        internal class PhotoFolderList
        {
            private readonly PhotoFolder cameraFolder;

            public PhotoFolderList(PhotoManager owner)
            {
                cameraFolder = new PhotoFolder(owner, "Camera Roll");
            }

            public PhotoFolder CameraFolder
            {
                get { return cameraFolder; }
            }
        }
    }
}
