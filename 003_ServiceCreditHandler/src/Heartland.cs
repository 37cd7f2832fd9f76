using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.ServiceModel;
using System.Xml.Serialization;
using DataModel;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler.HeartlandPortico;
using Service.Device;

namespace Service.CreditHandler
{
    /// <summary>
    /// The Heartland card gateway client: card sales, auths and their capture in the batch, reversals
    /// and card tokens, each sent as a SOAP PosRequest (HeartlandPortico) to
    /// CreditHandler.Heartland.Uri. USAT and the cash-card clients hand it their bank-card work. It
    /// reports through the transaction it is given: Status, TransactionId (the gateway's
    /// transaction id), AuthorizationCode, TransactionRequest and TransactionResult.
    /// </summary>
    public class Heartland : ICreditHandlerClient
    {
        #region Private Fields

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private static readonly XmlSerializer responseSerializer = new XmlSerializer(typeof(PosResponse));

        /// <summary>
        /// The issuer's response code of an approval.
        /// </summary>
        private const string RSP_APPROVED = "00";

        private ICreditHandlerService creditHandlerService;
        private IConfigurationService configurationService;
        private PosGatewayInterfaceClient client;

        private string uri;
        private string username;
        private string password;
        private int siteId;
        private int deviceId;
        private int licenseId;
        private string developerId;
        private string versionNbr;
        private string encryptionVersionType;

        #endregion Private Fields

        #region Public Fields

        /// <summary>
        /// Set by the cash-card clients before they hand a card call over; Heartland only names it
        /// in its log.
        /// </summary>
        public bool isVECard;

        #endregion Public Fields

        #region Constructor

        /// <summary>
        /// Reads the settings; the card reader is named in the start-up log line only.
        /// </summary>
        public Heartland(IMagneticStripeReader msr, ICreditHandlerService creditHandlerService, IConfigurationService configurationService)
        {
            this.creditHandlerService = creditHandlerService;
            this.configurationService = configurationService;
            this.configurationService.SettingsUpdated += (sender, e) => InitSettings();
            InitSettings();
            logger.Info("CreditHandlerClient Heartland starting up on card reader " + msr?.GetSerialNumber());
        }

        #endregion Constructor

        #region Properties

        /// <summary>
        /// The CreditHandler.Heartland.StoredValueName setting; Heartland keeps no stored value.
        /// </summary>
        public string StoredValueName { get; private set; }

        #endregion Properties

        #region Public Methods

        /// <summary>
        /// Reads the CreditHandler.Heartland settings; the next call builds its client on them.
        /// </summary>
        public void InitSettings()
        {
            uri = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_URI);
            username = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_USERNAME);
            password = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_PASSWORD);
            siteId = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_SITEID, 0);
            deviceId = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_DEVICEID, 0);
            licenseId = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_LICENSEID, 0);
            developerId = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_DEVELOPERID);
            versionNbr = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_VERSIONNBR);
            encryptionVersionType = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_ENCRYPTIONVERSIONTYPE);
            StoredValueName = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_STOREDVALUENAME);
            client = null;
        }

        /// <summary>
        /// The gateway's SOAP client, made on first use: text SOAP 1.1 over HTTP, with TLS when the
        /// address is https.
        /// </summary>
        public PosGatewayInterfaceClient GetClient()
        {
            if (client == null)
            {
                BasicHttpBinding binding = new BasicHttpBinding(uri.StartsWith("https", StringComparison.OrdinalIgnoreCase) ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
                binding.MaxReceivedMessageSize = int.MaxValue;
                client = new PosGatewayInterfaceClient(binding, new EndpointAddress(uri));
            }

            return client;
        }

        /// <summary>
        /// Routes a queued transaction: SALE to CreditSale, AUTH to CreditAuth, REVERSAL to
        /// CreditReversal, REGISTER_TOKEN and UNREGISTER_TOKEN to the token calls. A sale or auth of
        /// zero succeeds without a call. A transaction left PROCESSING, when the gateway could not
        /// be reached, goes back to SUBMITTED for a retry.
        /// </summary>
        public void ProcessTransaction(TransactionData transaction)
        {
            creditHandlerService.NewAttempt(transaction);

            switch (transaction.TransactionType)
            {
                case TransactionType.SALE:
                case TransactionType.AUTH:
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                    if (transaction.GetGrandTotal() > 0)
                    {
                        if (transaction.TransactionType == TransactionType.SALE)
                        {
                            CreditSale(transaction);
                        }
                        else
                        {
                            CreditAuth(transaction);
                        }
                    }
                    else
                    {
                        // Zero amount transactions do not need to be processed
                        transaction.TransactionId = transaction.GenerateTimestamp().ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        if (transaction.ReloadAmount == 0)
                        {
                            creditHandlerService.SaveSalesToDB(transaction);
                        }

                        creditHandlerService.SaveToDB(transaction);
                    }
                    break;
                case TransactionType.REVERSAL:
                    CreditReversal(transaction);
                    break;
                case TransactionType.REGISTER_TOKEN:
                    RegisterToken(transaction);
                    break;
                case TransactionType.UNREGISTER_TOKEN:
                    UnregisterToken(transaction);
                    break;
                default:
                    logger.Error("Heartland - TransactionType: " + transaction.TransactionType.ToString() + " is unsupported");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                    break;
            }

            if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
            {
                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                creditHandlerService.SaveToDB(transaction);
            }
        }

        /// <summary>
        /// Every card Heartland takes is a bank card.
        /// </summary>
        public void GetCardDataType(CardData cardData)
        {
            cardData.CardType = CardType.CREDIT;
        }

        /// <summary>
        /// Charges the CREDIT swipe: SUCCESS on approval, with the sale saved unless it pays a
        /// reload or is a test item.
        /// </summary>
        public void CreditSale(TransactionData transaction)
        {
            Charge(transaction, ItemChoiceType.CreditSale, CreditHandlerTransactionStatus.SUCCESS);
        }

        /// <summary>
        /// Authorises the CREDIT swipe without capture: OPENAUTH on approval, for BatchTransactions
        /// to capture.
        /// </summary>
        public void CreditAuth(TransactionData transaction)
        {
            Charge(transaction, ItemChoiceType.CreditAuth, CreditHandlerTransactionStatus.OPENAUTH);
        }

        /// <summary>
        /// Adds each open auth to the gateway's batch by its gateway transaction id: SUCCESS when
        /// the gateway takes it, FAILURE when it refuses; one the gateway cannot be reached for
        /// stays open for the next batch.
        /// </summary>
        public void BatchTransactions(List<TransactionData> transactions)
        {
            foreach (TransactionData transaction in transactions.Where(x => x.Status == CreditHandlerTransactionStatus.OPENAUTH).ToList())
            {
                try
                {
                    long.TryParse(transaction.TransactionId, out long gatewayTxnId);
                    decimal amount = Amount(transaction);
                    PosResponse response = DoTransaction(transaction, ItemChoiceType.CreditAddToBatch,
                        new PosCreditAddToBatchReqType { GatewayTxnId = gatewayTxnId, Amt = amount, AmtSpecified = true },
                        string.Format("CreditAddToBatch GatewayTxnId={0} Amt={1}", gatewayTxnId, amount));

                    if (response.Header.GatewayRspCode == 0)
                    {
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        logger.Info("Heartland AddToBatch Success: " + transaction.TransactionId);
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        logger.Error(string.Format("Heartland AddToBatch Error: {0} - {1} {2}", transaction.TransactionId, response.Header.GatewayRspCode, response.Header.GatewayRspMsg));
                    }

                    creditHandlerService.SaveToDB(transaction);
                }
                catch (Exception e)
                {
                    logger.Error(e, "Heartland AddToBatch Error - An unhandled exception has occurred on Transaction:" + transaction.TransactionId);
                }
            }
        }

        /// <summary>
        /// Reverses the payment whose gateway transaction id is the transaction's TransactionId,
        /// and reports the outcome through the service's ReverseTransaction.
        /// </summary>
        public void CreditReversal(TransactionData transaction)
        {
            try
            {
                long.TryParse(transaction.TransactionId, out long gatewayTxnId);
                PosResponse response = DoTransaction(transaction, ItemChoiceType.CreditReversal,
                    new PosCreditReversalReqType { GatewayTxnId = gatewayTxnId },
                    "CreditReversal GatewayTxnId=" + gatewayTxnId);

                string auditMessage;
                if (response.Header.GatewayRspCode == 0)
                {
                    auditMessage = string.Format("Heartland CreditReversal: Transaction - Success: {0} reversal: {1}", transaction.TransactionId, response.Header.GatewayTxnId);
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                }
                else
                {
                    auditMessage = string.Format("Heartland CreditReversal: Transaction - Error: {0}-{1}", transaction.TransactionId, response.Header.GatewayRspMsg);
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                }

                creditHandlerService.ReverseTransaction(auditMessage);
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception e)
            {
                logger.Error(e, "Heartland Credit Reverse Error - An unhandled exception has occurred while attempting a Credit Reverse");
            }
        }

        /// <summary>
        /// Has the gateway make a token of the CREDIT swipe; on success the token is the
        /// transaction's Token.
        /// </summary>
        public void RegisterToken(TransactionData transaction)
        {
            try
            {
                CardData cardData = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).FirstOrDefault();
                if (cardData == null)
                {
                    logger.Error(string.Format("Heartland RegisterToken: Transaction - Error: {0} No valid cardswipes", transaction.Id));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                    return;
                }

                PosResponse response = DoTransaction(transaction, ItemChoiceType.NTRSCreateToken,
                    new NTRSCreateTokenReqType { Block1 = new NTRSCreateTokenReqBlock1Type { CardData = GetCardData(cardData) } },
                    "NTRSCreateToken Card=" + cardData.Track2Masked);
                NTRSTokenStatusRspStatusType status = response.Transaction?.Item as NTRSTokenStatusRspStatusType;

                if (response.Header.GatewayRspCode == 0 && status?.NTRSTokenStatus == NTRSTokenStatusRspStatusTypeNTRSTokenStatus.ACTIVE)
                {
                    transaction.Token = status.NTRSTokenId;
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                }
                else
                {
                    logger.Error(string.Format("Heartland RegisterToken: Transaction - Error: {0} - {1}", transaction.Id, response.Header.GatewayRspMsg));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                }

                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception e)
            {
                logger.Error(e, "Heartland an unhandled exception has occurred while trying to RegisterToken on Transaction:" + transaction.Id);
            }
        }

        /// <summary>
        /// Has the gateway delete the transaction's Token.
        /// </summary>
        public void UnregisterToken(TransactionData transaction)
        {
            try
            {
                PosResponse response = DoTransaction(transaction, ItemChoiceType.NTRSDeleteToken,
                    new NTRSDeleteTokenReqType { NTRSTokenId = transaction.Token },
                    "NTRSDeleteToken");
                NTRSTokenStatusRspStatusType status = response.Transaction?.Item as NTRSTokenStatusRspStatusType;

                if (response.Header.GatewayRspCode == 0 && status?.NTRSTokenStatus == NTRSTokenStatusRspStatusTypeNTRSTokenStatus.DELETED)
                {
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                }
                else
                {
                    logger.Error(string.Format("Heartland UnregisterToken: Transaction - Error: {0} - {1}", transaction.Id, response.Header.GatewayRspMsg));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                }

                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception e)
            {
                logger.Error(e, "Heartland an unhandled exception has occurred while trying to UnregisterToken on Transaction:" + transaction.Id);
            }
        }

        /// <summary>
        /// Stored-value reversal is not supported: it only logs.
        /// </summary>
        public void StoredAuth(TransactionData transaction, decimal AmountRefund)
        {
            logger.Error("Heartland-Reverse StoredValue- TransactionId: " + transaction.TransactionId + " is unsupported");
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Sends a sale or an auth of the CREDIT swipe. The gateway transaction id becomes the
        /// TransactionId whatever the outcome; an approval sets the given status and the
        /// authorisation code.
        /// </summary>
        private void Charge(TransactionData transaction, ItemChoiceType type, CreditHandlerTransactionStatus approvedStatus)
        {
            try
            {
                CardData cardData = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).FirstOrDefault();
                if (cardData == null)
                {
                    logger.Error(string.Format("Heartland {0}: Transaction - Error: {1} No valid cardswipes", type, transaction.Id));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                    return;
                }

                decimal amount = Amount(transaction);
                PosResponse response = DoTransaction(transaction, type,
                    new PosCreditAuthReqType { Block1 = new CreditAuthReqBlock1Type { CardData = GetCardData(cardData), Amt = amount } },
                    string.Format("{0} Amt={1} Card={2}", type, amount, cardData.Track2Masked));
                AuthRspStatusType status = response.Transaction?.Item as AuthRspStatusType;
                transaction.TransactionId = response.Header.GatewayTxnId.ToString();

                if (response.Header.GatewayRspCode == 0 && status?.RspCode == RSP_APPROVED)
                {
                    transaction.AuthorizationCode = status.AuthCode;
                    transaction.Status = approvedStatus;
                    if (transaction.ReloadAmount == 0 && !transaction.Sale.SaleItems.Any(x => x.ProductName != null && x.ProductName.Contains("TestItem")))
                    {
                        creditHandlerService.SaveSalesToDB(transaction);
                    }
                }
                else
                {
                    logger.Info(string.Format("Heartland {0}: Transaction - Error: {1} - {2} {3}", type, transaction.Id, response.Header.GatewayRspMsg, status?.RspText));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                }

                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception e)
            {
                logger.Error(e, string.Format("Heartland {0} Error - An unhandled exception has occurred on Transaction:{1}", type, transaction.Id));
            }
        }

        /// <summary>
        /// The amount asked of the card: AuthAmount for a split payment, else the sale's total.
        /// </summary>
        private decimal Amount(TransactionData transaction)
        {
            return transaction.IsSplitPayment ? transaction.AuthAmount : transaction.GetGrandTotal();
        }

        /// <summary>
        /// The swipe's track, with its key serial number when the reader encrypted it.
        /// </summary>
        private CardDataType GetCardData(CardData cardData)
        {
            return new CardDataType
            {
                TrackData = cardData.Track2 ?? cardData.Track1,
                EncryptionData = string.IsNullOrEmpty(cardData.KeySerialNumber) ? null : new EncryptionDataType { Version = encryptionVersionType, KSN = cardData.KeySerialNumber }
            };
        }

        /// <summary>
        /// Sends one request under the settings' credentials. The request text (no credentials, no
        /// track data) and the response's XML go on the transaction. A failed call throws; its
        /// faulted client is dropped, so the next call makes a new one.
        /// </summary>
        private PosResponse DoTransaction(TransactionData transaction, ItemChoiceType type, object item, string requestText)
        {
            logger.Info(string.Format("Heartland {0}: Transaction {1} Attempt: {2}{3}", type, transaction.Id, transaction.NumberOfAttempts, isVECard ? " (cash card client)" : string.Empty));
            transaction.TransactionRequest = requestText;
            DateTime startTime = DateTime.Now;
            PosRequest request = new PosRequest
            {
                Header = new PosRequestHeaderType
                {
                    LicenseId = licenseId,
                    SiteId = siteId,
                    DeviceId = deviceId,
                    UserName = username,
                    Password = password,
                    DeveloperID = developerId,
                    VersionNbr = versionNbr
                },
                Transaction = new PosRequestTransactionType { ItemElementName = type, Item = item }
            };

            try
            {
                PosResponse response = GetClient().DoTransaction(request);
                transaction.Duration = Convert.ToInt32((DateTime.Now - startTime).TotalMilliseconds);
                StringWriter responseXml = new StringWriter();
                responseSerializer.Serialize(responseXml, response);
                transaction.TransactionResult = responseXml.ToString();
                return response;
            }
            catch (Exception)
            {
                client?.Abort();
                client = null;
                throw;
            }
        }

        #endregion Private Methods

        #region Features

        /// <summary>
        /// These capability answers are fixed and do not depend on settings.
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

        public bool HasFingerprint()
        {
            return false;
        }

        public bool HasOfflineCC()
        {
            return true;
        }

        public bool HasNFC()
        {
            return true;
        }

        public bool DeviceDriven()
        {
            return false;
        }

        public bool HasAccountManagement()
        {
            return false;
        }

        public bool HasAuth()
        {
            return true;
        }

        #endregion Features
    }
}
