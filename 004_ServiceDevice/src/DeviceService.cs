using Microsoft.Win32;
using NLog;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text.RegularExpressions;

namespace Service.Device
{
    /// <summary>
    /// Keeps the kiosk's devices: starts and stops them together, passes their alerts on, and
    /// tells the machine's identity (TeamViewer id, IP address) and its plug-and-play devices.
    /// </summary>
    public class DeviceService : IDeviceService
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly List<IDevice> devices = new List<IDevice>();

        public event EventHandler<DeviceAlertArgs> DeviceServiceAlert;
        public event EventHandler ServiceStarted;

        /// <summary>
        /// Registers a device; its alerts are passed on as <see cref="DeviceServiceAlert"/>.
        /// </summary>
        public void AddDevice(IDevice device)
        {
            device.DeviceAlert += Device_DeviceAlert;
            lock (devices)
            {
                devices.Add(device);
            }
        }

        /// <summary>
        /// The first registered device that is a T, else null.
        /// </summary>
        public T GetDevice<T>() where T : IDevice
        {
            lock (devices)
            {
                return devices.OfType<T>().FirstOrDefault();
            }
        }

        /// <summary>
        /// Starts every device, each in its own try, then raises ServiceStarted.
        /// </summary>
        public void StartAll()
        {
            ForEachDevice("Start", x => x.Start());
            ServiceStarted?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Stops every device, each in its own try.
        /// </summary>
        public void StopAll()
        {
            ForEachDevice("Stop", x => x.Stop());
        }

        /// <summary>
        /// Forgets every device.
        /// </summary>
        public void RemoveAll()
        {
            lock (devices)
            {
                devices.ForEach(x => x.DeviceAlert -= Device_DeviceAlert);
                devices.Clear();
            }
        }

        /// <summary>
        /// Raises DeviceServiceAlert and returns the alert's text for the caller's log.
        /// </summary>
        public string CreateDeviceServiceAlert(string subject, string body = "")
        {
            DeviceServiceAlert?.Invoke(this, new DeviceAlertArgs(subject, body));
            return $"{subject} - {body}";
        }

        /// <summary>
        /// The TeamViewer ClientID from the registry; 0 where it is not installed.
        /// </summary>
        public long GetTeamViewerId()
        {
            try
            {
                using (var key = Registry.LocalMachine.OpenSubKey(@"SOFTWARE\TeamViewer") ?? Registry.LocalMachine.OpenSubKey(@"SOFTWARE\WOW6432Node\TeamViewer"))
                {
                    return Convert.ToInt64(key?.GetValue("ClientID") ?? 0);
                }
            }
            catch (Exception ex)
            {
                logger.Debug(ex, "TeamViewer id not available");
                return 0;
            }
        }

        /// <summary>
        /// The IPv4 address of the first network interface that is up and not a loopback; empty
        /// when there is none.
        /// </summary>
        public string GetIpAddress()
        {
            return NetworkInterface.GetAllNetworkInterfaces()
                .Where(x => x.OperationalStatus == OperationalStatus.Up && x.NetworkInterfaceType != NetworkInterfaceType.Loopback)
                .SelectMany(x => x.GetIPProperties().UnicastAddresses)
                .Where(x => x.Address.AddressFamily == AddressFamily.InterNetwork)
                .Select(x => x.Address.ToString())
                .FirstOrDefault() ?? string.Empty;
        }

        /// <summary>
        /// The plug-and-play devices whose USB vendor and product ids are those of the given
        /// device id (such as USB\VID_0BED&amp;PID_1101), each with the "Port" that reaches it:
        /// first a link (or file) named by the ids (such as VID_0BED&amp;PID_1101) in the folder
        /// named by the environment variable KIOSK_PNP_LINKS, its path as the port; then the
        /// serial ports under /sys/class/tty. An empty list where none matches.
        /// </summary>
        public static List<Dictionary<string, object>> FindPnPDevice(string property, string value)
        {
            var found = new List<Dictionary<string, object>>();
            var ids = Regex.Match(value ?? string.Empty, @"VID_([0-9A-Fa-f]{4})[&+]PID_([0-9A-Fa-f]{4})");
            var links = Environment.GetEnvironmentVariable("KIOSK_PNP_LINKS");
            if (ids.Success && links != null && File.Exists(Path.Combine(links, ids.Value)))
            {
                found.Add(new Dictionary<string, object> { { property, value }, { "Port", Path.Combine(links, ids.Value) } });
            }
            if (!ids.Success || !Directory.Exists("/sys/class/tty"))
            {
                return found;
            }
            foreach (var tty in Directory.GetDirectories("/sys/class/tty"))
            {
                var usbDevice = FindUsbDevice(Path.Combine(tty, "device"));
                if (usbDevice != null
                    && string.Equals(File.ReadAllText(Path.Combine(usbDevice, "idVendor")).Trim(), ids.Groups[1].Value, StringComparison.OrdinalIgnoreCase)
                    && string.Equals(File.ReadAllText(Path.Combine(usbDevice, "idProduct")).Trim(), ids.Groups[2].Value, StringComparison.OrdinalIgnoreCase))
                {
                    found.Add(new Dictionary<string, object> { { property, value }, { "Port", "/dev/" + Path.GetFileName(tty) } });
                }
            }
            return found;
        }

        /// <summary>
        /// The USB device folder (holding idVendor and idProduct) at or above a tty's device.
        /// </summary>
        private static string FindUsbDevice(string deviceLink)
        {
            if (!Directory.Exists(deviceLink))
            {
                return null;
            }
            var directory = new DirectoryInfo(Path.GetFullPath(new DirectoryInfo(deviceLink).ResolveLinkTarget(true)?.FullName ?? deviceLink));
            for (; directory != null; directory = directory.Parent)
            {
                if (File.Exists(Path.Combine(directory.FullName, "idVendor")))
                {
                    return directory.FullName;
                }
            }
            return null;
        }

        private void ForEachDevice(string action, Action<IDevice> act)
        {
            List<IDevice> all;
            lock (devices)
            {
                all = devices.ToList();
            }
            foreach (var device in all)
            {
                try
                {
                    act(device);
                    logger.Info($"{action} {device.GetType().Name}");
                }
                catch (Exception ex)
                {
                    logger.Error(ex, CreateDeviceServiceAlert("DeviceAlert", $"{device.GetType().Name} failed to {action}"));
                }
            }
        }

        private void Device_DeviceAlert(object sender, DeviceAlertArgs e)
        {
            DeviceServiceAlert?.Invoke(sender, e);
        }
    }
}
