/*
 * Builds the kiosk's services around one SQLite database and joins them. The constructor prepares
 * the database and settles the settings. Start then creates the services in dependency order and
 * subscribes to their events. Requests from the middleware, the credit handler and the Nayax
 * terminal pass through OnSoftReboot and OnReboot into this class's own SoftReboot and Reboot,
 * which Program waits on. Program makes a new instance for each build, so the properties only ever
 * describe the current build, and Stop tears them down.
 */
using DataModel.Repositories;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler;
using Service.Device;
using Service.Language;
using Service.Middleware;
using Service.Session;
using Service.ShoppingCart;
using Service.TemperatureMonitor;
using System;
using System.Data.SQLite;
using System.IO;

namespace Kiosk
{
    /// <summary>
    /// The kiosk's services, created from the database and its settings and joined as the program
    /// runs them.
    /// </summary>
    public class Services
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The type of equipment this program is, as provisioning tells the back office.
        /// </summary>
        public const int EquipmentTypeId = 1;

        public EquipmentRepositorySqlite Repository { get; private set; }
        public ServiceConfiguration Configuration { get; private set; }
        public LanguageService Language { get; private set; }
        public DeviceService Devices { get; private set; }
        public CreditHandlerService CreditHandler { get; private set; }
        public SessionService Session { get; private set; }
        public TemperatureMonitorService TemperatureMonitor { get; private set; }
        /// <summary>
        /// The back-office sync; null when its settings do not let it be built.
        /// </summary>
        public MiddlewareService Middleware { get; private set; }
        public ILoyaltyHandlerClient LoyaltyHandler { get; private set; }
        public ShoppingCartService ShoppingCart { get; private set; }

        /// <summary>
        /// The middleware, the credit handler or the Nayax terminal asks for the services to be
        /// built again from the settings.
        /// </summary>
        public event EventHandler SoftReboot;

        /// <summary>
        /// The middleware asks for the machine to be rebooted.
        /// </summary>
        public event EventHandler Reboot;

        /// <summary>
        /// Opens (or creates) the database, loads the settings from it and, when a settings file
        /// is given, stores that file's settings in it.
        /// </summary>
        public Services(string databaseFile, string settingsFile = null)
        {
            // The schema script runs before the repository is made, so the repository finds its
            // tables even in a new file.
            Repository = new EquipmentRepositorySqlite(CreateDatabase(databaseFile));
            Configuration = new ServiceConfiguration(Repository);
            // Stored settings load first and the file's settings after them, so a value given in
            // the file replaces the stored one.
            Configuration.LoadFromDB();
            if (settingsFile != null)
            {
                Configuration.LoadFromFile(settingsFile);
                // Storing the file's settings lets later builds, which Program makes with no
                // settings file, see the same values.
                Configuration.SaveToDB(false);
            }
        }

        /// <summary>
        /// Creates the tables that the database file lacks, from the schema shipped with the
        /// program, and returns the file's connection string.
        /// </summary>
        public static string CreateDatabase(string databaseFile)
        {
            string connectionString = $"Data Source={databaseFile};";
            using (var connection = new SQLiteConnection(connectionString))
            using (var command = connection.CreateCommand())
            {
                connection.Open();
                // The whole script runs on every construction, an existing file included, so its
                // statements have to be repeatable.
                command.CommandText = File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "Schema.sql"));
                command.ExecuteNonQuery();
            }
            return connectionString;
        }

        /// <summary>
        /// Starts the services.
        /// </summary>
        public void Start()
        {
            // The MULTILANGUAGE_DEFAULT setting falls back to Select, which ToIso639 turns into
            // en_us; a stored Spanish gives es_es.
            Language = new LanguageService(ToIso639(Configuration.GetValue<defaultLanguages>(SettingNames.MULTILANGUAGE_DEFAULT, defaultLanguages.Select)), Repository, Configuration);
            // The relative path works because Program set the current directory to the program's
            // folder, so the Resources/Language folder must ship next to it.
            Language.LoadFromFile(Directory.GetFiles(Path.Combine("Resources", "Language"), "*.xml"));
            Language.LoadFromDB();
            logger.Info($"Language service started in {Language.SelectedLanguage}, {Language.LanguageItems.Count} texts");

            Devices = new DeviceService();
            // Two handlers on one alert: one logs it, the other stores it as an EQUIPMENTALERT
            // message for the middleware to post up.
            Devices.DeviceServiceAlert += (s, e) => logger.Warn($"Device alert from {s?.GetType().Name}: {e.Subject} {e.Body}");
            Devices.DeviceServiceAlert += (s, e) => Repository.AddMessage(DataModel.MessageTypes.EQUIPMENTALERT, null, e.Subject, e.Body);
            Devices.AddDevice(BillValidator.Factory(Configuration, Devices));
            Devices.AddDevice(MagneticStripeReader.Factory(Configuration, Devices, Language));
            Devices.AddDevice(RfidReader.Factory(Configuration, Devices));
            Devices.AddDevice(Scale.Factory(Configuration, Devices));
            Devices.AddDevice(SensorBoard.Factory(Configuration, Devices));
            Devices.AddDevice(NayaxTerminal.Factory(Configuration, Devices));
            Devices.AddDevice(UCB.Factory(Configuration, Devices));
            Devices.AddDevice(Camera.Factory(Configuration, Devices));
            // The UPT1000 is added only when DEVICES_CASTLESTERMINAL selects it; if it fails to
            // initialize, startup goes on without it, and the Swipe client then finds no terminal
            // and takes the mock.
            if (Configuration.GetValue(SettingNames.DEVICES_CASTLESTERMINAL, castlesTerminalTypes.None) == castlesTerminalTypes.UPT1000)
            {
                try
                {
                    Devices.AddDevice(new UPT1000(Configuration.GetValue(SettingNames.DEVICES_UPT1000PORT)));
                }
                catch (Exception ex)
                {
                    logger.Error(ex, Devices.CreateDeviceServiceAlert("DeviceAlert", "UPT1000 Failure - Failed to initialize"));
                }
            }
            // The Nayax terminal is optional and is subscribed to before StartAll, so a soft
            // reboot it asks for while starting is not lost.
            var nayax = Devices.GetDevice<INayaxTerminal>();
            if (nayax != null)
            {
                nayax.SoftReboot += OnSoftReboot;
            }
            // All devices are added before any starts; the credit handler and loyalty client built
            // after this read them through GetDevice.
            Devices.StartAll();
            logger.Info("Device service started");

            CreditHandler = new CreditHandlerService(Devices, Configuration, Repository);
            CreditHandler.ClientFailure += (s, e) => logger.Error($"Credit handler client failure: {e}");
            CreditHandler.TransactionFailure += (s, e) => logger.Warn($"Transaction failed: {e}");
            CreditHandler.TransactionReversed += (s, e) => logger.Info($"Transaction reversed: {e}");
            CreditHandler.PendingOfflineTransactions += (s, e) => logger.Warn($"Pending offline transactions: {e}");
            CreditHandler.AuthorizationFailure += (s, e) => logger.Error($"Authorization failure: {e}");
            CreditHandler.SoftReboot += OnSoftReboot;
            // Session must exist before CreateCreditHandlerClient, because the Swipe client is
            // built with it.
            Session = new SessionService();
            // The client is chosen only now because its constructors take this CreditHandler; it
            // is set before Start.
            CreditHandler.SetCreditHandlerClient(CreateCreditHandlerClient());
            CreditHandler.Start();
            logger.Info($"Credit handler service started with {CreditHandler.Client.GetType().Name}");

            LoyaltyHandler = LoyaltyHandlerClient.Factory(Devices, CreditHandler, Configuration, Session);
            logger.Info($"Loyalty handler client {LoyaltyHandler.GetType().Name}");
            TemperatureMonitor = new TemperatureMonitorService(Devices, Configuration, Repository);
            try
            {
                // The constructor throws when the middleware settings are missing. The early
                // return then leaves Middleware and ShoppingCart null, which Stop allows for. Only
                // the credit handler and the Nayax terminal can then ask for a soft reboot, and
                // nothing asks for a reboot.
                Middleware = new MiddlewareService(Devices, TemperatureMonitor, CreditHandler, Configuration, Repository, EquipmentTypeId, Session, null);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Running without the middleware service: it needs the settings Middleware.Uri, Middleware.ThreadPauseDuration, Middleware.ErrorCountToReboot and Middleware.TimeoutReboot");
                return;
            }
            Middleware.SoftReboot += OnSoftReboot;
            Middleware.Reboot += OnReboot;

            // The cart reads the stored promotions and then follows the middleware's promotion
            // syncs, so it starts first.
            ShoppingCart = new ShoppingCartService(Configuration, Middleware, CreditHandler, Repository);
            ShoppingCart.ShoppingCartMaxAmountExceeded += (s, e) => logger.Warn(e);
            ShoppingCart.ShoppingCartMaxQuantityExceeded += (s, e) => logger.Warn(e);
            ShoppingCart.ShoppingCartCancelled += (s, e) => logger.Info("Shopping cart cancelled");
            ShoppingCart.Start();
            logger.Info("Shopping cart service started");

            // The middleware starts last, after the cart has subscribed to its promotion updates,
            // so the cart sees the first promotion pass.
            Middleware.Start();
            logger.Info("Middleware service started");
        }

        /// <summary>
        /// Re-raises the request with this object as the sender. The log names the service that
        /// asked; once Stop has cleared the events, the call does nothing.
        /// </summary>
        private void OnSoftReboot(object sender, EventArgs e)
        {
            logger.Warn($"Soft reboot asked for by {sender?.GetType().Name}");
            SoftReboot?.Invoke(this, EventArgs.Empty);
        }

        private void OnReboot(object sender, EventArgs e)
        {
            logger.Warn($"Reboot asked for by {sender?.GetType().Name}");
            Reboot?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// The credit client that CreditHandler.Client selects; the mock where none is selected or
        /// the selected one has no class.
        /// </summary>
        private ICreditHandlerClient CreateCreditHandlerClient()
        {
            // An unset CREDITHANDLER_CLIENT reads as None and gets the mock; Heartland, for
            // example, gets a Heartland client on the magnetic stripe reader.
            var client = Configuration.GetValue(SettingNames.CREDITHANDLER_CLIENT, creditHandlerClientTypes.None);
            switch (client)
            {
                case creditHandlerClientTypes.Apriva:
                    return new Apriva(Configuration, CreditHandler);
                case creditHandlerClientTypes.Heartland:
                    return new Heartland(Devices.GetDevice<IMagneticStripeReader>(), CreditHandler, Configuration);
                case creditHandlerClientTypes.USAT:
                    // USAT is given its own Heartland client, built the same way as in the
                    // Heartland case.
                    return new USAT(Devices.GetDevice<IMagneticStripeReader>(), CreditHandler, Configuration, new Heartland(Devices.GetDevice<IMagneticStripeReader>(), CreditHandler, Configuration));
                case creditHandlerClientTypes.Swipe:
                    var terminal = Devices.GetDevice<ICastlesTerminal>();
                    if (terminal == null)
                    {
                        logger.Error("The Swipe credit handler client needs the UPT1000 (Devices.CastlesTerminal); taking the mock");
                        // Breaking out of the switch falls through to the mock at the end.
                        break;
                    }
                    // One Heartland client is shared by the USAT client and the VeCash card.
                    var heartland = new Heartland(Devices.GetDevice<IMagneticStripeReader>(), CreditHandler, Configuration);
                    var usat = new USAT(Devices.GetDevice<IMagneticStripeReader>(), CreditHandler, Configuration, heartland);
                    return new SwipeVeCash(terminal, CreditHandler, Configuration, Session, new VeCashCard(CreditHandler, heartland, usat, Configuration));
                // None and TradeShow both take the mock on purpose, without the error log the
                // default case writes.
                case creditHandlerClientTypes.None:
                case creditHandlerClientTypes.TradeShow:
                    break;
                default:
                    logger.Error($"Credit handler client {client} has no class in this program; taking the mock");
                    break;
            }
            return new MockCreditHandlerClient(Devices.GetDevice<IMagneticStripeReader>(), CreditHandler);
        }

        /// <summary>
        /// Stops the services, the middleware first; from then on they raise no SoftReboot or
        /// Reboot.
        /// </summary>
        public void Stop()
        {
            // Program resets its wake signal before calling Stop. If a stopping service could
            // still raise SoftReboot or Reboot, the signal would be set again and the next build's
            // wait would return at once, so the handlers are cleared first.
            SoftReboot = null;
            Reboot = null;
            // The cart stops first, while the middleware whose promotion updates it follows is
            // still there. The services built on the devices stop before the devices are stopped
            // and removed.
            ShoppingCart?.Stop();
            Middleware?.Stop();
            TemperatureMonitor?.Stop();
            CreditHandler?.Stop();
            Devices?.StopAll();
            Devices?.RemoveAll();
        }

        /// <summary>
        /// The language of a defaultLanguages setting; Select means English.
        /// </summary>
        public static Iso639languages ToIso639(defaultLanguages language)
        {
            // Only French and Spanish have their own codes; Select and any other value give en_us.
            switch (language)
            {
                case defaultLanguages.French:
                    return Iso639languages.fr_fr;
                case defaultLanguages.Spanish:
                    return Iso639languages.es_es;
                default:
                    return Iso639languages.en_us;
            }
        }
    }
}
