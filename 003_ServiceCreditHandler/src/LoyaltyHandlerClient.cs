/*
 * Chooses and builds the loyalty client from the LOYALTYHANDLER_CLIENT setting. The factory reads
 * that setting twice: once as raw text for the log and failure messages, and once as a
 * loyaltyClientTypes value that drives the switch. Each recognized value builds its client from
 * the injected services. The trade show value and any unrecognized value both fall back to
 * MockCreditHandlerClient, and only the unrecognized case reports a configuration failure. Every
 * branch assigns a client, so the factory never returns null.
 */
using NLog;
using Service.Configuration.Enums;
using Service.Device;

namespace Service.CreditHandler
{
    /// <summary>
    /// LoyaltyHandler client factory
    /// </summary>
    public static class LoyaltyHandlerClient
    {
        /// <summary>
        /// The name of the service
        /// </summary>
        private const string serviceName = "LoyaltyHandler";

        /// <summary>
        /// Logger 
        /// </summary>
        private static readonly Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Factory to return the LoyaltyHandler object
        /// </summary>
        /// <returns>The LoyaltyHandler API object, otherwise a Mock endpoint to use for testing</returns>
        public static ILoyaltyHandlerClient Factory(Device.IDeviceService deviceService,
            ICreditHandlerService creditHandlerService, Configuration.IConfigurationService configurationService,
            Session.ISessionService sessionService)
        {
            ILoyaltyHandlerClient client = null;

            // Raw text of the setting, kept so the log and the failure message show exactly what
            // was configured, even when it does not parse.
            var configuredClient = configurationService.GetValue(SettingNames.LOYALTYHANDLER_CLIENT);

            logger.Info("LoyaltyHandler client loading config, selecting client " + configuredClient);

            // default(loyaltyClientTypes) is passed as the fallback, so that enum's zero member
            // decides what a missing or unparsable setting selects.
            switch (configurationService.GetValue(SettingNames.LOYALTYHANDLER_CLIENT, default(loyaltyClientTypes)))
            {
                // Both values build the same MoreCard client, and only this client receives the
                // magnetic stripe reader along with the services.
                case loyaltyClientTypes.USATMoreCard:
                case loyaltyClientTypes.MoreCard:
                    client = new MoreCard(deviceService.GetDevice<IMagneticStripeReader>(), creditHandlerService, configurationService);
                    break;
                case loyaltyClientTypes.BiteBucks:
                    client = new BiteBucks(creditHandlerService, configurationService);
                    break;
                case loyaltyClientTypes.Volante:
                    client = new Volante(creditHandlerService, configurationService);
                    break;
                case loyaltyClientTypes.TalveNo:
                    client = new TalveNo(creditHandlerService, configurationService);
                    break;
                case loyaltyClientTypes.TradeShow:
                    client = new MockCreditHandlerClient(deviceService.GetDevice<IMagneticStripeReader>(), creditHandlerService);
                    break;
                // Unknown values still get a working mock client. OnClientFailure is handed the
                // message, and whatever it returns is logged as an error.
                default:
                    client = new MockCreditHandlerClient(deviceService.GetDevice<IMagneticStripeReader>(), creditHandlerService);
                    logger.Error(creditHandlerService.OnClientFailure("LoyaltyHandler ConfigFailure - Configuration unrecognized " + configuredClient));
                    break;
            }

            return client;
        }
    }
}
