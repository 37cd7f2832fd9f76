using System.Linq;
using System.Net.NetworkInformation;

namespace Common
{
    /// <summary>
    /// Identifies this machine.
    /// </summary>
    public static class SerialNumber
    {
        /// <summary>
        /// The MAC address of the first network interface that is up and not a loopback, as hex
        /// digits; empty when there is none.
        /// </summary>
        public static string GetMacAddress()
        {
            var nic = NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .FirstOrDefault();
            return nic == null ? string.Empty : nic.GetPhysicalAddress().ToString();
        }
    }
}
