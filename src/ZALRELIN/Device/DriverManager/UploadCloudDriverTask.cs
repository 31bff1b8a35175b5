/*
 * Uploads the installed driver for one hardware id to the cloud when the server asks for it. The
 * run follows a fixed order. First it queries the server with the hardware id and OS info; the
 * reply says whether upload is allowed, gives the sid and qid to send back, and lists signatures
 * of drivers the server already holds. Next it runs FetchDriver.exe to copy the device's driver
 * into a folder named for the hardware id, zips that folder and hashes its first INF file. Last,
 * it posts the zip with its metadata unless the hash is already known. A failed step ends the run
 * with false.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Diagnostics;

using Newtonsoft.Json.Linq;

using ZALRELIN.Device.Interop;
using ZALRELIN.Net;
using ZALRELIN.Configuration;
using ZALRELIN.Common;

namespace ZALRELIN.Device.DriverManager
{
    using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;

    class UploadCloudDriverTask: AsyncTask
    {
        /// <summary>
        /// Hardware id with '&amp;' turned into '#'. It is sent as a request parameter and also
        /// names the extract folder.
        /// </summary>
        private string urlHardid = string.Empty;
        /// <summary>
        /// -1 means the OS info is unset, and queryServerDriverInfo refuses to run with it.
        /// </summary>
        private int osInfo = -1;

        private string sid = string.Empty;
        private string qid = string.Empty;
        string driversign;

        private string deviceId = string.Empty;
        string devname = string.Empty;
        string producter = string.Empty;

        string zipFilePath = null;

        public static string uploadDriverQueryHostUrl => "http://" + BaseConfig.Instance.Servers.CloudApiHost + "/mgcloud/front/index.php?r=site/frequpload";
        public static string uploadPostDriverFileHostUrl => "http://" + BaseConfig.Instance.Servers.CloudApiHost + "/mgcloud/front/index.php?r=site/fpostupload";

        /// <summary>
        /// Driver signatures reported by the server; only the keys are used, as a set.
        /// </summary>
        Dictionary<string, object> existDriversignDic = new Dictionary<string, object>();

        /// <summary>
        /// The extract folder under app data is named from urlHardid with '\' replaced by '-', so
        /// USB\VID_1#PID_2 gives USB-VID_1#PID_2. The folder is created on any read that finds it
        /// missing.
        /// </summary>
        string extractDriverPath
        {
            get
            {
                string path = Path.Combine(BaseConfig.MyAppDataPath, "ExtractDriver");
                path = Path.Combine(path, urlHardid.Replace('\\', '-'));
                if (!Directory.Exists(path))
                    Directory.CreateDirectory(path);
                return path;
            }
        }

        public UploadCloudDriverTask(string hardwareId, int osInfo, string deviceId, string devname, string producter)
        {
            urlHardid = getHardId(hardwareId);
            this.osInfo = osInfo;
            this.deviceId = deviceId;
            this.devname = devname;
            this.producter = producter;


        }

        protected override bool OnWork(object workUserState)
        {
            if (!queryServerDriverInfo())
                return false;
            if(!execExtract(this.deviceId, extractDriverPath))
                return false;
            // An empty signature, or one the server already has, stops the run with false before
            // any upload.
            if (string.IsNullOrEmpty(driversign) || existDriversignDic.ContainsKey(driversign))
                return false;
            if (!uploadDriver())
                return false;
            return true;
        }

        private string getHardId(string hardwareId)
        {
            // A null or empty id passes through unchanged, and queryServerDriverInfo then rejects
            // it.
            if (!string.IsNullOrEmpty(hardwareId))
                return hardwareId.Replace('&', '#');
            return hardwareId;
        }

        private bool uploadDriver()
        {
            List<RequestParameter> ps = new List<RequestParameter>();
            ps.Add(new RequestParameter("hardid", urlHardid));
            ps.Add(new RequestParameter("sid", sid));
            ps.Add(new RequestParameter("qid", qid));
            // Vid, pid and interface number are parsed back out of the '#'-joined id by
            // DeviceHelper.
            ps.Add(new RequestParameter("vid", DeviceHelper.GetVid(urlHardid)));
            ps.Add(new RequestParameter("pid", DeviceHelper.GetPid(urlHardid)));
            ps.Add(new RequestParameter("mi", DeviceHelper.GetMI(urlHardid)));
            ps.Add(new RequestParameter("osinfo", osInfo.ToString()));
            ps.Add(new RequestParameter("devname", this.devname));
            ps.Add(new RequestParameter("driversign", this.driversign));
            ps.Add(new RequestParameter("producter", this.producter));
            string filename = Path.GetFileName(this.zipFilePath);
            ps.Add(new RequestParameter("filename", filename));
            ps.Add(new RequestFileParameter("fileupload", this.zipFilePath));

            var request = new WasTimestampRequestTask(uploadPostDriverFileHostUrl, true, true, ps.ToArray());
            bool ret = this.ExecuteTask(request);
            // When the post fails, the server's JSON reply is kept as ErrorText.
            if (ret == false && request.ResultObject != null)
            {
                ErrorText = request.ResultObject.ToString();
            }

            // Returns true whether or not the post succeeded, so a failed post shows only in
            // ErrorText.
            return true;
        }
        

        private bool queryServerDriverInfo()
        {
            if (string.IsNullOrEmpty(urlHardid))
            {
                ErrorText = "HardId can't null!";
                return false;
            }
            if (-1 == osInfo)
            {
                ErrorText = string.Format("error osInfo {0}", osInfo);
                return false;
            }

            var request = new WasTimestampRequestTask(uploadDriverQueryHostUrl, true, true, new RequestParameter("hardid", urlHardid), new RequestParameter("osinfo", osInfo.ToString()));
            bool ret = this.ExecuteTask(request);
            JObject jsonData = request.ResultObject;
            if (!ret || jsonData == null)
                return false;
            // The reply must contain allowupload, and a value of "0" means the server does not
            // want this driver.
            if (jsonData.SelectToken("allowupload").ToString() == "0")
            {
                ErrorText = "No need upload driver";
                return false;
            }
            //解析data
            JArray dataObjs = jsonData.SelectToken("data") as JArray;
            if (dataObjs != null)
            {
                // With several data entries, the last sid and qid win, while every non-empty
                // signature is collected.
                foreach (JObject dataObj in dataObjs)
                {
                    JToken sidToken = dataObj.SelectToken("sid");
                    if (sidToken != null)
                        this.sid = sidToken.ToString();
                    JToken qidToken = dataObj.SelectToken("qid");
                    if (qidToken != null)
                        this.qid = qidToken.ToString();
                    JToken driversignToken = dataObj.SelectToken("dri_driversign");
                    if (driversignToken != null)
                    {
                        string ds = driversignToken.ToString();
                        if (!string.IsNullOrEmpty(ds) && !existDriversignDic.ContainsKey(ds))
                            existDriversignDic.Add(ds, null);
                    }
                }
            }
            return true;
        }

        private bool execExtract(string devid, string path)
        {
            ProcessStartInfo startInfo = new ProcessStartInfo(Path.Combine(BaseConfig.AppPath, "FetchDriver.exe"));
            startInfo.ErrorDialogParentHandle = IntPtr.Zero;
            startInfo.CreateNoWindow = true;
            startInfo.WindowStyle = ProcessWindowStyle.Hidden;
            // Passes the device id and the target folder as two quoted arguments.
            startInfo.Arguments = string.Format("\"{0}\" \"{1}\" ", devid, path);
            startInfo.UseShellExecute = false;
            startInfo.RedirectStandardOutput = true;
            startInfo.RedirectStandardError = true;

            bool ret = false;
            AsyncProcessTask task = new AsyncProcessTask(startInfo, null, null);
            this.ExecuteTask(task);

            // Only exit code 1 means the driver was extracted. Codes 0 and 2 fail with their own
            // messages, 2 meaning a standard bus driver, and any other code copies the process
            // task's error.
            switch (task.ExitCode)
            {
                case 0:
                    ErrorText = ("extract driver error! error code 0!");
                    ret = false;
                    break;
                case 1:
                    // The zip path is the folder path plus ".zip", so the archive sits beside the
                    // folder rather than inside it.
                    this.zipFilePath = path + ".zip";
                    ZipHelper.ZipDirectory(path, zipFilePath);
                    driversign = GetInfFileMD5(path);
                    if(string.IsNullOrEmpty(driversign))
                    {
                        ErrorText = ("Get Driversign failure! please check inf!");
                        ret = false;
                    }
                    else
                        ret = true;
                    break;
                case 2:
                    ErrorText = ("BUS is a standard drive! error code 2!");
                    ret = false;
                    break;
                default:
                    this.Error = task.Error;
                    this.ErrorCode = task.ErrorCode;
                    this.ErrorText = task.ErrorText;
                    ret = false;
                    break;
            }
            return ret;
        }

        private string GetInfFileMD5(string devpath)
        {
            string[] infs = Directory.GetFiles(devpath, "*.inf");
            if (infs == null || infs.Length == 0)//inf文件不存在
                return "";

            // Only the first INF file found is hashed, and its MD5 serves as the driver signature.
            // A folder with no INF gives an empty string, which execExtract treats as failure.
            return HashHelper.ComputeFileMD5(infs[0], true);
        }
    }
}
