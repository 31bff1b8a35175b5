/*
 * Collects device connection outcomes and reports them to a remote endpoint. It uses a single
 * shared instance created on first GetInstance. Each PushConnect sends one immediate report on a
 * background task, marked is_single true. It also keeps one record per device Id, which later
 * pushes overwrite until a success is recorded. Each record carries a two-hour timer; when it
 * fires, OnPost removes the record and posts it with is_single false. Records still pending when
 * the process exits or the domain unloads are posted the same way.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Collections.Specialized;
using ZALRELIN.Device.Interop;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
namespace ZALRELIN.Device.Connection
{
    internal class WSCollector
    {
        /// <summary>
        /// Lock for the double-checked creation in GetInstance. The unlocked first check skips
        /// locking once the instance exists.
        /// </summary>
        private static readonly object locker = new object();

        private static WSCollector Instance = null;

        [Obfuscation(Exclude = true)]
        enum ConnectResult
        {
            success,
            fail,
            cancel
        }
        
        /// <summary>
        /// Subscribes once, in the private constructor. In a non-default AppDomain it uses
        /// DomainUnload instead of ProcessExit, so pending records are flushed when that domain
        /// goes away.
        /// </summary>
        private WSCollector()
        {
            if (AppDomain.CurrentDomain.IsDefaultAppDomain())
                AppDomain.CurrentDomain.ProcessExit += new EventHandler(OnProcessExit);
            else
                AppDomain.CurrentDomain.DomainUnload += new EventHandler(OnProcessExit);
        }
        
        public static WSCollector GetInstance()
        {
            if (Instance == null)
            {
                lock (locker)
                {
                    if (Instance == null)
                        Instance = new WSCollector();
                }
            }

            return Instance;
        }

        private string GetConnectResult(DeviceConnectionStatus status, DeviceConnectionToStatus toStatus, bool isCancel)
        {
            // The target status is cast to DeviceConnectionStatus and compared by underlying
            // value. Reaching the target counts as success even if isCancel is true.
            if (status == (DeviceConnectionStatus)toStatus)
            {
                return ConnectResult.success.ToString();
            }
            else if (isCancel ||
                     status == DeviceConnectionStatus.CancelledByUser ||
                     status == DeviceConnectionStatus.CancelledByPrivateSchema ||
                     status == DeviceConnectionStatus.CancelledByUsbDebug ||
                     status == DeviceConnectionStatus.WaitForDeviceClosed ||
                     status == DeviceConnectionStatus.WaitForPermission ||
                     status == DeviceConnectionStatus.WaitingForUser)
            {
                return ConnectResult.cancel.ToString();
            }
            else 
            {
                return ConnectResult.fail.ToString();
            }
        }

        private string GetPCInfo() {

            // Stays 0 for an unrecognised bit width, giving for example "<version>_0". A 64-bit
            // system gives "<version>_64".
            int bit = 0;
            if (OSUtils.OSBits == OSBits.Bit64)
            {
                bit = 64;
            }
            else if(OSUtils.OSBits == OSBits.Bit32)
            {
                bit = 32;
            }
            else if(OSUtils.OSBits == OSBits.Bit16)
            {
                bit = 16;
            }

            return OSUtils.OSVersion.ToString() + "_" + bit.ToString();
        }

        private void SetWrapData(WrapConnect wrap, IUSBDeviceBaseInfo deviceInfo,
            DeviceConnectionStatus status, DeviceConnectionToStatus toStatus, string lastStep, string errText, int errCode, bool isCancel)
        {
            // Uppercase four-digit hex, so 0x2A becomes "002A". This differs from the lowercase
            // form used in RemoteDeviceOperate.
            wrap.SetDataValue("vid", string.Format("{0:X4}", deviceInfo.DeviceNode.VID));
            wrap.SetDataValue("pid", string.Format("{0:X4}", deviceInfo.DeviceNode.PID));
            wrap.SetDataValue("manufacturer", deviceInfo.OriginalManufacturer);
            wrap.SetDataValue("product", deviceInfo.OriginalProduct);
            wrap.SetDataValue("model", deviceInfo.Model);
            wrap.SetDataValue("serial", deviceInfo.DeviceNode.SerialNumber);

            // device info
            wrap.SetDataValue("os_type", deviceInfo.OSPlatform.ToString());
            wrap.SetDataValue("os_version", deviceInfo.OSVersion.ToString());

            // pc info
            wrap.SetDataValue("pc_os_type", OSUtils.OSType.ToString());
            wrap.SetDataValue("pc_info", GetPCInfo() );
            
            // status 
            wrap.SetDataValue("step", lastStep);
            wrap.SetDataValue("status", status.ToString());
            wrap.SetDataValue("result", GetConnectResult( status, toStatus, isCancel) );

            // err
            string msg = errText.Replace("\n", "").Replace("\t", "").Replace("\r", "");
            wrap.SetDataValue("error_info", msg);
            wrap.SetDataValue("error_no", errCode);
            
            // custom
            wrap.SetDataValue("product_version", Syromex.Forms.SimpleApplication.ProductVersion);
            wrap.SetDataValue("product_name", Syromex.Forms.SimpleApplication.ProductTitle );
            wrap.SetDataValue("product_id", ZALRELIN.Configuration.BaseConfig.Instance.System.ProductId);
            wrap.SetDataValue("pc_name", Environment.MachineName);
            wrap.SetDataValue("user_name", Environment.UserName);
            wrap.SetDataValue("client_ip", IPHelper.GetIPAddress() );
            
            // Stored both as the "result" field and as a property, so PushConnect can check
            // success without looking up the dictionary. ID keys the record in ConnectList and is
            // used to remove it.
            wrap.ConnectResult = GetConnectResult(status, toStatus, isCancel);
            wrap.ID = deviceInfo.Id;
        }
        // delegate
        private delegate void DelegateReportConnectResult(WrapConnect connect, bool single);

        
        private void ReportConnectResult(WrapConnect wrap, bool isSingle)
        {
            // true for each per-push report, false for the aggregated record sent on timer expiry
            // or on exit.
            wrap.SetDataValue("is_single", isSingle);
            DoReport(wrap);
        }

        private void AsyncCall(WrapConnect connect, bool isSingle)
        {
            DelegateReportConnectResult dcr = new DelegateReportConnectResult(ReportConnectResult);
            // Fire-and-forget on the thread pool. DoReport catches its own web errors, so
            // PushConnect never waits on the network.
            System.Threading.Tasks.Task.Run(() => dcr(connect, isSingle));
        }
        
        /// <summary>
        /// Holds one aggregated record per device Id. Access in PushConnect and RemoveConnect is
        /// guarded by locking this dictionary.
        /// </summary>
        private Dictionary<string, WrapConnect> ConnectList = new Dictionary<string, WrapConnect>();

        public void PushConnect(IUSBDeviceBaseInfo deviceInfo,
            DeviceConnectionStatus status, DeviceConnectionToStatus toStatus,string lastStep, string errText, int errCode, bool isCancel)
        {
            // Only devices in Normal working mode are reported, and ConnectWithExtensions statuses
            // are skipped entirely.
            if (deviceInfo.WorkingMode != DeviceWorkingMode.Normal)
                return;

            if (status == DeviceConnectionStatus.ConnectWithExtensions)
                return;
            
            // The immediate report uses the parameterless WrapConnect, which has no timer and is
            // never stored.
            WrapConnect connect = new WrapConnect();
            SetWrapData(connect, deviceInfo, status, toStatus, lastStep, errText, errCode, isCancel);

            AsyncCall(connect, true);

            string key = deviceInfo.Id;

            WrapConnect wcFind = null;

            lock (this.ConnectList)
            {
                if (this.ConnectList.TryGetValue(key, out wcFind))
                {
                    // Once a device's record holds success, later failed or cancelled pushes leave
                    // it unchanged until it is posted.
                    if (wcFind.ConnectResult != ConnectResult.success.ToString()) {
                        SetWrapData(wcFind, deviceInfo, status, toStatus, lastStep, errText, errCode, isCancel);
                    }
                }
                else
                {
                    // A new record starts its two-hour timer here. Expiry calls OnPost, which
                    // removes it from the list.
                    wcFind = new WrapConnect(this.OnPost);
                    SetWrapData(wcFind, deviceInfo, status, toStatus, lastStep, errText, errCode, isCancel);
                    this.ConnectList.Add(deviceInfo.Id, wcFind);
                }
            }
        }

        /// <summary>
        /// Posts every collected field as form values and ignores the response body. Failures are
        /// only logged. It blocks the calling thread: the background task, the timer thread or the
        /// exit handler.
        /// </summary>
        private void DoReport(WrapConnect connect)
        {
            string url = "http://" + BaseConfig.Instance.Servers.ConnectApiHost + "/api/report_connection";

            NameValueCollection postData = new NameValueCollection();
            foreach (var data in connect.dicDatas)
            {
                postData.Add(data.Key, data.Value);
            }

            using (System.Net.WebClient client = new System.Net.WebClient())
            {
                try
                {
                    byte[] bytes = client.UploadValues(url, "POST", postData);
                }
                catch (Exception ex) {
                    Loger.Error("Report connection result error: ", ex.Message);
                }
            }
        }

        private void RemoveConnect(WrapConnect connect)
        {
            lock (this.ConnectList)
            {
                // The timer repeats by default, so it is stopped before removal; otherwise the
                // record would be posted again every two hours.
                connect.StopTimer();
                this.ConnectList.Remove(connect.ID);
            }
        }
        
        private void OnProcessExit(object sender, EventArgs e)
        {
            // Each pending record is posted synchronously during shutdown, one request after
            // another.
            foreach (var conn in this.ConnectList)
            {
                ReportConnectResult(conn.Value, false);
            }
        }
        
        /// <summary>
        /// Runs on the timer's thread. Removal comes first, so a push for the same device that
        /// follows starts a fresh record.
        /// </summary>
        private void OnPost(WrapConnect connect)
        {
            RemoveConnect(connect);
            ReportConnectResult(connect, false);
        }
    }
}
