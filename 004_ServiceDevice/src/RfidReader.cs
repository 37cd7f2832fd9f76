/*
 * Picks the RFID reader implementation from configuration. Factory reads the setting once as raw
 * text for logging and again as a typed value that defaults to None. A PcProxPlus also gets its
 * card-bit count from a second setting, defaulting to 0. None, an unrecognized value and any
 * exception all give a MockRfidReader, so every path returns a reader.
 */
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.Device.Helpers;
using System;
using System.Management;

namespace Service.Device
{
    public static class RfidReader
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const string serviceName = "RfidReader";

        /// <summary>
        /// Factory method to read the configured value and return the corresponding implementation of IRfidReader
        /// </summary>
        /// <returns>Instance of IRfidReader or MockRfidReader</returns>
        public static IRfidReader Factory(IConfigurationService configurationService, IDeviceService deviceService)
        {
            IRfidReader rfidReader = null;
            var configValue = configurationService.GetValue(SettingNames.DEVICES_RFIDREADER);
            logger.Info($"RfidReader loading config, selecting device {configValue}");
            try
            {

                // Because the typed value is read inside try, any exception from it falls to the
                // catch and yields the mock.
                var rfidReaderType = configurationService.GetValue<rfidReaderTypes>(SettingNames.DEVICES_RFIDREADER, rfidReaderTypes.None);

                switch (rfidReaderType)
                {
                    case rfidReaderTypes.PcProxPlus:
                        rfidReader = new PcProxPlus();
                        int CardBits = configurationService.GetValue(SettingNames.DEVICES_RFIDREADER_CARDBITS, 0);
                        ((PcProxPlus)rfidReader).CartBits = CardBits;
                        break;
                    case rfidReaderTypes.None:
                        rfidReader = new MockRfidReader();
                        break;
                    default:
                        // An unrecognized value raises a device alert, logged as an error, and
                        // still falls back to the mock.
                        logger.Error(deviceService.CreateDeviceServiceAlert("DeviceAlert", $"RfidReader ConfigFailure - Configuration unrecognized {configValue}"));
                        rfidReader = new MockRfidReader();
                        break;
                }
            }
            catch (Exception e)
            {
                // The exception is logged with the raw configured value, and the mock replaces any
                // partly built reader.
                logger.Error(e, $"RfidReader Failure - failed to initialize {configValue}");
                rfidReader = new MockRfidReader();
            }
            return rfidReader;
        }
    }
}
