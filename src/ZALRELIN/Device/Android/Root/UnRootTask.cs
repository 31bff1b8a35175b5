using System;

namespace ZALRELIN.Device.Android.Root
{
	/// <summary>
	/// "adb unroot": restarts the phone's adb daemon without root, for the app data the transfer reads and writes.
	/// </summary>
	public class UnRootTask : AsyncTask
	{
		private readonly IDeviceConnection connection;

		public UnRootTask(IDeviceConnection connection, SyncCompletedHandler completed, object userState)
			: base(completed, userState)
		{
			this.connection = connection;
		}

		protected override bool OnWork(object workUserState)
		{
			string result;
			return AdbHelper.Execute(this, "unroot", connection.DeviceInfo.PSN, out result);
		}
	}
}
