/*
 * Handles an Android device reached by network ADB, using DeviceInfo.PSN as its serial. Waiting
 * for readiness issues a connect command and then runs WaitForDeviceTask. Eject and stop-listen
 * issue a disconnect and report the device lost. Shutdown chooses a reboot command by its kind and
 * the current working mode. Auth retries are queued on a single-task scheduler, and forwarding
 * delegates to AdbHelper.
 */
using System;
using System.Net;

namespace ZALRELIN.Device.Android
{
	internal class WirelessADBConnection : WirelessConnection, IAndroidDeviceConnection
	{
		/// <summary>
		/// Each instance has its own scheduler; a retry task is added to it before being executed.
		/// </summary>
		private readonly IAsyncTaskScheduler AuthScheduler = new SingleAsyncTaskScheduler();

		public WirelessADBConnection(DeviceBaseInfo baseInfo) : base(baseInfo, DeviceConnectionMode.LAN)
		{
		}

		public override DeviceConnectPrepareStatus ConnectPrepareCheck()
		{
			return DeviceConnectPrepareStatus.Ready;
		}

		protected override bool DoWaitReady(IAsyncTaskExecution task, WaitReadyState expectState, IntPtr wndOwner, ConnectionOptions options)
		{
			string strResult;
			DeviceWorkingMode workingMode = DeviceInfo.WorkingMode;
			// Recovery or Fastboot mode fails at once as Poweroff, without a connect attempt.
			if(workingMode == DeviceWorkingMode.RecoveryMode || workingMode == DeviceWorkingMode.FastbootMode)
			{
				Status = DeviceConnectionStatus.Poweroff;
				return false;
			}
			else
			{
				// Connect takes the PSN as its argument with an empty serial, unlike the usb
				// command below, which targets the PSN.
				if(AdbHelper.Execute(task, string.Format("connect {0}", DeviceInfo.PSN), string.Empty, out strResult))
				{
					WaitForDeviceTask waitDeviceTask = new WaitForDeviceTask(this, expectState);
					return task.ExecuteTask(waitDeviceTask);
				}
			}
			return false;
		}

		protected override bool DoShutdown(IAsyncTaskExecution task, DeviceShutdownKind kind)
		{
			// Reboot maps to "reboot" and FastbootReboot to "reboot-bootloader". RecoveryReboot
			// gets "reboot recovery" only in normal or recovery mode, and other kinds leave the
			// command empty.
			if(CheckAndRecordRebootNotPreventing(kind))
			{
                string rebootCmd = string.Empty;
				switch(kind)
				{
					case DeviceShutdownKind.Reboot:
						rebootCmd = "reboot";
						break;
					case DeviceShutdownKind.FastbootReboot:
						rebootCmd = "reboot-bootloader";
						break;
				}
				switch(DeviceInfo.WorkingMode)
				{
					case DeviceWorkingMode.Normal:
					case DeviceWorkingMode.RecoveryMode:
						if(OnShutdowning(kind))
						{
							if(kind == DeviceShutdownKind.RecoveryReboot)
                                rebootCmd = "reboot recovery";
							return task.ExecuteTask(AdbHelper.GetExecuteTask(rebootCmd, DeviceInfo.PSN));
						}
						break;
					case DeviceWorkingMode.DownloadMode:
					case DeviceWorkingMode.FastbootMode:
						if(OnShutdowning(kind))
							return string.IsNullOrEmpty(FastbootHelper.Execute(task, rebootCmd, DeviceInfo.PSN));
						break;
				}
			}
			return false;
		}

		protected override bool DoRetryAuth(IAsyncTaskExecution task, object userState)
		{
			AsyncTask runTask = AdbHelper.GetRetryAuthTask(DeviceInfo.PSN);
			AuthScheduler.Add(runTask);
			return task.ExecuteTask(runTask);
		}

		public bool Forward(IAsyncTaskExecution task, ref int localPort, int remotePort)
		{
			return AdbHelper.Forward(task, ref localPort, remotePort, DeviceInfo.PSN);
		}

		public bool UnForward(IAsyncTaskExecution task, int localPort)
		{
			return AdbHelper.UnForward(task, localPort, DeviceInfo.PSN);
		}

		protected override bool DoEject(IAsyncTaskExecution task, EjectDeviceOptions options)
		{
			string strResult;
			bool result = AdbHelper.Execute(task, string.Format("disconnect {0}", DeviceInfo.PSN), string.Empty, out strResult);
			if(result)
				OnLosted();
			return result;
		}

		protected override bool DoStartTcpListen(IAsyncTaskExecution task, IPEndPoint host)
		{
			return false;
		}
		protected override bool DoStopTcpListen(IAsyncTaskExecution task)
		{
			string msg;
			// Switches the device back to USB first; this result is ignored, and only the
			// disconnect decides the return value.
			AdbHelper.Execute(task, "usb", DeviceInfo.PSN, out msg);

			bool result = AdbHelper.Execute(task, string.Format("disconnect {0}", DeviceInfo.PSN), string.Empty, out msg);
			if(result)
				OnLosted();
			return result;
		}

		public bool IsSupportADB => true;

        public bool IsLocalConnection => false;

		public string WiFiAddress => DeviceInfo.Id;

		public int Port
		{
			// The port is always -1 and the setter discards its value.
			get { return -1; }
			set { }
		}
	}
}
