using System;

namespace Service.Device
{
    /// <summary>
    /// The base of the devices: a device overrides what it does; the defaults do nothing and
    /// report the device as working.
    /// </summary>
    public abstract class DeviceAbstract : IDevice
    {
        public virtual event EventHandler<DeviceAlertArgs> DeviceAlert;

        public virtual void Start()
        {
        }

        public virtual void Stop()
        {
        }

        public virtual bool Status()
        {
            return true;
        }
    }
}
