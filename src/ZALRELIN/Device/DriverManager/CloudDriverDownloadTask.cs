using System.IO;
using ZALRELIN.Configuration;
using ZALRELIN.Utilities;
using ZALRELIN.Tasks.Download;

namespace ZALRELIN.Device.DriverManager
{
    /// <summary>
    /// Downloads one driver package the cloud service listed (its driver id qid and download id
    /// uid) as a zip into the cloud driver folder; DriverFilePath is where it went.
    /// </summary>
    class CloudDriverDownloadTask : AsyncTask
    {
        private readonly string qid;
        private readonly string uid;

        public CloudDriverDownloadTask(string qid, string uid)
        {
            this.qid = qid;
            this.uid = uid;
        }

        public string DriverFilePath { get; private set; }

        protected override bool OnWork(object workUserState)
        {
            string folder = Path.Combine(BaseConfig.Instance.Drivers.DriversPath, "CloudDriverFolder");
            string url = string.Format("http://{0}/mgcloud/front/index.php?r=site/drivefile&qid={1}&uid={2}",
                BaseConfig.Instance.Servers.CloudApiHost, HttpHelper.UrlEncode(qid), HttpHelper.UrlEncode(uid));
            DownloadFileTask download = new DownloadFileTask(folder, qid + "_" + uid + ".zip", url, string.Empty, DownloadFileExistBehavior.Overwrite);
            if (!ExecuteTask(download, 1))
                return false;
            DriverFilePath = Path.Combine(folder, download.DestFileName);
            return true;
        }
    }
}
