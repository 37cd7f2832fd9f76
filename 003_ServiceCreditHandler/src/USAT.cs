/*
 * Routes payment transactions by type. Stored-value cards go to a SOAP gateway client built per
 * terminal type, while bank-card sales, auths and their batch capture are handed to the heartland
 * handler. ProcessTransaction is the entry point: it types each card swipe by its masked track
 * prefix, then dispatches to sale, balance, reload, token or reversal handling, and each path sets
 * transaction.Status and persists it through creditHandlerService.SaveToDB. Each gateway call is
 * preceded by GetUsatCredentials, which rebuilds the proximity client and reloads credentials into
 * fields shared with a background task that the constructor starts to poll for updates once a day.
 * Reloads paid by bank card first submit a dependent sale, and send the stored-value replenish
 * only after that sale has succeeded.
 */
using Common;
using DataModel;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.Device;
using Service.CreditHandler.EPortConnect;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Service.CreditHandler
{
    /// <summary>
    /// This component integrates with USATech to handle credit card transactions
    /// </summary>
    public class USAT : ICreditHandlerClient
    {
        /// <summary>
        /// The Logger object used to log messages.
        /// </summary>
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Scheduler for the update loop started in the constructor; TaskScheduler.Default runs
        /// tasks on the thread pool, and the LongRunning option asks it for a dedicated thread
        /// instead.
        /// </summary>
        private static TaskScheduler scheduler = TaskScheduler.Default;

        private IConfigurationService configurationService;

        /// <summary>
        /// Read once in the constructor from configuration and not refreshed afterwards, so a later
        /// configuration change is not seen by this instance.
        /// </summary>
        public string StoredValueName { get; private set; }

        /// <summary>
        /// Entry type codes for the gateway; the one chargePlain call here passes ENTRY_TYPE_SWIPE,
        /// including when the track data came from a stored token instead of a swipe.
        /// </summary>
        private const string ENTRY_TYPE_SWIPE = "S";
        private const string ENTRY_TYPE_CONTACTLESS = "C";
        private const string ENTRY_TYPE_TOKEN = "K";
        private const string ENTRY_TYPE_MANUAL = "N";

        /// <summary>
        /// Result code passed to the card-info, charge and batch calls; each of those calls here
        /// sends the success value.
        /// </summary>
        private const string TRAN_RESULT_SUCCESS = "S";
        private const string TRAN_RESULT_CANCELLED = "C";

        private const string MAGTEK_SERIAL_NUMBER_PREFIX = "K3MT";
        private const string IDTECH_SERIAL_NUMBER_PREFIX = "K3IDT";
        private const string INGENICO_SERIAL_NUMBER_PREFIX = "K3IG";

        /// <summary>
        /// Attribute strings for gateway calls; the card-info, charge and replenish calls send the
        /// offline=false form, matching HasOfflineCC returning false.
        /// </summary>
        private const string TRAN_ATTR_OFFLINE_FALSE = "offline=false";
        private const string TRAN_ATTR_OFFLINE_TRUE = "offline=true";

        /// <summary>
        /// Set to empty in the constructor; it only prefixes the reader serial number in the
        /// startup log message.
        /// </summary>
        private string serialNumberPrefix;
        private string serialNumber;

        /// <summary>
        /// Reader type code, cast to magneticStripeReaderTypes only to build the request text that
        /// GetAccountInfo records.
        /// </summary>
        int ReaderType;

        /// <summary>
        /// Proximity credential fields, overwritten on each GetUsatCredentials("PROXIMITY") call;
        /// the daily update task and transaction calls share them, so each use reads whatever the
        /// latest refresh stored.
        /// </summary>
        private string cpSerialNumber;
        private string cpSerialNumberPrefix;
        private string cpPassword;
        private string cpUsername;

        /// <summary>
        /// ECOMMERCE credential fields, filled only by the non-proximity branch of
        /// GetUsatCredentials.
        /// </summary>
        private string eSerialNumber;
        private string ePassword;
        private string eUsername;

        /// <summary>
        /// Its token is both the loop condition and the wait handle in ProcessUpdates, so
        /// cancelling it ends a pending one-second or 24-hour wait at once instead of after the
        /// full interval.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Gateway clients replaced on each credential refresh; each is null when GetClient hit an
        /// unknown terminal type or an exception.
        /// </summary>
        private ec2PortTypeClient cpClient;
        private ec2PortTypeClient eClient;

        /// <summary>
        /// Reader used here only for its serial number in the startup log.
        /// </summary>
        private IMagneticStripeReader msr;
        /// <summary>
        /// Persistence and notification service: every outcome is saved through it, and
        /// authorization failures are passed to OnAuthorizationFailure, whose returned text is what
        /// gets logged.
        /// </summary>
        private ICreditHandlerService creditHandlerService;
        /// <summary>
        /// Handler that receives bank-card sales, auths and the non-stored-value part of each
        /// batch.
        /// </summary>
        private Heartland heartland;

        /// <summary>
        /// Stores the collaborators, reads StoredValueName, and starts ProcessUpdates as a task
        /// tied to cts, so the update loop begins as soon as the object is constructed and runs for
        /// the life of the token.
        /// </summary>
        public USAT(IMagneticStripeReader msr, ICreditHandlerService creditHandlerService, IConfigurationService configurationService, Heartland heartland)
        {
            this.msr = msr;
            this.creditHandlerService = creditHandlerService;
            this.configurationService = configurationService;
            this.heartland = heartland;

            // Empty, so the startup log shows the reader serial number on its own.
            serialNumberPrefix = string.Empty;

            // Fixed for the object's lifetime; no other member here writes it.
            StoredValueName = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_STOREDVALUENAME);

            // The loop blocks for a day at a time, so it runs as a long-running task rather than
            // holding an ordinary pool thread; the cts token lets it be cancelled before it
            // starts.
            Task.Factory.StartNew(() => { ProcessUpdates(); }, cts.Token, TaskCreationOptions.LongRunning, scheduler);
        }

        /// <summary>
        /// Create a USATech USA Client based on the terminal type
        /// </summary>
        /// <param name="terminalType">the Terminal type - ex CARDSWIPE_PROXIMITY or ECOMMERCE</param>
        /// <returns></returns>
        public ec2PortTypeClient GetClient(USATTerminalType terminalType)
        {
            // Stays null on an unknown terminal type or on any exception in building the binding
            // or credentials, so callers receive null instead of an exception and must cope with a
            // missing client.
            ec2PortTypeClient client = null;
            try
            {

                // HTTPS transport with buffer and received-message limits raised to int.MaxValue,
                // so large SOAP replies are not rejected by the default size limits.
                HttpsTransportBindingElement httpsbindingElement = new HttpsTransportBindingElement();
                httpsbindingElement.MaxBufferSize = int.MaxValue;
                httpsbindingElement.MaxReceivedMessageSize = Int32.MaxValue;

                //using the MtomMessageEncodingElement instead of TextMessageEncodingElement
                //because the latter adds BOM/FEFF to characters that require multi-byte representation in UTF-8
                MtomMessageEncodingBindingElement mtomEncodingElement = new MtomMessageEncodingBindingElement();
                // SOAP 1.2 envelopes, carried with the MTOM encoder chosen above.
                mtomEncodingElement.MessageVersion = MessageVersion.Soap12;

                CustomBinding binding = new CustomBinding(mtomEncodingElement, httpsbindingElement);
                // ServicePointManager.SecurityProtocol is a process-wide setting, so assigning TLS
                // 1.2 here affects every later connection made through it in the process, not only
                // this client.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;

                // Each terminal type reads its own endpoint URI, user name, password and
                // certificate setting from configuration; the two branches differ only in which
                // setting names they read.
                switch (terminalType)
                {
                    case USATTerminalType.CARDSWIPE_PROXIMITY:
                        client = new ec2PortTypeClient(binding, new EndpointAddress(configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_URI)));
                        client.ClientCredentials.UserName.UserName = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_USERNAME);
                        client.ClientCredentials.UserName.Password = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_PASSWORD);
                        // The client certificate is built from the UTF-8 bytes of the configured
                        // token string; X509Certificate2 throws if those bytes are not a
                        // certificate it can read, and the catch below then returns null.
                        client.ClientCredentials.ClientCertificate.Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_TOKEN)));
                        break;
                    case USATTerminalType.ECOMMERCE:
                        client = new ec2PortTypeClient(binding, new EndpointAddress(configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_URI)));
                        client.ClientCredentials.UserName.UserName = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_USERNAME);
                        client.ClientCredentials.UserName.Password = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_PASSWORD);
                        client.ClientCredentials.ClientCertificate.Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_TOKEN)));
                        break;
                    default:
                        // An unknown terminal type only logs, leaving client null for the return
                        // below.
                        logger.Error("Unknown USAT terminal type");
                        break;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred while Creating USAT client");
            }

            return client;
        }

        /// <summary>
        /// Wakes up and checks for updates once a day
        /// </summary>
        public void ProcessUpdates()
        {
            // Waits one second before the first poll; if cts is already cancelled the wait ends
            // immediately and the loop below does not run.
            cts.Token.WaitHandle.WaitOne(new TimeSpan(0, 0, 1));
            // Logs the reader serial number with the empty serialNumberPrefix in front of it.
            logger.Info("CreditHandlerClient USAT starting up Setting Up " + serialNumberPrefix + msr.GetSerialNumber());

            // One poll per pass; cancellation is checked only after a pass's 24-hour wait ends,
            // and the wait itself returns early once cts is cancelled.
            while (!cts.IsCancellationRequested)
            {
                //Processs all Card Swipe Proximity Levels
                try
                {
                    // Rebuilds cpClient and re-reads the proximity credentials on each pass, so
                    // each daily poll uses the configuration values current at that time.
                    GetUsatCredentials("PROXIMITY");
                    
                    // User name, password and serial number are all required; if any is empty the
                    // poll is skipped with an error and the loop waits for the next day.
                    if (!string.IsNullOrEmpty(cpUsername) && !string.IsNullOrEmpty(cpPassword) && !string.IsNullOrEmpty(cpSerialNumber))
                    {
						// cpSerialNumberPrefix is a copy of cpSerialNumber, so the configured
						// serial number is what the update call receives.
						EC2ProcessUpdatesResponse response = cpClient.processUpdates(cpUsername, cpPassword, cpSerialNumberPrefix, 0, 2, String.Empty, String.Empty, String.Empty);
                        // Only return code 5 is logged as a plain info result; any other code goes
                        // through OnAuthorizationFailure and its returned text is logged as an
                        // error.
                        if (response.returnCode != 5)
                        {
                            logger.Error(creditHandlerService.OnAuthorizationFailure(String.Format("Process Updates: Failure return code = {0}({1}), message = {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                        }
                        else
                        {
                            logger.Info(String.Format("Process Updates: return code = {0}({1}), message = {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));
                        }

                        //if new password is not empty - update the settings
                        if (!String.IsNullOrEmpty(response.newPassword))
                        {
                            logger.Info("USAT ProcessUpdates New Username/Password Detected on CARDSWIPE_PROXIMITY:" + cpSerialNumber + " - updating config");

                            if (!String.IsNullOrEmpty(response.newPassword))
                            {
                                configurationService.SaveToDB(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_PASSWORD, response.newPassword, true);
                            }
                        }

                    }
                    else
                    {
                        logger.Error("Missing required fields in USAT CARDSWIPE_PROXIMITY for ProcessUpdates");
                    }
                }
                catch (Exception e)
                {
                    // The exception is logged and the loop still waits and polls again the next
                    // day, so one failed poll does not end the task.
                    logger.Error(e, "An unhandled exception occurred in USAT CARDSWIPE_PROXIMITY ProcessUpdates");
                }

                // Waits 24 hours between polls, ending early if cts is cancelled.
                cts.Token.WaitHandle.WaitOne(new TimeSpan(24, 0, 0));

            }

        }

        /// <summary>
        /// Loads the client and credentials for one terminal type from configuration into the
        /// shared fields; the string "PROXIMITY" selects the card-swipe set and any other string
        /// selects ECOMMERCE. Every gateway path here calls it with "PROXIMITY" just before using
        /// cpClient.
        /// </summary>
        private void GetUsatCredentials(string TerminalType)
        {
            if (TerminalType == "PROXIMITY")
            {
                cpClient = GetClient(CreditHandler.USATTerminalType.CARDSWIPE_PROXIMITY);
                cpSerialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_SERIALNUMBER);
                cpUsername = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_USERNAME);
                cpPassword = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_PASSWORD);
                cpSerialNumberPrefix = cpSerialNumber;
            }
            else
            {
                eClient = GetClient(CreditHandler.USATTerminalType.ECOMMERCE);
                eUsername = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_USERNAME);
                ePassword = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_PASSWORD);
                eSerialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_SERIALNUMBER);
            }
        }

        /// <summary>Get the GetAccount details (balance, previous load amount, customer name, external id, etc) from a Stored Value Card's</summary>
        /// <param name="transaction"></param>
        public void GetAccountInfo(TransactionData transaction)
        {
            // Balance inquiry: on success it fills StoredValueInfo with the card id, balance,
            // parsed attributes and consumerId, which SendReload later needs for replenish calls.
            // Every path except an exception ends in one SaveToDB.
            try
            {
                // Only a swipe already typed as STORED_VALUE is used. When there is no such swipe,
                // a non-empty transaction Token is sent as the track data instead.
                CardData storedValueCard = transaction.CardSwipes.Where(cd => cd.CardType == CardType.STORED_VALUE).FirstOrDefault();
                string token = transaction.Token;
                // With neither a stored-value swipe nor a token the transaction fails without any
                // gateway call, and the failure is still saved below.
                if (storedValueCard != null || !string.IsNullOrEmpty(token))
                {
                    // Refreshes cpClient and the proximity credentials just before the gateway
                    // call.
                    GetUsatCredentials("PROXIMITY");
                    string track2;
                    // A stored-value swipe wins over the token when both are present.
                    if (storedValueCard != null)
                        track2 = storedValueCard.Track2.ToString();
                    else
                        track2 = token;

                    // Records a readable form of the request in which the track appears only by
                    // its length, so the stored request text does not include the track data
                    // itself.
                    transaction.TransactionRequest = string.Format(string.Format("EPortConnectService.getCardInfoPlain(Username, Password, {0}, {1}, {2}, storedValueCard?.Track2, storedValueCard?.KeySerialNumber, TRAN_RESULT_SUCCESS, string.Empty);", cpSerialNumberPrefix, ((magneticStripeReaderTypes)ReaderType).ToString(), track2.Length));


                    // Requests card info with the track or token in plain text, the success result
                    // code and offline=false.
                    EC2CardInfo response = cpClient?.getCardInfoPlain(cpUsername, cpPassword, cpSerialNumberPrefix, track2, TRAN_RESULT_SUCCESS, TRAN_ATTR_OFFLINE_FALSE);
                    // Appends rather than assigns, so TransactionResult accumulates the XML of
                    // every response across attempts on the same transaction.
                    transaction.TransactionResult += response.ToXml();

                    // Any return code other than SUCCESS fails the transaction; only AUTH_FAILED
                    // together with the exact message "Authentication failure" is routed through
                    // OnAuthorizationFailure, all other failures are just logged.
                    if (response.returnCode != (int)USATReturnCodeType.SUCCESS)
                    {
                        if (response.returnCode == (int)USATReturnCodeType.AUTH_FAILED && response.returnMessage == "Authentication failure")
                        {
                            logger.Error(creditHandlerService.OnAuthorizationFailure(String.Format("GetAccountInfo getCardInfoPlain: {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                        }
                        else
                        {
                            logger.Error(String.Format("GetAccountInfo getCardInfoPlain: ReturnCode Failure = {0}({1}), message = {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));
                        }

                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    }
                    else
                    {
                        logger.Info(String.Format("GetAccountInfo getCardInfoPlain: ReturnCode Success = {0}({1}), message = {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));

                        // Card id becomes AccountId, balanceAmount is converted with ToCurrency,
                        // and the attributes string is parsed into a dictionary.
                        AccountInfo accountInfo = new AccountInfo()
                        {
                            AccountId = response.cardId.ToString(),
                            Balance = response.balanceAmount.ToCurrency(),
                            Attributes = response.attributes.USATAttributesToDictionary()
                        };

                        // consumerId is stored among the attributes because SendReload reads
                        // Attributes["consumerId"], together with AccountId, to identify the
                        // account in replenish calls.
                        accountInfo.Attributes.Add("consumerId", response.consumerId.ToString());

                        transaction.StoredValueInfo = accountInfo;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    }
                }
                else
                {
                    logger.Error("USAT GetCardInfo was passed an null card swipe");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                }

                // Reached on success and on both failure paths; an exception skips this save, so
                // the status in storage stays as it was before the call.
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception e)
            {
                logger.Error(e, "USAT an unhandled exception has occurred while trying to GetCardInfo on Transaction:" + transaction.TransactionId);

            }
        }

        /// <summary>Completes a credit card sale to a Stored Value Card </summary>
        /// <param name="transaction"></param>
        public  void StoredCardCreditSale(TransactionData transaction)
        {
            // Stored-value sale: charges the first swipe's track, or the token, through
            // chargePlain and records the adjusted balance on success. A retry requested by the
            // gateway re-enters this method with the new transaction id, and each attempt's
            // outcome is saved on its own path.
            try
            {
                //get the usat authorization #
                long authId = transaction.GetUSATTransactionID();

                // GetUSATTransactionID is read at the start of each attempt, so a recursive retry
                // reads it again after TransactionId has been replaced.
                logger.Info(String.Format("USAT CreditSale: Transaction: {0} {1} Attempt: {2}", transaction.TransactionId, transaction.TransactionMethod.ToString(), transaction.NumberOfAttempts));

                // Only CARD and TOKEN are charged; any other method fails in the default branch
                // and is saved.
                switch (transaction.TransactionMethod)
                {
                    case TransactionMethod.CARD:
                    case TransactionMethod.TOKEN:
                        GetUsatCredentials("PROXIMITY");
                        // The grand total is turned into the integer amount the gateway receives
                        // by ToIntegerCurrency.
                        long grandTotalCC = transaction.GetGrandTotal().ToIntegerCurrency();

                        // Takes the first swipe of any card type, whereas GetAccountInfo looks
                        // only for STORED_VALUE swipes.
                        CardData storedValueCard = transaction.CardSwipes.FirstOrDefault();
                        string token = transaction.Token;
                        if (storedValueCard != null || !string.IsNullOrEmpty(token))
                        {
                            string track2;

                            if (storedValueCard != null)
                            {
                                track2 = storedValueCard.Track2.ToString();
                            }
                            else
                            {
                                track2 = token;
                            }

                            // Readable request record with user name, serial number, transaction
                            // id, amount and only the track length.
                            transaction.TransactionRequest = string.Format(string.Format("EPortConnectService.chargePlain({0}, password, {1}, {2}, {3},{4}, ENTRY_TYPE_SWIPE, TRAN_RESULT_SUCCESS, string.Empty, TRAN_ATTR_OFFLINE_FALSE;", cpUsername, cpSerialNumberPrefix, authId, grandTotalCC, track2.Length));

                            // Charges with the track or token in plain text, the integer amount,
                            // the swipe entry type and offline=false.
                            EC2AuthResponse response = cpClient?.chargePlain(cpUsername, cpPassword, cpSerialNumberPrefix, authId, grandTotalCC, track2, TRAN_RESULT_SUCCESS, ENTRY_TYPE_SWIPE, string.Empty, TRAN_ATTR_OFFLINE_FALSE);
                            transaction.TransactionResult += response.ToXml();

                            // Any code other than CHARGE_SUCCEEDED counts as failure unless the
                            // gateway asks for a retry with a new transaction id.
                            if (response.returnCode != (int)USATReturnCodeType.CHARGE_SUCCEEDED)
                            {
                                // When the gateway asks for a retry with a new transaction id, the
                                // id is replaced and the stored-value sale is sent again.
                                if (response.actionCode == (int)USATActionType.DO_RETRY_NEW_TRANID && response.newTranId != 0)
                                {
                                    logger.Info(string.Format("USAT actionCode set to 1/TRUE - New transactionId detected, attempting retry using TransactionId: {0}", response.newTranId));
                                    transaction.TransactionId = response.newTranId.ToString();
                                    // The recursive call repeats the whole sale, including the
                                    // credential refresh and a new request record, and saves its
                                    // own outcome; this call then saves nothing further. Retries
                                    // continue for as long as the gateway keeps returning
                                    // DO_RETRY_NEW_TRANID with a non-zero id.
                                    this.StoredCardCreditSale(transaction);
                                }
                                else if (response.returnCode == (int)USATReturnCodeType.AUTH_FAILED && response.returnMessage == "Authentication failure")
                                {
                                    logger.Error(creditHandlerService.OnAuthorizationFailure(String.Format("CreditSale chargePlain: {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    creditHandlerService.SaveToDB(transaction);
                                }
                                else
                                {
                                    logger.Error(String.Format("CreditSale chargePlain: ReturnCode Failure {0}({1}) {2}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage));
                                    // Keeps the card id from the failed response, so the saved
                                    // failure still names the account.
                                    transaction.StoredValueInfo = new AccountInfo { AccountId = response.cardId.ToString() };
                                    // The whole accumulated TransactionResult, including earlier
                                    // responses, is searched for the gateway's replenish message;
                                    // a match sets InsufficientFunds before the failure is saved.
                                    if (transaction.TransactionResult.Contains("Please replenish your MORE card"))
                                    {
                                        transaction.InsufficientFunds = true;
                                    }

                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    creditHandlerService.SaveToDB(transaction);
                                }
                            }
                            else
                            {
                                logger.Info(String.Format("CreditSale chargePlain: ReturnCode Success = {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));

                                // On success the card id and parsed attributes form the new
                                // StoredValueInfo, replacing any account info from an earlier
                                // balance inquiry.
                                AccountInfo accountInfo = new AccountInfo()
                                {
                                    AccountId = response.cardId.ToString(),
                                    Attributes = response.attributes.USATAttributesToDictionary()
                                };

                                // The balance comes from the adjustedBalanceAmount attribute, not
                                // from a response field; when the attribute is absent, Balance
                                // keeps the AccountInfo default.
                                string adjustedBalanceAmount = "0";

                                // For example an attribute value "1250" is parsed to 1250 and
                                // passed through ToCurrency; a non-numeric value makes long.Parse
                                // throw, and the catch logs it without saving the transaction.
                                if (accountInfo.Attributes.TryGetValue("adjustedBalanceAmount", out adjustedBalanceAmount))
                                {
                                    accountInfo.Balance = long.Parse(adjustedBalanceAmount).ToCurrency();
                                }

                                //Save the account balance in the transaction record
                                transaction.StoredValueInfo = accountInfo;
                                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                                // Sale rows are saved only when no sale item name contains
                                // "TestItem"; the transaction record itself is saved either way.
                                if (!transaction.Sale.SaleItems.Where(x => x.ProductName.Contains("TestItem")).Any())
                                {
                                    creditHandlerService.SaveSalesToDB(transaction);
                                }
                                creditHandlerService.SaveToDB(transaction);
                            }
                        }
                        else
                        {
                            // Neither a swipe nor a token: fails without a gateway call.
                            logger.Error("USAT CreditSale: Missing CardData - Failed");
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            creditHandlerService.SaveToDB(transaction);
                        }

                        break;

                    default:
                        logger.Error(String.Format("CreditSale - Failure - Unknown TransactionMethod {0}", transaction.TransactionMethod));
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);
                        break;
                }

            }
            catch (Exception e)
            {
                logger.Error(e, "USAT an unhandled exception has occurred while trying to ChargeEncrypted on Transaction:" + transaction.TransactionId);
            }
        }

        /// <summary>Reload a Stored Value Card </summary>
        public void Reload(TransactionData transaction)
        {
            // Stored-value reload: cash reloads are sent at once, while card reloads first create
            // and submit a dependent bank-card sale and send the replenish only on a later pass
            // that finds that sale SUCCESS.
            try
            {
                // A zero or negative ReloadAmount fails immediately without any dependent sale.
                if (transaction.ReloadAmount > 0)
                {
                    #region Handle Dependent Reload Transaction (Credit Card Reloads only)

                    // The dependent bank card charge is created only once. On later calls
                    // ReloadTransaction is already set, so only its status is checked and no
                    // second charge is made.
                    // The swipes are typed first, so the CREDIT tests below see the detected types.
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                    // The dependent sale copies only the CREDIT swipes into a new SALE for the
                    // reload amount; with no CREDIT swipe none is created and ReloadTransaction
                    // stays null.
                    if(transaction.ReloadTransaction == null)  
                        if (transaction.CardSwipes.Any(x => x.CardType == CardType.CREDIT))
                        {
                            transaction.ReloadTransaction = new TransactionData()
                            {
                                CardSwipes = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).ToList(),
                                Status = CreditHandlerTransactionStatus.SUBMITTED,
                                TransactionMethod = TransactionMethod.CARD,
                                Sale = new Sale()
                                {
                                    TransactionDate = DateTime.Now,
                                    PaymentTypeId = PaymentTypes.CREDIT_CARD,
                                    GrandTotal = transaction.ReloadAmount,
                                    SaleItems = new List<SaleItem>()
                                    {
                                        new SaleItem()
                                        {
                                            Price = transaction.ReloadAmount,
                                            Quantity = 1,
                                            ProductName = "Heartland - Stored Value Reload",
                                            ProductCode = "StoredValueReload"
                                        }
                                    }
                                },
                                TransactionType = TransactionType.SALE,
                                ReloadAmount = transaction.ReloadAmount,
                                Offline = false
                            };

                            // SaveToDB returns the new record's id, which links parent and child
                            // through ReloadTransactionId.
                            transaction.ReloadTransaction.Id = this.creditHandlerService.SaveToDB(transaction.ReloadTransaction);
                            transaction.ReloadTransactionId = transaction.ReloadTransaction.Id;
                            // The parent's Sale is replaced by the dependent sale, so afterwards
                            // the parent carries the reload-item sale instead of its own.
                            transaction.Sale = transaction.ReloadTransaction.Sale;

                            // Whatever status the dependent sale has when the checks below read it
                            // decides this pass: SUCCESS sends the replenish, FAILURE fails the
                            // parent, and anything else moves a PROCESSING parent to SUBMITTED.
                            this.creditHandlerService.SubmitTransaction(transaction.ReloadTransaction);
                        }
                    #endregion

                    bool sendReload = false;

                    // TransactionId2 is set only when empty, so repeated passes keep the first
                    // Guid.
                    if (string.IsNullOrEmpty(transaction.TransactionId2))
                    {
                        transaction.TransactionId2 = Guid.NewGuid().ToString();
                    }

                    // external_reference_id is a fresh Guid on every pass, unlike TransactionId2,
                    // and device_serial_number is the configured NAME setting.
                    ReloadTwoModelDto reloadDto = new ReloadTwoModelDto()
                    {
                        card_number = transaction.GetStoredValueCardNumber(),
                        external_reference_id = Guid.NewGuid().ToString(),
                        amount = transaction.ReloadAmount,
                        device_serial_number = configurationService.GetValue(SettingNames.NAME)
                    };

                    //check for cash reload
                    if (transaction.TransactionMethod == TransactionMethod.CASH)
                    {
                        // Cash reloads need no dependent sale, so the replenish is sent in this
                        // same pass.
                        reloadDto.load_type = "cash";
                        sendReload = true;
                    }
                    //dependent creditcard reload
                    else
                    {
                        // A null ReloadTransaction gives a null status, which is not FAILURE, so a
                        // card reload without a CREDIT swipe enters this branch; it then sends
                        // nothing and at most moves a PROCESSING parent to SUBMITTED.
                        if (transaction.ReloadTransaction?.Status != CreditHandlerTransactionStatus.FAILURE)
                        {
                            reloadDto.load_type = "card";

                            if (transaction.ReloadTransaction?.Status == CreditHandlerTransactionStatus.SUCCESS)
                            {
                                sendReload = true;

                                logger.Info($"Heartland Reload: ID:{transaction.Id} Dependent Credit Card Transaction has been approved ID:{transaction.ReloadTransactionId} Amount:{transaction.ReloadTransaction?.ReloadAmount:c}");
                            }

                            else if (transaction.ReloadTransaction?.Status == CreditHandlerTransactionStatus.FAILURE)
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += $"Heartland Reload Failure: Dependent CreditSale transaction ID:({transaction.ReloadTransaction?.Id}) failure";
                                creditHandlerService.SaveToDB(transaction);
                            }
                            else if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
                            {
                                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                                creditHandlerService.SaveToDB(transaction);
                            }
                        }
                        else
                        {
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            transaction.TransactionResult += $"Heartland Reload Failure: Dependent CreditSale transaction ID:({transaction.ReloadTransaction?.Id}) failure";
                            creditHandlerService.SaveToDB(transaction);
                        }
                    }

                    // Set only for cash or for a dependent sale that has succeeded.
                    if (sendReload)
                        SendReload(transaction, reloadDto);
                }
                else
                {
                    // Failure for a missing or non-positive reload amount, saved right away.
                    logger.Error("StoredValueLoad Error - No Reload Amount specified");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValueLoad Error - An unhandled exception has occurred while trying to reload a stored value card");
            }
        }

        /// <summary>Attempts to SENDReload a Stored Value card</summary>
        private void SendReload(TransactionData transaction, ReloadTwoModelDto reloadCashCardDto)
        {
            // Sends the replenish for a reload whose payment is settled; Reload calls it for cash
            // at once and for card only after the dependent sale succeeded. The account is
            // identified by StoredValueInfo.AccountId and the consumerId attribute, both parsed as
            // int.
            try
            {
                // Read at the start of each attempt, so a retry through Reload reads it again
                // after TransactionId has been replaced.
                long authId = transaction.GetUSATTransactionID();

                logger.Info(String.Format("USAT Reload - Transaction: {0} {1} Attempt: {2}", transaction.TransactionId, transaction.TransactionMethod.ToString(), transaction.NumberOfAttempts));

                // Refreshes cpClient and the proximity credentials before either replenish path
                // runs.
                this.GetUsatCredentials("PROXIMITY");

                switch (transaction.TransactionMethod)
                {
                    case TransactionMethod.CARD:
                    case TransactionMethod.TOKEN:
                        // Card reloads require StoredValueInfo to be filled already, as
                        // GetAccountInfo does on success; without it the reload fails and is
                        // saved.
                        if (transaction.StoredValueInfo != null)
                        {
                            // The card path needs a CREDIT swipe on the transaction. It proceeds
                            // with AccountId and consumerId already in StoredValueInfo, and these
                            // must parse as int.
                            CardData swipedCard = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).FirstOrDefault();
                            // Without a CREDIT swipe the reload fails with the error below and
                            // makes no gateway call.
                            if (swipedCard != null)
                            {
                                // int.Parse throws here on a missing or non-numeric AccountId or
                                // consumerId, before any gateway call, and the catch then logs it
                                // without saving the transaction.
                                transaction.TransactionRequest = string.Format(string.Format("EPortConnectService.replenishPlain({0}, password, {1}, {2},  {3}, {4},{5}, TRAN_ATTR_OFFLINE_FALSE", cpUsername, cpSerialNumberPrefix, authId, transaction.ReloadAmount.ToIntegerCurrency(), int.Parse(transaction.StoredValueInfo.AccountId), int.Parse(transaction.StoredValueInfo.Attributes["consumerId"])));

                                // Replenishes with the integer reload amount, the parsed card and
                                // consumer ids and offline=false.
                                EC2ReplenishResponse response = cpClient?.replenishCash(cpUsername, cpPassword, cpSerialNumberPrefix, authId, transaction.ReloadAmount.ToIntegerCurrency(), int.Parse(transaction.StoredValueInfo.AccountId), int.Parse(transaction.StoredValueInfo.Attributes["consumerId"]), TRAN_ATTR_OFFLINE_FALSE);
                                transaction.TransactionResult += response.ToXml();

                                // Any code other than REPLENISH_SUCCEEDED fails unless the gateway
                                // asks for a retry with a new transaction id.
                                if (response.returnCode != (int)USATReturnCodeType.REPLENISH_SUCCEEDED)
                                {
                                    if (response.actionCode == (int)USATActionType.DO_RETRY_NEW_TRANID && response.newTranId != 0)
                                    {
                                        logger.Info(string.Format("USAT Reload - ActionCode set to 1/TRUE - New transactionId detected, attempting retry using TransactionId: {0}", response.newTranId));
                                        transaction.TransactionId = response.newTranId.ToString();
                                        // Retries through Reload rather than SendReload, so the
                                        // reload checks run again; ReloadTransaction already
                                        // exists, so no second bank charge is made. The recursive
                                        // pass saves its own result before this call's final save
                                        // runs.
                                        this.Reload(transaction);
                                    }
                                    else if (response.returnCode == (int)USATReturnCodeType.AUTH_FAILED && response.returnMessage == "Authentication failure")
                                    {
                                        logger.Error(creditHandlerService.OnAuthorizationFailure(String.Format("Reload replenishPlain: {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    }
                                    else
                                    {
                                        logger.Error(String.Format("Reload replenishPlain: ReturnCode Failure {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));
                                        // Keeps the card id from the failed response, so the saved
                                        // failure still names the account.
                                        transaction.StoredValueInfo.AccountId = response.cardId.ToString();
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    }
                                }
                                else
                                {
                                    logger.Info(String.Format("Reload replenishPlain: ReturnCode Success {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));
                                    // The new balance comes from replenishBalanceAmount through
                                    // ToCurrency; SaveReloadToDB records the load before the
                                    // general save below.
                                    transaction.StoredValueInfo.Balance = response.replenishBalanceAmount.ToCurrency();
                                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                    creditHandlerService.SaveReloadToDB(transaction);
                                }

                                // Saved after every outcome of the replenish, including after a
                                // retry or an authorization failure.
                                creditHandlerService.SaveToDB(transaction);
                            }
                            else
                            {
                                logger.Error("USAT CC Reload - Unable to determine stored value type");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                creditHandlerService.SaveToDB(transaction);
                            }
                        }
                        else
                        {
                            logger.Error("USAT CC Reload - Missing Stored Value Info - Failed");
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            creditHandlerService.SaveToDB(transaction);
                        }

                        break;
                    case TransactionMethod.CASH:
                        if (transaction.StoredValueInfo != null)
                        {
                            string consumerId = string.Empty;
                            // When AccountId or consumerId is missing, card info is fetched with
                            // the STORED_VALUE swipe and both are filled in; with no such swipe,
                            // consumerId stays empty and the check below fails the reload.
                            if (string.IsNullOrEmpty(transaction.StoredValueInfo.AccountId) || !transaction.StoredValueInfo.Attributes.TryGetValue("consumerId", out consumerId))
                            {
                                logger.Warn("USAT Reload Cash - missing required AccountId/ConsumerId - attempting to retreive via call to USAT");
                                CardData storedValueCard = transaction.CardSwipes.Where(cd => cd.CardType == CardType.STORED_VALUE).FirstOrDefault();
                                if (storedValueCard != null)
                                {
                                    // Same card-info request as GetAccountInfo, but always with
                                    // the swipe's Track2 and no request record.
                                    EC2CardInfo response = cpClient?.getCardInfoPlain(cpUsername, cpPassword, cpSerialNumberPrefix, storedValueCard?.Track2, TRAN_RESULT_SUCCESS, TRAN_ATTR_OFFLINE_FALSE);
                                    transaction.StoredValueInfo.AccountId = response.cardId.ToString();
                                    // The chained assignment updates both the attribute and the
                                    // local that the check below reads.
                                    transaction.StoredValueInfo.Attributes["consumerId"] = consumerId = response.consumerId.ToString();
                                }
                                else
                                {
                                    logger.Error("USAT Reload Cash - failed retreiving required AccountId/ConsumerId");
                                }
                            }

                            // Both ids are required; if either is still empty the reload fails
                            // without a replenish call.
                            if (!string.IsNullOrEmpty(transaction.StoredValueInfo.AccountId) && !string.IsNullOrEmpty(consumerId))
                            {
                                transaction.TransactionRequest = string.Format(string.Format("EPortConnectService.replenishCash(Username, Password, {0}, {1}, {2}, {3}, {4}, string.Empty);", cpSerialNumberPrefix, authId, transaction.ReloadAmount.ToIntegerCurrency(), transaction.StoredValueInfo.AccountId, consumerId));

                                // consumerId is read from Attributes again rather than from the
                                // local; after the fill-in above both hold the same value, and
                                // int.Parse throws on a non-numeric one.
                                EC2ReplenishResponse response = cpClient?.replenishCash(this.cpUsername, this.cpPassword, cpSerialNumberPrefix, authId, transaction.ReloadAmount.ToIntegerCurrency(), int.Parse(transaction.StoredValueInfo.AccountId), int.Parse(transaction.StoredValueInfo.Attributes["consumerId"]), TRAN_ATTR_OFFLINE_FALSE);
                                transaction.TransactionResult += response.ToXml();

                                if (response.returnCode != (int)USATReturnCodeType.REPLENISH_SUCCEEDED)
                                {
                                    if (response.actionCode == (int)USATActionType.DO_RETRY_NEW_TRANID && response.newTranId != 0)
                                    {
                                        logger.Info(string.Format("USAT actionCode set to 1/TRUE - New transactionId detected, attempting retry using TransactionId: {0}", response.newTranId));
                                        transaction.TransactionId = response.newTranId.ToString();
                                        this.Reload(transaction);
                                    }
                                    else if (response.returnCode == (int)USATReturnCodeType.AUTH_FAILED && response.returnMessage == "Authentication failure")
                                    {
                                        logger.Error(creditHandlerService.OnAuthorizationFailure(String.Format("Reload replenishCash: {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber)));
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    }
                                    else if (response.returnCode == (int)USATReturnCodeType.EC2_ATTEMPT_FAILED && response.returnMessage == "Temporary processing issue Please try again")
                                    {
                                        // A temporary-issue reply, EC2_ATTEMPT_FAILED with that
                                        // exact message, only logs a warning and leaves the status
                                        // unchanged, so the transaction is saved below as it was.
                                        logger.Warn($"USAT Temporary processing issue. Please try again - TransactionId:{transaction.Id} ReloadAmount:{transaction.ReloadAmount}");
                                    }
                                    else
                                    {
                                        logger.Error(String.Format("Reload replenishCash: ReturnCode Failure = {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));
                                        // Keeps the card id from the failed response, as the card
                                        // path does.
                                        transaction.StoredValueInfo.AccountId = response.cardId.ToString();
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    }
                                }
                                else
                                {
                                    logger.Info(String.Format("Reload replenishCash: ReturnCode Success = {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)response.returnCode, response.returnCode, response.returnMessage, response.serialNumber));
                                    transaction.StoredValueInfo.Balance = response.replenishBalanceAmount.ToCurrency();
                                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                    creditHandlerService.SaveReloadToDB(transaction);
                                }

                                creditHandlerService.SaveToDB(transaction);
                            }
                            else
                            {
                                logger.Error("USAT Cash Reload - Unable to determine stored value type");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                creditHandlerService.SaveToDB(transaction);
                            }
                        }
                        else
                        {
                            logger.Error("USAT Cash Reload - Missing Stored Value Info - Failed");
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            creditHandlerService.SaveToDB(transaction);
                        }

                        break;

                    // Only CARD, TOKEN and CASH are replenished; any other method fails and is
                    // saved.
                    default:
                        logger.Error(String.Format("USAT Reload - Failure - Unknown TransactionMethod {0}", transaction.TransactionMethod));
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);
                        break;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "USAT an unhandled exception has occurred while trying to Reload account on Transaction:" + transaction.TransactionId);
            }
        }

        /// <summary>Submit each stored-value transaction to USATech as a batch; the bank-card auths, made at Heartland, are captured there</summary>
        /// <param name="transactions">List of credit card transactions to submit as a batch</param>
        public void BatchTransactions(List<TransactionData> transactions)
        {
            // Bank-card transactions go to the heartland handler's batch in a single call;
            // stored-value ones are batched here one by one, each in its own try, so one failure
            // does not stop the rest.
            heartland.BatchTransactions(transactions.Where(x => !x.IsStoredValue()).ToList());

            foreach (TransactionData transaction in transactions.Where(x => x.IsStoredValue()))
            {
                try
                {
                    GetUsatCredentials("PROXIMITY");
                    // Integer grand total and transaction id for the batch call, computed the same
                    // way as for the charge.
                    long grandTotal = transaction.GetGrandTotal().ToIntegerCurrency();
                    long authId = transaction.GetUSATTransactionID();

                    // NLog formats the message template with the three arguments, so the log
                    // records the serial number, id and amount.
                    logger.Info("EPortConnectService.EC2Response response = client?.batch(Username, Password, {0}, {1}, {2}, TRAN_RESULT_SUCCESS, string.Empty, string.Empty)", cpSerialNumberPrefix, authId, grandTotal);

                    // One batch call per stored-value transaction, with the success result code
                    // and empty attribute strings.
                    EC2Response response = cpClient?.batch(cpUsername, cpPassword, cpSerialNumberPrefix, authId, grandTotal, TRAN_RESULT_SUCCESS, string.Empty, string.Empty);

                    // Only SUCCESS marks the transaction SUCCESS; every other code marks it
                    // FAILURE, and both outcomes are saved.
                    if (response.returnCode != (int)USATReturnCodeType.SUCCESS)
                    {
                        logger.Error("USAT Batch: RES_FAILED - AddToBatch Failed");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    }
                    else
                    {
                        logger.Info(string.Format("BatchResponse - {0} {1}", response.returnCode, response.returnMessage));
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    }
                    creditHandlerService.SaveToDB(transaction);
                }
                catch (Exception e)
                {
                    // An exception fails and saves only this transaction; the loop goes on to the
                    // next one.
                    logger.Error(e, "USAT an unhandled exception has occurred while trying to BatchTransactions on Transaction:" + transaction.TransactionId);
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
        }

        /// <summary>
        /// Determines what to do based on the transaction type and routes to correct logic
        /// </summary>
        /// <param name="transaction"></param>
        public void ProcessTransaction(TransactionData transaction)
        {
            // Every transaction registers a new attempt with the service before it is routed.
            creditHandlerService.NewAttempt(transaction);

            switch (transaction.TransactionType)
            {
                case TransactionType.SALE:
                    // Swipes are typed first, so the later steps see the CardType that
                    // GetCardDataType detected.
                    transaction.CardSwipes.ForEach(x => { GetCardDataType(x); });
                    
                    if (transaction.IsStoredValue())
                    {
                        StoredCardCreditSale(transaction);
                    }
                    else if (transaction.GetGrandTotal() > 0)
                    {
                        // Reached only for non-stored-value sales with a positive total; a zero or
                        // negative total takes the local branch below, which succeeds without any
                        // gateway call.
                        CreditSale(transaction);
                    }
                    else
                    {
                        // Zero amount transactions do not need to be processed
                        transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                        // TransactionId above holds the current Unix time in seconds, which this
                        // result text repeats.
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                        // Sale rows are saved only when the transaction carries no reload amount;
                        // the transaction record is saved either way.
                        if (transaction.ReloadAmount == 0)
                        {
                            creditHandlerService.SaveSalesToDB(transaction);
                        }

                        creditHandlerService.SaveToDB(transaction);
                    }
                    break;
                case TransactionType.BALANCE_INQUIRY:
                    GetAccountInfo(transaction);
                    break;
                case TransactionType.RELOAD:
                    Reload(transaction);
                    break;
                case TransactionType.REGISTER_TOKEN:
                    RegisterToken(transaction);
                    break;
                case TransactionType.UNREGISTER_TOKEN:
                    UnregisterToken(transaction);
                    break;
                // Reversals are not supported; CreditReversal marks the transaction FAILURE.
                case TransactionType.REVERSAL:
                    CreditReversal(transaction);
                    break;
                case TransactionType.AUTH:
                    // Same split as for sales: a positive total goes to CreditAuth, a zero or
                    // negative one succeeds locally.
                    if (transaction.GetGrandTotal() > 0)
                    {
                        CreditAuth(transaction);
                    }
                    else
                    {
                        // Zero amount transactions do not need to be processed
                        transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                        if (transaction.ReloadAmount == 0)
                        {
                            creditHandlerService.SaveSalesToDB(transaction);
                        }

                        creditHandlerService.SaveToDB(transaction);
                    }
                    break;
                default:
                    logger.Error("USAT - TransactionType: " + transaction.TransactionType.ToString() + " is unknown");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                    break;
            }

            // Any handler that left the status PROCESSING has it moved to SUBMITTED and saved, so
            // a pending transaction leaves this method recorded as SUBMITTED.
            if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
            {
                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                creditHandlerService.SaveToDB(transaction);
            }
        }

        /// <summary>Execute a credit sale through Heartland</summary>
        /// <param name="transaction">The product transaction containing the card swipe data</param>
        public void CreditSale(TransactionData transaction)
        {
            // Bank-card sales are processed entirely by the heartland handler.
            heartland.CreditSale(transaction);
        }

        /// <summary>
        /// Stores the first swipe's Track2 as the token when StoredValueInfo is present, with no
        /// gateway call; without StoredValueInfo nothing is set or saved. An empty CardSwipes list
        /// throws on the index and ends in the catch as FAILURE.
        /// </summary>
        private void RegisterToken(TransactionData transaction)
        {
            try
            {
                if (transaction.StoredValueInfo != null)
                {
                    logger.Info(string.Format("TalveNo Register Token: {0} Success", transaction.Id));
                    transaction.Token = transaction.CardSwipes[0].Track2;
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "TalveNo an unhandled exception has occurred while trying to RegisterToken on Transaction:" + transaction.TransactionId);
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }
        }

        /// <summary>
        /// Marks success only when StoredValueInfo and Token are both present; it does not clear
        /// Token or call the gateway, and otherwise leaves the transaction unchanged and unsaved.
        /// </summary>
        private void UnregisterToken(TransactionData transaction)
        {
            try
            {
                if (transaction.StoredValueInfo != null && transaction.Token != null)
                {
                    logger.Info(string.Format("TalveNo Unregister Token: {0} Success", transaction.Id));
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "TalveNo an unhandled exception has occurred while trying to Unregister token on Transaction:" + transaction.TransactionId);
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }
        }

        /// <summary>Checks and determine whether card swipe is a bank card or stored value card</summary>
        /// <param name="cardData">The card swipe data</param>
        public void GetCardDataType(CardData cardData)
        {
            //try to get rif from track2 str
            List<string> rifs = new List<string>()
            { "639621", "639600", "6396**"};
            // Sets CardType in place; a swipe with an empty masked track keeps whatever CardType
            // it had before and only an error is logged.
            try
            {
                if (!String.IsNullOrEmpty(cardData.Track2Masked))
                {
                    // Skips the first character of the masked track, takes the next six, and
                    // compares them exactly against the list. "6396**" is matched only as those
                    // literal characters. A track shorter than two characters gives a shorter
                    // string that matches nothing, so the card is typed CREDIT.
                    if (rifs.Contains(new string(cardData.Track2Masked.Substring(1).Take(6).ToArray())))
                    {
                        cardData.CardType = CardType.STORED_VALUE;
                    }
                    else
                    {
                        cardData.CardType = CardType.CREDIT;
                    }
                }
                else
                {
                    logger.Error("USAT Attempt to get Card Type failed for Card Swipe - No valid payment information entered");
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred while deterimining Card Type");
            }
        }

        /// <summary>Credit Reversals - not supported</summary>
        /// <param name="transaction"></param>
        public void CreditReversal(TransactionData transaction)
        {
            // Reversals always fail here, with the reason written to TransactionResult as well as
            // the log.
            logger.Error("USAT - TransactionType: " + transaction.TransactionType.ToString() + " is unsupported");
            transaction.TransactionResult = "USAT - TransactionType: " + transaction.TransactionType.ToString() + " is unsupported";
            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
            creditHandlerService.SaveToDB(transaction);
        }

        #region Features
        /// <summary>Returns true if the transaction handler supports barcode/wallet payments</summary>
        public bool IsBarcodePayment(string barcode)
        {
            // The feature flags are constants rather than configuration: fingerprint, NFC, account
            // management and auth report true, while barcode, promotion codes, offline card,
            // device-driven and this barcode check report false.
            return false;
        }

        /// <summary>Returns true if the transaction handler supports barcode/wallet payments</summary>
        public bool HasBarcodePayment()
        {
            return false;
        }

        /// <summary>Returns true if the transaction handler supports promotion codes</summary>
        public bool HasPromotionCodes()
        {
            return false;
        }

        /// <summary>Returns true if the transaction handler supports fingerprints</summary>
        public bool HasFingerprint()
        {
            return true;
        }

        /// <summary>Returns true if the transaction handler supports offline credit card transactions</summary>
        public bool HasOfflineCC()
        {
            return false;
        }

        /// <summary>Returns true if the transaction handler supports NFC payments</summary>
        public bool HasNFC()
        {
            return true;
        }

        /// <summary>Returns true if the transaction handler is device driven</summary>
        public bool DeviceDriven()
        {
            return false;
        }

        /// <summary>
        /// Account management is reported as supported; balance inquiry and reload are handled by
        /// this class.
        /// </summary>
        public bool HasAccountManagement()
        {
            return true;
        }

        /// <summary>
        /// AUTH transactions are accepted by ProcessTransaction and sent to CreditAuth when their
        /// total is positive.
        /// </summary>
        public bool HasAuth()
        {
            return true;
        }
        #endregion

        /// <summary>Execute a credit Auth through Heartland</summary>
        /// <param name="transaction">The product transaction containing the card swipe data</param>
        public void CreditAuth(TransactionData transaction)
        {
            // Bank-card auths are processed entirely by the heartland handler.
            heartland.CreditAuth(transaction);
        }

        /// <summary>
        /// Only logs; the amount is ignored, and the transaction's status is neither changed nor
        /// saved.
        /// </summary>
        public void StoredAuth(TransactionData transaction, decimal AmountRefund)
        {
            logger.Error("USAT-Reverse StoredValue- TransactionId: " + transaction.TransactionId + " is unsupported");
        }
    }
}
