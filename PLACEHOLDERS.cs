// Throwaway declarations of the interop types another helper writes for real (005/006). The lead
// drops this file at merge. Behaviour mirrors 005's DeviceHelper.cs with no USB device present.
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device
{
    // 003 WaitReplugTask names it with no using of ZALRELIN.Device.Interop.
    public enum USBConnectionStatus
    {
        NoDeviceConnected = 0,
        DeviceConnected,
        Unconnected = NoDeviceConnected,
    }
}

namespace ZALRELIN.Device.Interop
{
    public enum WaitResult
    {
        Object0 = 0,
        Timeout,
        Success = Object0,
    }

    public enum DevNodeStatus
    {
        Succeed = 0,
        DeviceNotThere,
    }

    public enum USBConnectionSpeed
    {
        Low = 0,
        Full,
        High,
        Super,
    }

    public interface IUSBDeviceDescInfo
    {
        string Id { get; }
        string Manufacturer { get; }
        string Product { get; }
        string SerialNumber { get; }
        int IdVendor { get; }
        int IdProduct { get; }
        USBConnectionSpeed Speed { get; }
    }

    internal static partial class DeviceHelper
    {
        public static bool IsPendingInstallEvents(string deviceId, int dwTimeout) { return false; }
        public static WaitResult WaitNoPendingInstallEvents(string deviceId, int dwTimeout) { return WaitResult.Object0; }
        public static string GetVid(string deviceInstanceId) { return string.Empty; }
        public static string GetPid(string deviceInstanceId) { return string.Empty; }
        public static string GetMI(string deviceInstanceId) { return string.Empty; }
        public static string GetOurHardwareId(string hardId) { return hardId; }
        public static Dictionary<string, string> GetBusDeviceMatchIdMap(string busInstanceId) { return new Dictionary<string, string>(); }
        public static bool GetDeviceDescInfo(string id, out IUSBDeviceDescInfo nodeInfo) { nodeInfo = null; return false; }
        public static DevNodeStatus GetDeviceNodeStatus(string deviceId) { return unchecked((DevNodeStatus)(-1)); }
        public static USBConnectionStatus GetDeviceNodeConnectionStatus(string deviceId) { return USBConnectionStatus.NoDeviceConnected; }
        public static bool IsDeviceExists(string deviceId) { return false; }
        public static bool EjectDevice(string deviceId, bool silent) { return false; }
        public static bool RescanDrivers(string deviceId) { return false; }
        public static List<string> GetChildrenIds(string deviceId, bool includeSelf, bool skipSucceed) { return new List<string> { deviceId }; }
        public static string[] GetDeviceNodeCompatibleds(string deviceId) { return new string[0]; }
        public static string GetDeviceNodeHardwareId(string deviceId) { return deviceId; }
    }
}
