/*
 * MockScale is a do-nothing scale: its events are not raised here and its interval setters ignore
 * their input. Scale.Factory maps the configured scale type, defaulting to None, to a
 * MettlerToledo or to the mock. If the configured value is unrecognized, or building the device
 * throws, a device alert is logged and the mock is returned instead.
 */
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using System;
using System.IO.Ports;

namespace Service.Device
{
    public class MockScale : DeviceAbstract, IScale
    {
        public event EventHandler<decimal> WeightChange;
        public event EventHandler WeightComplete;
        public event EventHandler WeightReading;

        public void SetPollingInterval(int interval)
        {
        }

        public void SetReadingInterval(int interval)
        {
        }
    }

    public static class Scale
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const string serviceName = "Scale";

        public static IScale Factory(IConfigurationService configurationService, IDeviceService deviceService)
        {
            IScale scale;
            var configValue = configurationService.GetValue(SettingNames.DEVICES_SCALE);
            logger.Info($"Scale loading config, selecting device {configValue}");
            try
            {
                var scaleType = configurationService.GetValue<scaleTypes>(SettingNames.DEVICES_SCALE, scaleTypes.None);
                switch (scaleType)
                {
                    case scaleTypes.None:
                        scale = new MockScale();
                        break;
                    case scaleTypes.MettlerToledo:
                        // The MettlerToledo constructor throws when its configured port is not
                        // found, which lands in the catch below.
                        scale = new MettlerToledo(configurationService);
                        break;
                    default:
                        scale = new MockScale();
                        logger.Error(deviceService.CreateDeviceServiceAlert($"DeviceAlert", $"Scale ConfigFailure - Failed to initialize {configValue}"));
                        break;
                }
            }
            catch (Exception e)
            {
                // The exception is logged together with the alert text, and a MockScale takes the
                // place of the device.
                logger.Error(e, deviceService.CreateDeviceServiceAlert($"DeviceAlert", $"Scale failed to initialize {configValue}"));
                scale = new MockScale();
            }
            return scale;
        }
    }
}
