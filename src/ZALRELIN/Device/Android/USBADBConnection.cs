using System;
using ZALRELIN.Device.Connection;

namespace ZALRELIN.Device.Android
{
	/// <summary>
	/// An Android phone on USB, reached through adb by the serial of its USB node (PSN). Waiting for it
	/// to be ready is WaitForDeviceTask; it is connected once adb has it as a device.
	/// </summary>
	internal class USBADBConnection : USBDeviceConnection, IAndroidDeviceConnection
	{
		public USBADBConnection(USBDeviceBaseInfo baseInfo) : base(baseInfo)
		{
			Port = -1;
		}

		/// <summary>
		/// A node that is there works, with the adb interface it shows, once its driver is loaded;
		/// without its driver only the node is there. The adb interface found among its children
		/// and adb's "device" state add their flags.
		/// </summary>
		public override DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			DeviceConnectPrepareStatus status = DeviceConnectPrepareStatus.None;
			if(DeviceInfo.DeviceNode.IsAvailable)
				status |= (Interop.DeviceHelper.GetDeviceNodeCapacility(DeviceInfo.DeviceNode.Id) & Interop.DevNodeCapacility.DriverLoaded) != 0
					? DeviceConnectPrepareStatus.Normal | DeviceConnectPrepareStatus.DeviceInterfaceOk : DeviceConnectPrepareStatus.DeviceNodeOk;
			if(DeviceInfo.ContainsExpertInterface())
				status |= DeviceConnectPrepareStatus.DeviceInterfaceOk;
			if(AdbHelper.GetDeviceState(null, DeviceInfo.PSN) == AndroidDeviceStatus.Device)
				status |= DeviceConnectPrepareStatus.Connected;
			return status;
		}

		/// <summary>
		/// A phone without its driver is not waited for: adb reaches it once the driver is installed.
		/// </summary>
		protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, IntPtr wndOwner, ConnectionOptions options)
		{
			return (ConnectPrepareCheck() & DeviceConnectPrepareStatus.Normal) == DeviceConnectPrepareStatus.Normal && task.ExecuteTask(new WaitForDeviceTask(this, expectState));
		}

		public override AsyncTask GetConnectTask(DeviceConnectionToStatus toStatus, IntPtr wndOwner, ConnectionOptions options, SyncCompletedHandler completed, object userState)
		{
			return AsyncTask.NewTask("Connect", delegate(AsyncTask task)
			{
				if(AdbHelper.GetDeviceState(task, DeviceInfo.PSN) != AndroidDeviceStatus.Device)
					return false;
				Status = DeviceConnectionStatus.Connected;
				return true;
			}, completed, userState);
		}

		protected override bool DoRetryAuth(IAsyncTaskExecution task, object userState)
		{
			return task.ExecuteTask(AdbHelper.GetRetryAuthTask(DeviceInfo.PSN));
		}

		/// <summary>
		/// Takes the serial again from the USB node; true when it changed to one adb lists.
		/// </summary>
		public bool FixPSN(IAsyncTaskExecution task)
		{
			string old = DeviceInfo.PSN;
			DeviceInfo.DeviceNode.Refresh();
			DeviceInfo.Refresh();
			return DeviceInfo.PSN != old && AdbHelper.GetDeviceState(task, DeviceInfo.PSN) != AndroidDeviceStatus.None;
		}

		public bool Forward(IAsyncTaskExecution task, ref int localPort, int remotePort)
		{
			return AdbHelper.Forward(task, ref localPort, remotePort, DeviceInfo.PSN);
		}

		public bool UnForward(IAsyncTaskExecution task, int localPort)
		{
			return AdbHelper.UnForward(task, localPort, DeviceInfo.PSN);
		}

		public bool IsSupportADB => true;

		public bool IsLocalConnection => false;

		public int Port { get; set; }
	}
}
