/*
 * Gathers configuration key names into one class of static read-only string fields, one field per
 * setting. Each key is a dotted path. The first segment names a group, such as CreditHandler,
 * Devices, Middleware, ShoppingCart or TempMonitor, and any deeper segments name a subgroup and
 * then the option. A field name is mostly the key uppercased with dots turned into underscores, so
 * CREDITHANDLER_CASHCARD_COUPON_SUFFIX holds "CreditHandler.CashCard.Coupon.Suffix", but some
 * fields break that pattern, so the string literal, not the field name, is the key. The class
 * holds no state and needs no order of calls.
 */
using System;
using System.ComponentModel;

namespace Service.Configuration.Enums
{
    /// <summary>
    /// The fields are static readonly rather than const, so each value is read at run time. None of
    /// them can appear as a switch case label or an attribute argument, and other assemblies read
    /// the current literal instead of a copy baked in when they were compiled.
    /// </summary>
    public class SettingNames
    {
        /// <summary>
        /// Every member is static, so an instance made here carries nothing, and keys are read
        /// through the type, as in SettingNames.THEME.
        /// </summary>
        public SettingNames() { }

        /// <summary>
        /// This is a root-level key with a single segment; it, PASSWORD ("Password") and NAME
        /// ("Name") further down are three separate keys.
        /// </summary>
        public static readonly string ADMINPASSWORD = "AdminPassword";
        /// <summary>
        /// AgeRestriction.Pin is a leading substring of AgeRestriction.Pin.Override, so a search by
        /// string prefix on the shorter key also matches the longer one, while an exact comparison
        /// keeps them apart.
        /// </summary>
        public static readonly string AGERESTRICTION_PIN_OVERRIDE = "AgeRestriction.Pin.Override";
        public static readonly string AGERESTRICTION_PIN = "AgeRestriction.Pin";
        public static readonly string AGERESTRICTION_CATEGORY = "AgeRestriction.Category";
        /// <summary>
        /// These camera keys sit at the root, while camera width and height live under Devices;
        /// CameraSnapshot.Timeout uses a dotted sub-key, but CameraSnapshotPath and
        /// CameraSnapshotUpload run the words together.
        /// </summary>
        public static readonly string CAMERAENABLED = "CameraEnabled";
        public static readonly string CAMERASNAPSHOTPATH = "CameraSnapshotPath";
        public static readonly string CAMERASNAPSHOTUPLOAD = "CameraSnapshotUpload";
        public static readonly string CAMERASNAPSHOT_TIMEOUT = "CameraSnapshot.Timeout";
        /// <summary>
        /// The CreditHandler group starts here: two-segment keys such as this one, MaxLifetime and
        /// RetryIntervalSeconds belong to the group as a whole, while keys with three or more
        /// segments belong to one named provider or card subgroup.
        /// </summary>
        public static readonly string CREDITHANDLER_ALLOWCASHCHECKOUT = "CreditHandler.AllowCashCheckout";
        /// <summary>
        /// Each provider subgroup from here on carries its own connection keys, such as URL or URI,
        /// client or user credentials and identifiers; because the subgroup segment is part of the
        /// text, no two subgroups share a key.
        /// </summary>
        public static readonly string CREDITHANDLER_APRIVA_URL = "CreditHandler.Apriva.Url";
        public static readonly string CREDITHANDLER_APRIVA_TOKENURL = "CreditHandler.Apriva.TokenUrl";
        public static readonly string CREDITHANDLER_APRIVA_ACCESSURI = "CreditHandler.Apriva.AccessUri";
        public static readonly string CREDITHANDLER_APRIVA_SCOPE = "CreditHandler.Apriva.Scope";
        public static readonly string CREDITHANDLER_APRIVA_CLIENTID = "CreditHandler.Apriva.ClientId";
        /// <summary>
        /// The field holds only the name under which a secret is kept, not the secret itself.
        /// </summary>
        public static readonly string CREDITHANDLER_APRIVA_CLIENTSECRET = "CreditHandler.Apriva.ClientSecret";
        public static readonly string CREDITHANDLER_APRIVA_PLATFORMKEY = "CreditHandler.Apriva.PlatformKey";
        public static readonly string CREDITHANDLER_APRIVA_PRODUCTID = "CreditHandler.Apriva.ProductId";
        /// <summary>
        /// CancelationAudioAlert and SuccessAudioAlert are group-level keys, not keys under any
        /// provider subgroup.
        /// </summary>
        public static readonly string CREDITHANDLER_CANCELATIONAUDIOALERT = "CreditHandler.CancelationAudioAlert";
        public static readonly string CREDITHANDLER_CASHCHECKOUTZEROCHANGE = "CreditHandler.CashCheckoutZeroChange";
        /// <summary>
        /// Coupon.Suffix and Magnet.Prefix take the CashCard subgroup down to four segments, below
        /// its three-segment Uri, Prefix and other keys.
        /// </summary>
        public static readonly string CREDITHANDLER_CASHCARD_URI = "CreditHandler.CashCard.Uri";
        public static readonly string CREDITHANDLER_CASHCARD_PREFIX = "CreditHandler.CashCard.Prefix";
        public static readonly string CREDITHANDLER_CASHCARD_COUPON_SUFFIX = "CreditHandler.CashCard.Coupon.Suffix";
        /// <summary>
        /// A StoredValueName key appears in three different subgroups (CashCard and two provider
        /// subgroups), and each is a distinct key.
        /// </summary>
        public static readonly string CREDITHANDLER_CASHCARD_STOREDVALUENAME = "CreditHandler.CashCard.StoredValueName";
        public static readonly string CREDITHANDLER_CASHCARD_CASESENSITIVE = "CreditHandler.CashCard.CaseSensitive";
        public static readonly string CREDITHANDLER_CASHCARD_TOKENIZATION = "CreditHandler.CashCard.Tokenization";
        public static readonly string CREDITHANDLER_CASHCARD_MAGNET_PREFIX = "CreditHandler.CashCard.Magnet.Prefix";
        /// <summary>
        /// CreditHandler.Client and LoyaltyHandler.Client differ only in their first segment; the
        /// enums creditHandlerClientTypes and loyaltyClientTypes list member names for these two
        /// kinds of client.
        /// </summary>
        public static readonly string CREDITHANDLER_CLIENT = "CreditHandler.Client";
        /// <summary>
        /// The field name repeats CREDITHANDLER because the second segment of the key itself begins
        /// with CreditHandler.
        /// </summary>
        public static readonly string CREDITHANDLER_CREDITHANDLERCCRELOADAMOUNTS = "CreditHandler.CreditHandlerCCReloadAmounts";
        public static readonly string CREDITHANDLER_CHIPDNA_APIKEY = "CreditHandler.ChipDna.ApiKey";
        public static readonly string CREDITHANDLER_CHIPDNA_POSID = "CreditHandler.ChipDna.PosId";
        public static readonly string CREDITHANDLER_CHIPDNA_SERVERADDRESS = "CreditHandler.ChipDna.ServerAddress";
        public static readonly string CREDITHANDLER_CHIPDNA_SERVERPORT = "CreditHandler.ChipDna.ServerPort";
        public static readonly string CREDITHANDLER_DATACAP_MERCHANTID = "CreditHandler.DataCap.MerchantId";
        public static readonly string CREDITHANDLER_DATACAP_SAFMAXTRANSACTIONS = "CreditHandler.DataCap.SAFMaxTransactions";
        public static readonly string CREDITHANDLER_DATACAP_SAFMAXAMOUNT = "CreditHandler.DataCap.SAFMaxAmount";
        public static readonly string CREDITHANDLER_HEARTLAND_DEVELOPERID = "CreditHandler.Heartland.DeveloperId";
        public static readonly string CREDITHANDLER_HEARTLAND_DEVICEID = "CreditHandler.Heartland.DeviceId";
        public static readonly string CREDITHANDLER_HEARTLAND_ENCRYPTIONVERSIONTYPE = "CreditHandler.Heartland.EncryptionVersionType";
        public static readonly string CREDITHANDLER_HEARTLAND_LICENSEID = "CreditHandler.Heartland.LicenseId";
        public static readonly string CREDITHANDLER_HEARTLAND_PASSWORD = "CreditHandler.Heartland.Password";
        public static readonly string CREDITHANDLER_HEARTLAND_SITEID = "CreditHandler.Heartland.SiteId";
        public static readonly string CREDITHANDLER_HEARTLAND_STOREDVALUENAME = "CreditHandler.Heartland.StoredValueName";
        public static readonly string CREDITHANDLER_HEARTLAND_URI = "CreditHandler.Heartland.Uri";
        public static readonly string CREDITHANDLER_HEARTLAND_TALVENOTOKEN = "CreditHandler.Heartland.TalveNoToken";
        public static readonly string CREDITHANDLER_HEARTLAND_TALVENOURI = "CreditHandler.Heartland.TalveNoUri";
        public static readonly string CREDITHANDLER_HEARTLAND_USERNAME = "CreditHandler.Heartland.Username";
        public static readonly string CREDITHANDLER_HEARTLAND_VERSIONNBR = "CreditHandler.Heartland.VersionNbr";
        /// <summary>
        /// This subgroup has its own attempt and retry keys, which are distinct from the
        /// group-level CreditHandler.MaxNumberOfAttempts and CreditHandler.RetryIntervalSeconds;
        /// the spellings also differ, MaxNumberAttempts against MaxNumberOfAttempts.
        /// </summary>
        public static readonly string CREDITHANDLER_LYNK_MAXNUMBERATTEMPTS = "CreditHandler.Lynk.MaxNumberAttempts";
        public static readonly string CREDITHANDLER_LYNK_MAXNUMBERPIGGYBACKATTEMPTS = "CreditHandler.Lynk.MaxNumberPiggybackAttempts";
        public static readonly string CREDITHANDLER_LYNK_RETRYINTERVAL = "CreditHandler.Lynk.RetryInterval";
        public static readonly string CREDITHANDLER_MAXLIFETIME = "CreditHandler.MaxLifetime";
        public static readonly string CREDITHANDLER_MAXNUMBEROFATTEMPTS = "CreditHandler.MaxNumberOfAttempts";
        public static readonly string CREDITHANDLER_NAYAXLYNX_PASSWORD = "CreditHandler.NayaxLynx.Password";
        public static readonly string CREDITHANDLER_NAYAXLYNX_TOKENID = "CreditHandler.NayaxLynx.TokenId";
        public static readonly string CREDITHANDLER_NAYAXLYNX_URL = "CreditHandler.NayaxLynx.Url";
        public static readonly string CREDITHANDLER_NAYAXLYNX_USERNAME = "CreditHandler.NayaxLynx.Username";
        /// <summary>
        /// CreditHandler.OfflineSales is a leading substring of both OfflineSales.MaxAmount
        /// (dotted) and OfflineSalesDefaultBalance (run together), while OfflineCreditCardSales is
        /// a separate key.
        /// </summary>
        public static readonly string CREDITHANDLER_OFFLINECREDITCARDSALES = "CreditHandler.OfflineCreditCardSales";
        public static readonly string CREDITHANDLER_OFFLINESALES = "CreditHandler.OfflineSales";
        public static readonly string CREDITHANDLER_OFFLINESALES_MAXAMOUNT = "CreditHandler.OfflineSales.MaxAmount";
        public static readonly string CREDITHANDLER_OFFLINESALESDEFAULTBALANCE = "CreditHandler.OfflineSalesDefaultBalance";
        /// <summary>
        /// Casing of identifier words varies, for example OriginID beside TerminalId in this
        /// subgroup, and CashierID, ClientID and HotelID in the next one, and that casing is part
        /// of each key.
        /// </summary>
        public static readonly string CREDITHANDLER_ONECARD_DEVKEY = "CreditHandler.OneCard.DevKey";
        public static readonly string CREDITHANDLER_ONECARD_OPERATORID = "CreditHandler.OneCard.OperatorId";
        public static readonly string CREDITHANDLER_ONECARD_ORIGINID = "CreditHandler.OneCard.OriginID";
        public static readonly string CREDITHANDLER_ONECARD_PIN = "CreditHandler.OneCard.Pin";
        public static readonly string CREDITHANDLER_ONECARD_TERMINALID = "CreditHandler.OneCard.TerminalId";
        public static readonly string CREDITHANDLER_ONECARD_URL = "CreditHandler.OneCard.Url";
        public static readonly string CREDITHANDLER_OHIP_APIKEY = "CreditHandler.Ohip.ApiKey";
        public static readonly string CREDITHANDLER_OHIP_CASHIERID = "CreditHandler.Ohip.CashierID";
        public static readonly string CREDITHANDLER_OHIP_CLIENTID = "CreditHandler.Ohip.ClientID";
        public static readonly string CREDITHANDLER_OHIP_CLIENTSECRET = "CreditHandler.Ohip.ClientSecret";
        public static readonly string CREDITHANDLER_OHIP_HOTELID = "CreditHandler.Ohip.HotelID";
        public static readonly string CREDITHANDLER_OHIP_PASSWORD = "CreditHandler.Ohip.Password";
        public static readonly string CREDITHANDLER_OHIP_TRANSACTIONCODE = "CreditHandler.Ohip.TransactionCode";
        public static readonly string CREDITHANDLER_OHIP_URL = "CreditHandler.Ohip.Url";
        public static readonly string CREDITHANDLER_OHIP_USERNAME = "CreditHandler.Ohip.Username";
        /// <summary>
        /// The unit is written into this key and into TransactionTimeoutSeconds, but keys such as
        /// CameraSnapshot.Timeout and SessionTimeout carry no unit in their text.
        /// </summary>
        public static readonly string CREDITHANDLER_RETRYINTERVALSECONDS = "CreditHandler.RetryIntervalSeconds";
        public static readonly string CREDITHANDLER_SUCCESSAUDIOALERT = "CreditHandler.SuccessAudioAlert";
        /// <summary>
        /// This is one of several card-prefix keys, along with CashCard.Prefix,
        /// CashCard.Magnet.Prefix and two Loyalty.Prefix keys, and each has its own distinct name.
        /// </summary>
        public static readonly string CREDITHANDLER_SWIPE_PREFIX = "CreditHandler.Swipe.Prefix";
        public static readonly string CREDITHANDLER_TRANSACTIONTIMEOUTSECONDS = "CreditHandler.TransactionTimeoutSeconds";
        public static readonly string CREDITHANDLER_TALVENO_LOYALTY_PREFIX = "CreditHandler.TalveNo.Loyalty.Prefix";
        public static readonly string CREDITHANDLER_USAT_LOYALTY_PREFIX = "CreditHandler.USAT.Loyalty.Prefix";
        public static readonly string CREDITHANDLER_USAT_CARDREGISTRATIONAUTOFILL = "CreditHandler.USAT.CardRegistrationAutoFill";
        public static readonly string CREDITHANDLER_USAT_CARDREGISTRATIONSENABLED = "CreditHandler.USAT.CardRegistrationsEnabled";
        public static readonly string CREDITHANDLER_USAT_CARDREGISTRATIONURI = "CreditHandler.USAT.CardRegistrationUri";
        public static readonly string CREDITHANDLER_USAT_CARDREGISTRATIONWEBSITE = "CreditHandler.USAT.CardRegistrationWebsite";
        /// <summary>
        /// These are five keys (Password, SerialNumber, Token, Uri, Username) under the uppercase,
        /// underscored segment CARDSWIPE_PROXIMITY; that casing is part of the literal, so reach
        /// the keys through these fields rather than retyping them.
        /// </summary>
        public static readonly string CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_PASSWORD = "CreditHandler.USAT.CARDSWIPE_PROXIMITY.Password";
        public static readonly string CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_SERIALNUMBER = "CreditHandler.USAT.CARDSWIPE_PROXIMITY.SerialNumber";
        public static readonly string CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_TOKEN = "CreditHandler.USAT.CARDSWIPE_PROXIMITY.Token";
        public static readonly string CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_URI = "CreditHandler.USAT.CARDSWIPE_PROXIMITY.Uri";
        public static readonly string CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_USERNAME = "CreditHandler.USAT.CARDSWIPE_PROXIMITY.Username";
        /// <summary>
        /// These twin the five keys above with .Test appended as a fifth segment, as in
        /// ...CARDSWIPE_PROXIMITY.SerialNumber.Test; this class does not choose between the plain
        /// and .Test sets.
        /// </summary>
        public static readonly string CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_PASSWORD_TEST = "CreditHandler.USAT.CARDSWIPE_PROXIMITY.Password.Test";
        public static readonly string CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_SERIALNUMBER_TEST = "CreditHandler.USAT.CARDSWIPE_PROXIMITY.SerialNumber.Test";
        public static readonly string CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_TOKEN_TEST = "CreditHandler.USAT.CARDSWIPE_PROXIMITY.Token.Test";
        public static readonly string CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_URI_TEST = "CreditHandler.USAT.CARDSWIPE_PROXIMITY.Uri.Test";
        public static readonly string CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_USERNAME_TEST = "CreditHandler.USAT.CARDSWIPE_PROXIMITY.Username.Test";
        /// <summary>
        /// This set has the same five-key shape as the CARDSWIPE_PROXIMITY set, under the ECOMMERCE
        /// segment, followed by its own .Test twins.
        /// </summary>
        public static readonly string CREDITHANDLER_USAT_ECOMMERCE_PASSWORD = "CreditHandler.USAT.ECOMMERCE.Password";
        public static readonly string CREDITHANDLER_USAT_ECOMMERCE_SERIALNUMBER = "CreditHandler.USAT.ECOMMERCE.SerialNumber";
        public static readonly string CREDITHANDLER_USAT_ECOMMERCE_TOKEN = "CreditHandler.USAT.ECOMMERCE.Token";
        public static readonly string CREDITHANDLER_USAT_ECOMMERCE_URI = "CreditHandler.USAT.ECOMMERCE.Uri";
        public static readonly string CREDITHANDLER_USAT_ECOMMERCE_USERNAME = "CreditHandler.USAT.ECOMMERCE.Username";
        public static readonly string CREDITHANDLER_USAT_ECOMMERCE_PASSWORD_TEST = "CreditHandler.USAT.ECOMMERCE.Password.Test";
        public static readonly string CREDITHANDLER_USAT_ECOMMERCE_SERIALNUMBER_TEST = "CreditHandler.USAT.ECOMMERCE.SerialNumber.Test";
        public static readonly string CREDITHANDLER_USAT_ECOMMERCE_TOKEN_TEST = "CreditHandler.USAT.ECOMMERCE.Token.Test";
        public static readonly string CREDITHANDLER_USAT_ECOMMERCE_URI_TEST = "CreditHandler.USAT.ECOMMERCE.Uri.Test";
        public static readonly string CREDITHANDLER_USAT_ECOMMERCE_USERNAME_TEST = "CreditHandler.USAT.ECOMMERCE.Username.Test";
        public static readonly string CREDITHANDLER_USAT_STOREDVALUENAME = "CreditHandler.USAT.StoredValueName";
        /// <summary>
        /// The last provider subgroup in the group has URL, user, password, terminal and prefix
        /// keys, plus AllowOverdraft, MenuItemId and TableName.
        /// </summary>
        public static readonly string CREDITHANDLER_VOLANTE_ALLOWOVERDRAFT = "CreditHandler.Volante.AllowOverdraft";
        public static readonly string CREDITHANDLER_VOLANTE_MENUITEMID = "CreditHandler.Volante.MenuItemId";
        public static readonly string CREDITHANDLER_VOLANTE_PASSWORD = "CreditHandler.Volante.Password";
        public static readonly string CREDITHANDLER_VOLANTE_PREFIX = "CreditHandler.Volante.Prefix";
        public static readonly string CREDITHANDLER_VOLANTE_TABLENAME = "CreditHandler.Volante.TableName";
        public static readonly string CREDITHANDLER_VOLANTE_TERMINALID = "CreditHandler.Volante.TerminalId";
        public static readonly string CREDITHANDLER_VOLANTE_URL = "CreditHandler.Volante.Url";
        public static readonly string CREDITHANDLER_VOLANTE_USERNAME = "CreditHandler.Volante.Username";
        /// <summary>
        /// This key ends with the full text of STOREDVALUECARD_WEBTOKEN,
        /// "StoredValueCard.WebToken", with Demo. in front, so a suffix or contains search for the
        /// shorter key would hit both.
        /// </summary>
        public static readonly string DEMO_STOREDVALUECARD_WEBTOKEN = "Demo.StoredValueCard.WebToken";
        /// <summary>
        /// The Devices group starts here and mixes keys that select a device, such as
        /// BarcodeScanner, Printer or Scale, with ports, timeouts and per-device tuning; the
        /// uiTypes enums name options for several of these device kinds, most starting with None =
        /// 0.
        /// </summary>
        public static readonly string DEVICES_BARCODESCANNER = "Devices.BarcodeScanner";
        /// <summary>
        /// Devices.BarcodeScanner is a leading substring of this dotted key and of the run-together
        /// Devices.BarcodeScannerPlaySound.
        /// </summary>
        public static readonly string DEVICES_BARCODESCANNER_TIMEBETWEENSCANS = "Devices.BarcodeScanner.TimeBetweenScans";
        public static readonly string DEVICES_BARCODESCANNERPLAYSOUND = "Devices.BarcodeScannerPlaySound";
        /// <summary>
        /// Port keys join the device word and Port into one segment (BillValidatorPort,
        /// SensorBoardPort, ScalePort, UCBPort) rather than adding a dotted Port sub-key.
        /// </summary>
        public static readonly string DEVICES_BILLVALIDATORPORT = "Devices.BillValidatorPort";
        public static readonly string DEVICES_BILLVALIDATORREADER = "Devices.BillValidatorReader";
        /// <summary>
        /// The camera size keys live under Devices, apart from the root-level camera keys near the
        /// top of the class.
        /// </summary>
        public static readonly string DEVICES_CAMERAHEIGHT = "Devices.CameraHeight";
        public static readonly string DEVICES_CAMERAWIDTH = "Devices.CameraWidth";
        public static readonly string DEVICES_CASTLESTERMINAL = "Devices.CastlesTerminal";
        public static readonly string DEVICES_DOORSWITCH = "Devices.DoorSwitch";
        /// <summary>
        /// These are tuning keys for the fingerprint scanner model that fingerprintScannerTypes
        /// also lists as a member.
        /// </summary>
        public static readonly string DEVICES_DP4500COMPARISONTHRESHOLD = "Devices.DP4500ComparisonThreshold";
        public static readonly string DEVICES_DP4500TIMEOUTMILLESECONDS = "Devices.DP4500TimeoutMilleseconds";
        public static readonly string DEVICES_FINGERPRINTSCANNER = "Devices.FingerprintScanner";
        public static readonly string DEVICES_MAGNETICSTRIPEREADER = "Devices.MagneticStripeReader";
        /// <summary>
        /// The bare terminal key is a leading substring of the Port, SessionTimeout and Timeout
        /// keys right after it.
        /// </summary>
        public static readonly string DEVICES_NAYAXTERMINAL = "Devices.NayaxTerminal";
        public static readonly string DEVICES_NAYAXTERMINALPORT = "Devices.NayaxTerminalPort";
        public static readonly string DEVICES_NAYAXTERMINALSESSIONTIMEOUT = "Devices.NayaxTerminalSessionTimeout";
        public static readonly string DEVICES_NAYAXTERMINALTIMEOUT = "Devices.NayaxTerminalTimeout";
        public static readonly string DEVICES_PRINTER = "Devices.Printer";
        public static readonly string DEVICES_RFIDREADER = "Devices.RfidReader";
        /// <summary>
        /// CardBits is a dotted sub-key, so Devices.RfidReader is a leading substring of this key.
        /// </summary>
        public static readonly string DEVICES_RFIDREADER_CARDBITS = "Devices.RfidReader.CardBits";
        public static readonly string DEVICES_SENSORBOARD = "Devices.SensorBoard";
        public static readonly string DEVICES_SENSORBOARDPORT = "Devices.SensorBoardPort";
        /// <summary>
        /// Devices.Scale is a leading substring of both Devices.ScalePort and
        /// Devices.ScaleProductCategories.
        /// </summary>
        public static readonly string DEVICES_SCALE = "Devices.Scale";
        public static readonly string DEVICES_SCALEPORT = "Devices.ScalePort";
        /// <summary>
        /// The field name has an underscore before PRODUCTCATEGORIES, but the key has no dot there:
        /// it is Devices.ScaleProductCategories, not Devices.Scale.ProductCategories.
        /// </summary>
        public static readonly string DEVICES_SCALE_PRODUCTCATEGORIES = "Devices.ScaleProductCategories";
        /// <summary>
        /// UCBPort matches by name the ucbMachineTypes enum, whose members carry Description text.
        /// </summary>
        public static readonly string DEVICES_UCBPORT = "Devices.UCBPort";
        public static readonly string DEVICES_UPT1000PORT = "Devices.UPT1000Port";
        /// <summary>
        /// The coffee machine keys are a bare group key, Checked flags for Model1 to Model3, a
        /// Selection key for Model1, a plural Selections key for Model3 and three cup-size keys;
        /// Model2 has a Checked key and no selection key.
        /// </summary>
        public static readonly string DEVICES_EVOCA = "Devices.Evoca";
        public static readonly string DEVICES_EVOCA_MODEL1_CHECKED = "Devices.Evoca.Model1.Checked";
        public static readonly string DEVICES_EVOCA_MODEL2_CHECKED = "Devices.Evoca.Model2.Checked";
        public static readonly string DEVICES_EVOCA_MODEL3_CHECKED = "Devices.Evoca.Model3.Checked";
        public static readonly string DEVICES_EVOCA_MODEL1_SELECTION = "Devices.Evoca.Model1.Selection";
        public static readonly string DEVICES_EVOCA_SMALLCOFFEE = "Devices.Evoca.SmallCoffee";
        public static readonly string DEVICES_EVOCA_MEDIUMCOFFEE = "Devices.Evoca.MediumCoffee";
        public static readonly string DEVICES_EVOCA_LARGECOFFEE = "Devices.Evoca.LargeCoffee";
        public static readonly string DEVICES_EVOCA_MODEL3_SELECTIONS = "Devices.Evoca.Model3.Selections";
        public static readonly string DISPLAYRECEIPTTIMEOUT = "DisplayReceiptTimeout";
        public static readonly string DISPLAYTRANSACTIONRESULTDETAILS = "DisplayTransactionResultDetails";
        /// <summary>
        /// The field name has underscores between words while the key HelpButtonEnabled has none,
        /// as with LAST_SUCCESSFUL_CONNECTION_TEST just below.
        /// </summary>
        public static readonly string HELP_BUTTON_ENABLED = "HelpButtonEnabled";
        public static readonly string LAST_SUCCESSFUL_CONNECTION_TEST = "LastSuccessfulConnectionTest";
        /// <summary>
        /// It shares its second segment, Client, with CREDITHANDLER_CLIENT.
        /// </summary>
        public static readonly string LOYALTYHANDLER_CLIENT = "LoyaltyHandler.Client";
        /// <summary>
        /// The Middleware group starts here, with pause, reboot-threshold, API key, provisioning,
        /// URI and attempt keys alongside a run of Send and Update keys.
        /// </summary>
        public static readonly string MIDDLEWARE_THREADPAUSEDURATION = "Middleware.ThreadPauseDuration";
        public static readonly string MIDDLEWARE_ERRORCOUNTTOREBOOT = "Middleware.ErrorCountToReboot";
        public static readonly string MIDDLEWARE_TIMEOUTREBOOT = "Middleware.TimeoutReboot";
        public static readonly string MIDDLEWARE_APIKEY = "Middleware.ApiKey";
        public static readonly string MIDDLEWARE_PROVISIONING = "Middleware.Provisioning";
        /// <summary>
        /// Five Send keys and six Update keys follow, each naming one kind of data or action in its
        /// last segment.
        /// </summary>
        public static readonly string MIDDLEWARE_SENDCOLLECTIONS = "Middleware.SendCollections";
        public static readonly string MIDDLEWARE_SENDHEARTBEAT = "Middleware.SendHeartbeat";
        public static readonly string MIDDLEWARE_SENDMESSAGES = "Middleware.SendMessages";
        public static readonly string MIDDLEWARE_SENDRELOADS = "Middleware.SendReloads";
        public static readonly string MIDDLEWARE_SENDSALES = "Middleware.SendSales";
        public static readonly string MIDDLEWARE_UPDATEADVERTISEMENTS = "Middleware.UpdateAdvertisements";
        public static readonly string MIDDLEWARE_UPDATECONFIGURATION = "Middleware.UpdateConfiguration";
        public static readonly string MIDDLEWARE_UPDATELOCATION = "Middleware.UpdateLocation";
        public static readonly string MIDDLEWARE_UPDATEPRODUCTS = "Middleware.UpdateProducts";
        public static readonly string MIDDLEWARE_UPDATEPROMOTIONS = "Middleware.UpdatePromotions";
        public static readonly string MIDDLEWARE_UPDATENETWORKUSAGE = "Middleware.UpdateNetworkUsage";
        public static readonly string MIDDLEWARE_URI = "Middleware.Uri";
        public static readonly string MIDDLEWARE_MAXATTEMPT = "Middleware.MaxAttemps";
        /// <summary>
        /// CheckEvent forms its own subgroup with two keys, LogLevel and LastChecked.
        /// </summary>
        public static readonly string MIDDLEWARE_CHECKEVENT_LOGLEVEL = "Middleware.CheckEvent.LogLevel";
        public static readonly string MIDDLEWARE_CHECKEVENT_LASTCHECKED = "Middleware.CheckEvent.LastChecked";
        /// <summary>
        /// MultiLanguageEnabled runs the words together while MultiLanguage.Default uses a dotted
        /// sub-key; the defaultLanguages enum puts Select at 0 ahead of the language members.
        /// </summary>
        public static readonly string MULTILANGUAGEENABLED = "MultiLanguageEnabled";
        public static readonly string MULTILANGUAGE_DEFAULT = "MultiLanguage.Default";
        public static readonly string NAME = "Name";
        public static readonly string OUTOFSERVICELOCKENABLED = "OutOfServiceLockEnabled";
        public static readonly string PASSWORD = "Password";
        public static readonly string PRODUCTSEARCHENABLED = "ProductSearchEnabled";
        /// <summary>
        /// This is the only key under the PFS segment, yet it runs four segments deep.
        /// </summary>
        public static readonly string PFS_CHECKOUTBUTTON_ANIMATION_TIMER = "PFS.CheckOutButton.Animation.Timer";
        public static readonly string SCHEDULED_TASKS = "Scheduled.Tasks";
        public static readonly string SCREENSAVERTIMEOUT = "ScreenSaverTimeout";
        /// <summary>
        /// ScreenSaverTimeout and ScreenSaver.Volume share words but not structure: the first is a
        /// root key and the second a dotted sub-key.
        /// </summary>
        public static readonly string SCREENSAVER_VOLUME = "ScreenSaver.Volume";
        public static readonly string SCANNER_POSITION = "Scanner.Position";
        public static readonly string SESSIONTIMEOUT = "SessionTimeout";
        /// <summary>
        /// ShoppingCart.DineInOut is a leading substring of ShoppingCart.DineInOut.TaxType.
        /// </summary>
        public static readonly string SHOPPINGCART_DINEINOUT = "ShoppingCart.DineInOut";
        public static readonly string SHOPPINGCART_DINEINOUT_TAXTYPE = "ShoppingCart.DineInOut.TaxType";
        public static readonly string SHOPPINGCART_AUTODISPLAY = "ShoppingCart.AutoDisplay";
        public static readonly string SHOPPINGCART_MAXAMOUNT = "ShoppingCart.MaxAmount";
        public static readonly string SHOPPINGCART_MAXQUANTITY = "ShoppingCart.MaxQuantity";
        /// <summary>
        /// SHOPPINGCART_SINGLE_LINE_ITEM holds the run-together key ShoppingCart.SingleLineItem.
        /// </summary>
        public static readonly string SHOPPINGCART_SINGLE_LINE_ITEM = "ShoppingCart.SingleLineItem";
        /// <summary>
        /// Stored-value keys use two roots, StoredValueCard and StoredValue, so a prefix search on
        /// one root misses keys under the other; STOREDVALUE_REQUIRED_FIELDS, despite its field
        /// name, holds StoredValueCard.RequiredFields.
        /// </summary>
        public static readonly string STOREDVALUECARD_WEBTOKEN = "StoredValueCard.WebToken";
        public static readonly string STOREDVALUECARD_CHECKOUT_BY_LOGIN = "StoredValueCard.Checkout.By.Login";
        public static readonly string STOREDVALUE_REQUIRED_FIELDS = "StoredValueCard.RequiredFields";
        public static readonly string STOREDVALUE_CREATEACCOUNT_WITHOUTBARCODE = "StoredValue.CreateAccount.WithoutBarcode";
        public static readonly string STOREDVALUE_PROCESS_TIMEOUT = "StoredValue.Process.Timeout";
        public static readonly string STOREDVALUECARD_BITEBUCKS_VISIBILITY = "StoredValueCard.BiteBucks.Visibility";
        /// <summary>
        /// This root-level interval key is separate from the numbered TempMonitor keys that follow.
        /// </summary>
        public static readonly string TEMPERATURELOGINTERVAL = "TemperatureLogInterval";
        /// <summary>
        /// Five numbered monitors, 1 to 5, each have the same five keys, TempMonitor.N.Areas, Max,
        /// Offset, Shutdown and Min, so monitor 3's offset is TempMonitor.3.Offset;
        /// temperatureMonitorType has properties for Areas, Offset, Max and Shutdown but none for
        /// Min.
        /// </summary>
        public static readonly string TEMPMONITOR_1_AREAS = "TempMonitor.1.Areas";
        public static readonly string TEMPMONITOR_1_MAX = "TempMonitor.1.Max";
        public static readonly string TEMPMONITOR_1_OFFSET = "TempMonitor.1.Offset";
        public static readonly string TEMPMONITOR_1_SHUTDOWN = "TempMonitor.1.Shutdown";
        public static readonly string TEMPMONITOR_1_MIN = "TempMonitor.1.Min";
        public static readonly string TEMPMONITOR_2_AREAS = "TempMonitor.2.Areas";
        public static readonly string TEMPMONITOR_2_MAX = "TempMonitor.2.Max";
        public static readonly string TEMPMONITOR_2_OFFSET = "TempMonitor.2.Offset";
        public static readonly string TEMPMONITOR_2_SHUTDOWN = "TempMonitor.2.Shutdown";
        public static readonly string TEMPMONITOR_2_MIN = "TempMonitor.2.Min";
        public static readonly string TEMPMONITOR_3_AREAS = "TempMonitor.3.Areas";
        public static readonly string TEMPMONITOR_3_MAX = "TempMonitor.3.Max";
        public static readonly string TEMPMONITOR_3_OFFSET = "TempMonitor.3.Offset";
        public static readonly string TEMPMONITOR_3_SHUTDOWN = "TempMonitor.3.Shutdown";
        public static readonly string TEMPMONITOR_3_MIN = "TempMonitor.3.Min";
        public static readonly string TEMPMONITOR_4_AREAS = "TempMonitor.4.Areas";
        public static readonly string TEMPMONITOR_4_MAX = "TempMonitor.4.Max";
        public static readonly string TEMPMONITOR_4_OFFSET = "TempMonitor.4.Offset";
        public static readonly string TEMPMONITOR_4_SHUTDOWN = "TempMonitor.4.Shutdown";
        public static readonly string TEMPMONITOR_4_MIN = "TempMonitor.4.Min";
        public static readonly string TEMPMONITOR_5_AREAS = "TempMonitor.5.Areas";
        public static readonly string TEMPMONITOR_5_MAX = "TempMonitor.5.Max";
        public static readonly string TEMPMONITOR_5_OFFSET = "TempMonitor.5.Offset";
        public static readonly string TEMPMONITOR_5_SHUTDOWN = "TempMonitor.5.Shutdown";
        public static readonly string TEMPMONITOR_5_MIN = "TempMonitor.5.Min";
        /// <summary>
        /// The themeTypes enum lists theme members numbered from Default = 0.
        /// </summary>
        public static readonly string THEME = "Theme";
        /// <summary>
        /// The three TieredPricing keys match by name the tieredPricingTypes (None, Fee, Discount)
        /// and tieredPricingFeeTypes (Percentage, Fixed) enums.
        /// </summary>
        public static readonly string TIEREDPRICING_TIEREDPRICINGFEE = "TieredPricing.TieredPricingFee";
        public static readonly string TIEREDPRICING_TIEREDPRICINGFEETYPE = "TieredPricing.TieredPricingFeeType";
        public static readonly string TIEREDPRICING_TIEREDPRICINGTYPE = "TieredPricing.TieredPricingType";
        public static readonly string TRANSACTION_SURVEY = "Transaction.Survey";
        /// <summary>
        /// UdpMessage.Port is a leading substring of UdpMessage.Port.Coffee, and the subnet key
        /// sits beside them.
        /// </summary>
        public static readonly string UDPMESSAGE_PORT = "UdpMessage.Port";
        public static readonly string UDPMESSAGE_PORT_COFFEE = "UdpMessage.Port.Coffee";
        public static readonly string UDPMESSAGE_SUBNETADDRESS = "UdpMessage.SubnetAddress";
        /// <summary>
        /// The final group has ad unit, enabled, organization, ratio and URI keys; its ORGID field
        /// holds the full word OrganizationId in the key.
        /// </summary>
        public static readonly string VENGO_ADUNITID = "Vengo.AdUnitId";
        public static readonly string VENGO_ENABLED = "Vengo.Enabled";
        public static readonly string VENGO_ORGID = "Vengo.OrganizationId";
        public static readonly string VENGO_RATIO = "Vengo.Ratio";
        public static readonly string VENGO_URI = "Vengo.Uri";

    }
}
