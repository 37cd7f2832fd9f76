/*
 * Handles stored-value card lookups, sales and reloads against a remote SOAP service, reached
 * through an ec2PortTypeClient built from configuration. Each request method first calls
 * GetUsatCredentials with "PROXIMITY", which rebuilds the client and reloads the cp* credential
 * fields. It then sends one service call, appends the response XML to TransactionResult, sets
 * Status and hands the transaction to creditHandlerService for saving. The constructor starts a
 * background loop that refreshes the same fields once a day, calls processUpdates and stores any
 * returned password in configuration, so later requests read it. The cp* fields and cpClient are
 * shared between that loop and the request methods, and every refresh replaces them.
 */
using Common;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler.EPortConnect;
using Service.Device;
using System;
using System.Linq;
using System.Net; 
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Service.CreditHandler
{
    public class MoreCard : ILoyaltyHandlerClient
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Scheduler for the background ProcessUpdates task started in the constructor; being
        /// static, every instance starts its loop on the same scheduler.
        /// </summary>
        private static TaskScheduler scheduler = TaskScheduler.Default;
        private IConfigurationService configurationService;
        /// <summary>
        /// Read once from configuration in the constructor; a later change to the setting is not
        /// seen by an existing instance.
        /// </summary>
        public string StoredValueName { get; private set; }
        /// <summary>
        /// Token for the background loop: ProcessUpdates checks it before each pass and waits on
        /// its handle between passes, so cancelling it ends the wait at once and stops the loop.
        /// </summary>
        private CancellationTokenSource cts = new CancellationTokenSource();

        /// <summary>
        /// Only ENTRY_TYPE_SWIPE is sent, to chargePlain, whether the card data came from a swipe,
        /// a contactless read or a stored token.
        /// </summary>
        private const string ENTRY_TYPE_SWIPE = "S";
        private const string ENTRY_TYPE_CONTACTLESS = "C";
        private const string ENTRY_TYPE_TOKEN = "K";
        private const string ENTRY_TYPE_MANUAL = "N";
        /// <summary>
        /// Passed to getCardInfoPlain and chargePlain.
        /// </summary>
        private const string TRAN_RESULT_SUCCESS = "S";
        private const string TRAN_RESULT_CANCELLED = "C";

        /// <summary>
        /// MAGTEK_SERIAL_NUMBER_PREFIX + MsrSerialNumber = MorE SerialNumber 
        /// Prefix is necessary to be eligible for USAT/More promotions & points as the terminal will be reported as a kiosk terminal type
        /// Serial numbers are considered case-insensitive on the USAT side.        
        /// </summary>
        private const string MAGTEK_SERIAL_NUMBER_PREFIX = "K3MT";

        /// <summary>
        /// IDTECH_SERIAL_NUMBER_PREFIX + MsrSerialNumber = MorE SerialNumber 
        /// </summary>
        private const string IDTECH_SERIAL_NUMBER_PREFIX = "K3IDT";

        /// <summary>
        /// INGENICO_SERIAL_NUMBER_PREFIX + MsrSerialNumber = MorE SerialNumber 
        /// </summary>
        private const string INGENICO_SERIAL_NUMBER_PREFIX = "K3IG";

        /// <summary>
        /// Sent on every getCardInfoPlain, chargePlain and replenishCash call here.
        /// </summary>
        private const string TRAN_ATTR_OFFLINE_FALSE = "offline=false";
        private const string TRAN_ATTR_OFFLINE_TRUE = "offline=true";

        /// <summary>
        /// Set to empty in the constructor; it only prefixes the reader serial number in the
        /// start-up log line of ProcessUpdates.
        /// </summary>
        private string serialNumberPrefix;
        private string serialNumber;
        /// <summary>
        /// Only used to label the reader type in the request text written by GetAccountInfo.
        /// </summary>
        private int ReaderType;

        /// <summary>
        /// The cp* fields are filled by GetUsatCredentials for the "PROXIMITY" terminal type and
        /// read by every service call in this class.
        /// </summary>
        private string cpSerialNumber;
        /// <summary>
        /// Holds the same value as cpSerialNumber; this value, with no prefix constant added, is
        /// what each service call sends.
        /// </summary>
        private string cpSerialNumberPrefix;
        private string cpPassword;
        private string cpUsername; 
        /// <summary>
        /// The e* fields are filled by GetUsatCredentials only when it is given a terminal type
        /// other than "PROXIMITY".
        /// </summary>
        private string eSerialNumber;
        private string ePassword;
        private string eUsername;

        /// <summary>
        /// Replaced on each GetUsatCredentials call. It can be null when GetClient fails; the ?.
        /// calls then yield a null response, and the next member access on that response throws
        /// into the calling method's catch.
        /// </summary>
        private ec2PortTypeClient cpClient;
        private ec2PortTypeClient eClient;
        
        /// <summary>
        /// Only used for its serial number in the start-up log line.
        /// </summary>
        private Device.IMagneticStripeReader msr;
        /// <summary>
        /// Receives each finished transaction through SaveToDB, SaveSalesToDB and SaveReloadToDB.
        /// OnAuthorizationFailure takes a message and returns the text that is then logged.
        /// </summary>
        private ICreditHandlerService creditHandlerService;

        /// <summary>
        /// Fields are assigned before the background task starts, because ProcessUpdates reads
        /// configurationService and msr.
        /// </summary>
        public MoreCard(Device.IMagneticStripeReader msr, ICreditHandlerService creditHandlerService, Service.Configuration.IConfigurationService configurationService) 
        {
            this.msr = msr;
            this.creditHandlerService = creditHandlerService;
            this.configurationService = configurationService;

            serialNumberPrefix = string.Empty;
            this.StoredValueName = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_STOREDVALUENAME);
            // LongRunning fits a loop that blocks for a day between passes. The task can start
            // before the constructor returns, which is why ProcessUpdates first waits one second.
            Task.Factory.StartNew(() => { ProcessUpdates(); }, cts.Token, TaskCreationOptions.LongRunning, scheduler);
        }

        #region Utilities 
        /// <summary>
        /// Builds a SOAP 1.2 client with MTOM encoding over HTTPS. The endpoint, user name,
        /// password and client certificate all come from configuration settings chosen by terminal
        /// type. Returns null for an unknown terminal type or when the binding or endpoint setup
        /// throws; either failure is logged, not rethrown.
        /// </summary>
        public ec2PortTypeClient GetClient(USATTerminalType terminalType)
        {
            ec2PortTypeClient client = null;

            try
            {
                // Set up binding and establish endpoint

                var ts = new HttpsTransportBindingElement
                {
                    MaxBufferSize = Int32.MaxValue,
                    MaxReceivedMessageSize = Int32.MaxValue
                };

                // The message version and encoding must match what the service expects, or calls
                // fail at the protocol level.
                var encoding = new MtomMessageEncodingBindingElement { MessageVersion = MessageVersion.Soap12 };
                var binding = new CustomBinding(encoding, ts);
                //Ensure .Net uses TLS1.2 - Required by USAT to process transactions successfully.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;

                switch (terminalType)
                {
                    case USATTerminalType.CARDSWIPE_PROXIMITY:
                    {
                        client = new ec2PortTypeClient(binding, new EndpointAddress(configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_URI)));
                        client.ClientCredentials.UserName.UserName = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_USERNAME);
                        client.ClientCredentials.UserName.Password = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_PASSWORD);
                        // The certificate is parsed from the UTF-8 bytes of the configured token
                        // text. If parsing throws, client has already been assigned, so the method
                        // logs and returns that client without a certificate.
                        client.ClientCredentials.ClientCertificate.Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_TOKEN)));
                    }
                    break;

                    case USATTerminalType.ECOMMERCE:
                    {
                        client = new ec2PortTypeClient(binding, new EndpointAddress(configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_URI)));
                        client.ClientCredentials.UserName.UserName = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_USERNAME);
                        client.ClientCredentials.UserName.Password = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_PASSWORD);
                        client.ClientCredentials.ClientCertificate.Certificate = new System.Security.Cryptography.X509Certificates.X509Certificate2(Encoding.UTF8.GetBytes(configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_TOKEN)));
                    }
                    break;

                    // Unknown terminal types leave client null, and the method returns null.
                    default:
                    {
                        logger.Error("Unknown USAT terminal type");
                    }
                    break;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while Creating USAT client");
            }

            return client;
        }
        #endregion


        #region Process Updates (Keep Alive)
        //ProcessUpdates sends back any new username/password and can be used for keep alive needs. 
        //5-10 minutes is recommended as the USAT default timeout for a session is 15 minutes unless a logout is requested.
        //I've set the timer to 24hrs based on best practice so the password and username will never be prematurely 
        //expired when the user tries to use the cahless api.

        public void ProcessUpdates()
        {
            //gives the class time to load the settings from the config on initialization to null creditHandlerService
            cts.Token.WaitHandle.WaitOne(new TimeSpan(0, 0, 1));
            // Runs outside the try, so an exception here (for example from the reader) ends the
            // background task before the loop starts.
            logger.Info("CreditHandlerClient USAT starting up Setting Up " + this.serialNumberPrefix + this.msr.GetSerialNumber());

            // Each pass reloads credentials and rebuilds cpClient through GetUsatCredentials, so a
            // password saved on the previous pass is used on the next one.
            while (!cts.IsCancellationRequested)
            {
                try
                {  
                    GetUsatCredentials("PROXIMITY");

                    // All three values must be non-empty, or the pass only logs and then waits for
                    // the next day.
                    if (!string.IsNullOrEmpty(this.cpUsername) && !string.IsNullOrEmpty(this.cpPassword) &&
                                                                                                !string.IsNullOrEmpty(this.cpSerialNumber))
                    {
                        EC2ProcessUpdatesResponse updateResponse = this.cpClient.processUpdates
                        (
                            this.cpUsername,
                            this.cpPassword,
                            this.cpSerialNumberPrefix,
                            0,
                            2,
                            string.Empty,
                            string.Empty,
                            string.Empty
                        );


                        // For this call, a return code of 5 is the only result logged as success.
                        // Any other code goes through OnAuthorizationFailure, and the text it
                        // returns is logged.
                        if (updateResponse.returnCode != 5)
                        {
                               logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("Process Updates: Failure return code = {0}({1}), message = {2}, terminal = {3}", (USATReturnCodeType)updateResponse.returnCode, updateResponse.returnCode, updateResponse.returnMessage, updateResponse.serialNumber)));
                         }
                         else
                         {
                             logger.Info(string.Format("Process Updates: return code = {0}({1}), message = {2}, terminal = {3}", (USATReturnCodeType)updateResponse.returnCode, updateResponse.returnCode, updateResponse.returnMessage, updateResponse.serialNumber));
                         }

                        //New Password Assignment - recommended for ProcessUpdates to happen every 7-14 days
                        if (!string.IsNullOrEmpty(updateResponse.newPassword))
                        {
                            // Only the password is written back to configuration. The user name
                            // setting is left as it is even though the log mentions both.
                            logger.Info("USAT ProcessUpdates New Username/Password Detected on CARDSWIPE_PROXIMITY:" + cpSerialNumber + " - updating config");

                            // Repeats the outer null-or-empty check, so the save runs whenever the
                            // outer block is entered.
                            if (!string.IsNullOrEmpty(updateResponse.newPassword))                        
                                configurationService.SaveToDB(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_PASSWORD, updateResponse.newPassword, true, false);  // Save to db. Update local dictionary
                        }                    
                    }
                    else
                    {
                        logger.Error("Missing required fields in USAT CARDSWIPE_PROXIMITY for ProcessUpdates");
                    }                  
                }
                catch (Exception ex)
                {
                    // Catching here keeps the loop alive after a failed pass; the next attempt
                    // comes after the daily wait.
                    logger.Error(ex, "An unhandled exception occurred in USAT CARDSWIPE_PROXIMITY ProcessUpdates");
                }

                // TimeSpan(1, 0, 0, 0) is one day. WaitOne returns early if the token is
                // cancelled, and the while check then ends the loop.
                cts.Token.WaitHandle.WaitOne(new TimeSpan(1, 0, 0, 0));
            }
        }

        #endregion

        /// <summary>
        /// The match on "PROXIMITY" is exact and case-sensitive; any other value, null included,
        /// takes the e-commerce branch. Every call creates a new client through GetClient.
        /// </summary>
        private void GetUsatCredentials(string TerminalType)
        {
            if (TerminalType == "PROXIMITY")
            {
                this.cpClient = GetClient(USATTerminalType.CARDSWIPE_PROXIMITY);
                this.cpSerialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_SERIALNUMBER);
                this.cpUsername = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_USERNAME);
                this.cpPassword = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_PASSWORD);
                // The prefix is the configured serial as it stands, so cpSerialNumberPrefix and
                // cpSerialNumber always hold the same text after this call.
                this.cpSerialNumberPrefix = this.cpSerialNumber;
            }
            else
            {
                this.eClient = GetClient(USATTerminalType.ECOMMERCE);
                this.eUsername = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_USERNAME);
                this.ePassword = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_PASSWORD);
                this.eSerialNumber = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_ECOMMERCE_SERIALNUMBER);
            }
        }

        /// <summary>
        /// Looks up the stored-value account for the first stored-value swipe, or for the
        /// transaction token when there is no such swipe. On success it fills StoredValueInfo with
        /// account id, balance, service attributes and consumerId. Either way it saves the
        /// transaction, except when an exception is caught; then the status is left unchanged and
        /// nothing is saved.
        /// </summary>
        public void GetAccountInfo(TransactionData transaction)
        {
            try
            {
                // The ?. on CardSwipes makes a null swipe list act like an empty one, so the token
                // alone decides whether a lookup is possible.
                CardData storedValueCard = transaction.CardSwipes?.FirstOrDefault(cd => cd != null && cd.CardType == CardType.STORED_VALUE);
                string token = transaction.Token;

                if (storedValueCard != null || !string.IsNullOrEmpty(token))
                {
                    GetUsatCredentials("PROXIMITY");

                        // When both a stored-value swipe and a token exist, the swipe's Track2 is
                        // used and the token is ignored.
                        string xCardData = (storedValueCard != null) ? storedValueCard.Track2.ToString() : token;
                      
                        // Only the length of the card data is written into the stored request
                        // text, not the data itself. User name, password and the other argument
                        // names stay as literal words.
                        transaction.TransactionRequest = string.Format($"EPortConnectService.getCardInfoPlain(Username, Password, {cpSerialNumberPrefix}, {((magneticStripeReaderTypes)ReaderType).ToString()}, {xCardData.Length}, storedValueCard?.Track2, storedValueCard?.KeySerialNumber, TRAN_RESULT_SUCCESS, string.Empty);", 0);

                        EC2CardInfo  cardInfoResponse =  cpClient?.getCardInfoPlain(this.cpUsername, this.cpPassword, cpSerialNumberPrefix, xCardData, TRAN_RESULT_SUCCESS, TRAN_ATTR_OFFLINE_FALSE);

                        // Appended, not assigned, so TransactionResult collects every response XML
                        // made for this transaction.
                        transaction.TransactionResult += cardInfoResponse.ToXml();

                        if (cardInfoResponse.returnCode != (int)USATReturnCodeType.SUCCESS)
                        {
                            // An authentication failure is recognised only when both the code and
                            // the exact message text match; any other failure is logged as a plain
                            // error. Both paths set FAILURE.
                            if (cardInfoResponse.returnCode == (int)USATReturnCodeType.EC2_ATTEMPT_FAILED && cardInfoResponse.returnMessage == "Authentication failure")
                            {
                                logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("GetAccountInfo getCardInfoPlain: {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)cardInfoResponse.returnCode, cardInfoResponse.returnCode, cardInfoResponse.returnMessage, cardInfoResponse.serialNumber)));
                            }
                            else
                            {
                                logger.Error(string.Format("GetAccountInfo getCardInfoPlain: ReturnCode Failure = {0}({1}), message = {2}, terminal = {3}", (USATReturnCodeType)cardInfoResponse.returnCode, cardInfoResponse.returnCode, cardInfoResponse.returnMessage, cardInfoResponse.serialNumber));
                            
                            }
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        }
                        else
                        {
                            logger.Info(string.Format("GetAccountInfo getCardInfoPlain: ReturnCode Success = {0}({1}), message = {2}, terminal = {3}", (USATReturnCodeType)cardInfoResponse.returnCode, cardInfoResponse.returnCode, cardInfoResponse.returnMessage, cardInfoResponse.serialNumber));

                            // AccountId is the service's cardId as text; Balance is balanceAmount
                            // converted with ToCurrency.
                            AccountInfo storedValueInfo = new AccountInfo()
                            {
                                AccountId = cardInfoResponse.cardId.ToString(),
                                Balance = cardInfoResponse.balanceAmount.ToCurrency(),
                                Attributes = cardInfoResponse.attributes.USATAttributesToDictionary()
                            };

                            // consumerId is stored among the attributes so SendReload can later
                            // read Attributes["consumerId"] for replenishCash.
                            storedValueInfo.Attributes.Add("consumerId", cardInfoResponse.consumerId.ToString());
                            transaction.StoredValueInfo = storedValueInfo;
                            transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        }
                }
                else
                {
                    // Reached when there is neither a stored-value swipe nor a non-empty token.
                    logger.Error(string.Format("USAT GetAccountInfo was passed an invalid TransactionMethod ({0})", transaction.TransactionMethod));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                }

                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "USAT an unhandled exception has occurred while trying to GetCardInfo on Transaction:" + transaction.TransactionId);
            }
        }

        /// <summary>
        /// Charges the grand total to the stored-value card or token. On success it records the new
        /// balance, saves the sale lines (unless a test item is present) and saves the transaction.
        /// On a retry request from the service, it calls itself with the new transaction id; that
        /// inner call does the saving.
        /// </summary>
        public void StoredValueSale(TransactionData transaction)
        {
            try
            {
                // Computed on each call, so a recursive retry computes it again after
                // TransactionId has been replaced.
                long usatTransactionID = transaction.GetUSATTransactionID();
                logger.Info(string.Format("USAT CreditSale: Transaction: {0} {1} Attempt: {2}", transaction.TransactionId, transaction.TransactionMethod.ToString(), transaction.NumberOfAttempts));

                switch (transaction.TransactionMethod)
                {
                    case DataModel.TransactionMethod.CARD:
                        {
                            GetUsatCredentials("PROXIMITY");

                            // The grand total is sent as an integer amount produced by
                            // ToIntegerCurrency.
                            long amount =  transaction.GetGrandTotal().ToIntegerCurrency();
                            // Like GetAccountInfo, this takes the first stored-value swipe. A
                            // missing swipes list leaves the card null, so the token is used.
                            CardData storedValueCard = transaction.CardSwipes?.FirstOrDefault(cd => cd != null && cd.CardType == CardType.STORED_VALUE);

                            string token = transaction.Token;
                     

                        if (storedValueCard != null || !string.IsNullOrEmpty(token))
                            {
                                // Contactless and swiped cards both send Track2, so the
                                // Contactless flag does not change what is sent.
                                string xCardData = (storedValueCard != null) ? ((storedValueCard.Contactless) ? storedValueCard.Track2.ToString() : storedValueCard.Track2.ToString()) : token;
                            // As in GetAccountInfo, the stored request text holds the card data
                            // length, not the data; the password appears only as the literal word.
                            transaction.TransactionRequest = string.Format("EPortConnectService.chargePlain({0}, password, {1}, {2}, {3},{4}, ENTRY_TYPE_SWIPE, TRAN_RESULT_SUCCESS, string.Empty, TRAN_ATTR_OFFLINE_FALSE;", cpUsername, cpSerialNumberPrefix, usatTransactionID, amount, xCardData.Length);

                            EC2AuthResponse cashlessResponse = cpClient?.chargePlain(this.cpUsername, this.cpPassword, cpSerialNumberPrefix, usatTransactionID, amount, xCardData, TRAN_RESULT_SUCCESS, ENTRY_TYPE_SWIPE, string.Empty, TRAN_ATTR_OFFLINE_FALSE);


                                transaction.TransactionResult += cashlessResponse.ToXml();

                                // Any code other than CHARGE_SUCCEEDED takes the failure branches.
                                // A retry is made only when actionCode asks for one and a non-zero
                                // newTranId is supplied.
                                if (cashlessResponse.returnCode != (int)USATReturnCodeType.CHARGE_SUCCEEDED)
                                {
                                    if (cashlessResponse.actionCode == (int)USATActionType.DO_RETRY_NEW_TRANID && cashlessResponse.newTranId != 0)
                                    {
                                        logger.Info(string.Format("USAT actionCode set to 1/TRUE - New transactionId detected, attempting retry using TransactionId: {0}", cashlessResponse.newTranId));
                                        transaction.TransactionId = cashlessResponse.newTranId.ToString();
                                        // Recursion continues for as long as each response asks
                                        // for a retry with a non-zero id; each inner call reloads
                                        // credentials and saves the transaction on its own path.
                                        StoredValueSale(transaction);
                                    }
                                    else if (cashlessResponse.returnCode == (int)USATReturnCodeType.AUTH_FAILED && cashlessResponse.returnMessage == "Authentication failure")
                                    {
                                        logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("CreditSale chargePlain: {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)cashlessResponse.returnCode, cashlessResponse.returnCode, cashlessResponse.returnMessage, cashlessResponse.serialNumber)));
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        creditHandlerService.SaveToDB(transaction);
                                    }
                                    else
                                    {
                                        logger.Error(string.Format("CreditSale chargePlain: ReturnCode Failure {0}({1}) {2}", (USATReturnCodeType)cashlessResponse.returnCode, cashlessResponse.returnCode, cashlessResponse.returnMessage));
                                        // Only the card id is kept on failure, so the caller can
                                        // still identify the account.
                                        transaction.StoredValueInfo = new AccountInfo()
                                        {
                                            AccountId = cashlessResponse.cardId.ToString(),
                                        };

                                        // The check runs on the whole accumulated
                                        // TransactionResult, so the replenish message in an
                                        // earlier response of a retried sale also sets
                                        // InsufficientFunds.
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
                                    logger.Info(string.Format("CreditSale chargePlain: ReturnCode Success = {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)cashlessResponse.returnCode, cashlessResponse.returnCode, cashlessResponse.returnMessage, cashlessResponse.serialNumber));

                                    AccountInfo storedValueInfo = new AccountInfo()
                                    {
                                        AccountId = cashlessResponse.cardId.ToString(),
                                        Attributes = cashlessResponse.attributes.USATAttributesToDictionary()
                                    };

                                    // TryGetValue overwrites this initial "0" whether or not the
                                    // key exists. When the key is missing, Balance is simply not
                                    // set.
                                    string adjustedBalanceAmount = "0";
                                    if (storedValueInfo.Attributes.TryGetValue("adjustedBalanceAmount", out adjustedBalanceAmount))
                                    {
                                        // long.Parse throws on a non-numeric attribute value. The
                                        // exception lands in the catch, which leaves the status
                                        // SUCCESS from nowhere, unsaved; Status is only set after
                                        // this line.
                                        storedValueInfo.Balance = long.Parse(adjustedBalanceAmount).ToCurrency();
                                    };

                                    transaction.StoredValueInfo = storedValueInfo;
                                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                                    // Sales are recorded only when no sale item's ProductName
                                    // contains "TestItem" (an ordinal, case-sensitive match).
                                    // Either way, the transaction itself is saved next.
                                    if (transaction.Sale.SaleItems.Where(x => x.ProductName.Contains("TestItem")).Any() == false)
                                    {
                                        creditHandlerService.SaveSalesToDB(transaction);
                                    }

                                    creditHandlerService.SaveToDB(transaction);
                                }
                            }
                            else
                            {
                                logger.Error("USAT CreditSale: Missing CardData - Failed");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                creditHandlerService.SaveToDB(transaction);
                            }
                        }
                        break;

                    // Only CARD is handled for sales; every other method fails and is saved.
                    default:
                        {
                            logger.Error(string.Format("CreditSale - Failure - Unknown TransactionMethod {0}", transaction.TransactionMethod));
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            creditHandlerService.SaveToDB(transaction);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                // Exceptions leave Status as it was and skip saving, so the caller sees whatever
                // state the transaction had when the exception was thrown.
                logger.Error(ex, "USAT an unhandled exception has occurred while trying to ChargeEncrypted on Transaction:" + transaction.TransactionId);
            }
        }

        /// <summary>
        /// Adds ReloadAmount to an existing stored-value account through replenishCash. CARD
        /// reloads need a credit swipe alongside StoredValueInfo; CASH reloads need AccountId and
        /// consumerId, looking them up from the stored-value swipe when missing. Success updates
        /// the balance, saves the reload, then saves the transaction.
        /// </summary>
        public void SendReload(TransactionData transaction, ReloadTwoModelDto reloadDto)
        {
            try
            {
                long usatTransactionID = transaction.GetUSATTransactionID();
                logger.Info(string.Format("USAT Reload - Transaction: {0} {1} Attempt: {2}", transaction.TransactionId, transaction.TransactionMethod.ToString(), transaction.NumberOfAttempts));
                // Loaded before the switch, so credentials are refreshed even for a transaction
                // method that then fails.
                GetUsatCredentials("PROXIMITY");

                switch (transaction.TransactionMethod)
                {
                    case DataModel.TransactionMethod.CARD:
                        {
                            // StoredValueInfo must already hold AccountId and a "consumerId"
                            // attribute (as GetAccountInfo sets them). Both are parsed with
                            // int.Parse below.
                            if (transaction.StoredValueInfo != null)
                            {
                                // A card reload needs the funding card (CREDIT) among the swipes.
                                // If none is found, the reload fails without contacting the
                                // network.
                                CardData cashCard = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).FirstOrDefault();

                                if (cashCard != null)
                                {
                                    string xCardData = (cashCard.Contactless) ? cashCard.Track2.ToString() : cashCard.Track2.ToString();

                                    // int.Parse throws for a non-numeric id or one beyond the int
                                    // range, and a missing "consumerId" key throws too. Any of
                                    // these lands in the catch, where the transaction is not
                                    // saved.
                                    transaction.TransactionRequest = string.Format("EPortConnectService.replenishCash({0}, password, {1}, {2},  {3}, {4},{5}, TRAN_ATTR_OFFLINE_FALSE", this.cpUsername, cpSerialNumberPrefix, usatTransactionID, transaction.ReloadAmount.ToIntegerCurrency(), int.Parse(transaction.StoredValueInfo.AccountId), int.Parse(transaction.StoredValueInfo.Attributes["consumerId"]));

                                    // The funding card is charged by the credit handler (the
                                    // reload's ReloadTransactionId); ePort Connect only books the
                                    // amount, so its Track2 is not sent.
                                    EC2ReplenishResponse replenishResponse = cpClient?.replenishCash(this.cpUsername, this.cpPassword, cpSerialNumberPrefix, usatTransactionID, transaction.ReloadAmount.ToIntegerCurrency(), int.Parse(transaction.StoredValueInfo.AccountId), int.Parse(transaction.StoredValueInfo.Attributes["consumerId"]), TRAN_ATTR_OFFLINE_FALSE);
                                   
                                    transaction.TransactionResult += ((EC2AuthResponse)replenishResponse).ToXml();

                                    // Success for a reload is REPLENISH_SUCCEEDED, a different
                                    // code from the one a sale checks.
                                    if (replenishResponse.returnCode != (int)USATReturnCodeType.REPLENISH_SUCCEEDED)
                                    {
                                        if (replenishResponse.actionCode == (int)USATActionType.DO_RETRY_NEW_TRANID && replenishResponse.newTranId != 0)
                                        {
                                            logger.Info(string.Format("USAT Reload - ActionCode set to 1/TRUE - New transactionId detected, attempting retry using TransactionId: {0}", replenishResponse.newTranId));
                                            transaction.TransactionId = replenishResponse.newTranId.ToString();
                                            // The retry sends the reload again under the new id,
                                            // as the sale does. The transaction is still saved
                                            // below, after the retry returns.
                                            SendReload(transaction, reloadDto);
                                        }
                                        else if (replenishResponse.returnCode == (int)USATReturnCodeType.AUTH_FAILED && replenishResponse.returnMessage == "Authentication failure")
                                        {
                                            logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("Reload replenishCash: {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)replenishResponse.returnCode, replenishResponse.returnCode, replenishResponse.returnMessage, replenishResponse.serialNumber)));
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        }
                                        else
                                        {
                                            logger.Error(string.Format("Reload replenishCash: ReturnCode Failure {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)replenishResponse.returnCode, replenishResponse.returnCode, replenishResponse.returnMessage, replenishResponse.serialNumber));
                                            // On failure, AccountId is replaced with the card id
                                            // from the response.
                                            transaction.StoredValueInfo.AccountId = replenishResponse.cardId.ToString();
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        }
                                    }
                                    else
                                    {
                                        logger.Info(string.Format("Reload replenishCash: ReturnCode Success {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)replenishResponse.returnCode, replenishResponse.returnCode, replenishResponse.returnMessage, replenishResponse.serialNumber));
                                        // The balance comes from replenishBalanceAmount in the
                                        // response.
                                        transaction.StoredValueInfo.Balance = replenishResponse.replenishBalanceAmount.ToCurrency();
                                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                        // The reload record is saved before the transaction
                                        // record, and only on success.
                                        creditHandlerService.SaveReloadToDB(transaction);
                                    }

                                    // Runs for every outcome of the call, including after a retry;
                                    // the inner SendReload call has saved the transaction as well
                                    // by then.
                                    creditHandlerService.SaveToDB(transaction);
                                }
                                else
                                {
                                    // Reached when no CREDIT swipe is present.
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
                        }
                        break;

                    case DataModel.TransactionMethod.CASH:
                        {
                            if (transaction.StoredValueInfo != null)
                            {
                                // TryGetValue below sets this to null when the key is missing. The
                                // check at the next branch then treats null and empty alike.
                                string consumerId = string.Empty;
                                // A lookup is needed when either the account id is empty or the
                                // consumerId attribute is absent. If Attributes itself is null,
                                // the access throws into the catch.
                                if (string.IsNullOrEmpty(transaction.StoredValueInfo.AccountId) || !transaction.StoredValueInfo.Attributes.TryGetValue("consumerId", out consumerId))
                                {
                                    logger.Warn("USAT Reload Cash - missing required AccountId/ConsumerId - attempting to retreive via call to USAT");

                                    // The lookup uses only the first STORED_VALUE swipe; the
                                    // transaction token is not tried here.
                                    CardData token = transaction.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).FirstOrDefault();
                                    if (token != null)
                                    {
                                        // The lookup's returnCode is not examined; cardId and
                                        // consumerId are taken from whatever response comes back.
                                        EC2CardInfo cardInfoResponse = cpClient?.getCardInfoPlain(this.cpUsername , this.cpPassword, cpSerialNumberPrefix, token?.Track2, TRAN_RESULT_SUCCESS, TRAN_ATTR_OFFLINE_FALSE);
                                        transaction.StoredValueInfo.AccountId = cardInfoResponse.cardId.ToString();
                                        consumerId = cardInfoResponse.consumerId.ToString();
                                        // Written back so the Attributes["consumerId"] read in the
                                        // replenishCash call finds the same value as the local
                                        // variable.
                                        transaction.StoredValueInfo.Attributes["consumerId"] = consumerId;
                                    }
                                    else
                                    {
                                        logger.Error("USAT Reload Cash - failed retreiving required AccountId/ConsumerId");
                                    }
                                }

                                // Both values must be present, whether they were supplied or were
                                // looked up, or the reload fails without a replenish call.
                                if (!string.IsNullOrEmpty(transaction.StoredValueInfo.AccountId) && !string.IsNullOrEmpty(consumerId))
                                {
                                    // Unlike the CARD path, this request text records the account
                                    // and consumer ids as they are stored, without parsing them.
                                    transaction.TransactionRequest = string.Format("EPortConnectService.replenishCash(Username, Password, {0}, {1}, {2}, {3}, {4}, string.Empty);", cpSerialNumberPrefix, usatTransactionID, transaction.ReloadAmount.ToIntegerCurrency(), transaction.StoredValueInfo.AccountId, consumerId);

                                    EC2ReplenishResponse replenishResponse = cpClient?.replenishCash(this.cpUsername, this.cpPassword, cpSerialNumberPrefix, usatTransactionID, transaction.ReloadAmount.ToIntegerCurrency(), int.Parse(transaction.StoredValueInfo.AccountId), int.Parse(transaction.StoredValueInfo.Attributes["consumerId"]), TRAN_ATTR_OFFLINE_FALSE);
                                    transaction.TransactionResult += ((EC2AuthResponse)replenishResponse).ToXml();

                                    if (replenishResponse.returnCode != (int)USATReturnCodeType.REPLENISH_SUCCEEDED)
                                    {
                                        if (replenishResponse.actionCode == (int)USATActionType.DO_RETRY_NEW_TRANID && replenishResponse.newTranId != 0)
                                        {
                                            logger.Info(string.Format("USAT actionCode set to 1/TRUE - New transactionId detected, attempting retry using TransactionId: {0}", replenishResponse.newTranId));
                                            transaction.TransactionId = replenishResponse.newTranId.ToString();
                                            SendReload(transaction, reloadDto);
                                        }
                                        else if (replenishResponse.returnCode == (int)USATReturnCodeType.AUTH_FAILED && replenishResponse.returnMessage == "Authentication failure")
                                        {
                                            logger.Error(creditHandlerService.OnAuthorizationFailure(string.Format("Reload replenishCash: {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)replenishResponse.returnCode, replenishResponse.returnCode, replenishResponse.returnMessage, replenishResponse.serialNumber)));
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        }
                                        else if (replenishResponse.returnCode == (int)USATReturnCodeType.AUTH_FAILED && replenishResponse.returnMessage == "Temporary processing issue Please try again")
                                        {
                                            logger.Warn(string.Format("USAT Temporary processing issue. Please try again - TransactionId:{0} ReloadAmount:{1}", transaction.Id, transaction.ReloadAmount));
                                        }
                                        else
                                        {
                                            logger.Error(string.Format("Reload replenishCash: ReturnCode Failure = {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)replenishResponse.returnCode, replenishResponse.returnCode, replenishResponse.returnMessage, replenishResponse.serialNumber));
                                            transaction.StoredValueInfo.AccountId = replenishResponse.cardId.ToString();
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        }
                                    }
                                    else
                                    {
                                        logger.Info(string.Format("Reload replenishCash: ReturnCode Success = {0}({1}) {2}, terminal = {3}", (USATReturnCodeType)replenishResponse.returnCode, replenishResponse.returnCode, replenishResponse.returnMessage, replenishResponse.serialNumber));
                                        transaction.StoredValueInfo.Balance = replenishResponse.replenishBalanceAmount.ToCurrency();
                                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                        creditHandlerService.SaveReloadToDB(transaction);
                                    }

                                    creditHandlerService.SaveToDB(transaction);
                                }
                                else
                                {
                                    // Reached when AccountId or consumerId is still missing after
                                    // the lookup attempt.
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
                        }
                        break;

                    // Only CARD and CASH reloads are supported.
                    default:
                        {
                            logger.Error(string.Format("USAT Reload - Failure - Unknown TransactionMethod {0}", transaction.TransactionMethod));
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            creditHandlerService.SaveToDB(transaction);
                        }
                        break;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "USAT an unhandled exception has occurred while trying to Reload account on Transaction:" + transaction.TransactionId);
            }
        }

        /// <summary>
        /// Completes without any service call. When StoredValueInfo is present, Token becomes the
        /// first swipe's Track2 whatever its card type. An empty or null swipe list throws, and the
        /// catch saves the transaction as FAILURE. With no StoredValueInfo, nothing is changed or
        /// saved.
        /// </summary>
        public void RegisterToken(TransactionData transaction)
        {
            try
            {
                //In a majority of cases registering a stored value account has no actual 
                // purpose in the USAT API so we simply success.
                if (transaction.StoredValueInfo != null)
                {

                    logger.Info(string.Format("TalveNo Register Token: {0} Success", transaction.Id));
                    transaction.Token = transaction.CardSwipes[0].Track2;
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "TalveNo an unhandled exception has occurred while trying to RegisterToken on Transaction:" + transaction.TransactionId);

                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }

        }

        /// <summary>
        /// Completes without any service call. Only when both StoredValueInfo and Token are set is
        /// the transaction marked SUCCESS and saved; otherwise nothing is changed or saved. The
        /// token is left on the transaction.
        /// </summary>
        public void UnregisterToken(TransactionData transaction)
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
            catch (Exception ex)
            {
                logger.Error(ex, "TalveNo an unhandled exception has occurred while trying to Unregister token on Transaction:" + transaction.TransactionId);

                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }
        }

        #region Not implemented 
        /// <summary>
        /// Returns false for every barcode, including null or empty input.
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            return false;
        }

        public bool HasBarcodePayment()
        {
            return false;
        }

        public bool HasPromotionCodes()
        {
            return false;
        }

        /// <summary>
        /// The capability answers below are fixed values, set regardless of configuration or of the
        /// reader in use.
        /// </summary>
        public bool HasFingerprint()
        {
            return true;
        }

        public bool HasAccountManagement()
        {
            return true;
        }

        public bool HasAuth()
        {
            return true;
        }

        public bool LoginCheckout()
        {
            return false;
        }

        public bool isBAC
        {
            get
            {
                return false;
            }
            set
            {

            }
        }

        public bool isConvertingBarcode 
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public bool ISNewCardAddedToAccount()
        {
            return false;
        }

        public bool is400Error
        {
            get
            {
                return false;
            }
            set
            {
            }
        }

        public void StoredAuth(TransactionData transaction)
        {

        }

        /// <summary>
        /// Callers always receive null from this handler.
        /// </summary>
        public string TransationErrorMessage()
        {
            return null;
        }

        public void StoredValueConvertCard(TransactionData transaction)
        {

        }

        public void CheckCardID(TransactionData transaction)
        {

        }

        public void StoredValueVECardCreateAccount(TransactionData transaction)
        {

        }

        public void StoredValueVECardAccountInfoDetails(TransactionData transaction)
        {

        }

        public void ApprovedTermsOfService(TransactionData transaction)
        {

        }

        public void StoredValueVECardUpdateInfo(TransactionData transaction)
        {

        }

        public void StoredValueSearchAccount(TransactionData transaction, bool isAddingNewCard)
        {

        }

        public void StoredValuePinRecover(TransactionData transaction)
        {

        }

        public void StoredValueAddNewCardToAccount(TransactionData transaction)
        {

        }

        /// <summary>
        /// More/USAT Card is used as a stored value amoun
        /// Card can be registered prior to making a purchase to account/loyalty PromoCode 
        /// </summary>
        public void MoreCardRegistation(TransactionData transaction)
        {

        }

        public void ClaimPoints(TransactionData transaction)
        {

        }

        public void StoredReversal(TransactionData transaction)
        {

        }

        public void StoredCapture(TransactionData transaction)
        {

        }

        public void StoredValueRedeemPromoCode(TransactionData transaction)
        {

        }
        #endregion
    }
}
