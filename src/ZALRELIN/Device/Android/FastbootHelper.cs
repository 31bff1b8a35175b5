using System.Diagnostics;

using ZALRELIN.Configuration;

namespace ZALRELIN.Device.Android
{
	/// <summary>
	/// Runs fastboot (the [Adb] FastbootPath of the settings, "fastboot" on PATH when unset) for a
	/// phone in its bootloader.
	/// </summary>
	internal static class FastbootHelper
	{
		private static AsyncProcessTask GetProcessTask(string cmd, string sn)
		{
			string args = string.IsNullOrEmpty(sn) ? cmd : string.Format("-s {0} {1}", sn, cmd);
			return new AsyncProcessTask(new ProcessStartInfo(BaseConfig.Instance.Adb.FastbootPath, args) { UseShellExecute = false, CreateNoWindow = true }, ExecuteWait.None, null, null);
		}

		/// <summary>
		/// Runs fastboot with cmd for the phone sn: empty when it succeeded, else what went wrong.
		/// </summary>
		public static string Execute(IAsyncTaskExecution task, string cmd, string sn)
		{
			AsyncProcessTask process = GetProcessTask(cmd, sn);
			bool ran = task != null ? task.ExecuteTask(process) : process.Start(true);
			if(ran && process.ExitCode == 0)
				return string.Empty;
			string message = (process.ErrorText + process.Output).Trim();
			return message.Length > 0 ? message : "fastboot failed";
		}

		/// <summary>
		/// A task that looks every second, until it is ended, whether fastboot lists the phone, raising
		/// "State: fastboot" or "State: unknown".
		/// </summary>
		public static IAsyncReadLineTask GetStatusWindowTask(IAsyncTaskExecution task, string sn)
		{
			return new StatusWindowTask(sn);
		}

		private class StatusWindowTask : AsyncReadLineTask
		{
			private readonly string sn;

			public StatusWindowTask(string sn)
				: base(null, null)
			{
				this.sn = sn;
			}

			protected override bool OnWork(object workUserState)
			{
				while(CanContinue)
				{
					AsyncProcessTask devices = GetProcessTask("devices", null);
					if(!ExecuteTask(devices))
						return false;
					bool listed = false;
					foreach(string line in devices.Output.Split('\n'))
						listed |= line.Split('\t')[0].Trim() == sn;
					OnNewOutputLine(listed ? "State: fastboot" : "State: unknown");
					Sleep(1000);
				}
				return true;
			}
		}
	}
}
