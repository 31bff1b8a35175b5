/*
 * Contract for Android connections: ADB support, local-connection flag, port, and port forwarding
 * with its removal.
 */
namespace ZALRELIN.Device.Android
{
	public interface IAndroidDeviceConnection : IDeviceConnection
	{
		bool IsSupportADB { get; }

		bool IsLocalConnection { get; }

		int Port { get; set; }

		bool Forward(IAsyncTaskExecution task, ref int localPort, int remotePort);

		bool UnForward(IAsyncTaskExecution task, int localPort);
	}
}
