using System;
using System.Collections.Generic;
using System.IO;

using ZALRELIN.Configuration;
using ZALRELIN.Device.Android.ADB;

namespace ZALRELIN.Device.Android
{
	/// <summary>
	/// Runs adb (the [Adb] AdbPath of the settings, "adb" on PATH when unset) against the adb server at
	/// the settings' ServerPort, and asks that server for a phone's state and properties.
	/// </summary>
	internal static class AdbHelper
	{
		public static string AdbPath
		{
			get { return BaseConfig.Instance.Adb.AdbPath; }
		}

		/// <summary>
		/// The arguments of an adb command line that talks to the server of the settings.
		/// </summary>
		public static string Arguments(string cmd)
		{
			return string.Format("-P {0} {1}", BaseConfig.Instance.Adb.ServerPort, cmd);
		}

		/// <summary>
		/// adb with cmd for the phone sn (or none when sn is empty), as a task not yet started.
		/// </summary>
		public static AsyncTask GetExecuteTask(string cmd, string sn)
		{
			return new ADBCmdRequestTask(sn, cmd, null, null);
		}

		/// <summary>
		/// Runs adb with cmd for the phone sn (none when empty); result is what it printed. False when
		/// adb could not be run.
		/// </summary>
		public static bool Execute(IAsyncTaskExecution task, string cmd, string sn, out string result)
		{
			result = ADBProcessTask.Execute(task, Arguments(cmd), sn, AdbPath, null, null);
			return result != null;
		}

		public static bool StartServer(IAsyncTaskExecution task)
		{
			string result;
			return Execute(task, "start-server", string.Empty, out result);
		}

		/// <summary>
		/// Drops the phone's link from the server's side, so that it connects again and asks the user
		/// again to allow this computer.
		/// </summary>
		public static AsyncTask GetRetryAuthTask(string sn)
		{
			return GetExecuteTask("reconnect", sn);
		}

		/// <summary>
		/// Forwards localPort of 127.0.0.1 to remotePort of the phone. With a localPort of 0 adb picks a
		/// free one, which is left in localPort.
		/// </summary>
		public static bool Forward(IAsyncTaskExecution task, ref int localPort, int remotePort, string sn)
		{
			string result;
			if(!Execute(task, string.Format("forward tcp:{0} tcp:{1}", Math.Max(localPort, 0), remotePort), sn, out result) || result.Contains("error"))
				return false;
			int port;
			if(localPort <= 0)
			{
				if(!int.TryParse(result.Trim(), out port))
					return false;
				localPort = port;
			}
			return true;
		}

		/// <summary>
		/// Forwards the port of 127.0.0.1 to the same port of the phone.
		/// </summary>
		public static bool Forward(IAsyncTaskExecution task, int port, string sn)
		{
			return Forward(task, ref port, port, sn);
		}

		public static bool UnForward(IAsyncTaskExecution task, int localPort, string sn)
		{
			string result;
			return Execute(task, string.Format("forward --remove tcp:{0}", localPort), sn, out result) && !result.Contains("error");
		}

		/// <summary>
		/// The phones the adb server lists ("adb devices", which starts the server when needed),
		/// serial to state; null when adb could not be run.
		/// </summary>
		public static Dictionary<string, AndroidDeviceStatus> GetDevices(IAsyncTaskExecution task)
		{
			string result;
			if(!Execute(task, "devices", string.Empty, out result))
				return null;
			Dictionary<string, AndroidDeviceStatus> devices = new Dictionary<string, AndroidDeviceStatus>();
			foreach(string line in result.Split('\n'))
			{
				string[] fields = line.Trim().Split('\t');
				if(fields.Length == 2)
					devices[fields[0]] = GetDeviceState(fields[1]);
			}
			return devices;
		}

		/// <summary>
		/// The state of the phone sn: None when the server does not list it, Unknown when the server
		/// could not be asked.
		/// </summary>
		public static AndroidDeviceStatus GetDeviceState(IAsyncTaskExecution task, string sn)
		{
			if(string.IsNullOrEmpty(sn))
				return AndroidDeviceStatus.None;
			StateTask state = new StateTask(sn, false);
			bool done = task != null ? task.ExecuteTask(state) : state.Start(true);
			return done ? GetDeviceState(state.Reply) : AndroidDeviceStatus.Unknown;
		}

		/// <summary>
		/// The status of a state as adb names it; empty means the phone is not there.
		/// </summary>
		public static AndroidDeviceStatus GetDeviceState(string state)
		{
			switch(state)
			{
				case "":
					return AndroidDeviceStatus.None;
				case "device":
					return AndroidDeviceStatus.Device;
				case "offline":
					return AndroidDeviceStatus.Offline;
				case "unauthorized":
				case "authorizing":
					return AndroidDeviceStatus.Auth;
				case "recovery":
				case "sideload":
				case "rescue":
					return AndroidDeviceStatus.Recovery;
				case "bootloader":
				case "fastboot":
					return AndroidDeviceStatus.Fastboot;
			}
			return AndroidDeviceStatus.Unknown;
		}

		/// <summary>
		/// A task that asks the phone's state every second until it is ended, raising each answer as a
		/// "State: x" line (x "unknown" while the server does not list the phone). Its DeviceSn may be
		/// changed while it runs.
		/// </summary>
		public static IAsyncReadLineTask GetStatusWindowTask(IAsyncTaskExecution task, string sn)
		{
			return new StateTask(sn, true);
		}

		public static bool GetDeviceProp(IAsyncTaskExecution task, string sn, string prop, int timeout, out string value)
		{
			ADBGetShellPropTask get = new ADBGetShellPropTask(sn, prop, null, null);
			get.Start();
			bool done = task != null ? task.WaitTaskDone(get, timeout) : get.WaitDone(timeout);
			if(!done)
				get.Cancel();
			value = done && get.PropValue != null ? get.PropValue.Trim() : null;
			return !string.IsNullOrEmpty(value);
		}

		public static bool GetDeviceModel(IAsyncTaskExecution task, string sn, out string model)
		{
			return GetDeviceProp(task, sn, "ro.product.model", 20000, out model);
		}

		public static bool GetDeviceManufacturer(IAsyncTaskExecution task, string sn, out string manufacturer)
		{
			return GetDeviceProp(task, sn, "ro.product.manufacturer", 20000, out manufacturer);
		}

		public static bool GetDeviceBuildVersion(IAsyncTaskExecution task, string sn, int timeout, out string version)
		{
			return GetDeviceProp(task, sn, "ro.build.version.release", timeout, out version);
		}

		public static bool GetDeviceBuildSdk(IAsyncTaskExecution task, string sn, int timeout, out string sdk)
		{
			return GetDeviceProp(task, sn, "ro.build.version.sdk", timeout, out sdk);
		}

		/// <summary>
		/// Asks the server the state of the phone DeviceSn (host-serial:SN:get-state): once, or, for a
		/// status window, every second while the task runs. Reply is adb's word, empty when the phone
		/// is not listed.
		/// </summary>
		private class StateTask : ADBTransportTask
		{
			private readonly bool window;

			public StateTask(string sn, bool window)
				: base(sn, null, null)
			{
				this.window = window;
			}

			public string Reply { get; private set; }

			protected override bool OnWork(object workUserState)
			{
				do
				{
					Reply = Ask();
					if(Reply == null)
						return false;
					OnNewOutputLine("State: " + (Reply.Length == 0 ? "unknown" : Reply));
					if(window)
						Sleep(1000);
				}
				while(window && CanContinue);
				return true;
			}

			private string Ask()
			{
				if(!transport.Connect(this, true, false))
					return null;
				try
				{
					if(transport.SendRequest("host-serial:" + DeviceSn + ":get-state"))
						return transport.ReadString();
					// The server fails a phone it does not list: "device 'SN' not found".
					return transport.Status == AdbResponseStatus.Failure && ErrorText.Contains("not found") ? string.Empty : null;
				}
				catch(IOException)
				{
					return null;
				}
				finally
				{
					transport.Close();
				}
			}
		}
	}
}
