using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.Language;
using System;
using System.IO;

namespace Service.Device
{
    /// <summary>
    /// MagneticStripeReader static Factory class for constructing IMagneticStripeReader objects
    /// </summary>
    public static class MagneticStripeReader
    {
        /// <summary>
        /// NLog Logger for File Operations
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Device Model Name  for Logging and Factory Switch
        /// </summary>
        private const string serviceName = "MagneticStripeReader";

        /// <summary>
        /// Constructs the Service Device Object for MagneticStripeReader
        /// </summary>
        /// <param name="configurationService">configuration service from Configuration Service for retrieving configurations</param>
        /// <param name="deviceService">provide services to support searching devices connected to the system for scanners</param>
        /// <param name="languageService">language service for Localized Text Translations</param>
        public static IMagneticStripeReader Factory(Service.Configuration.IConfigurationService configurationService, IDeviceService deviceService, Service.Language.ILanguageService languageService)
        {
            IMagneticStripeReader magneticStripeReaderDevice = null;
            // The raw setting text is kept so that logs and alerts show exactly what was
            // configured, even when it matches no known reader type.
            string deviceName = configurationService.GetValue(SettingNames.DEVICES_MAGNETICSTRIPEREADER);

            logger.Info("MagneticStripeReader loading config, selecting device " + deviceName);
            try
            {
                // None (the mock) is passed as the default when the setting is parsed into a reader type.
                switch (configurationService.GetValue(SettingNames.DEVICES_MAGNETICSTRIPEREADER, magneticStripeReaderTypes.None))
                {
                    case magneticStripeReaderTypes.IngenicoUC285:
                        // Only the UC285 gets prompt texts, and they are built from the loyalty
                        // client configuration below.
                        magneticStripeReaderDevice = new IngenicoUC285(string.Empty);

                        loyaltyClientTypes loyalty = configurationService.GetValue(SettingNames.LOYALTYHANDLER_CLIENT, loyaltyClientTypes.TradeShow);
                        string storedvalueName = "Loyalty";
                        // The chosen name fills {0} of the localized INGENICO_SWIPE_STOREDVALUE
                        // prompt. Client types not listed use their enum name.
                        switch (loyalty)
                        {
                            case loyaltyClientTypes.TradeShow:
                                storedvalueName = "Demo Loyalty";
                                break;
                            case loyaltyClientTypes.USATMoreCard:
                                storedvalueName = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_STOREDVALUENAME);
                                break;
                            default:
                                storedvalueName = loyalty.ToString();
                                break;
                        }

                        ((IngenicoUC285)magneticStripeReaderDevice).CardSwipeText = string.Format(languageService.GetValue("INGENICO_SWIPE_STOREDVALUE"), storedvalueName);
                        ((IngenicoUC285)magneticStripeReaderDevice).CheckoutText = languageService.GetValue("INGENICO_CHECKOUT");
                        break;

                    case magneticStripeReaderTypes.IngenicoSelf:
                        magneticStripeReaderDevice = new IngenicoSelf(string.Empty);
                        break;

                    case magneticStripeReaderTypes.None:
                        magneticStripeReaderDevice = new MockMagneticStripeReader();
                        break;

                    // An unrecognized type still yields a working mock so the kiosk can run, but
                    // it raises a device alert naming the raw setting.
                    default:
                        magneticStripeReaderDevice = new MockMagneticStripeReader();
                        logger.Error(deviceService.CreateDeviceServiceAlert("DeviceAlert", ("MagneticStripeReader ConfigFailure - Configuration unrecognized " + deviceName)));
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions from the Ingenico constructors or from configuration and language
                // lookups also fall back to the mock. Every path assigns a device before
                // returning.
                magneticStripeReaderDevice = new MockMagneticStripeReader();
                logger.Error(ex, deviceService.CreateDeviceServiceAlert("DeviceAlert", ("MagneticStripeReader Failure - Failed to initialize " + deviceName)));
            }

            return magneticStripeReaderDevice;
        }
    }
}
