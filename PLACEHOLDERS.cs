// Throwaway declarations of types other helpers write, with exactly the members 010 uses.
// The lead drops this file at merge and checks the real types have these members.
using System;
using System.Collections.Generic;

namespace ZALRELIN.Device.Android
{
    // 001 IAndroidDeviceConnection.cs
    public interface IAndroidDeviceConnection : IDeviceConnection
    {
        bool IsLocalConnection { get; }
    }

    // 001: used only by MobileDeviceTransferTask.ADBKillGuard (never called)
    public static class AdbHelper
    {
        public static bool Execute(IAsyncTaskExecution task, string command, string serialNumber, out string result) { throw new NotImplementedException(); }
    }
}

namespace ZALRELIN.Device.Android.Root
{
    // AppDataTransferTask roots the Android devices: ExecuteTask(new RootTask(connection, null, null), 0)
    public class RootTask : AsyncTask
    {
        public RootTask(IDeviceConnection connection, SyncCompletedHandler completed, object userState) { throw new NotImplementedException(); }
    }

    public class UnRootTask : AsyncTask
    {
        public UnRootTask(IDeviceConnection connection, SyncCompletedHandler completed, object userState) { throw new NotImplementedException(); }
    }
}

namespace ZALRELIN.Device.IOS
{
    // OTGHuaWeiDeviceTransferTask: BaseDevice.QuickBackup, BaseDevice.Info.{DisplayName, ProductType, UsedDataDiskSize}
    public interface IIOSDeviceConnection : IDeviceConnection
    {
        ZALRELIN.Device.IOS.Protocols.AMDevice BaseDevice { get; }
    }
}

namespace ZALRELIN.Device.IOS.Protocols
{
    // 008 AMDevice.cs
    public class AMDevice
    {
        public bool QuickBackup { get { throw new NotImplementedException(); } }
        public AMDeviceInfo Info { get { throw new NotImplementedException(); } }
    }

    public class AMDeviceInfo
    {
        public string DisplayName { get { throw new NotImplementedException(); } }
        public string ProductType { get { throw new NotImplementedException(); } }
        public long UsedDataDiskSize { get { throw new NotImplementedException(); } }
    }

    // AfcPerformTransferTask casts ((Service)afcFileService).Started
    public class Service
    {
        public bool Started { get { throw new NotImplementedException(); } }
    }

    // IAFCDevice.AFCServicePool is a List<AFCFileService>; GetFileTask(src, dst, completed, state).Start()
    // pulls one file; its completion's sender is the ReceiveItem (a TransferTask) with the paths.
    public class AFCFileService : Service
    {
        public class TransferTask : AsyncTask
        {
            public AFCFileService FileService { get { throw new NotImplementedException(); } }
        }

        public class ReceiveItem : TransferTask
        {
            public string sourcePath;
            public string destPath;
        }

        public ReceiveItem GetFileTask(string sourcePath, string destPath, SyncCompletedHandler completed, object userState) { throw new NotImplementedException(); }
    }
}

namespace ZALRELIN.Device
{
    // The start's DeviceManager: MobileDeviceTransferTask.ClearTransferCacheFiles resets every device.
    public static class DeviceManager
    {
        public static IDeviceCollect Devices { get { throw new NotImplementedException(); } }
    }

    // Framework type (008 uses it more fully as an IMutableDirectoryInfo): ClearTransferCacheFilesTask
    public class MutableDirectoryInfo
    {
        public MutableDirectoryInfo(string path) { throw new NotImplementedException(); }
        public bool Exists { get { throw new NotImplementedException(); } }
        public bool SafeDelete(bool recursive) { throw new NotImplementedException(); }
    }
}
