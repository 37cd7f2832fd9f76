/*
 * Holds a set of devices. It adds them, fetches one by interface type, and starts, stops or
 * removes them all. It raises alerts and a started event, and returns a numeric id and an IP
 * address.
 */
using System;

namespace Service.Device
{
    public interface IDeviceService
    {
        event EventHandler<DeviceAlertArgs> DeviceServiceAlert;

        event EventHandler ServiceStarted;

        void AddDevice(IDevice device);
        T GetDevice<T>() where T : IDevice;

        long GetTeamViewerId();
        string GetIpAddress();
        void StartAll();
        void StopAll();
        void RemoveAll();
        string CreateDeviceServiceAlert(string subject, string body="");
    }
}
