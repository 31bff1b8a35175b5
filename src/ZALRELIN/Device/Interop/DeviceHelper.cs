using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.IO;
using System.Threading;
using System.Globalization;
using Microsoft.Win32;

namespace ZALRELIN.Device.Interop
{
    // Provides methods to enumerate installed devices in system and query system devices information

    internal static partial class DeviceHelper
    {
        /// <summary>
        /// Recipient stored by RegisterDevicesNotify and reused by Scan; until registration runs it
        /// is the default HandleRef.
        /// </summary>
        static HandleRef handle;
        /// <summary>
        /// Register devices notification. Notification will come from <paramref name="hRecipient"/>
        /// </summary>
        /// <param name="hRecipient">Window handle that would process messages about device status changes</param>
        public static bool RegisterDevicesNotify(HandleRef hRecipient, USBDeviceArrivalNotification notif, EventHandler changed)
        {
            handle = hRecipient;
            // The changed handler is accepted but never stored or passed on here, so callers get
            // no callback through it from this method.
            return Android.AndroidUsbNotifier.StartMonitor(hRecipient, notif);
        }

        /// <summary>
        /// Stop devices notification.
        /// </summary>
        public static void StopDevicesNotify()
        {
            Android.AndroidUsbNotifier.StopMonitor();
        }

        /// <summary>
        /// Called to notificate about devices changes
        /// </summary>
        /// <param name="Msg"></param>
        /// <param name="WParam"></param>
        /// <param name="LParam"></param>
        public static void WmDeviceChange(int Msg, IntPtr WParam, IntPtr LParam)
        {

        }

        /// <summary>
        /// Force to scan devices and rebuild device list.
        /// </summary>
        /// <returns>Always null.</returns>
        public static List<string> Scan()
        {
            // Scan restarts the monitor with the stored recipient and a null notification, so it
            // depends on RegisterDevicesNotify having run first.
            Android.AndroidUsbNotifier.StartMonitor(handle, null);
            return null;
        }

        /// <summary>
        /// Check whether has pending install events.
        /// </summary>
        /// <param name="dwTimeout">Timeout duration in milliseconds</param>
        /// <returns><c>True</c> if waiting for pending install events timed out; otherwise, <c>False</c></returns>
        public static bool IsPendingInstallEvents(string deviceId, int dwTimeout)
        {
            // WaitNoPendingInstallEvents always returns Object0 here, so this always returns false
            // whatever the timeout.
            return WaitNoPendingInstallEvents(deviceId, dwTimeout) == WaitResult.Timeout;
        }

        /// <summary>
        /// Wait until there are no pending install events.
        /// </summary>
        /// <param name="dwTimeout">Timeout duration in milliseconds</param>
        /// <returns>The wait result</returns>
        public static WaitResult WaitNoPendingInstallEvents(string deviceId, int dwTimeout)
        {
            return WaitResult.Object0;
        }

        /// <summary>
        /// Get whether a interface is exclusively locked by its opener.
        /// </summary>
        /// <param name="interface_name">The interface name</param>
        /// <returns>Exclusively locked if true; otherwise false</returns>
        public static bool IsInterfaceLocked(string interface_name)
        {
            return false;
        }

        /// <summary>
        /// Get vendor name by vendor Id.
        /// </summary>
        /// <param name="vid">Vendor Id</param>
        /// <returns>Vendor name</returns>
        public static string GetVendorName(int vid)
        {
            try
            {
                // Enum.GetName returns null, not an empty string, when vid matches no
                // AndroidVenderIds member; the catch only covers thrown errors.
                return Enum.GetName(typeof(AndroidVenderIds), vid);
            }
            catch
            {
                return String.Empty;
            }
        }

        /// <summary>
        /// Get the device Pid
        /// </summary>
        /// <param name="deviceInstanceId">Device instance id</param>
        /// <returns>The device Pid</returns>
        public static string GetPid(string deviceInstanceId)
        {
            var deviceInfo =Android.AndroidUsbNotifier.GetDeviceInfo(deviceInstanceId);
            if (deviceInfo != null)
            {
                // Uppercase hex with no padding, so a product id of 0x0A1 gives "A1", not "00A1";
                // compare against ids formatted the same way.
                return deviceInfo.IdProduct.ToString("X",CultureInfo.InvariantCulture);
            }
            return String.Empty;
        }

        /// <summary>
        /// Get device Vid
        /// </summary>
        /// <param name="deviceInstanceId">Device instance id</param>
        /// <returns>The device Vid</returns>
        public static string GetVid(string deviceInstanceId)
        {
            var deviceInfo = Android.AndroidUsbNotifier.GetDeviceInfo(deviceInstanceId);
            if (deviceInfo != null)
            {
                 // Same unpadded uppercase hex as GetPid, for example vendor id 0x18D1 gives
                 // "18D1" and 0x0BB4 gives "BB4".
                 return deviceInfo.IdVendor.ToString("X", CultureInfo.InvariantCulture);
            }
            return String.Empty;
        }

        /// <summary>
        /// Get device MI
        /// </summary>
        /// <param name="deviceInstanceId">Device instance id</param>
        /// <returns>The device MI</returns>
        public static string GetMI(string deviceInstanceId)
        {
            return String.Empty;
        }

        /// <summary>
        /// Parse hardware id to our standard
        /// </summary>
        /// <param name="hardId">Device hardware id</param>
        /// <returns>Our standard hardware id</returns>
        public static string GetOurHardwareId(string hardId)
        {
            return hardId;
        }

        /// <summary>
        /// Get a dictionary from bus device match id to device instance id.
        /// </summary>
        /// <param name="busInstanceId">The device's bus device instance id</param>
        /// <returns>Dictionary from bus device match id to device instance id</returns>
        public static Dictionary<string, string> GetBusDeviceMatchIdMap(string busInstanceId)
        {
            Dictionary<string, string> busDeviceMatchIdMap = new Dictionary<string, string>();
            return busDeviceMatchIdMap;
        }

        /// <summary>
        /// Get device revId
        /// </summary>
        /// <param name="deviceHardwareId">Device hardware id</param>
        /// <returns>The device RevId</returns>
        public static string GetRevId(string deviceHardwareId)
        {
            // The argument is passed as the lookup key exactly as GetPid passes an instance id,
            // since hardware ids equal instance ids here.
            var deviceInfo = Android.AndroidUsbNotifier.GetDeviceInfo(deviceHardwareId);
            if (deviceInfo != null)
            {
                // BCDDevice is printed as plain hex, so 0x0100 becomes "100", with no dots between
                // the BCD digits.
                return deviceInfo.BCDDevice.ToString("X",CultureInfo.InvariantCulture);
            }
            return String.Empty;
        }

        /// <summary>
        /// Get SerialNumber
        /// </summary>
        /// <param name="deviceInstanceId">Device instance id</param>
        /// <returns>The device SerialNumber</returns>
        public static string GetSerialNumber(string deviceInstanceId)
        {
            var deviceInfo = Android.AndroidUsbNotifier.GetDeviceInfo(deviceInstanceId);
            if (deviceInfo != null)
            {
                return deviceInfo.SerialNumber;
            }
            return String.Empty;
        }

        /// <summary>
        /// Parse a device instance id, get its hardware id
        /// </summary>
        /// <param name="deviceInstanceId">The device instance id</param>
        /// <returns>The hardware id</returns>
        public static string ParseHardwareId(string deviceInstanceId)
        {
            // Instance id and hardware id are the same string here; GetDeviceNodeHardwareId and
            // GetOurHardwareId follow the same rule.
            return deviceInstanceId;
        }

        /// <summary>
        /// Check whether a device id is valid
        /// </summary>
        /// <param name="deviceId">The device id to be checked</param>
        /// <returns><c>true</c> if valid, otherwise <c>false</c></returns>
        public static bool IsDeviceIDValid(string deviceId)
        {
            return true;
        }

        /// <summary>
        /// Get device's children id
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <param name="includeSelf">Whether should include self</param>
        /// <param name="skipSucceed">Whether should skip devices whose status is succeed</param>
        /// <returns>The children instance ids</returns>
        public static List<string> GetChildrenIds(string deviceId, bool includeSelf, bool skipSucceed)
        {
            List<string> childrenIds = new List<string>();
            if (!String.IsNullOrEmpty(deviceId))
            {
                if (includeSelf)
                {
                    // With skipSucceed set, only nodes whose status is not Succeed are kept; a
                    // node whose handle cannot be opened keeps the default -1 status and counts as
                    // not Succeed.
                    if (!skipSucceed || GetDeviceNodeStatus(deviceId) != DevNodeStatus.Succeed)
                    {
                        childrenIds.Add(deviceId);
                    }
                }

                foreach (var childHandle in EnumChildNode(deviceId))
                {
                    if (!skipSucceed || GetDeviceNodeStatus(childHandle) != DevNodeStatus.Succeed)
                    {
                        string instId = GetDeviceNodeId(childHandle);
                        // Different child handles can map to the same instance id, and the parent
                        // itself may already be in the list.
                        if (!childrenIds.Contains(instId))  // no duplication
                        {
                            childrenIds.Add(instId);
                        }
                    }
                }

                // When nothing was collected and self was not asked for, a parent that is not
                // Succeed is still returned alone so callers get at least one id to act on.
                if (childrenIds.Count == 0 && !includeSelf && GetDeviceNodeStatus(deviceId) != DevNodeStatus.Succeed)
                {
                    childrenIds.Add(deviceId);
                }
            }
            return childrenIds;
        }

        /// <summary>
        /// Check whether a device is still exists in system, by its id.
        /// </summary>
        /// <param name="deviceId">The device id to be checked</param>
        /// <returns><c>false</c> if device is not exists, otherwise <c>true</c>.</returns>
        public static bool IsDeviceExists(string deviceId)
        {
            return Android.AndroidUsbNotifier.IsDeviceExists(deviceId);
        }

        /// <summary>
        /// Find the hub's children according to the hub's instance id.
        /// </summary>
        /// <param name="deviceId">The Hub device's instance id</param>
        /// <returns>The given device id.</returns>
        public static string FindHubChildren(string deviceId,Boolean isNewDev)
        {
            return deviceId;
        }

        /// <summary>
        /// Get device handle by device id
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device handle</returns>
        internal static SafeHandle GetDeviceNodeInst(string deviceId)
        {
            return Android.AndroidUsbNotifier.GetDeviceHandle(deviceId);
        }

        /// <summary>
        /// Get device id according to device handle
        /// </summary>
        /// <param name="hdev">Device handle of the device</param>
        /// <returns>The device instance id</returns>
        public static string GetDeviceNodeId(SafeHandle hdev)
        {
            return Android.AndroidUsbNotifier.GetDeviceId(hdev);
        }

        /// <summary>
        /// Get device's parent id
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The parent device instance id</returns>
        public static string GetParentId(string deviceId)
        {
            // Ids are treated as backslash separated paths, so the parent of "USB\VID_1\123" is
            // "USB\VID_1"; an id with no separator gives an empty string, and null gives null.
            return Path.GetDirectoryName(deviceId);
        }

        /// <summary>
        /// Get device's parent device handle
        /// </summary>
        /// <param name="handle">Device handle</param>
        /// <returns>The parent device handle</returns>
        private static SafeHandle GetParent(SafeHandle handle)
        {
            return Android.AndroidUsbNotifier.GetParent(handle);
        }

        /// <summary>
        /// Check whether there are pending device install events.
        /// </summary>
        /// <param name="dwTimeout">Millisecond time out</param>
        /// <returns>Always false</returns>
        public static bool IsPendingInstallEvents(int dwTimeout)
        {
            return false;
        }

        /// <summary>
        /// Get device's class guid
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device's class guid</returns>
        public static Guid GetDeviceNodeClassGuid(string deviceId)
        {
            var deviceInfo = Android.AndroidUsbNotifier.GetDeviceInfo(deviceId);
            if (deviceInfo!=null)
            {
                return deviceInfo.ClassGuid;
            }

            return Guid.Empty;
        }

        /// <summary>
        /// Get device's interface class guid
        /// </summary>
        /// <param name="handle">The device handle</param>
        /// <returns>The device's interface class guid</returns>
        internal static Guid GetDeviceNodeInterfaceGuid(SafeHandle handle)
        {
            var nodeInfo = GetDeviceNodeInterfaceInfo(handle);
            if (nodeInfo != null)
            {
                return nodeInfo.ClassGuid;
            }
            return Guid.Empty;
        }

        /// <summary>
        /// Get device's symbol link name
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device's symbol link path</returns>
        public static string GetDeviceNodePath(string deviceId)
        {
            var deviceInfo = Android.AndroidUsbNotifier.GetDeviceInfo(deviceId);
            if (deviceInfo != null)
            {
                return deviceInfo.Id;
            }
            return String.Empty;
        }

        /// <summary>
        /// Get the device compatible ids
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device compatible ids</returns>
        public static string[] GetDeviceNodeCompatibleds(string deviceId)
        {
            List<string> compatibleIds = new List<string>();
           var devInfo= Android.AndroidUsbNotifier.GetDeviceInfo(deviceId);
           if (devInfo != null)
           {
               // The first two bytes of the two-digit hex fields come from the device descriptor;
               // class 0xFF, subclass 0x42, protocol 0x01 gives
               // "USB\Class_ff&SubClass_42&Prot_01".
               compatibleIds.Add(String.Format(@"USB\Class_{0:x2}&SubClass_{1:x2}&Prot_{2:x2}", devInfo.DeviceClass, devInfo.DeviceSubClass, devInfo.DeviceProtocol));
               // The shorter id without protocol follows the longer one, so the most specific
               // match comes first.
               compatibleIds.Add(String.Format(@"USB\Class_{0:x2}&SubClass_{1:x2}", devInfo.DeviceClass, devInfo.DeviceSubClass));
           }
            return compatibleIds.ToArray();
        }

        /// <summary>
        /// Get the device compatible ids
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <param name="classId"></param>
        /// <param name="subClassId"></param>
        /// <param name="protId"></param>
        /// <returns>The device compatible ids</returns>
        public static bool GetDeviceNodeCompatibleds(string deviceId, out int classId, out int subClassId, out int protId)
        {
            // Every out value is -1 when no info is found, which cannot clash with a real
            // descriptor byte in the range 0 to 255.
            classId = -1;
            subClassId = -1;
            protId = -1;
            
            var devInfo = Android.AndroidUsbNotifier.GetDeviceInfo(deviceId);
            if (devInfo != null)
            {
                classId = devInfo.DeviceClass;
                subClassId = devInfo.DeviceSubClass;
                protId=devInfo.DeviceProtocol;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Get the device's port number
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The port number</returns>
        public static int GetDeviceNodePortNum(string deviceId)
        {
            var devInfo = Android.AndroidUsbNotifier.GetDeviceInfo(deviceId);
            if (devInfo != null)
            {
                return devInfo.PortNum;
            }
            // Zero is returned for an unknown device, so callers cannot tell a missing device from
            // port 0 by this value alone.
            return 0;
        }

        /// <summary>
        /// Get the device's driver key
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The driver key</returns>
        public static string GetDeviceNodeDriverKey(string deviceId)
        {
            return String.Empty;
        }

        /// <summary>
        /// Get the device's friendly name
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device friendly name</returns>
        public static string GetDeviceNodeFriendlyName(string deviceId)
        {
            var devInfo = Android.AndroidUsbNotifier.GetDeviceInfo(deviceId);
            if (devInfo != null)
            {
                return devInfo.Name;
            }
            return String.Empty;
        }

        /// <summary>
        /// Get the device's description
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device description</returns>
        public static string GetDeviceNodeDescription(string deviceId)
        {
            var devInfo = Android.AndroidUsbNotifier.GetDeviceInfo(deviceId);
            if (devInfo != null)
            {
                return devInfo.Name;
            }
            return String.Empty;
        }

        /// <summary>
        /// Get the device's hardware id
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device hardware id</returns>
        public static string GetDeviceNodeHardwareId(string deviceId)
        {
            return deviceId;
        }

        /// <summary>
        /// Get the device's class
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device class</returns>
        public static string GetDeviceNodeClass(string deviceId)
        {
            var devInfo = Android.AndroidUsbNotifier.GetDeviceInfo(deviceId);
            if (devInfo != null)
            {
                return devInfo.ClientClass;
            }
            return String.Empty;
        }

        /// <summary>
        /// Force to rescan device.
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>Always false.</returns>
        public static bool RescanDrivers(string deviceId)
        {
            return false;
        }

        /// <summary>
        /// Get the device's status
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device status</returns>
        public static DevNodeStatus GetDeviceNodeStatus(string deviceId)
        {
            // -1 marks "unknown" for ids whose handle cannot be obtained; it matches no named
            // status, so checks for Succeed treat it as not present.
            DevNodeStatus devNodeStatus = unchecked((DevNodeStatus)(-1));
            SafeHandle handle = GetDeviceNodeInst(deviceId);
            if (handle != null)
            {
                devNodeStatus = GetDeviceNodeStatus(handle);
                // The handle is opened for this single query and closed here; the handle overload
                // below does not close what it is given.
                SafeHandleHelper.SafeClose(handle);
            }
            return devNodeStatus;
        }

        /// <summary>
        /// Get the device's capacility
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device capacility</returns>
        public static DevNodeCapacility GetDeviceNodeCapacility(string deviceId)
        {
            // The driver counts as loaded once the driver installer beside the program has
            // recorded an install for the id in its driver store (DriverStore/installed.txt, one
            // "id<TAB>inf" a line); the other flags are the same for every id.
            string installed = Path.Combine(ZALRELIN.Configuration.BaseConfig.AppPath, "DriverStore", "installed.txt");
            return (File.Exists(installed) && File.ReadLines(installed).Any(l => l.StartsWith(deviceId + "\t")) ? DevNodeCapacility.DriverLoaded : 0) |
                DevNodeCapacility.Disableable | DevNodeCapacility.Removable;
        }

        /// <summary>
        /// Get the device's status
        /// </summary>
        /// <param name="handle">Device handle</param>
        /// <returns>The device status</returns>
        private static DevNodeStatus GetDeviceNodeStatus(SafeHandle handle)
        {
            // Only two outcomes are reported: present counts as Succeed and anything else as
            // DeviceNotThere.
            if (Android.AndroidUsbNotifier.GetDeviceExist(handle))
            {
                return DevNodeStatus.Succeed;
            }
            return DevNodeStatus.DeviceNotThere;
        }

        /// <summary>
        /// Get the device's connection status
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device connection status</returns>
        public static USBConnectionStatus GetDeviceNodeConnectionStatus(string deviceId)
        {
            return Android.AndroidUsbNotifier.GetDeviceNodeConnectionStatus(deviceId);
        }

        /// <summary>
        /// Get device's physical name
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <returns>The device physical name</returns>
        public static string GetPhysicalDeviceObjectName(string deviceId)
        {
            return deviceId;
        }

        /// <summary>
        /// Eject device
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <param name="silent">Eject silently or shows messages</param>
        /// <returns>Always false.</returns>
        public static bool EjectDevice(string deviceId, bool silent)
        {
            return false;
        }

        /// <summary>
        /// Get device's node info
        /// </summary>
        /// <param name="deviceId">The device id</param>
        /// <param name="CM_DRP">The device info id to read</param>
        /// <returns>The device info result</returns>
        public static string GetDeviceNodeInfo(string deviceId, DevPropId CM_DRP)
        {
            switch(CM_DRP)
            {
                case DevPropId.CLASS:
                    return GetDeviceNodeClass(deviceId);
                case DevPropId.CLASSGUID:
                    // An unknown device yields the empty guid's text, all zeros, rather than an
                    // empty string.
                    return GetDeviceNodeClassGuid(deviceId).ToString();
                case DevPropId.SERVICE:
                    return string.Empty;
                case DevPropId.LOWERFILTERS:
                    return string.Empty;
                case  DevPropId.UPPERFILTERS:
                // UPPERFILTERS, FRIENDLYNAME and any id not listed fall through to
                // NotSupportedException, so callers must catch it for those ids.
                case DevPropId.FRIENDLYNAME:
                    break;
                case DevPropId.ADDRESS:
                    // Invariant culture keeps the port number in plain ASCII digits whatever the
                    // current locale.
                    return GetDeviceNodePortNum(deviceId).ToString(CultureInfo.InvariantCulture);
                default:
                    break;
            }
            throw new NotSupportedException();
        }

        /// <summary>
        /// Get device's node info by its id
        /// </summary>
        /// <param name="id">The device id</param>
        /// <param name="nodeInfo">Return the USBDevNodeInfo class object</param>
        /// <returns><c>true</c> if get the information, otherwise <c>false</c></returns>
        public static bool GetDeviceDescInfo(string id, out IUSBDeviceDescInfo nodeInfo)
        {
            nodeInfo = Android.AndroidUsbNotifier.GetDeviceInfo(id);
            return nodeInfo!=null;
        }

        /// <summary>
        /// Get device's node info by its handle
        /// </summary>
        /// <param name="handle">The device handle</param>
        /// <param name="nodeInfo">Return the USBDevNodeInfo class object</param>
        /// <returns><c>true</c> if get the information, otherwise <c>false</c></returns>
        public static bool GetDeviceDescInfo(SafeHandle handle, out IUSBDeviceDescInfo nodeInfo)
        {
            nodeInfo = Android.AndroidUsbNotifier.GetDeviceInfo(handle);
            return nodeInfo!=null;
        }

        /// <summary>
        /// Get device's node info by its hub and port number
        /// </summary>
        /// <param name="hubId">The hub device id</param>
        /// <param name="portNum">The port number</param>
        /// <param name="nodeInfo">Return the USBDevNodeInfo class object</param>
        /// <returns><c>true</c> if get the information, otherwise <c>false</c></returns>
        public static bool GetDeviceDescInfo(string hubId, int portNum, out IUSBDeviceDescInfo nodeInfo)
        {
            // Child handles come from the enumerable and are not closed in this loop, including
            // the one returned with the match.
            foreach(var handle in DeviceHelper.EnumChildNode(hubId))
            {
                if (DeviceHelper.GetDeviceDescInfo(handle, out nodeInfo))
                {
                    // Negative port numbers on either side never match, so -1 can be used as "no
                    // port".
                    if (nodeInfo.PortNum >= 0 && portNum >= 0 && nodeInfo.PortNum == portNum)
                    {
                        return true;
                    }
                }
            }
            // Reset so the out value is null, not the last child checked, when no port matches.
            nodeInfo = null;
            return false;
        }

        internal static IEnumerable<SafeHandle> EnumChildNode(string id)
        {
            return EnumChildNode(id, false);
        }

        /// <summary>
        /// isServicePlane is ignored; both overloads enumerate the same children.
        /// </summary>
        internal static IEnumerable<SafeHandle> EnumChildNode(string id, bool isServicePlane)
        {
            return new Android.DeviceNodeEnumerable(id);
        }

        internal static IEnumerable<IEnumDevNodeInfo> SetupEnumClassDevs(Guid guid,string enumerator,bool exclude_not_present)
        {
            return Android.AndroidUsbNotifier.SetupEnumClassDevs(guid, enumerator, exclude_not_present);
        }


        internal static IEnumerable<IEnumDevNodeInfo> SetupEnumDeviceInterfaces(Guid guid, string enumerator, bool exclude_not_present, bool exclude_removed, bool active_only)
        {
           return Android.AndroidUsbNotifier.SetupEnumDeviceInterfaces(guid, enumerator, exclude_not_present, exclude_removed, active_only);
        }

        public static bool StartListen(string path, IntPtr wndOwner)
        {
            bool result = false;
            // Returns false when no IO interface is known for path, as well as when Open fails.
            var ios = DeviceHelper.GetIOInterface(path);
            if (ios != null)
            {
                result = ios.Open(wndOwner);
            }
            return result;
        }

        public static IUSBIOInterface GetIOInterface(string path)
        {
            return Android.AndroidUsbNotifier.GetIOInterface(path);
        }


        public static void RemoveInterface(string path)
        {
            Android.AndroidUsbNotifier.RemoveInterface(path);
        }
    }
}
