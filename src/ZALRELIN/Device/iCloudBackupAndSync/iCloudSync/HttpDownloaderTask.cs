using System;
using System.IO;
using System.Net.Http;
using ZALRELIN.Common;

namespace ZALRELIN.Device.iCloudBackupAndSync.iCloudSync
{
    /// <summary>
    /// Downloads a photo's original, or a note's attachment, from its download URL into a folder,
    /// under its file name (numbered when the folder already holds one of that name). A
    /// downloaded photo becomes a local file; the download fails on a failing HTTP status.
    /// Downloads run side by side but report their completion one at a time, as the handlers
    /// (PhotoDownloadManager's) count and list them unguarded.
    /// </summary>
    internal class HttpDownloaderTask : AsyncTask
    {
        private static readonly object completedLock = new object();
        private readonly Photo photo;
        private readonly NoteAttachment attachment;
        private readonly string folder;

        public HttpDownloaderTask(Photo photo, string folder, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.photo = photo;
            this.folder = folder;
        }

        public HttpDownloaderTask(NoteAttachment attachment, string folder, SyncCompletedHandler completed, object userState)
            : base(completed, userState)
        {
            this.attachment = attachment;
            this.folder = folder;
        }

        protected override void OnCompleted(SyncCompletedEventArgs e)
        {
            lock (completedLock)
            {
                base.OnCompleted(e);
            }
        }

        public Photo DownloadPhoto
        {
            get { return photo; }
        }

        /// <summary>
        /// Where the file was downloaded to; null until it is.
        /// </summary>
        public string LocalPath { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            string url = photo != null ? photo.DownloadURL : attachment.DownloadURL;
            string fileName = Path.GetFileName(photo != null ? photo.FileName : attachment.FileName);
            string path = Path.Combine(folder, fileName);
            for (int i = 1; File.Exists(path); i++)
            {
                path = Path.Combine(folder, string.Format("{0}({1}){2}", Path.GetFileNameWithoutExtension(fileName), i, Path.GetExtension(fileName)));
            }
            using (HttpClient client = new HttpClient(new HttpClientHandler { CookieContainer = iCloudSyncRequestTask.TrustCookies ?? new System.Net.CookieContainer() }))
            using (HttpResponseMessage response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).Result)
            {
                if (!response.IsSuccessStatusCode)
                {
                    ErrorCode = (int)response.StatusCode;
                    ErrorText = "Download failed: " + response.ReasonPhrase;
                    Loger.Error("sync HttpDownloaderTask " + url + ": " + ErrorCode);
                    return false;
                }
                try
                {
                    using (Stream source = response.Content.ReadAsStreamAsync().Result)
                    using (Stream target = File.Create(path))
                    {
                        source.CopyTo(target);
                    }
                }
                catch (Exception)
                {
                    File.Delete(path);
                    throw;
                }
            }
            LocalPath = path;
            if (photo != null)
            {
                photo.IsSyncData = false;
                photo.DownloadURL = string.Empty;
                photo.Path = path;
                photo.Record.storeMedium = StoreMedium.File;
                photo.AcceptChanges();
            }
            else
            {
                attachment.LocalPath = path;
                attachment.AcceptChanges();
            }
            return true;
        }
    }
}
