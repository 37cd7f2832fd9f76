/*
 * Routes kiosk payment transactions: stored-value debits go to a Volante XML API over HTTP, while
 * card sales, auths, reversals, batching and card-type detection are passed to a Heartland
 * instance. A stored-value debit runs a fixed chain in which each step first calls the step before
 * it: login session, customer lookup by card number, new table transaction, one priced item,
 * customer assignment, then account payment. Each step posts XML with Basic credentials, appends
 * its request text and, on HTTP success, the reply text to the transaction, and stores the ids it
 * gets in instance fields that later steps read. A failed step returns an empty id or false, so
 * every later step skips its call, and ProcessTransaction turns any status still PROCESSING into
 * SUBMITTED.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using NLog;
using Common;
using Service.Device;
using Service.CreditHandler.Helpers;
using Service.CreditHandler.Helpers.Volante;
using System.Text;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Xml.Serialization;
using System.Security.Policy;
using static Service.Configuration.ServiceConfiguration;
using Service.Configuration.Enums;
using Service.Configuration;
using Service.CreditHandler.Volante;

namespace Service.CreditHandler
{
    /// <summary>
    /// The Volante id fields hold the values from the most recent chain and are overwritten by each
    /// new stored-value payment handled by the same instance.
    /// </summary>
    public class VolanteHeartland : ICreditHandlerClient
    {
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        private ICreditHandlerService creditHandlerService;
        private IConfigurationService configurationService;
        /// <summary>
        /// All card processing and batching is handed to this Heartland instance unchanged.
        /// </summary>
        private Heartland heartland;
        /// <summary>
        /// Created on first use by GetHttpClient and reused for every later Volante call from this
        /// instance.
        /// </summary>
        private HttpClient client;

        /// <summary>
        /// Read once in the constructor with a default of false, then copied onto each transaction
        /// at the start of ProcessTransaction.
        /// </summary>
        private Boolean offlineCC;
        private String kioskName;
        private List<String> volantePrefix;
        private String volanteUrl;
        private String volanteUsername;
        private String volantePassword;
        private String volanteMenuItemId;
        private String volanteTerminalId;
        /// <summary>
        /// Set by GetSession, GetCustomer and CreateTableTransaction, in that order, and read by
        /// the later steps of the chain. A failed step leaves the previous value in place, but the
        /// chain stops before that stale value is sent.
        /// </summary>
        private String volanteSessionId;
        private String volanteCustomerId;
        private String volanteTableTransactionId;
        /// <summary>
        /// Read once with a default of false; decides whether ProcessAccountPayment sends the
        /// allowOverdraft element.
        /// </summary>
        private bool volanteAllowOverdraft;

        public String StoredValueName { get; private set; }

        /// <summary>
        /// Reads every setting once, so a configuration change takes effect only in a new instance.
        /// The HTTP client is not created here; GetHttpClient builds it on the first Volante
        /// request.
        /// </summary>
        public VolanteHeartland(ICreditHandlerService creditHandlerService, Heartland heartland, IConfigurationService configurationService)
        {
            this.heartland = heartland;
            this.configurationService = configurationService;
            this.creditHandlerService = creditHandlerService;

            StoredValueName = "Volante";

            kioskName = configurationService.GetValue(Service.Configuration.Enums.SettingNames.NAME);
            offlineCC = configurationService.GetValue(Service.Configuration.Enums.SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false);
            volanteUrl = configurationService.GetValue(Service.Configuration.Enums.SettingNames.CREDITHANDLER_VOLANTE_URL);
            volanteMenuItemId = configurationService.GetValue(Service.Configuration.Enums.SettingNames.CREDITHANDLER_VOLANTE_MENUITEMID);
            volantePassword = configurationService.GetValue(Service.Configuration.Enums.SettingNames.CREDITHANDLER_VOLANTE_PASSWORD);
            // Parses comma-separated prefixes; for example, "VL,,99" becomes ["VL", "99"].
            // RemoveEmptyEntries matters because an empty prefix would make StartsWith match every
            // barcode.
            volantePrefix = configurationService.GetValue(Service.Configuration.Enums.SettingNames.CREDITHANDLER_VOLANTE_PREFIX).Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            volanteTerminalId = configurationService.GetValue(Service.Configuration.Enums.SettingNames.CREDITHANDLER_VOLANTE_TERMINALID);
            volanteUsername = configurationService.GetValue(Service.Configuration.Enums.SettingNames.CREDITHANDLER_VOLANTE_USERNAME);
            volanteAllowOverdraft = configurationService.GetValue(Service.Configuration.Enums.SettingNames.CREDITHANDLER_VOLANTE_ALLOWOVERDRAFT, false);
        }

        /// <summary>
        /// Batching is done entirely by Heartland; no Volante call is made here.
        /// </summary>
        public void BatchTransactions(List<TransactionData> transactions)
        {
            heartland.BatchTransactions(transactions);
        }

        /// <summary>
        /// True when the barcode starts with any configured prefix. For example, with prefixes VL
        /// and 99, "99123" is accepted and "1299" is not. A null or empty barcode, or an empty
        /// prefix list, gives false.
        /// </summary>
        public Boolean IsBarcodePayment(String barcode)
        {
            Boolean result = false;

            if (!String.IsNullOrEmpty(barcode))
            {
                if (volantePrefix != null && volantePrefix.Any(barcode.StartsWith))
                {
                    logger.Info("IsBarcodePayment = True " + barcode + " for Volante");
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Always true; which barcodes count is decided per barcode by IsBarcodePayment.
        /// </summary>
        public Boolean HasBarcodePayment()
        {
            return true;
        }

        /// <summary>
        /// Delegated to Heartland. ProcessTransaction runs it on each card swipe of Debit and
        /// Reverse transactions before choosing a route.
        /// </summary>
        public void GetCardDataType(CardData cardData)
        {
            heartland.GetCardDataType(cardData);
        }

        /// <summary>
        /// Entry point for every transaction. The offline flag is set from configuration before dispatch.
        /// Any path that leaves the status at PROCESSING is promoted to SUBMITTED and saved at the
        /// end.
        /// </summary>
        public void ProcessTransaction(TransactionData transaction)
        {
            // NewAttempt runs before anything else. The configured offline flag then replaces
            // whatever Offline value the transaction arrived with.
            creditHandlerService.NewAttempt(transaction);
            transaction.Offline = offlineCC;
            switch (transaction.TransactionType)
            {
                case TransactionType.Debit:
                    // Each swipe is classified through Heartland before the stored-value check
                    // that follows.
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                    if (transaction.IsStoredValue())
                    {
                        // For MONEY payments, the sale gets the badge number and the stored-value
                        // payment type before the Volante chain runs, so the sales save on success
                        // carries both.
                        if (transaction.TransactionMethod == TransactionMethod.MONEY)
                        {
                            transaction.Sale.BadgeNum = transaction.BadgeNum;
                            transaction.Sale.PaymentTypeId = PaymentTypes.STORED_VALUE;
                        }
                        // Runs the whole Volante chain. Only a successful payment sets SUCCESS and
                        // saves sales; see ProcessAccountPayment for the failure cases.
                        ProcessAccountPayment(transaction);
                    }
                    else if (transaction.GetGrandTotal() > 0)
                    {
                        // Process Credit
                        CreditSale(transaction);
                    }
                    // We should never get here because of a TRAN_SALE on the charge request
                    // but leaving so that we will catch all zero amounts.
                    else
                    {
                        // A zero or negative total succeeds without any processor call. The id is
                        // the current epoch time cast to int. Sales rows are saved only when
                        // ReloadAmount is 0, but the transaction itself is always saved.
                        transaction.TransactionId = ((int)(Service.Configuration.ServiceConfiguration.GetEpochTime())).ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        if (transaction.ReloadAmount == 0)
                        {
                            creditHandlerService.SaveSalesToDB(transaction);
                        }
                        creditHandlerService.SaveToDB(transaction);
                    }
                    break;
                case TransactionType.Reverse:
                    // Stored-value reversals are refused with FAILURE and saved. Only card
                    // reversals reach Heartland.
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                    if (transaction.IsStoredValue())
                    {
                        logger.Error("Volante - Transaction Type: " + transaction.TransactionType.ToString() + " - is not supported for Volante");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);
                    }
                    else
                    {
                        CreditReversal(transaction);
                    }
                    break;
                case TransactionType.Auth:
                    // Unlike Debit, Auth neither classifies swipes nor checks for stored value. A
                    // positive total always goes to Heartland's CreditAuth, and zero or less takes
                    // the same synthetic-success path as Debit, including the ReloadAmount rule.
                    if (transaction.GetGrandTotal() > 0)
                    {
                        // Process Credit
                        CreditAuth(transaction);
                    }
                    else
                    {
                        transaction.TransactionId = ((int)(Service.Configuration.ServiceConfiguration.GetEpochTime())).ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        if (transaction.ReloadAmount == 0)
                        {
                            creditHandlerService.SaveSalesToDB(transaction);
                        }
                        creditHandlerService.SaveToDB(transaction);
                    }
                    break;
                // Charge, Refund, Capture, Void, KeyRead and any unlisted type all fall to the
                // default branch and are saved as FAILURE.
                case TransactionType.Charge:
                case TransactionType.Refund:
                case TransactionType.Capture:
                case TransactionType.Void:
                case TransactionType.KeyRead:
                default:
                    logger.Error("VeCashCard - Transaction Type: " + transaction.TransactionType.ToString() + " - is unknown");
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
        /// Builds the shared HttpClient on the first call and does nothing afterwards. The
        /// ServicePointManager settings are static, so they apply to the whole application domain,
        /// not only to this client.
        /// </summary>
        public void GetHttpClient()
        {
            if (client == null)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // Cached DNS results expire after one minute (60000 ms).
                ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

                HttpClientHandler handler = new HttpClientHandler
                {
                    AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                };

                client = new HttpClient(handler);
                // With ExpectContinue off, the body is sent with the headers instead of waiting
                // for a 100-Continue reply.
                client.DefaultRequestHeaders.ExpectContinue = false;
                // A call that takes longer than 10 seconds is cancelled. The Wait in the calling
                // step then throws, and that step's catch logs the error.
                client.Timeout = TimeSpan.FromSeconds(10);  // Re-Use HttpClient, but set the timeout
                client.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/xml"));
            }
        }

        /// <summary>
        /// Builds a single-use request with HTTP Basic authorization from a "user:password" string.
        /// For example, "a:b" is sent as "Basic YTpi". Encoding.ASCII turns any non-ASCII character
        /// into '?' before Base64. Each Volante step calls this again because an HttpRequestMessage
        /// can be sent only once.
        /// </summary>
        public HttpRequestMessage GetClientRequest(HttpMethod method, String url, String authorization)
        {
            HttpRequestMessage request = null;
            Uri uri = null;
            try
            {
                GetHttpClient();
                uri = new Uri(url);
                request = new HttpRequestMessage(method, uri);
                var byteArray = Encoding.ASCII.GetBytes(authorization);
                request.Headers.Authorization = new AuthenticationHeaderValue("Basic", Convert.ToBase64String(byteArray));

                // Pooled connections to this endpoint are retired after one minute, so new
                // connections pick up the DNS results refreshed on the same one-minute cycle.
                ServicePointManager.FindServicePoint(uri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
            }
            catch (Exception ex)
            {
                // Errors are only logged. If the failure happened before the request object
                // existed, callers get null and throw when they set Content, which their own catch
                // handles.
                logger.Error(ex, "An unhandled exception occurred while creating a request " + url);
            }
            return request;
        }

        /// <summary>
        /// First step of the chain: logs in with the configured user and password and returns the
        /// session id, also stored in volanteSessionId. Every failure returns an empty string
        /// without touching the transaction status; GetCustomer then marks the FAILURE.
        /// </summary>
        public String GetSession(TransactionData transaction)
        {
            String session = String.Empty;
            try
            {
                logger.Info("Volante GetSession: " + volanteUrl);

                // The same credentials go into both the Basic header and the login body.
                String authz = volanteUsername + ":" + volantePassword;
                HttpRequestMessage clientRequest = GetClientRequest(HttpMethod.Post, volanteUrl, authz);

                request volanteRequest = new request()
                {
                    apiName = "login",
                    apiCategory = "general",
                    parameters = new requestParameters()
                    {
                        user = new attributeValue() { value = volanteUsername },
                        password = new attributeValue() { value = volantePassword }
                    }
                };

                String content = volanteRequest.ToXml();
                clientRequest.Content = new StringContent(content, Encoding.UTF8, "application/json");
                // Request and response bodies are added to the transaction, so its stored text
                // grows with each step in the chain. The stored login body has the password masked.
                transaction.TransactionRequest += string.IsNullOrEmpty(volantePassword) ? content : content.Replace(volantePassword, "********");

                var response = client.SendAsync(clientRequest);
                // Blocks on the async send. A timeout or connection error throws here as an
                // AggregateException and is caught by the handler at the end of the method.
                response.Wait();

                // The body is read before the status check, but only the success branch appends it
                // to TransactionResult.
                var readTask = response.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                if (response.Result.IsSuccessStatusCode)
                {
                    transaction.TransactionResult += readTask.Result;
                    // FromXml parses the reply. An error code of "0" means success; any other code
                    // appends the error object's text to TransactionResult.
                    var creditHandlerResult = readTask.Result.FromXml();
                    if (creditHandlerResult != null)
                    {
                        if (creditHandlerResult != null && creditHandlerResult.error.code == "0")
                        {
                            // Sets both the return value and the field, because
                            // CreateTableTransaction and later steps read the session from the
                            // field, not from a return value.
                            session = volanteSessionId = creditHandlerResult.data.session.id;
                            logger.Info("Volante getSessionId - SUCCESS Session " + volanteSessionId);
                        }
                        else
                        {
                            transaction.TransactionResult += String.Format("{0}", creditHandlerResult.error);
                            logger.Error("Volante getSessionId - Unable to parse sessionId");
                        }
                    }
                    else
                    {
                        logger.Error("Volante getSessionId - Unable to parse sessionId");
                    }
                }
                else
                {
                    // A non-success HTTP reply records the response and its numeric status code,
                    // for example 500, instead of the body.
                    transaction.TransactionResult += String.Format("HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode);
                    logger.Error(String.Format("Volante getSessionId - HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode));
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception occurred while attempting to obtain a Volante SessionId @ " + volanteUrl);
            }
            return session;
        }

        /// <summary>
        /// Second step: gets a fresh session, then looks up the customer by the stored-value card
        /// number and returns the customer id, also stored in volanteCustomerId. Unlike GetSession,
        /// it sets FAILURE on every failure that is not an exception, and it saves the transaction
        /// whether or not the lookup worked.
        /// </summary>
        public String GetCustomer(TransactionData transaction)
        {
            String customerId = String.Empty;
            try
            {
                String session = GetSession(transaction);
                if (!String.IsNullOrEmpty(session))
                {
                    logger.Info("Volante getCustomerSummary: " + volanteUrl);

                    String authz = volanteUsername + ":" + volantePassword;
                    HttpRequestMessage clientRequest = GetClientRequest(HttpMethod.Post, volanteUrl, authz);

                    // For example, a CARD payment with number 12345 sends "%12345?", while any
                    // other method sends "12345" unchanged.
                    String scanStr = transaction.TransactionMethod == TransactionMethod.CARD ? "%" + transaction.GetStoredValueCardNumber() + "?" : transaction.GetStoredValueCardNumber(); // pad with wildcard for Track2 check
                    request volanteRequest = new request()
                    {
                        apiName = "CRM.getCustomerSummary",
                        apiCategory = "crm",
                        parameters = new requestParameters()
                        {
                            session = new attributeId() { id = session },
                            scanStr = new attributeValue() { value = scanStr }
                        }
                    };

                    String content = volanteRequest.ToXml();
                    clientRequest.Content = new StringContent(content, Encoding.UTF8, "application/json");
                    transaction.TransactionRequest += content;

                    var response = client.SendAsync(clientRequest);
                    response.Wait();

                    var readTask = response.Result.Content.ReadAsStringAsync();
                    readTask.Wait();

                    if (response.Result.IsSuccessStatusCode)
                    {
                        transaction.TransactionResult += readTask.Result;
                        var creditHandlerResult = readTask.Result.FromXml();
                        if (creditHandlerResult != null)
                        {
                            if (creditHandlerResult != null && creditHandlerResult.error.code == "0")
                            {
                                customerId = volanteCustomerId = creditHandlerResult.data.customerId.value;
                                logger.Info("Volante getCustomerSummary - SUCCESS Session " + volanteSessionId + ", Customer " + volanteCustomerId);
                            }
                            else
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += String.Format("{0}", creditHandlerResult.error);
                                logger.Error("Volante getCustomerSummary - Unable to parse customerId");
                            }
                        }
                        else
                        {
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            logger.Error("Volante getCustomerSummary - Unable to parse customerId");
                        }
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.TransactionResult += String.Format("HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode);
                        logger.Error(String.Format("Volante getCustomerSummary - HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode));
                    }
                }
                else
                {
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    logger.Error("Volante GetSession Failure");
                }
                // Runs on success and failure alike. An exception skips this save and leaves the
                // status unchanged, and the method returns an empty id.
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {
                logger.Error(CommonValues.UNHANDLED_EXCEPTION_MSG, ex);
            }
            return customerId;
        }

        /// <summary>
        /// Third step: after GetCustomer, opens a new table transaction on the configured terminal
        /// and returns its id, also stored in volanteTableTransactionId. When the lookup failed it
        /// only logs, because GetCustomer has already set FAILURE and saved.
        /// </summary>
        public String CreateTableTransaction(TransactionData transaction)
        {
            String tableTransactionId = String.Empty;
            try
            {
                String customer = GetCustomer(transaction);
                // The table is named by the current Unix time in seconds, so two tables opened
                // within the same second get the same name. The name is computed even when the
                // lookup failed and is then never sent.
                String tableName = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                if (!String.IsNullOrEmpty(customer))
                {
                    logger.Info("Volante CreateTableTransaction: " + volanteUrl);

                    String authz = volanteUsername + ":" + volantePassword;
                    HttpRequestMessage clientRequest = GetClientRequest(HttpMethod.Post, volanteUrl, authz);

                    request volanteRequest = new request()
                    {
                        apiName = "POSTransaction.createTableTransaction",
                        apiCategory = "pos.trans",
                        parameters = new requestParameters()
                        {
                            session = new attributeId() { id = volanteSessionId },
                            createTableTransaction = new createTableTransaction()
                            {
                                registerToTerm = volanteTerminalId,
                                tableName = tableName
                            }
                        }
                    };

                    String content = volanteRequest.ToXml();
                    clientRequest.Content = new StringContent(content, Encoding.UTF8, "application/json");
                    transaction.TransactionRequest += content;

                    var response = client.SendAsync(clientRequest);
                    response.Wait();

                    var readTask = response.Result.Content.ReadAsStringAsync();
                    readTask.Wait();

                    if (response.Result.IsSuccessStatusCode)
                    {
                        transaction.TransactionResult += readTask.Result;
                        var creditHandlerResult = readTask.Result.FromXml();
                        if (creditHandlerResult != null)
                        {
                            if (creditHandlerResult != null && creditHandlerResult.error.code == "0")
                            {
                                tableTransactionId = volanteTableTransactionId = creditHandlerResult.data.tableTransaction.id;
                                logger.Info("Volante CreateTableTransaction - SUCCESS Session " + volanteSessionId + ", Customer " + volanteCustomerId + ", tableTransactionId " + volanteTableTransactionId);
                            }
                            else
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += String.Format("{0}", creditHandlerResult.error);
                                logger.Error("Volante CreateTableTransaction - Unable to parse tableTransactionId");
                            }
                        }
                        else
                        {
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            logger.Error("Volante CreateTableTransaction - Unable to parse tableTransactionId");
                        }
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.TransactionResult += String.Format("HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode);
                        logger.Error(String.Format("Volante CreateTableTransaction - HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode));
                    }
                }
                else
                {
                    logger.Error("Volante GetCustomer Failure");
                }
                // Saves on every path except an exception, which is only logged and yields an
                // empty id.
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {
                logger.Error(CommonValues.UNHANDLED_EXCEPTION_MSG, ex);
            }
            return tableTransactionId;
        }

        /// <summary>
        /// Fourth step: adds one item, the configured menu item priced at the sale total, to the
        /// table transaction just created. Returns true only when Volante replies with error code
        /// "0". On an exception it logs and returns false without a save.
        /// </summary>
        public Boolean AddItemToTrans(TransactionData transaction)
        {
            Boolean success = false;
            try
            {
                String tableTransactionId = CreateTableTransaction(transaction);
                if (!String.IsNullOrEmpty(tableTransactionId))
                {
                    logger.Info("Volante AddItemToTrans: " + volanteUrl);

                    String authz = volanteUsername + ":" + volantePassword;
                    HttpRequestMessage clientRequest = GetClientRequest(HttpMethod.Post, volanteUrl, authz);

                    request volanteRequest = new request()
                    {
                        apiName = "POSTransaction.addItemToTrans",
                        apiCategory = "pos.trans",
                        parameters = new requestParameters()
                        {
                            session = new attributeId() { id = volanteSessionId },
                            tableTrans = new tableTrans()
                            {
                                tableTransId = tableTransactionId,
                                seat = new tableSeat()
                                {
                                    item = new seatItem()
                                    {
                                        menuItemId = volanteMenuItemId,
                                        priceOverride = transaction.GetSaleTotal().Total.ToString("0.00"),
                                    }
                                }
                            }
                        }
                    };

                    String content = volanteRequest.ToXml();
                    clientRequest.Content = new StringContent(content, Encoding.UTF8, "application/json");
                    transaction.TransactionRequest += content;

                    var response = client.SendAsync(clientRequest);
                    response.Wait();

                    var readTask = response.Result.Content.ReadAsStringAsync();
                    readTask.Wait();

                    if (response.Result.IsSuccessStatusCode)
                    {
                        transaction.TransactionResult += readTask.Result;
                        var creditHandlerResult = readTask.Result.FromXml();
                        if (creditHandlerResult != null)
                        {
                            if (creditHandlerResult != null && creditHandlerResult.error.code == "0")
                            {
                                success = true;
                                logger.Info("Volante AddItemToTrans - SUCCESS Session " + volanteSessionId + ", Customer " + volanteCustomerId + ", tableTransactionId " + volanteTableTransactionId);
                            }
                            else
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += String.Format("{0}", creditHandlerResult.error);
                                logger.Error("Volante AddItemToTrans - Unable to parse response");
                            }
                        }
                        else
                        {
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            logger.Error("Volante AddItemToTrans - Unable to parse tableTransactionId");
                        }
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.TransactionResult += String.Format("HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode);
                        logger.Error(String.Format("Volante AddItemToTrans - HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode));
                    }
                }
                else
                {
                    logger.Error("Volante CreateTableTransaction Failure");
                }
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {
                logger.Error(CommonValues.UNHANDLED_EXCEPTION_MSG, ex);
            }
            return success;
        }

        /// <summary>
        /// Fifth step: attaches the looked-up customer to the table transaction, with the table
        /// transaction id filling both id and transId. Returns true only when Volante replies with
        /// error code "0"; any other outcome leaves the chain stopped here.
        /// </summary>
        public Boolean SetCustomerId(TransactionData transaction)
        {
            Boolean success = false;
            try
            {
                if (AddItemToTrans(transaction))
                {
                    logger.Info("Volante SetCustomerId: " + volanteUrl);

                    String authz = volanteUsername + ":" + volantePassword;
                    HttpRequestMessage clientRequest = GetClientRequest(HttpMethod.Post, volanteUrl, authz);

                    request volanteRequest = new request()
                    {
                        apiName = "POSTransaction.setCustomerId",
                        apiCategory = "pos.trans",
                        parameters = new requestParameters()
                        {
                            session = new attributeId() { id = volanteSessionId },
                            tableTransaction = new tableTransaction()
                            {
                                id = volanteTableTransactionId,
                                transId = volanteTableTransactionId,
                                customerId = volanteCustomerId
                            }
                        }
                    };

                    String content = volanteRequest.ToXml();
                    clientRequest.Content = new StringContent(content, Encoding.UTF8, "application/json");
                    transaction.TransactionRequest += content;

                    var response = client.SendAsync(clientRequest);
                    response.Wait();

                    var readTask = response.Result.Content.ReadAsStringAsync();
                    readTask.Wait();

                    if (response.Result.IsSuccessStatusCode)
                    {
                        transaction.TransactionResult += readTask.Result;
                        var creditHandlerResult = readTask.Result.FromXml();
                        if (creditHandlerResult != null)
                        {
                            if (creditHandlerResult != null && creditHandlerResult.error.code == "0")
                            {
                                success = true;
                                logger.Info("Volante SetCustomerId - SUCCESS Session " + volanteSessionId + ", Customer " + volanteCustomerId + ", tableTransactionId " + volanteTableTransactionId);
                            }
                            else
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += String.Format("{0}", creditHandlerResult.error);
                                logger.Error("Volante SetCustomerId - Unable to parse response");
                            }
                        }
                        else
                        {
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            logger.Error("Volante SetCustomerId - Unable to parse tableTransactionId");
                        }
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.TransactionResult += String.Format("HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode);
                        logger.Error(String.Format("Volante SetCustomerId - HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode));
                    }
                }
                else
                {
                    logger.Error("Volante AddItemToTrans Failure");
                }
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {
                logger.Error(CommonValues.UNHANDLED_EXCEPTION_MSG, ex);
            }
            return success;
        }

        /// <summary>
        /// Last step and the entry point for stored-value debits: runs the chain through
        /// SetCustomerId, then pays the grand total from the customer's account against the table
        /// transaction. Only here is the status set to SUCCESS, the processor id taken from the
        /// reply and sales saved through SaveSalesToDB.
        /// </summary>
        public void ProcessAccountPayment(TransactionData transaction)
        {
            try
            {
                if (SetCustomerId(transaction))
                {
                    logger.Info("Volante ProcessAccountPayment: " + volanteUrl);

                    String authz = volanteUsername + ":" + volantePassword;
                    HttpRequestMessage clientRequest = GetClientRequest(HttpMethod.Post, volanteUrl, authz);

                    request volanteRequest = new request()
                    {
                        apiName = "CRM.processAccountPayment",
                        apiCategory = "crm",
                        parameters = new requestParameters()
                        {
                            session = new attributeId() { id = volanteSessionId },
                            customerId = new attributeValue() { value = volanteCustomerId },
                            tableTransId = new attributeValue() { value = volanteTableTransactionId },
                            transId = new attributeValue() { value = volanteTableTransactionId }, // Example says this should be tableTransactionId
                            amount = new attributeValue() { value = transaction.GetGrandTotal().ToString("0.00") },
                            allowOverdraft = volanteAllowOverdraft ? String.Empty : null,
                            closeTable = String.Empty
                        }
                    };

                    String content = volanteRequest.ToXml();
                    clientRequest.Content = new StringContent(content, Encoding.UTF8, "application/json");
                    transaction.TransactionRequest += content;

                    var response = client.SendAsync(clientRequest);
                    response.Wait();

                    var readTask = response.Result.Content.ReadAsStringAsync();
                    readTask.Wait();

                    if (response.Result.IsSuccessStatusCode)
                    {
                        transaction.TransactionResult += readTask.Result;
                        var creditHandlerResult = readTask.Result.FromXml();
                        if (creditHandlerResult != null)
                        {
                            if (creditHandlerResult != null && creditHandlerResult.error.code == "0")
                            {
                                // The payment's transId from the reply becomes the transaction id.
                                // SaveSalesToDB runs here, before the general SaveToDB after the
                                // branches.
                                transaction.TransactionId = creditHandlerResult.data.accountPayment.transId.value;
                                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                creditHandlerService.SaveSalesToDB(transaction);
                                logger.Info("Volante ProcessAccountPayment - SUCCESS Session " + volanteSessionId + ", Customer " + volanteCustomerId + ", tableTransactionId " + volanteTableTransactionId);
                            }
                            else
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += String.Format("{0}", creditHandlerResult.error);
                                logger.Error("Volante ProcessAccountPayment - Unable to parse response");
                            }
                        }
                        else
                        {
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            logger.Error("Volante ProcessAccountPayment - Unable to parse response");
                        }
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        transaction.TransactionResult += String.Format("HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode);
                        logger.Error(String.Format("Volante ProcessAccountPayment - HttpResponse Error ({0} {1})", response.Result, (int)response.Result.StatusCode));
                    }
                }
                else
                {
                    logger.Error("Volante SetCustomerId Failure");
                }
                // Saves the final status on every path that does not throw.
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {
                logger.Error(CommonValues.UNHANDLED_EXCEPTION_MSG, ex);
                // An exception thrown after SUCCESS was set, for example by SaveSalesToDB, keeps
                // SUCCESS, since Volante had already replied with code "0". Any earlier exception
                // becomes FAILURE, and the transaction is saved again either way.
                if (transaction.Status != CreditHandlerTransactionStatus.SUCCESS)
                {
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                }
                creditHandlerService.SaveToDB(transaction);
            }
        }

        /// <summary>
        /// Fixed capability answers: this handler reports no promotion codes, fingerprint,
        /// device-driven flow or account management.
        /// </summary>
        public Boolean HasPromotionCodes()
        {
            return false;
        }

        public Boolean HasFingerprint()
        {
            return false;
        }

        /// <summary>
        /// Reports offline card support regardless of the offlineCC setting; that setting only
        /// stamps the Offline flag on each transaction.
        /// </summary>
        public Boolean HasOfflineCC()
        {
            return true;
        }

        public Boolean HasNFC()
        {
            return true;
        }

        /// <summary>
        /// True because Auth transactions are sent to Heartland's CreditAuth.
        /// </summary>
        public Boolean HasAuth()
        {
            return true;
        }

        public Boolean DeviceDriven()
        {
            return false;
        }

        public Boolean HasAccountManagement()
        {
            return false;
        }

        /// <summary>
        /// Card reversal, sale and auth are passed to Heartland unchanged; ProcessTransaction calls
        /// these for payments that are not stored value.
        /// </summary>
        public void CreditReversal(TransactionData transaction)
        {
            heartland.CreditReversal(transaction);
        }

        public void CreditSale(TransactionData transaction)
        {
            heartland.CreditSale(transaction);
        }

        public void CreditAuth(TransactionData transaction)
        {
            heartland.CreditAuth(transaction);
        }

        /// <summary>
        /// Only logs an error: the transaction status is not changed and nothing is saved.
        /// </summary>
        public void StoredAuth(TransactionData transaction, decimal AmountRefund)
        {
            logger.Error("Volante-Reverse StoredValue- TransactionId: " + transaction.TransactionId+ " is unsupported");
        }

    }
}
