using System;
using ZALRELIN.Device;
using System.IO;
using System.Security.Cryptography;

namespace ZALRELIN.Device.Transfer
{
    public class TransferTask : AsyncTask
    {
        protected IMobileDevice sourceDevice;
        protected IMobileDevice destDevice;
        protected TransferOptions options;
        protected IAsyncTask curTask = null;

        public TransferTask(IMobileDevice sourceDevice, IMobileDevice destDevice, TransferOptions options)
        {
            this.sourceDevice = sourceDevice;
            this.destDevice = destDevice;
            this.options = options;
            this.AutoStart = false;
        }

        public override void Cancel()
        {
            var task = curTask;
            if (task != null)
                task.Cancel();
            base.Cancel();
        }

        protected bool WaitConnectDevice(IMobileDevice device)
        {
            if (device != null)
            {
                if (!IsCancelled && !device.Connection.IsOnline && device.Connection.Status != DeviceConnectionStatus.None)
                {
                    var task = device.Connection.BeginConnect(DeviceConnectionToStatus.ServiceReady
                    , IntPtr.Zero
                    , ConnectionOptions.Activate);
                    this.ExecuteTask(task, 0);
                }
                return device.Connection.IsOnline;
            }
            return false;
        }

        public bool CheckDeviceConnect()
        {
            if (!IsCancelled)
            {
                var result = WaitConnectDevice(this.sourceDevice) && WaitConnectDevice(this.destDevice);
                if (!result && !IsCancelled)
                    this.Cancel();
                return result;
            }
            return false;
        }

        public IMobileDevice SourceDevice
        {
            get { return this.sourceDevice; }
        }

        public IMobileDevice DestDevice
        {
            get { return this.destDevice; }
            set { this.destDevice = value; }
        }

        public TransferOptions Options
        {
            get { return this.options; }
            set { this.options = value; }
        }

        public bool ClearDest
        {
            get
            {
                return (this.options & TransferOptions.ClearDest) == TransferOptions.ClearDest;
            }
            set
            {
                if (value)
                    this.options |= TransferOptions.ClearDest;
                else
                    this.options &= ~TransferOptions.ClearDest;
            }
        }

        public bool Merge
        {
            get
            {
                return (this.options & TransferOptions.Merge) == TransferOptions.Merge;
            }
            set
            {
                if (value)
                    this.options |= TransferOptions.Merge;
                else
                    this.options &= ~TransferOptions.Merge;
            }
        }

        public bool ConvertOnDemand
        {
            get
            {
                return (this.options & TransferOptions.ConvertOnDemand) == TransferOptions.ConvertOnDemand;
            }
            set
            {
                if (value)
                    this.options |= TransferOptions.ConvertOnDemand;
                else
                    this.options &= ~TransferOptions.ConvertOnDemand;
            }
        }

        public bool TransferThumbnail
        {
            get
            {
                return (this.options & TransferOptions.TransferThumbnail) == TransferOptions.TransferThumbnail;
            }
            set
            {
                if (value)
                    this.options |= TransferOptions.TransferThumbnail;
                else
                    this.options &= ~TransferOptions.TransferThumbnail;
            }
        }

        public bool SkipDuplicate
        {
            get
            {
                return (this.options & TransferOptions.SkipDuplicate) == TransferOptions.SkipDuplicate;
            }
            set
            {
                if (value)
                    this.options |= TransferOptions.SkipDuplicate;
                else
                    this.options &= ~TransferOptions.SkipDuplicate;
            }
        }

        public bool ParallelTransfer
        {
            get
            {
                return (this.options & TransferOptions.ParallelTransfer) == TransferOptions.ParallelTransfer;
            }
            set
            {
                if (value)
                    this.options |= TransferOptions.ParallelTransfer;
                else
                    this.options &= ~TransferOptions.ParallelTransfer;
            }
        }
    }
    internal static class TransferUtils
    {
        static readonly IntPtr INVALID_HANDLE_VALUE = new IntPtr(-1);
        static readonly Object cacheFileSyncObject = new Object();

        public static bool SameText(string a, string b)
        {
            if (String.IsNullOrEmpty(a) && String.IsNullOrEmpty(b))
                return true;

            return String.Equals(a, b);
        }

        public static bool SameTextStart(string a, string b)
        {
            if (String.IsNullOrEmpty(a) && String.IsNullOrEmpty(b))
                return true;

            if (!String.IsNullOrEmpty(a) && !String.IsNullOrEmpty(b))
                return a.StartsWith(b);

            return String.Equals(a, b);
        }

        public static string AutoIncreaceFileName(string comparedFile)
        {
            string x = System.IO.UnixPath.GetExtension(comparedFile);
            string name = System.IO.UnixPath.GetFileNameWithoutExtension(comparedFile);

            if (System.Text.RegularExpressions.Regex.IsMatch(name, @"\w*\(\d+\)"))
            {
                int index = 0;
                var s = name.Split(new char[] { '(' });
                if (s.Length >= 2)
                {
                    int.TryParse(s[s.Length -
                      1].TrimEnd(new char[] { ')' }), out index);
                }
                name = System.Text.RegularExpressions.Regex.Replace(name, @"\(\d+\)", string.Empty);
                index++;
                name = name + "(" + index.ToString() + ")";
            }
            else
            {
                name += "(1)";
            }
            return name + x;
        }

        public static string GetCacheFile(string cacheFolder, string sourceFileName)
        {
            return GetCacheFile(cacheFolder, sourceFileName, false);
        }

        public static string GetCacheFile(string cacheFolder, string sourceFileName, bool create)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(sourceFileName);
            string ext = System.IO.Path.GetExtension(sourceFileName);
            var cacheFile = System.IO.Path.Combine(cacheFolder, sourceFileName);
            lock (cacheFileSyncObject)
            {
                int index = 0;

                while (File.Exists(cacheFile))
                {
                    ++index;
                    cacheFile = System.IO.Path.Combine(cacheFolder, name + String.Format("({0})", index) + ext);
                }
                if(create)
                {
                    FileInfo fi = new FileInfo(cacheFile);
                    if (!fi.Directory.Exists)
                        fi.Directory.Create();
                    fi.Create().Dispose();
                }
            }

            return cacheFile;
        }

        public static bool FileIsLocked(string FileName)
        {
            bool result = false;
            if (string.IsNullOrEmpty(FileName))
            {
                return false;
            }

            if (!File.Exists(FileName))
            {
                return false;
            }

            try
            {
                using (FileStream fs = new FileStream(FileName, FileMode.Open, FileAccess.Read, FileShare.Read))
                {
                }
            }
            catch
            {
                result = true;
            }

            return result;
        }
    }
}
