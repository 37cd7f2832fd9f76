/*
 * Shared base for the device interfaces: start, stop, a status check and alerts.
 */
using System;

namespace Service.Device
{
    public interface IDevice
    {
        event EventHandler<DeviceAlertArgs> DeviceAlert;

        void Start();
        void Stop();
        bool Status();
    }
}
