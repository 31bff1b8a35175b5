/*
 * Finds, downloads and installs a driver for a connected USB device, giving a bus-level driver
 * priority over an ADB interface driver. OnWork checks that the connection carries USB info with a
 * device node, then runs DriverProcess. If that pass handled a bus driver and succeeded, it runs
 * DriverProcess a second time, so the ADB interface that can appear after the bus install is also
 * handled. Each pass fetches a candidate list and then tries up to four download-then-install
 * attempts. After every download and every install, the outcome is reported to a remote endpoint,
 * and a cancel check ends the pass early.
 */
using System;
using System.Diagnostics;
using System.Collections.Generic;
using ZALRELIN.Common;
using ZALRELIN.Configuration;
using ZALRELIN.Net;
using ZALRELIN.Device;
using ZALRELIN.Device.DriverManager;
using ZALRELIN.Device.Interop;

namespace ZALRELIN.Device.Connection
{
    using DeviceHelper = ZALRELIN.Device.Interop.DeviceHelper;

    /// <summary>
    /// 数字签名的Bus驱动, Adb驱动下载任务
    /// </summary>
    internal class CloudDriverProcessTask : AsyncTask
    {
        //驱动下载状态上报接口
        private static string UpdataDriverDownloadStatus => "http://" + BaseConfig.Instance.Servers.DriverApiHost + "/mgcloud/front/index.php?r=site/drivedlreturn";

        //驱动安装状态上报接口
        private static string UpdataDriverInstallStatus => "http://" + BaseConfig.Instance.Servers.DriverApiHost + "/mgcloud/front/index.php?r=site/updatedrires";

        /// <summary>
        /// Source of the USB device info that OnWork hands to both DriverProcess passes.
        /// </summary>
        private DeviceConnection connection;

        /// <summary>
        /// Owner window handle, passed through unchanged to each CloudDriverInstallTask.
        /// </summary>
        private IntPtr wndOwner; 


        public CloudDriverProcessTask(DeviceConnection connection, 
            DeviceConnectPrepareStatus prepareStatus, IntPtr wndOwner,
            SyncCompletedHandler completed, Object userState)
            : base(completed, userState)
        {
            // The prepareStatus and userState arguments are not kept here; userState goes only to
            // the base task.
            this.connection = connection;
            this.wndOwner = wndOwner;
        }

        // 判断是否需要安装Adb驱动
        public static bool NeedInstallADBDriver(IUSBDeviceBaseInfo deviceInfo)
        {
            // The status is read before the interface lookup, so the ADB fallback below is still
            // judged by the expected interface's status, not by the device node's own status.
            bool need = false;

            DeviceNodeStatus status = deviceInfo.ExpectInterfaceStatus;

            IDeviceNodeInfo nodeInfo = deviceInfo.FindExpectInterface();

            // Only Android devices fall back to the whole device node. On any other platform with
            // no expected interface, the method returns false.
            if (nodeInfo == null && deviceInfo.OSPlatform == MobilePlatformID.Android)
            {
                //在Adb工具一层友块，如果有Adb接口，则直接返回Adb接口，当没有找到Adb接口，则直接把似Adb的设备当做Adb设备，故没有有Adb接口，返回为空
                //在CloudDriver需要返回当前设备的信息（原有逻辑）。
                nodeInfo = deviceInfo.DeviceNode;
            }

            if (nodeInfo != null)
            {
                // Needed whenever a node was found and the status is anything other than Ok, for
                // example UnknownDevice.
                need = status != DeviceNodeStatus.Ok;
            }

            return need;
        }

        public static bool NeedInstallBusDriver(IUSBDeviceBaseInfo deviceInfo)
        {
            // True if the device node itself is not Ok, if no expected interface exists, or if
            // that interface is UnknownDevice. DeviceNode must be non-null, which OnWork checks
            // before any pass runs.
            return deviceInfo.DeviceNode.Status != DeviceNodeStatus.Ok || 
                !deviceInfo.ContainsExpertInterface() || 
                deviceInfo.ExpectInterfaceStatus == DeviceNodeStatus.UnknownDevice;
        }

        protected override bool OnWork(Object workUserState)
        {
            // Returns false for non-USB connections, so no step change is raised for them.
            var usbDevInfo = this.connection.DeviceInfo as IUSBDeviceBaseInfo;

            if (usbDevInfo == null)
                return false;

            if (usbDevInfo.DeviceNode == null)
                return false;

            base.OnStepChanging("SearchCloudDriver", TaskStep.FindingCloudDriver);

            bool result = false;

            Trace.WriteLine("Begin Process Cloud Driver!");

            bool busDriver = true;

            // The second pass re-evaluates the device from scratch. It installs the ADB driver, or
            // reports nothing to do, once the bus driver is in place.
            result = DriverProcess(usbDevInfo, out busDriver);
            if (result && busDriver)
                result = DriverProcess(usbDevInfo, out busDriver);

            return result;
        }


        /// <summary>
        /// Returns true when nothing needs installing. It returns false on cancel or an empty list.
        /// Otherwise it returns the install task result of the last attempted install, which stays
        /// false if no download succeeded. isBusDriver tells OnWork which branch ran.
        /// </summary>
        private bool DriverProcess(IUSBDeviceBaseInfo usbDeviceInfo, out bool isBusDriver)
        {
            string hid, vid, pid, mi, os;

            String extraFiles = String.Empty;

            // OS descriptor sent with the list query so the server can match drivers to this
            // system.
            os = Common.OSUtils.GetCloudDriverOSInfo().ToString();

            isBusDriver = false;

            Dictionary<string, KeyValuePair<string, string>> cloudDriverList = null;

            //先处理数字签名的Bus驱动
            if (NeedInstallBusDriver(usbDeviceInfo))
            {
                Trace.WriteLine("Begin Process Cloud Bus Driver");

                //当前的Hid为Bus设备的Hid
                isBusDriver = true;

                // The bus branch keys the query on the device Id. VID and PID are lowercase
                // four-digit hex, so 0x2A becomes "002a".
                hid = DeviceHelper.GetOurHardwareId(usbDeviceInfo.Id);
                vid = usbDeviceInfo.DeviceNode.VID.ToString("x4");
                pid = usbDeviceInfo.DeviceNode.PID.ToString("x4");
            }
            else if (NeedInstallADBDriver(usbDeviceInfo))
            {
                Trace.WriteLine("Begin Process Cloud ADB Driver");
                isBusDriver = false;

                //当前的Hid为Adb设备的Hid
                var adbDeviceInfo = usbDeviceInfo.FindExpectInterface();

                // The ADB branch keys the query on the expected interface's hardware ID. Its MI
                // value is sent in the extraFiles slot, which stays empty for bus queries.
                hid = DeviceHelper.GetOurHardwareId(adbDeviceInfo.HardwareId);
                vid = adbDeviceInfo.VID.ToString("x4");
                pid = adbDeviceInfo.PID.ToString("x4");
                mi = DeviceHelper.GetMI(adbDeviceInfo.HardwareId);

                extraFiles = mi;
            }
            else
            {
                Trace.WriteLine("No need install Cloud Driver");
                //不需要更新，直接退出
                return true;
            }

            //下载驱动列表
            GetCloudDriverListTask getCloudDriverListTask = new GetCloudDriverListTask(hid, vid, pid, extraFiles, os);
            // Runs synchronously inside this task. The dictionary keys are not used: each value's
            // Key is sent as qid and its Value as uid.
            base.ExecuteTask(getCloudDriverListTask);
            cloudDriverList = getCloudDriverListTask.CloudDriverList;

            Trace.WriteLine(String.Format("Cloud Driver Count:{0}", cloudDriverList.Count));

            // An empty candidate list fails the pass without any report.
            if (cloudDriverList.Count <= 0)
                return false;
            else
            {
                bool result = false;

                //最大处理次数
                int worktime = 4;

                //动态查询，直到下载驱动成功成功或失败重试4次前，持续动态查询更新。
                foreach (var driverItem in cloudDriverList)
                {
                    //如果下载次数已到，则退出
                    if (worktime <= 0)
                        break;

                    //退次计数
                    worktime--;

                    //驱动下载任务
                    var cloudDriverDownloadTask = new CloudDriverDownloadTask(driverItem.Value.Key, driverItem.Value.Value);

                    //下载包
                    bool downloaded = this.ExecuteTask(cloudDriverDownloadTask, string.Empty, TaskStep.DownloadFile, 0.6);

                    // Checked after the download, so a cancel skips both the status report and the
                    // install.
                    if (this.IsCancelled)
                        return false;

                    //驱动更新上报下载状态
                    WAFHelpers.SendWAFHttpRequest(UpdataDriverDownloadStatus,
                        new KeyValuePair<string, string>("qid", driverItem.Value.Key),
                        new KeyValuePair<string, string>("uid", driverItem.Value.Value),
                        new KeyValuePair<string, string>("result", downloaded ? "0" : "1"));


                    Trace.WriteLine(String.Format("Download Driver qid:{0} vid:{1} result:{2}", driverItem.Value.Key, driverItem.Value.Value, downloaded));

                    if (downloaded)
                    {
                       var driverFilePath = cloudDriverDownloadTask.DriverFilePath;

                        // Installs against the same USB device info, so the state re-check below
                        // sees the effect of the install.
                        CloudDriverInstallTask cloudDriverInstallTask = new CloudDriverInstallTask(usbDeviceInfo, driverFilePath, wndOwner, isBusDriver);

                       //安装包
                        result = this.ExecuteTask(cloudDriverInstallTask, "InstallDriver", TaskStep.InstallDriver, 0.4);

                        if (this.IsCancelled)
                            return false;

                        Trace.WriteLine(String.Format("Install Cloud Driver DriverFilePath:{0} result:{1}", driverFilePath, result));

                        // Success is judged by reading the device state again, not by the install
                        // task's return value. The two can disagree, and only the re-check stops
                        // the loop.
                        bool installsucuess = false;

                        //安装结果判断
                        if (isBusDriver)
                             installsucuess = !NeedInstallBusDriver(usbDeviceInfo);
                        else
                        {
                             var adbNodeInfo = usbDeviceInfo.FindExpectInterface();
                             var adbStatus = usbDeviceInfo.ExpectInterfaceStatus;

                            if (isBusDriver)
                                installsucuess = adbNodeInfo != null;
                            else
                                installsucuess = adbNodeInfo != null && adbStatus == DeviceNodeStatus.Ok;
                        }

                       //驱动更新上报安装状态
                        WAFHelpers.SendWAFHttpRequest(UpdataDriverInstallStatus,
                            new KeyValuePair<string, string>("qid", driverItem.Value.Key),
                            new KeyValuePair<string, string>("result", installsucuess ? "0" : "1"));

                        Trace.WriteLine(String.Format("Cloud Driver Install Result:{0}", installsucuess));

                        // Stops at the first verified install. Otherwise the next list entry is
                        // tried while attempts remain.
                        if (installsucuess)
                            break;
                    }
                }

                return result;
            }
        }
    }
}
