using System;
using System.IO;
using System.Net.Http;
using ZALRELIN.Common;
using ZALRELIN.Device;

namespace ZALRELIN.Tasks.Download
{
    /// <summary>
    /// Downloads one file over HTTP into a folder, reporting progress as it goes. With no file name
    /// given, the name is the last segment of the address; an existing file is overwritten.
    /// </summary>
    public class DownloadFileTask : AsyncTask
    {
        private static readonly HttpClient client = new HttpClient();

        private readonly string folder;
        private readonly string url;
        private readonly string md5;

        public DownloadFileTask(string folder, string destFileName, string url, string md5, DownloadFileExistBehavior existBehavior)
            : base(null, null)
        {
            this.folder = folder;
            this.url = url;
            this.md5 = md5;
            DestFileName = string.IsNullOrEmpty(destFileName) ? Path.GetFileName(new Uri(url).AbsolutePath) : destFileName;
        }

        public string DestFileName { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            Directory.CreateDirectory(folder);
            string path = Path.Combine(folder, DestFileName);
            Loger.Info("DownloadFileTask " + url + " -> " + path);
            using (HttpResponseMessage response = client.GetAsync(url, HttpCompletionOption.ResponseHeadersRead).Result)
            {
                if (!response.IsSuccessStatusCode)
                {
                    ErrorCode = (int)response.StatusCode;
                    ErrorText = response.ReasonPhrase;
                    return false;
                }
                long total = response.Content.Headers.ContentLength ?? 0;
                using (Stream input = response.Content.ReadAsStreamAsync().Result)
                using (FileStream output = new FileStream(path, FileMode.Create))
                {
                    byte[] buffer = new byte[81920];
                    long done = 0;
                    int read;
                    while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
                    {
                        if (!CanContinue)
                            return false;
                        output.Write(buffer, 0, read);
                        done += read;
                        if (total > 0)
                            OnProgress(done * 100.0 / total);
                    }
                }
            }
            if (!string.IsNullOrEmpty(md5) && !string.Equals(md5, HashHelper.ComputeFileMD5(path, true), StringComparison.OrdinalIgnoreCase))
            {
                ErrorText = "md5 mismatch";
                return false;
            }
            return true;
        }
    }
}
