/*
 * Async task that polls a device's ADB state until it becomes usable or reaches a state where
 * waiting ends, updating the connection's status and raising step notifications along the way.
 * OnWork hooks DeviceInfo.Changed so that a new PSN is pushed into the status-window task while it
 * runs. DoWait polls AdbHelper.GetDeviceState and, unless the device already reports Device, runs
 * WaitForDevice, whose "State:" output lines are handled by OnADBStatus. OnADBStatus completes the
 * inner task on success or failure states and retries FixPSN when a state repeats too long. Once
 * the device is ready, LoadInfo fills in the model, manufacturer, OS version and brand.
 */
using System;
using System.Diagnostics;
using System.Reflection;
using ZALRELIN.Common;
using ZALRELIN.Device.Connection;

namespace ZALRELIN.Device.Android
{
	internal class WaitForDeviceTask : AsyncTask
	{
		private DeviceConnection connection;
		private WaitReadyState expectState;
		/// <summary>
		/// Status-window task created by WaitForDevice; OnDeviceInfoChanged and OnADBStatus read it
		/// while it runs.
		/// </summary>
		private IAsyncReadLineTask waitDeviceTask;
		/// <summary>
		/// Together with stateWatch, measures how long the same state text has been reported.
		/// </summary>
		private string lastState;
		private Stopwatch stateWatch;

		public WaitForDeviceTask(DeviceConnection connection, WaitReadyState expectState)
		{
			this.connection = connection;
			this.expectState = expectState;
			// Clears the tip status, which the NeedReplug and NeedAuth checks below compare
			// against.
			this.connection.TipStatus = DeviceConnectionTipStatus.None;
		}

		private void OnDeviceInfoChanged(object sender, EventArgs e)
		{
			// Only tasks implementing IADBTransportTask can be retargeted; an empty PSN is
			// ignored, so the task keeps its previous serial.
			IADBTransportTask task = waitDeviceTask as IADBTransportTask;
			if(task != null)
			{
				string sn = connection.DeviceInfo.PSN;
				if(!string.IsNullOrEmpty(sn))
					task.DeviceSn = sn;
			}
		}

		protected override bool OnWork(object workUserState)
		{
			DeviceBaseInfo deviceInfo = connection.DeviceInfo;
			// The handler is removed in finally, so the device info stops calling into this task
			// even when DoWait throws.
			deviceInfo.Changed += OnDeviceInfoChanged;
			try
			{
				return DoWait(deviceInfo);
			}
			finally
			{
				deviceInfo.Changed -= OnDeviceInfoChanged;
			}
		}

		private bool DoWait(DeviceBaseInfo deviceInfo)
		{
			bool ok = false;
			// Limits the Qualcomm-diag offline fix to one attempt per wait.
			bool fixed_mi_unknown = false;
			while(CanContinue && !ok)
			{
				AndroidDeviceStatus adbState = AdbHelper.GetDeviceState(this, deviceInfo.PSN);
				// For Online, any state other than Unknown or None counts: Auth or Offline, for
				// example, end the wait with true at once.
				if(expectState == WaitReadyState.Online)
				{
					ok = (adbState != AndroidDeviceStatus.Unknown && adbState != AndroidDeviceStatus.None);
					if(ok)
						break;
				}
				switch(adbState)
				{
					// Fastboot and Recovery end the wait with false after recording the mode and
					// marking the connection Poweroff.
					case AndroidDeviceStatus.Fastboot:
						deviceInfo.WorkingMode = DeviceWorkingMode.FastbootMode;
						connection.Status = DeviceConnectionStatus.Poweroff;
						return false;

					case AndroidDeviceStatus.Recovery:
						deviceInfo.WorkingMode = DeviceWorkingMode.RecoveryMode;
						connection.Status = DeviceConnectionStatus.Poweroff;
						return false;

					case AndroidDeviceStatus.Offline:
						// Over USB, a prepare check that has every QcDiagMask bit triggers one fix
						// attempt, and `continue` re-polls when that fix succeeds. Otherwise
						// NeedReplug is raised unless it was already tipped, and the wait ends
						// with false. Non-USB connections fall through to the status window.
						USBDeviceConnection usbConn = connection as USBDeviceConnection;
						if(usbConn != null)
						{
							DeviceConnectPrepareStatus prepareStatus = usbConn.ConnectPrepareCheck();
							if((prepareStatus & DeviceConnectPrepareStatus.QcDiagMask) == DeviceConnectPrepareStatus.QcDiagMask)
							{
								if(!fixed_mi_unknown)
								{
									fixed_mi_unknown = true;
									if(ExecuteTask(usbConn.GetFixOfflineTask(true)))
										continue;
								}
							}

							if(connection.TipStatus != DeviceConnectionTipStatus.NeedReplug)
							{
								connection.Status = DeviceConnectionStatus.NeedReplug;
								OnStepChanging("NeedReplug", TaskStep.NeedReplug);
							}
							return false;
						}
						break;

					// Auth retries authorization and raises NeedAuth only when that tip is not
					// already showing, then keeps waiting.
					case AndroidDeviceStatus.Auth:
						connection.Status = DeviceConnectionStatus.Auth;
						if(connection.TipStatus != DeviceConnectionTipStatus.NeedAuth)
						{
							ExecuteTask(connection.GetRetryAuthTask(null, null));
							OnStepChanging("NeedAuth", TaskStep.NeedAuth);
						}
						break;
				}

				// A Device state skips the status window; otherwise WaitForDevice's result
				// decides, and ok is set inside the condition.
				if(adbState == AndroidDeviceStatus.Device || (ok = WaitForDevice(this, deviceInfo, adbState)))
				{
					ok = true;
					connection.Status = DeviceConnectionStatus.Online;
					OnStepChanging("Ready", TaskStep.Ready);

					LoadInfo();
					break;
				}
				else
				{
					// On failure, the status set by OnADBStatus picks the pause: Auth sleeps 500,
					// Poweroff re-polls at once, and Offline, Connecting or Error try FixPSN and
					// sleep 3000 before looping.
					switch(connection.Status)
					{
						case DeviceConnectionStatus.Auth:
							adbState = AndroidDeviceStatus.Auth;
							Sleep(500);
							break;

						case DeviceConnectionStatus.Poweroff:
							adbState = AndroidDeviceStatus.Recovery;
							break;

						case DeviceConnectionStatus.Offline:
						case DeviceConnectionStatus.Connecting:
						case DeviceConnectionStatus.Error:
							{
								USBADBConnection androidConn = connection as USBADBConnection;
								if(androidConn != null)
									androidConn.FixPSN(this);
							}
							adbState = AdbHelper.GetDeviceState(this, deviceInfo.PSN);
							Sleep(3000);
							break;
					}
				}
			}

			return ok;
		}

		private bool WaitForDevice(IAsyncTaskExecution task, DeviceBaseInfo deviceInfo, AndroidDeviceStatus adbState)
		{
			bool ok = false;
			string sn = deviceInfo.PSN;
			// Without a PSN no task is started and false is returned.
			if(!string.IsNullOrEmpty(sn))
			{
				bool isCancellable = false;

				waitDeviceTask = null;
				try
				{
					// Fastboot mode uses FastbootHelper's status window; any other mode uses
					// ADB's.
					if(deviceInfo.WorkingMode == DeviceWorkingMode.FastbootMode)
						waitDeviceTask = FastbootHelper.GetStatusWindowTask(task, sn);
					else
						waitDeviceTask = AdbHelper.GetStatusWindowTask(task, sn);

					// Set only once a task exists, so the finally block unhooks the handler and
					// closes the process only for a task that was actually created.
					isCancellable = true;
					waitDeviceTask.NewOutputLine += OnADBStatus;
					stateWatch = Stopwatch.StartNew();
					ok = task.ExecuteTask(waitDeviceTask);
				}
				finally
				{
					if(isCancellable && waitDeviceTask != null)
					{
						waitDeviceTask.NewOutputLine -= OnADBStatus;

						AsyncProcessTask procTask = waitDeviceTask as AsyncProcessTask;
						if(procTask != null)
							procTask.CloseProcess(true);
					}
				}
			}
			return ok;
		}

		/// <summary>
		/// Only lines starting with "State:" (any case) count; for example, "State: device" trims
		/// to "device", maps to Device and completes the inner task with true.
		/// </summary>
		private void OnADBStatus(object sender, AsyncTaskReadLineEventArgs e)
		{
			Loger.WriteLine(string.Format("OnADBStatus {0}", e.Result), LogLevel.Debug);
			string str = e.Result;
			if(!string.IsNullOrEmpty(str) && str.StartsWith("State:", StringComparison.OrdinalIgnoreCase))
			{
				DeviceBaseInfo deviceInfo = connection.DeviceInfo;

				string state = str.Substring("State:".Length).Trim();
				AndroidDeviceStatus adbState = AdbHelper.GetDeviceState(state);
				// A changed state restarts the timer. After more than 20 seconds in the same
				// state, the timer restarts, and for Unknown or Offline FixPSN is tried. If that
				// fix succeeds, lastState is cleared and this line is not processed further.
				if(state != lastState)
				{
					lastState = state;
					stateWatch = Stopwatch.StartNew();
				}
				else if(stateWatch.Elapsed.TotalSeconds > 20)
				{
					lastState = state;
					stateWatch = Stopwatch.StartNew();

					if(adbState == AndroidDeviceStatus.Unknown || adbState == AndroidDeviceStatus.Offline)
					{
						USBADBConnection androidConn = connection as USBADBConnection;
						if(androidConn != null && androidConn.FixPSN(waitDeviceTask as IAsyncTaskExecution))
						{
							lastState = string.Empty;
							return;
						}
					}
				}

				switch(adbState)
				{
					case AndroidDeviceStatus.None:
					case AndroidDeviceStatus.Unknown:
						break;
					case AndroidDeviceStatus.Device:
						e.Task.FireCompleted(true);
						break;
					case AndroidDeviceStatus.Fastboot:
						if(expectState == WaitReadyState.Online)
							e.Task.FireCompleted(false);
						else
						{
							deviceInfo.WorkingMode = DeviceWorkingMode.FastbootMode;
							connection.Status = DeviceConnectionStatus.Poweroff;
						}
						break;
					case AndroidDeviceStatus.Recovery:
						if(expectState == WaitReadyState.Online)
							e.Task.FireCompleted(false);
						else
						{
							deviceInfo.WorkingMode = DeviceWorkingMode.RecoveryMode;
							connection.Status = DeviceConnectionStatus.Poweroff;
						}
						break;
					case AndroidDeviceStatus.Offline:
						IUSBDeviceBaseInfo usbDeviceInfo = connection.DeviceInfo as IUSBDeviceBaseInfo;
						// A missing driver, or a PSN that is empty or contains '&', leaves the
						// wait running. A USB device without the expert interface ends both the
						// inner task and this task with false.
						if((usbDeviceInfo != null && usbDeviceInfo.DriverInstallState == DeviceDriverInstallState.Missing) ||
							(usbDeviceInfo != null && (string.IsNullOrEmpty(usbDeviceInfo.PSN) ||
							usbDeviceInfo.PSN.Contains("&"))))
						{
							break;
						}
						else if(usbDeviceInfo != null && !usbDeviceInfo.ContainsExpertInterface())
						{
							e.Task.FireCompleted(false);
							this.FireCompleted(false);
						}

						connection.Status = DeviceConnectionStatus.NeedReplug;
						// The NeedReplug step and inner completion happen only when that tip is
						// not already shown.
						if(connection.TipStatus == DeviceConnectionTipStatus.NeedReplug)
							break;

						e.Task.OnStepChanging("NeedReplug", TaskStep.NeedReplug);
						e.Task.FireCompleted(false);
						break;
					case AndroidDeviceStatus.Auth:
						Loger.WriteLine(string.Format("OnADBStatus NeedAuth", e.Result), LogLevel.Debug);

						// An Online expectation stops the wait; otherwise the status becomes Auth
						// and waiting continues.
						if(expectState == WaitReadyState.Online)
							e.Task.FireCompleted(false);
						else
						{
							connection.Status = DeviceConnectionStatus.Auth;
							if(connection.TipStatus != DeviceConnectionTipStatus.NeedAuth)
								e.Task.OnStepChanging("NeedAuth", TaskStep.NeedAuth);
						}
						break;
				}
			}
		}

		private void LoadInfo()
		{
			DeviceBaseInfo deviceInfo = connection.DeviceInfo;
			USBDeviceBaseInfo dbi = deviceInfo as USBDeviceBaseInfo;
			bool modelDetected = deviceInfo.ModelDetected;
			bool factoryDetected = deviceInfo.ManufacturerDetected;
			// Model and manufacturer are read over ADB for non-USB connections, and for USB
			// devices only when they were not detected and there is no WPD name.
			if(connection.Mode != DeviceConnectionMode.USB ||
				(!modelDetected && (dbi == null || !dbi.HasWpdName)))
			{
				string model;
				if(AdbHelper.GetDeviceModel((IAsyncTaskExecution)this, deviceInfo.PSN, out model))
					deviceInfo.Model = model.UpperFirstChar();
			}
			if(connection.Mode != DeviceConnectionMode.USB ||
				(!factoryDetected && (dbi == null || !dbi.HasWpdName)))
			{
				string manufacturer;
				if(AdbHelper.GetDeviceManufacturer((IAsyncTaskExecution)this, deviceInfo.PSN, out manufacturer))
					deviceInfo.Manufacturer = manufacturer.UpperFirstChar();
			}

			string strVersion;
			if(AdbHelper.GetDeviceBuildVersion(this, deviceInfo.PSN, 20000, out strVersion))
			{
				try
				{
					// System.Version needs at least two parts, so "9" becomes "9.0"; values not
					// starting with a digit are skipped, and parse errors are only logged.
					if(!string.IsNullOrEmpty(strVersion) && !strVersion.Contains("."))
						strVersion += ".0";
					if(char.IsDigit(strVersion, 0))
						deviceInfo.OSVersion = new Version(strVersion);
				}
				catch(Exception e)
				{
					Loger.WriteLine("Load Version Error: ", e);
				}
			}

			// Falls back to the SDK level: "20" or "21" gives 5.0 and "22" gives 5.1. Any other
			// value is compared as text, so "23" gives 5.0 while "19" leaves the version unset.
			if(deviceInfo.OSVersion == null || deviceInfo.OSVersion.Major == 0)
			{
				if(AdbHelper.GetDeviceBuildSdk(this, deviceInfo.PSN, 20000, out strVersion))
				{
					try
					{
						switch(strVersion)
						{
							case "20":
							case "21":
								deviceInfo.OSVersion = new Version(5, 0);
								break;
							case "22":
								deviceInfo.OSVersion = new Version(5, 1);
								break;
							default:
								if(string.Compare(strVersion, "20") > 0)
									deviceInfo.OSVersion = new Version(5, 0);
								break;
						}
					}
					catch(Exception e)
					{
						Loger.WriteLine("Load Version Sdk Error: ", e);
					}
				}
			}

			string strBrand;
			// The brand is queried only when none is known yet.
			if(string.IsNullOrEmpty(deviceInfo.Brand) && AdbHelper.GetDeviceProp(this, deviceInfo.PSN, "ro.product.brand", 20000, out strBrand))
				deviceInfo.Brand = strBrand;
		}
	}
}
