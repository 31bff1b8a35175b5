using System;

namespace ZALRELIN.Device.Android.Root
{
	/// <summary>
	/// "adb root": restarts the phone's adb daemon as root, for the app data the transfer reads and writes.
	/// </summary>
	public class RootTask : AsyncTask
	{
		private readonly IDeviceConnection connection;

		public RootTask(IDeviceConnection connection, SyncCompletedHandler completed, object userState)
			: base(completed, userState)
		{
			this.connection = connection;
		}

		protected override bool OnWork(object workUserState)
		{
			string result;
			return AdbHelper.Execute(this, "root", connection.DeviceInfo.PSN, out result);
		}
	}
}
