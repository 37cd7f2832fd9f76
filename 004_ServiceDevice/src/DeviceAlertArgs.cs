using System;

namespace Service.Device
{
    /// <summary>
    /// An alert raised by a device or the device service.
    /// </summary>
    public class DeviceAlertArgs : EventArgs
    {
        public string Subject { get; }
        public string Body { get; }

        public DeviceAlertArgs(string subject, string body)
        {
            Subject = subject;
            Body = body;
        }
    }
}
