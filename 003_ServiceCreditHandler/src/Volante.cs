/*
 * Pays for a sale from a customer's stored value account through a chain of XML calls to one
 * configured endpoint. StoredValueSale calls SetCustomerId, which calls AddItemToTrans, which
 * calls CreateTableTransaction, then GetCustomer, then GetSession. The requests therefore go out
 * as login, customer lookup, table creation, item add, customer assignment and account payment.
 * Each step stores the id it receives in a field that later steps read, so the steps must run in
 * this order on one instance. All requests share one lazily built HttpClient with Basic
 * authentication. Most other interface members return fixed values or do nothing.
 */
using Common;
using DataModel;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler.Helpers.Volante;
using Service.CreditHandler.VolanteD;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;

namespace Service.CreditHandler
{
    public class Volante : ILoyaltyHandlerClient
    {
        #region Loyaltyhandlerclient Members

        /// <summary>
        /// CreditHandlerService
        /// </summary>
        private ICreditHandlerService creditHandlerService;

        private const string QUADPREFIX = "585710";

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        private IConfigurationService configurationService;

        /// <summary>
        /// Created on first use by GetHttpClient and then reused for every request this instance
        /// sends.
        /// </summary>
        private HttpClient client;

        private bool offlineCC;

        private string kioskName;

        /// <summary>
        /// Built from a comma-separated setting with empty entries dropped, so "100,,200," yields
        /// the two prefixes "100" and "200".
        /// </summary>
        private List<string> volantePrefix;

        private string volanteUrl;

        private string volanteUsername;

        private string volantePassword;

        private string volanteMenuItemId;

        private string volanteTerminalId;

        /// <summary>
        /// Session id from the latest successful login. Every step after GetSession reads it when
        /// it builds its request.
        /// </summary>
        private string volanteSessionId;

        /// <summary>
        /// Set by GetCustomer, then sent by SetCustomerId and by the account payment in
        /// StoredValueSale.
        /// </summary>
        private string volanteCustomerId;

        /// <summary>
        /// Set by CreateTableTransaction. AddItemToTrans receives the same value as that method's
        /// return value, while SetCustomerId and the payment read this field.
        /// </summary>
        private string volanteTableTransactionId;

        /// <summary>
        /// Read with false as the default argument. When true, the payment request carries an
        /// allowOverdraft element.
        /// </summary>
        private bool volanteAllowOverdraft;

        /// <summary>
        /// Reads every endpoint, credential and terminal setting once. Changing a setting
        /// afterwards does not affect an instance that already exists.
        /// </summary>
        public Volante(ICreditHandlerService creditHandlerService, IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
            this.creditHandlerService = creditHandlerService;
            StoredValueName = "Volante";

            kioskName = configurationService.GetValue(SettingNames.NAME);
            offlineCC = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false);

            volanteUrl = configurationService.GetValue(SettingNames.CREDITHANDLER_VOLANTE_URL);
            volanteMenuItemId = configurationService.GetValue(SettingNames.CREDITHANDLER_VOLANTE_MENUITEMID);
            volantePassword = configurationService.GetValue(SettingNames.CREDITHANDLER_VOLANTE_PASSWORD);
            // Split runs directly on the returned setting value, so this line depends on the
            // setting yielding a string.
            volantePrefix = configurationService.GetValue(SettingNames.CREDITHANDLER_VOLANTE_PREFIX).Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            volanteTerminalId = configurationService.GetValue(SettingNames.CREDITHANDLER_VOLANTE_TERMINALID);
            volanteUsername = configurationService.GetValue(SettingNames.CREDITHANDLER_VOLANTE_USERNAME);

            volanteAllowOverdraft = configurationService.GetValue(SettingNames.CREDITHANDLER_VOLANTE_ALLOWOVERDRAFT, false);

        }
        
        /// <summary>
        /// Fixed to "Volante" in the constructor, because the setter is private.
        /// </summary>
        public string StoredValueName { get; private set; }

        /// <summary>
        /// Builds the HttpClient on the first call only and does nothing on later calls. The
        /// ServicePointManager settings apply to the whole process, not just this client: TLS 1.2
        /// is forced, and DNS entries are refreshed every 60,000 ms.
        /// </summary>
        public void GetHttpClient()
        {
            if (client == null)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                //https://github.com/dotnet/runtime/issues/18348#issuecomment-416444182
                ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

                // Responses compressed with GZip or Deflate are decompressed before
                // ReadAsStringAsync sees them.
                client = new HttpClient(new HttpClientHandler
                {
                    AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
                });
                //https://makolyte.com/csharp-how-to-avoid-417-expectation-failed-errors-with-httpclient/
                client.DefaultRequestHeaders.ExpectContinue = false;
                // A request that takes longer than 10 seconds makes SendAsync fail. The caller's
                // Wait then throws, and the caller's catch logs the error.
                client.Timeout = TimeSpan.FromSeconds(10);
                // Asks for XML, the format that every caller passes to VolanteExtension.FromXml.
                client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/xml"));
            }

        }

        /// <summary>
        /// Ensures the shared client exists, then returns a new request carrying Basic
        /// authentication. If anything throws, for example on a malformed url, the error is logged
        /// and null is returned. The caller's next assignment to request.Content then throws inside
        /// that caller's own try.
        /// </summary>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string url, string authorization)
        {
            HttpRequestMessage request = null;
            Uri reqUri = null;

            try
            {
                GetHttpClient();

                reqUri = new Uri(url);
                request = new HttpRequestMessage(method, reqUri);

                // The credentials are base64-encoded from their ASCII bytes; for example, "a:b"
                // becomes "YTpi". Characters outside ASCII become '?' before encoding.
                var encApiKey = Convert.ToBase64String(System.Text.Encoding.ASCII.GetBytes(authorization));
                // After the header is set, the service point for this URI gets a 60,000 ms
                // connection lease, so pooled connections are closed and reopened and can pick up
                // new DNS results.
                request.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Basic", encApiKey);

                //https://makolyte.com/csharp-how-to-avoid-417-expectation-failed-errors-with-httpclient/
                //https://makolyte.com/csharp-correctly-setting-connectionleasetimeout-to-resolve-dns-issues/
                ServicePointManager.FindServicePoint(reqUri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

            }
            catch (Exception ex)
            {
                // The request stays null here, which the caller finds out when it sets the
                // content.
                logger.Error(ex, "An unhandled exception occurred while creating a request " + url);
            }

            return request;
        }

        /// <summary>
        /// Logs in with the configured username and password and returns the session id. On any
        /// failure, including an exception, it returns an empty string. The id is also kept in
        /// volanteSessionId for the later steps. Unlike the later steps, this method never saves
        /// the transaction or changes its status; GetCustomer saves it afterwards.
        /// </summary>
        public string GetSession(TransactionData transaction)
        {
            string result = string.Empty;

            try
            {
                logger.Info("Volante GetSession: " + volanteUrl);

                // Basic credentials are "username:password" before encoding, and every step
                // rebuilds the same string.
                var authorization = volanteUsername + ":" + volantePassword;

                var request = GetClientRequest(HttpMethod.Post, volanteUrl, authorization);

                // apiName and apiCategory pick the operation. apiVersion, clientId, locale and the
                // timestamp are filled in by the request constructor.
                var requestContents = VolanteExtension.ToXml(new VolanteD.request
                {
                    apiName = "login",
                    apiCategory = "general",
                    parameters = new VolanteD.requestParameters
                    {
                        user = new VolanteD.attributeValue
                        {
                            value = volanteUsername
                        },
                        password = new VolanteD.attributeValue
                        {
                            value = volantePassword
                        }
                    }
                });

                request.Content = new StringContent(requestContents, Encoding.UTF8, "application/json");

                // The request text is stored on the transaction with the password replaced by
                // eight asterisks. Replace is skipped for a null or empty password, because
                // string.Replace throws when asked to replace an empty string.
                transaction.TransactionRequest += string.IsNullOrEmpty(volantePassword) ? requestContents : requestContents.Replace(volantePassword, "********");

                // Blocks until the response arrives. A timeout or connection error is thrown from
                // Wait and caught below, and the result stays empty.
                var sendTask = client.SendAsync(request);
                sendTask.Wait();
                var sendTaskResult = sendTask.Result;

                var contentTask = sendTaskResult.Content.ReadAsStringAsync();
                contentTask.Wait();
                var contentResultString = contentTask.Result;

                // Only a 2xx status is parsed. Any other status is appended to TransactionResult,
                // and the empty result is returned.
                if (sendTask.Result.IsSuccessStatusCode)
                {
                    transaction.TransactionResult += contentResultString;

                    var volanteResponse = VolanteExtension.FromXml(contentResultString);

                    if (volanteResponse != null)
                    {
                        // An error code of "0" means success. Any other code appends the error
                        // object's text to TransactionResult.
                        if (volanteResponse != null && volanteResponse.error.code == "0")
                        {
                            // Sets both the field that later steps read and this method's return
                            // value.
                            result = volanteSessionId = volanteResponse.data.session.id;

                            logger.Info("Volante getSessionId - SUCCESS Session " + volanteSessionId);
                        }
                        else
                        {
                            transaction.TransactionResult += $"{volanteResponse.error}";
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
                    transaction.TransactionResult += $"HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})";

                    logger.Error($"Volante getSessionId - HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception occurred while attempting to obtain a Volante SessionId @ " + volanteUrl);
            }

            return result;
        }

        /// <summary>
        /// Logs in first, then looks up the customer for the transaction's stored value card number
        /// and returns the customer id, or empty on failure. The id is also kept in
        /// volanteCustomerId. Status becomes FAILURE only when the lookup itself fails; a failed
        /// login changes neither status nor result text. The transaction is saved on every path
        /// that does not throw.
        /// </summary>
        public string GetCustomer(TransactionData transaction)
        {
            string result = string.Empty;

            try
            {
                // Each call logs in again, so one sale makes exactly one login request, at this
                // point in the chain.
                var session = GetSession(transaction);

                if (!string.IsNullOrEmpty(session))
                {
                    logger.Info("Volante getCustomerSummary: " + volanteUrl);

                    var authorization = volanteUsername + ":" + volantePassword;

                    var request = GetClientRequest(HttpMethod.Post, volanteUrl, authorization);

                    // For digital receipts the card number is wrapped in '%' and '?'; for example,
                    // "12345" becomes "%12345?". Other transaction methods send the number
                    // unchanged.
                    var scanStr = transaction.TransactionMethod == TransactionMethod.DigitalReceipt ? "%" + transaction.GetStoredValueCardNumber() + "?" : transaction.GetStoredValueCardNumber();

                    // Sends the session id just returned by GetSession, which equals
                    // volanteSessionId at this point.
                    var requestContents = VolanteExtension.ToXml(new VolanteD.request
                    {
                        apiName = "CRM.getCustomerSummary",
                        apiCategory = "crm",
                        parameters = new VolanteD.requestParameters
                        {
                            session = new VolanteD.attributeId
                            {
                                id = session
                            },
                            scanStr = new VolanteD.attributeValue
                            {
                                value = scanStr
                            }
                        }
                    });

                    request.Content = new StringContent(requestContents, Encoding.UTF8, "application/json");

                    transaction.TransactionRequest += requestContents;

                    // Same blocking send as in GetSession. If it throws, the status change and the
                    // save below are both skipped.
                    var sendTask = client.SendAsync(request);
                    sendTask.Wait();
                    var sendTaskResult = sendTask.Result;

                    var contentTask = sendTaskResult.Content.ReadAsStringAsync();
                    contentTask.Wait();
                    var contentResultString = contentTask.Result;

                    if (sendTask.Result.IsSuccessStatusCode)
                    {
                        transaction.TransactionResult += contentResultString;

                        var volanteResponse = VolanteExtension.FromXml(contentResultString);

                        if (volanteResponse != null)
                        {
                            if (volanteResponse != null && volanteResponse.error.code == "0")
                            {
                                result = volanteCustomerId = volanteResponse.data.customerId.value;
                                logger.Info("Volante getCustomerSummary - SUCCESS Session " + volanteSessionId + ", Customer " + volanteCustomerId);
                            }
                            else
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += $"{volanteResponse.error}";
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
                        transaction.TransactionResult += $"HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})";

                        logger.Error($"Volante getCustomerSummary - HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})");
                    }
                }
                else
                {
                    logger.Error("Volante GetSession Failure");
                }

                // Runs after success and after failure alike. An exception skips it, and the empty
                // result is returned from the catch.
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {
                logger.Error(CommonValues.UNHANDLED_EXCEPTION_MSG, ex);
            }
            return result;
        }

        /// <summary>
        /// Runs the customer lookup, and through it the login, then opens a table on the configured
        /// terminal. It returns the table transaction id, or empty on failure. The id is also kept
        /// in volanteTableTransactionId.
        /// </summary>
        public string CreateTableTransaction(TransactionData transaction)
        {
            string result = string.Empty;

            try
            {
                // An empty customer id alone stops the chain here; the transaction status is not
                // checked.
                var customer = GetCustomer(transaction);

                // The table name is the current time as whole seconds since the Unix epoch.
                // Converting through DateTimeOffset applies the local offset, so the count is
                // UTC-based. The value is computed even when the lookup failed.
                var tableName = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();

                if (!string.IsNullOrEmpty(customer))
                {
                    logger.Info("Volante CreateTableTransaction: " + volanteUrl);

                    var authorization = volanteUsername + ":" + volantePassword;

                    var request = GetClientRequest(HttpMethod.Post, volanteUrl, authorization);

                    // Uses the stored session id. registerToTerm carries the configured terminal
                    // id.
                    var requestContents = VolanteExtension.ToXml(new VolanteD.request
                    {
                        apiName = "POSTransaction.createTableTransaction",
                        apiCategory = "pos.trans",
                        parameters = new VolanteD.requestParameters
                        {
                            session = new VolanteD.attributeId
                            {
                                id = volanteSessionId
                            },
                            createTableTransaction = new VolanteD.createTableTransaction
                            {
                                registerToTerm = volanteTerminalId,
                                tableName = tableName
                            }
                        }
                    });

                    request.Content = new StringContent(requestContents, Encoding.UTF8, "application/json");

                    transaction.TransactionRequest += requestContents;

                    var sendTask = client.SendAsync(request);
                    sendTask.Wait();
                    var sendTaskResult = sendTask.Result;

                    var contentTask = sendTaskResult.Content.ReadAsStringAsync();
                    contentTask.Wait();
                    var contentResultString = contentTask.Result;

                    if (sendTask.Result.IsSuccessStatusCode)
                    {
                        transaction.TransactionResult += contentResultString;

                        var volanteResponse = VolanteExtension.FromXml(contentResultString);

                        if (volanteResponse != null)
                        {
                            if (volanteResponse != null && volanteResponse.error.code == "0")
                            {
                                // Returned to AddItemToTrans and also stored for SetCustomerId and
                                // the payment.
                                result = volanteTableTransactionId = volanteResponse.data.tableTransaction.id;
                                logger.Info("Volante CreateTableTransaction - SUCCESS Session " + volanteSessionId + ", Customer " + volanteCustomerId + ", tableTransactionId " + volanteTableTransactionId);
                            }
                            else
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += $"{volanteResponse.error}";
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
                        transaction.TransactionResult += $"HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})";

                        logger.Error($"Volante CreateTableTransaction - HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})");

                    }
                }
                else
                {
                    logger.Error("Volante GetCustomer Failure");
                }

                // Saved on both success and failure. Because the calls are nested, one sale saves
                // the transaction once per step that finishes without throwing.
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {

                logger.Error(CommonValues.UNHANDLED_EXCEPTION_MSG, ex);
            }

            return result;
        }

        /// <summary>
        /// Creates the table through CreateTableTransaction, then adds one item to it: the
        /// configured menu item, priced at the sale total. Returns true only when the reply has
        /// error code "0". A failure in any earlier step also yields false.
        /// </summary>
        public bool AddItemToTrans(TransactionData transaction)
        {
            bool result = false;

            try
            {
                var tableTransaction = CreateTableTransaction(transaction);

                if (!string.IsNullOrEmpty(tableTransaction))
                {
                    logger.Info("Volante AddItemToTrans: " + volanteUrl);

                    var authorization = volanteUsername + ":" + volantePassword;

                    var request = GetClientRequest(HttpMethod.Post, volanteUrl, authorization);

                    // priceOverride is GetSaleTotal().Total formatted with two decimals; for
                    // example, 12.5 gives "12.50". The current culture supplies the decimal
                    // separator. tableTransId is the id just returned by CreateTableTransaction.
                    var requestContents = VolanteExtension.ToXml(new VolanteD.request
                    {
                        apiName = "POSTransaction.addItemToTrans",
                        apiCategory = "pos.trans",
                        parameters = new VolanteD.requestParameters
                        {
                            session = new VolanteD.attributeId
                            {
                                id = volanteSessionId
                            },
                            tableTrans = new VolanteD.tableTrans
                            {
                                tableTransId = tableTransaction,
                                seat = new VolanteD.tableSeat
                                {
                                    item = new VolanteD.seatItem
                                    {
                                        menuItemId = volanteMenuItemId,
                                        priceOverride = transaction.GetSaleTotal().Total.ToString("0.00")
                                    }
                                }
                            }
                        }
                    });

                    request.Content = new StringContent(requestContents, Encoding.UTF8, "application/json");

                    transaction.TransactionRequest += requestContents;

                    var sendTask = client.SendAsync(request);
                    sendTask.Wait();
                    var sendTaskResult = sendTask.Result;

                    var contentTask = sendTaskResult.Content.ReadAsStringAsync();
                    contentTask.Wait();
                    var contentResultString = contentTask.Result;

                    if (sendTask.Result.IsSuccessStatusCode)
                    {
                        transaction.TransactionResult += contentResultString;

                        var volanteResponse = VolanteExtension.FromXml(contentResultString);

                        if (volanteResponse != null)
                        {
                            if (volanteResponse != null && volanteResponse.error.code == "0")
                            {
                                result = true;
                                logger.Info("Volante AddItemToTrans - SUCCESS Session " + volanteSessionId + ", Customer " + volanteCustomerId + ", tableTransactionId " + volanteTableTransactionId);
                            }
                            else
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += $"{volanteResponse.error}";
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
                        transaction.TransactionResult += $"HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})";

                        logger.Error($"Volante AddItemToTrans - HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})");
                    }
                }
                else
                {
                    logger.Error("Volante CreateTableTransaction Failure");
                }

                // Saved whether the item was added or not, except when an exception was thrown.
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {
                logger.Error(CommonValues.UNHANDLED_EXCEPTION_MSG, ex);
            }
            return result;

        }

        /// <summary>
        /// Runs the chain through AddItemToTrans, then assigns the customer found by GetCustomer to
        /// the table transaction. Returns true only when the reply has error code "0".
        /// </summary>
        public bool SetCustomerId(TransactionData transaction)
        {
            bool result = false;

            try
            {

                // False here covers a failure in any earlier step: login, lookup, table creation
                // or item add.
                if (AddItemToTrans(transaction))
                {

                    logger.Info("Volante SetCustomerId: " + volanteUrl);

                    var authorization = volanteUsername + ":" + volantePassword;

                    var request = GetClientRequest(HttpMethod.Post, volanteUrl, authorization);

                    // The table transaction id is sent as both id and transId, and the customer
                    // comes from volanteCustomerId.
                    var requestContents = VolanteExtension.ToXml(new VolanteD.request
                    {
                        apiName = "POSTransaction.setCustomerId",
                        apiCategory = "pos.trans",
                        parameters = new VolanteD.requestParameters
                        {
                            session = new VolanteD.attributeId
                            {
                                id = volanteSessionId
                            },
                            tableTransaction = new VolanteD.tableTransaction
                            {
                                id = volanteTableTransactionId,
                                transId = volanteTableTransactionId,
                                customerId = volanteCustomerId
                            }
                        }
                    });

                    request.Content = new StringContent(requestContents, Encoding.UTF8, "application/json");

                    transaction.TransactionRequest += requestContents;

                    var sendTask = client.SendAsync(request);
                    sendTask.Wait();
                    var sendTaskResult = sendTask.Result;

                    var contentTask = sendTaskResult.Content.ReadAsStringAsync();
                    contentTask.Wait();
                    var contentResultString = contentTask.Result;

                    if (sendTaskResult.IsSuccessStatusCode)
                    {
                        transaction.TransactionResult += contentResultString;

                        var volanteResponse = VolanteExtension.FromXml(contentResultString);

                        if (volanteResponse != null)
                        {
                            if (volanteResponse != null && volanteResponse.error.code == "0")
                            {
                                result = true;
                                logger.Info("Volante SetCustomerId - SUCCESS Session " + volanteSessionId + ", Customer " + volanteCustomerId + ", tableTransactionId " + volanteTableTransactionId);
                            }
                            else
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += $"{volanteResponse.error}";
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
                        transaction.TransactionResult += $"HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})";

                        logger.Error($"Volante SetCustomerId - HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})");

                    }
                }
                else
                {
                    logger.Error("Volante AddItemToTrans Failure");
                }

                // Saved on every path that does not throw, matching the earlier steps.
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {

                logger.Error(CommonValues.UNHANDLED_EXCEPTION_MSG, ex);

            }
            return result;

        }

        /// <summary>
        /// Entry point for a stored value sale. When the whole chain through SetCustomerId
        /// succeeds, it pays the grand total from the customer's account and closes the table.
        /// Success stores the payment's transaction id, sets SUCCESS and saves the sale records.
        /// Every other outcome sets FAILURE. The transaction is saved at the end, or again from the
        /// catch if anything throws.
        /// </summary>
        public void StoredValueSale(TransactionData transaction)
        {
            try
            {
                // For digital receipts the sale gets the badge number and the stored value payment
                // type before any request goes out. These values are therefore on the sale even if
                // the payment later fails.
                if (transaction.TransactionMethod == TransactionMethod.DigitalReceipt)
                {
                    transaction.Sale.BadgeNum = transaction.BadgeNum;
                    transaction.Sale.PaymentTypeId = PaymentTypes.STORED_VALUE;
                }

                if (SetCustomerId(transaction))
                {
                    logger.Info("Volante ProcessAccountPayment: " + volanteUrl);

                    var authorization = volanteUsername + ":" + volantePassword;

                    var request = GetClientRequest(HttpMethod.Post, volanteUrl, authorization);

                    // Reuses the session, customer and table transaction ids stored by the earlier
                    // steps, and sends the table transaction id as both tableTransId and transId.
                    // The amount is GetGrandTotal() with two decimals, while the item was priced
                    // with GetSaleTotal().Total. allowOverdraft is an empty string when overdraft
                    // is enabled and null otherwise. closeTable is always an empty string.
                    var requestContents = VolanteExtension.ToXml(new VolanteD.request
                    {
                        apiName = "CRM.processAccountPayment",
                        apiCategory = "crm",
                        parameters = new VolanteD.requestParameters
                        {
                            session = new VolanteD.attributeId
                            {
                                id = volanteSessionId
                            },
                            customerId = new VolanteD.attributeValue
                            {
                                value = volanteCustomerId
                            },
                            tableTransId = new VolanteD.attributeValue
                            {
                                value = volanteTableTransactionId
                            },
                            transId = new VolanteD.attributeValue
                            {
                                value = volanteTableTransactionId
                            },
                            amount = new VolanteD.attributeValue
                            {
                                value = transaction.GetGrandTotal().ToString("0.00")
                            },
                            allowOverdraft = volanteAllowOverdraft ? string.Empty : null,
                            closeTable = string.Empty

                        }
                    });

                    request.Content = new StringContent(requestContents, Encoding.UTF8, "application/json");

                    transaction.TransactionRequest += requestContents;

                    // Blocking send. If it throws, the catch below marks the transaction FAILURE
                    // and saves it.
                    var sendTask = client.SendAsync(request);
                    sendTask.Wait();
                    var sendTaskResult = sendTask.Result;

                    var contentTask = sendTaskResult.Content.ReadAsStringAsync();
                    contentTask.Wait();
                    var contentResultString = contentTask.Result;

                    if (sendTaskResult.IsSuccessStatusCode)
                    {
                        transaction.TransactionResult += contentResultString;

                        var volanteResponse = VolanteExtension.FromXml(contentResultString);

                        if (volanteResponse != null)
                        {
                            if (volanteResponse != null && volanteResponse.error.code == "0")
                            {
                                // The transId returned by the payment becomes the transaction id.
                                // SaveSalesToDB runs only on this path, before the final SaveToDB.
                                transaction.TransactionId = volanteResponse.data.accountPayment.transId.value;
                                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                creditHandlerService.SaveSalesToDB(transaction);
                                logger.Info("Volante ProcessAccountPayment - SUCCESS Session " + volanteSessionId + ", Customer " + volanteCustomerId + ", tableTransactionId " + volanteTableTransactionId);
                            }
                            else
                            {
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                transaction.TransactionResult += $"{volanteResponse.error}";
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
                        transaction.TransactionResult += $"HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})";

                        logger.Error($"Volante ProcessAccountPayment - HttpResponse Error ({sendTaskResult} {(int)sendTaskResult.StatusCode})");
                    }


                }
                else
                {
                    // Reached when any earlier step failed. Each step has already logged its own
                    // cause.
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    logger.Error("Volante SetCustomerId Failure");
                }

                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {
                logger.Error(CommonValues.UNHANDLED_EXCEPTION_MSG, ex);
                // If the exception came after success, for example while saving, SUCCESS is kept.
                // Any other status becomes FAILURE before the transaction is saved again.
                if (transaction.Status != CreditHandlerTransactionStatus.SUCCESS)
                {
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                }
                creditHandlerService.SaveToDB(transaction);
            }

        }

        /// <summary>
        /// Fixed answers: this client has no checkout login, no card linking, no promotion codes,
        /// no fingerprint and no account management, so each of these methods returns false.
        /// </summary>
        public bool LoginCheckout()
        {
            return false;
        }

        public bool ISNewCardAddedToAccount()
        {
            return false;
        }

        /// <summary>
        /// Reads always return false, and assignments are discarded. isBAC and isConvertingBarcode
        /// behave the same way.
        /// </summary>
        public bool is400Error
        {
            get { return false; }
            set { }
        }

        public bool isBAC
        {
            get { return false; }
            set { }
        }

        public bool HasPromotionCodes()
        {
            return false;

        }

        public bool HasFingerprint()
        {
            return false;
        }

        public bool HasAccountManagement()
        {
            return false;
        }

        /// <summary>
        /// IsBarcodePayment
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            // Returns true when the barcode starts with any configured prefix. With prefixes "100"
            // and "200", "2001234" matches and "3001234" does not. A null or empty barcode returns
            // false. StartsWith here uses current-culture comparison.
            var result = false;

            if (!string.IsNullOrEmpty(barcode) && volantePrefix != null)
            {

                if (volantePrefix.Any(barcode.StartsWith))
                {
                    logger.Info("IsBarcodePayment = True " + barcode + " for Volante");
                    result = true;
                }
            }

            return result;

        }

        /// <summary>
        /// Declares barcode payment support; IsBarcodePayment decides for each individual barcode.
        /// </summary>
        public bool HasBarcodePayment()
        {
            return true;
        }
        public void StoredAuth(TransactionData transaction)
        {
            //No AUTH is supported
        }

        /// <summary>
        /// This client keeps no error text, so the message is always empty.
        /// </summary>
        public string TransationErrorMessage()
        {
            return string.Empty;
        }

        public bool isConvertingBarcode
        {
            get { return false; }
            set { }
        }

        /// <summary>
        /// This method and the following ones through ClaimPoints have empty bodies and leave the
        /// transaction untouched.
        /// </summary>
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

        public void MoreCardRegistation(TransactionData transaction)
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

        public void StoredValueAddNewCardToAccount(TransactionData transcation)
        {

        }

        public void GetAccountInfo(TransactionData transaction)
        {
            
        }


        public void RegisterToken(TransactionData transaction)
        {
            
        }
        public void UnregisterToken(TransactionData transaction)
        {
            
        }

        /// <summary>
        /// Neither the transaction nor the reload data is read.
        /// </summary>
        public void SendReload(TransactionData transaction, ReloadTwoModelDto reload)
        {

        }

        public void ClaimPoints(TransactionData transaction)
        {

        }


        public void StoredReversal(TransactionData transaction)
        {
            // not supported
        }
        public void StoredCapture(TransactionData transaction)
        {
            // not supported
        }

        public void StoredValueRedeemPromoCode(TransactionData transaction)
        {
            // not supported
        }

        #endregion
    }
}
