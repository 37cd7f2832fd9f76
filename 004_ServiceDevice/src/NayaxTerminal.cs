using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using System;
using System.IO;

namespace Service.Device
{
    /// <summary>
    /// The NayaxTerminal static Factory class for NayaxTerminal
    /// </summary>
    public static class NayaxTerminal
    {
        /// <summary>
        /// NLog Logger for File Operations
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Device Model Name  for Logging and Factory Switch
        /// </summary>
        private const string serviceName = "NayaxTerminal";

        /// <summary>
        /// Constructs the Service Device Object for NayaxTerminal
        /// </summary>
        /// <param name="configurationService">configuration service from Configuration Service for retrieving configurations</param>
        /// <param name="deviceService">provide services to support searching devices connected to the system for scanners</param>
        public static INayaxTerminal Factory(IConfigurationService configurationService, IDeviceService deviceService)
        {
            INayaxTerminal nayaxTerminalDevice = null;

            // Configuration Load
            string deviceName = configurationService.GetValue(SettingNames.DEVICES_NAYAXTERMINAL);
            // Logs the raw setting text, which may not match any terminal type.
            logger.Info("NayaxTerminal loading config, selecting device " + deviceName);
            try
            {
                // None (the mock) is passed as the default. Only the VPOS branch touches hardware.
                switch (configurationService.GetValue(SettingNames.DEVICES_NAYAXTERMINAL, nayaxTerminalTypes.None))
                {
                    // VPOS
                    case nayaxTerminalTypes.VPOS:
                        // VPOS needs a COM port. A blank port falls back to the mock with an alert
                        // instead of failing.
                        string comPort = configurationService.GetValue(SettingNames.DEVICES_NAYAXTERMINALPORT);
                        if (!string.IsNullOrEmpty(comPort))
                        {
                            // The NAME setting becomes the serial that the kiosk reports to the
                            // Nayax framework.
                            nayaxTerminalDevice = new VPOS(comPort, configurationService.GetValue(SettingNames.NAME));
                        }
                        else  // No Com port was configured use the MockNayaxTerminal instead
                        {
                            nayaxTerminalDevice = new MockNayaxTerminal();
                            logger.Error(deviceService.CreateDeviceServiceAlert("DeviceAlert", ("NayaxTerminal ConfigFailure - Missing COM Port " + deviceName)));
                        }
                        break;

                    case nayaxTerminalTypes.None:
                        nayaxTerminalDevice = new MockNayaxTerminal();
                        break;

                    // Any other value yields the mock plus a ConfigFailure alert.
                    default: // Default or "None" 
                        nayaxTerminalDevice = new MockNayaxTerminal();
                        logger.Error(deviceService.CreateDeviceServiceAlert("DeviceAlert", ("NayaxTerminal ConfigFailure - Configuration unrecognized " + deviceName)));
                        break;
                }
            }
            catch (Exception ex)
            {
                // This catches only exceptions thrown while constructing VPOS. Start is not called
                // here, and VPOS.Start does its work on a background task.
                nayaxTerminalDevice = new MockNayaxTerminal();
                logger.Error(ex, deviceService.CreateDeviceServiceAlert("DeviceAlert", ("NayaxTerminal Failure - Failed to initialize VPOS " + deviceName)));
            }

            return nayaxTerminalDevice;
        }
    }
}
