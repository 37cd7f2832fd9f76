using System;

namespace Service.Device
{
    /// <summary>
    /// Store reusable methods for Bill Validators
    /// </summary>
    public static class BillValidator
    {
        /// <summary>
        /// Prefix for the config-selection log line.
        /// </summary>
        private const string serviceName = "BillValidator";

        /// <summary>
        /// Creates a Factory Method to determine and create the correct implementation of an object based on provided parameters
        /// </summary>
        /// <param name="configurationService">Configuration Service</param>
        /// <param name="deviceService">Device Service used to create alerts</param>
        /// <returns></returns>
        public static IBillValidator Factory(Configuration.IConfigurationService configurationService, IDeviceService deviceService)
        {
            // Every path assigns a device, so this method never returns null.
            IBillValidator newBillValidator = null;

            var configured = configurationService.GetValue(Configuration.Enums.SettingNames.DEVICES_BILLVALIDATORREADER);
            logger.Info($"{serviceName} loading config, selecting device {configured}");

            try
            {
                // None (the mock) is the default when the setting is absent; an unrecognized value goes to
                // the default branch and raises an alert.
                switch (configurationService.GetValue(Configuration.Enums.SettingNames.DEVICES_BILLVALIDATORREADER, Configuration.Enums.billValidatorTypes.None))
                {
                    case Configuration.Enums.billValidatorTypes.AE281U5M:
                        newBillValidator = new AE281U5M(configurationService);
                        break;
                    case Configuration.Enums.billValidatorTypes.PTI:
                        newBillValidator = new PTI(configurationService);
                        break;
                    case Configuration.Enums.billValidatorTypes.None:
                        newBillValidator = new MockBillValidator();
                        break;
                    default:
                        newBillValidator = new MockBillValidator();
                        logger.Error(deviceService.CreateDeviceServiceAlert("DeviceAlert", "BillValidator ConfigFailure - Configuration unrecognized " + configured));
                        break;
                }
            }catch(Exception e)
            {
                // Constructor failures, such as no device or no port found, fall back to the mock,
                // so the kiosk starts without a physical acceptor.
                newBillValidator = new MockBillValidator();
                logger.Error(e, deviceService.CreateDeviceServiceAlert("DeviceAlert", "BillValidator Failure - Failed to initialize"));
            }


            return newBillValidator;
        }

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
