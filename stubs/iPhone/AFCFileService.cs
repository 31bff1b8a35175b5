// Stand-in for the host's client of the iPhone's file service (com.apple.afc): once started on
// a paired phone it answers from the stand-in phone's Media folder, the tree AFC serves.
using System;
using System.IO;

namespace ZALRELIN.Device.IOS.Protocols
{
    public class AFCFileService : Service
    {
        public AFCFileService(AMDevice device)
            : base(device, "com.apple.afc")
        {
        }

        /// <summary>
        /// False too when the service is not started.
        /// </summary>
        public bool FileExists(string path)
        {
            string local = this.GetLocalPath(path);
            return local != null && File.Exists(local);
        }

        public AsyncTask GetFileTask(string devicePath, string localPath)
        {
            return this.GetFileTask(devicePath, localPath, null, null);
        }

        /// <summary>
        /// A task, not started, that copies the phone's file to localPath.
        /// </summary>
        public AsyncTask GetFileTask(string devicePath, string localPath, SyncCompletedHandler completed, object userState)
        {
            return new ReceiveItem(this, devicePath, localPath, completed, userState);
        }

        /// <summary>
        /// The file on the stand-in phone for an AFC path; null while the service is stopped.
        /// </summary>
        private string GetLocalPath(string path)
        {
            if (!this.Started || !this.device.IsArrived)
            {
                return null;
            }
            return Path.Combine(this.device.Id.Phone.MediaFolder, path.TrimStart('/'));
        }

        /// <summary>
        /// Work done over one file service, which it starts when it is not running.
        /// </summary>
        public abstract class TransferTask : AsyncTask
        {
            protected TransferTask(AFCFileService fileService, SyncCompletedHandler completed, object userState)
                : base(completed, userState)
            {
                this.FileService = fileService;
            }

            public AFCFileService FileService { get; private set; }

            protected override bool OnWork(object workUserState)
            {
                if (!this.FileService.Started && !this.FileService.Start())
                {
                    this.ErrorText = "The file service could not be started";
                    return false;
                }
                return this.Transfer();
            }

            protected abstract bool Transfer();
        }

        /// <summary>
        /// Copies one file from the phone (sourcePath) to the computer (destPath).
        /// </summary>
        public class ReceiveItem : TransferTask
        {
            public string sourcePath;
            public string destPath;

            public ReceiveItem(AFCFileService fileService, string sourcePath, string destPath, SyncCompletedHandler completed, object userState)
                : base(fileService, completed, userState)
            {
                this.sourcePath = sourcePath;
                this.destPath = destPath;
            }

            protected override bool Transfer()
            {
                string local = this.FileService.GetLocalPath(this.sourcePath);
                if (local == null || !File.Exists(local))
                {
                    this.ErrorText = "No such file on the device: " + this.sourcePath;
                    return false;
                }
                string folder = Path.GetDirectoryName(Path.GetFullPath(this.destPath));
                Directory.CreateDirectory(folder);
                File.Copy(local, this.destPath, true);
                return true;
            }
        }
    }
}
