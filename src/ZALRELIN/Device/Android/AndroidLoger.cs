using ZALRELIN.Common;

namespace ZALRELIN.Device.Android
{
    /// <summary>
    /// The log of the Android device: what it does, and (as detail) the packets of its sessions.
    /// </summary>
    static class AndroidLoger
    {
        public static void ActionLog(string message)
        {
            Loger.WriteLine("Android: " + message, LogLevel.Trace | LogLevel.Devices);
        }

        public static void PacketLog(object sender, string packet)
        {
            Loger.WriteLine("Android packet " + packet, LogLevel.Detail | LogLevel.Devices);
        }
    }
}
