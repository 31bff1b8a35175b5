using System.Net.NetworkInformation;
using System.Net.Sockets;

namespace ZALRELIN.Common
{
    public static class IPHelper
    {
        /// <summary>
        /// The first IPv4 address of a working network interface other than loopback; empty when
        /// there is none.
        /// </summary>
        public static string GetIPAddress()
        {
            foreach (NetworkInterface adapter in NetworkInterface.GetAllNetworkInterfaces())
            {
                if (adapter.OperationalStatus != OperationalStatus.Up
                    || adapter.NetworkInterfaceType == NetworkInterfaceType.Loopback)
                    continue;
                foreach (UnicastIPAddressInformation address in adapter.GetIPProperties().UnicastAddresses)
                {
                    if (address.Address.AddressFamily == AddressFamily.InterNetwork)
                        return address.Address.ToString();
                }
            }
            return string.Empty;
        }
    }
}
