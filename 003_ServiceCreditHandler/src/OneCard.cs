/*
 * Handles card payments for a point-of-sale service by sending stored-value purchases and balance
 * inquiries to a remote JSON HTTP API, and passing credit sales, authorizations, non-stored-value
 * refunds, batching and card classification to a Heartland instance. ProcessTransaction is the
 * entry point: it records an attempt and then picks a path by transaction type and total. Each
 * remote operation first gets a session id from GetSessionId, which logs in and caches the id for
 * 60 minutes. It then posts a preinit request to obtain a OneCardTransID and posts the process
 * request that carries it. All requests are built by GetClientRequest on one lazily created
 * HttpClient, and results are written back onto the TransactionData and saved through
 * ICreditHandlerService.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;
using DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler.OneCardDto;
using Service.Device;
using Service.Session;
using TenderType = Service.Configuration.Enums.TenderType;
using TransactionType = DataModel.TransactionType;

namespace Service.CreditHandler
{
    /// <summary>
    /// Stored-value credit handler that serves stored-value purchases and inquiries itself and
    /// forwards card-network work to the injected heartland handler. Instances hold a cached
    /// session id and a shared HttpClient, so calls on one instance share login state.
    /// </summary>
    public class OneCard : ICreditHandlerClient
    {
        /// <summary>
        /// Records attempts and persists transactions, via NewAttempt, SaveToDB and SaveSalesToDB.
        /// </summary>
        private ICreditHandlerService creditHandlerService;
        /// <summary>
        /// Supplies the base URL, DevKey header and login credentials; these are read again on
        /// every request, so configuration changes take effect on the next call.
        /// </summary>
        private IConfigurationService configurationService;
        private readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Receives every non-stored-value operation, plus batching and card type detection.
        /// </summary>
        private Heartland heartland;
        /// <summary>
        /// Set to "OneCard" in the constructor and never changed afterwards.
        /// </summary>
        public string StoredValueName { get; private set; }

        /// <summary>
        /// Created once by the first GetClientRequest call and reused for every request after that;
        /// stays null until then.
        /// </summary>
        private HttpClient client;
        /// <summary>
        /// Used both as the lifetime requested from the login endpoint and as the local cache
        /// lifetime, so the two stay in step.
        /// </summary>
        private const int sessionIdTimeoutMinutes = 60;
        /// <summary>
        /// Holds the last session id returned by a successful login; null or empty forces a new
        /// login.
        /// </summary>
        private string cachedSessionId = null;
        /// <summary>
        /// Starts at construction time, but the empty cached id already forces the first login, so
        /// this initial value is never relied on.
        /// </summary>
        private DateTime sessionIdExpiration = DateTime.Now;

        public OneCard(ICreditHandlerService creditHandlerService, Heartland heartland, IConfigurationService configurationService)
        {
            this.heartland = heartland;
            this.configurationService = configurationService;
            StoredValueName = "OneCard";
            this.creditHandlerService = creditHandlerService;
        }

        /// <summary>
        /// Batching is done entirely by the heartland handler; no stored-value transactions are
        /// sent to the remote API here.
        /// </summary>
        public void BatchTransactions(List<TransactionData> transactions)
        {
            heartland.BatchTransactions(transactions);
        }

        /// <summary>
        /// Barcode payments are not supported, so this returns false for any input.
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            return false;
        }

        public bool HasBarcodePayment()
        {
            return false;
        }

        /// <summary>
        /// Delegates card classification; the CardType set on each swipe is what the stored-value
        /// filters in StoredValuePurchase and Inquiry test for.
        /// </summary>
        public void GetCardDataType(CardData cardData)
        {
            heartland.GetCardDataType(cardData);
        }

        /// <summary>
        /// Dispatches a transaction by type after recording a new attempt. Each branch sets the
        /// transaction's Status and saves it, except where a called method handles that itself.
        /// </summary>
        public void ProcessTransaction(TransactionData transaction)
        {
            // The attempt is recorded before any branch, so even unknown types and failed calls
            // count as an attempt.
            creditHandlerService.NewAttempt(transaction);
            switch (transaction.TransactionType)
            {
                case TransactionType.Normal:
                    // Swipes are classified before the stored-value check so that the CardType
                    // values it and StoredValuePurchase depend on are set.
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                    if (transaction.IsStoredValue())
                    {
                        StoredValuePurchase(transaction);
                    }
                    else if (transaction.GetGrandTotal() > 0)
                    {
                        CreditSale(transaction);
                    }
                    else
                    {
                        // No remote call is made here, so a local id is made from the current Unix
                        // time in seconds. Two zero-amount transactions within the same second
                        // therefore get the same id.
                        transaction.TransactionId =
                            new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        // Sales rows are written only when nothing is being reloaded; the
                        // transaction record itself is saved in both cases.
                        if (transaction.ReloadAmount == 0)
                        {
                            creditHandlerService.SaveSalesToDB(transaction);
                        }

                        creditHandlerService.SaveToDB(transaction);
                    }
                    break;
                // Inquiry reads the CardType values already on the swipes; unlike the Normal
                // branch, this branch does not classify them first.
                case TransactionType.Inquiry:
                    Inquiry(transaction);
                    break;
                case TransactionType.Refund:
                    CreditReversal(transaction);
                    break;
                // Same amount rule as the Normal branch: a total above zero is authorized by the
                // heartland handler, anything else succeeds locally with a time-based id.
                case TransactionType.Auth:
                    if (transaction.GetGrandTotal() > 0)
                    {
                        CreditAuth(transaction);
                    }
                    else
                    {
                        transaction.TransactionId =
                            new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        if (transaction.ReloadAmount == 0)
                        {
                            creditHandlerService.SaveSalesToDB(transaction);
                        }

                        creditHandlerService.SaveToDB(transaction);
                    }
                    break;
                // Any other transaction type is marked FAILURE and saved without contacting any
                // processor.
                default:
                    logger.Error("OneCard - Transaction Type: " + transaction.TransactionType.ToString() +
                                 " - is unknown");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                    break;
            }
        }

        /// <summary>
        /// Build the client object with the OneCard base address
        /// </summary>
        /// <param name="action">the action to build the client for</param>
        /// <returns>the HttpRequestMessage object</returns>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string action)
        {
            HttpRequestMessage request = null;
            string tempBaseUrl = configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_URL);
            try
            {
                // The first call sets process-wide ServicePointManager settings (TLS 1.2 and a
                // one-minute DNS refresh) and creates the shared client with gzip and deflate
                // decompression; later calls reuse it.
                if (client == null)
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
                    client = new HttpClient(new HttpClientHandler()
                    {
                        AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
                    });
                }

                // Makes sure the action is appended as a path segment: a base of "x/api" becomes
                // "x/api/", and with "operator/login" the URI becomes "x/api/operator/login".
                if (!tempBaseUrl.EndsWith("/"))
                    tempBaseUrl += "/";
                Uri serviceUri = new Uri(tempBaseUrl + action);

                request = new HttpRequestMessage(method, serviceUri);
                request.Headers.Add("DevKey", configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_DEVKEY));
                request.Headers.Add("Accept", "application/json");
                // Limits how long pooled connections to this endpoint are reused to one minute, so
                // that together with the DNS refresh timeout connections are reopened and
                // re-resolved regularly.
                ServicePoint servicePoint = ServicePointManager.FindServicePoint(serviceUri);
                servicePoint.ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
            }
            catch (Exception ex)
            {
                this.logger.Error(ex, "An unhandled exception occurred while creating a TalveNo request for " +
                                      tempBaseUrl + " on action:" + action);
            }

            return request;
        }

        /// <summary>
        /// Get OneCard session id
        /// </summary>
        /// <returns>the string session id</returns>
        public string GetSessionId()
        {
            string sessionId = null;
            try
            {
                // Login is repeated when there is no cached id or its expiry has passed. For
                // example, after a login at time t the cached id is returned until t+60 minutes,
                // and the next call after that logs in again.
                if (string.IsNullOrEmpty(cachedSessionId) || sessionIdExpiration < DateTime.Now)
                {
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "operator/login");
                    
                    // Credentials come from configuration on each login; OriginID defaults to 0
                    // when that setting is absent.
                    LoginDTO loginDTO = new LoginDTO()
                    {
                        OperatorID = configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_OPERATORID),
                        OriginID = configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_ORIGINID, 0),
                        PIN = configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_PIN),
                        TerminalID = configurationService.GetValue(SettingNames.CREDITHANDLER_ONECARD_TERMINALID),
                        TerminalType = 51,
                        ExpiredInMinutes = sessionIdTimeoutMinutes
                    };
                    
                    string payload = JsonConvert.SerializeObject(loginDTO);
                    request.Content = new StringContent(payload, System.Text.Encoding.UTF8, "application/json");
                    
                    // Send
                    Task<HttpResponseMessage> task = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                    // Blocks until the response arrives; a transport failure comes out as an
                    // exception that is logged by the catch below.
                    task.Wait();
                    HttpResponseMessage response = (HttpResponseMessage)task.Result;
                    
                    // On a non-success status the cache is left as it was and null is returned, so
                    // the next call tries to log in again.
                    if (response.IsSuccessStatusCode)
                    {
                        Task<string> readResponse = response.Content.ReadAsStringAsync();
                        readResponse.Wait();
                        var jsonObject = JObject.Parse(readResponse.Result);
                        // Updates the local result and the cache together; a missing "Result"
                        // property caches null, which the next call treats as no session.
                        cachedSessionId = sessionId = (string) jsonObject["Result"];
                        sessionIdExpiration = DateTime.Now.AddMinutes(sessionIdTimeoutMinutes);
                    }
                }
                else
                {
                    sessionId = cachedSessionId;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex,
                    "An unhandled exception occurred while attempting to login to OneCard");
            }

            return sessionId;
        }

        /// <summary>
        /// Performs a stored-value purchase in three remote steps: get a session, preinit to obtain
        /// a OneCardTransID, then post a vend-money request for the sale's grand total. Each
        /// validation or HTTP failure marks the transaction FAILURE and saves it, and only a
        /// passing response also writes a sales row.
        /// </summary>
        public void StoredValuePurchase(TransactionData transaction)
        {
            try
            {
                // Start time for the Duration measurement below.
                DateTime totalTimeTime = DateTime.Now;
                
                string tempSessionId = GetSessionId();
                if (!string.IsNullOrEmpty(tempSessionId))
                {
                    // Needs at least one swipe classified as stored value; its masked track 2 data
                    // is sent as the account id.
                    if (transaction.CardSwipes != null && transaction.CardSwipes.Where(x => x.CardType == CardType.StoredValue).Any())
                    {
                        // Only the first stored-value swipe is used when several are present.
                        string tempAccountId = transaction.CardSwipes.Where(x => x.CardType == CardType.StoredValue).FirstOrDefault().Track2Masked;
                        if (!string.IsNullOrEmpty(tempAccountId))
                        {
                            
                            HttpRequestMessage request1 = GetClientRequest(HttpMethod.Post, "transactions/preinit");
                            PreInitDTO preInit = new PreInitDTO();
                            preInit.SessionID = tempSessionId;
                            preInit.TranDateTime = DateTime.Now;
                            // Shared by the preinit and vend-money payloads so their dates
                            // serialize as local time without a zone, such as "2000-01-31
                            // 14:05:09".
                            JsonSerializerSettings jsonSerializationSettings = new JsonSerializerSettings()
                            {
                                DateFormatString = "yyyy-MM-dd HH:mm:ss"
                            };
                            string preInitPayload = JsonConvert.SerializeObject(preInit, jsonSerializationSettings);
                            request1.Content = new StringContent(preInitPayload, System.Text.Encoding.UTF8, "application/json");
                            // Send
                            Task<HttpResponseMessage> task1 = client.SendAsync(request1, HttpCompletionOption.ResponseContentRead);
                            task1.Wait();
                            HttpResponseMessage response1 = (HttpResponseMessage)task1.Result;
                            DateTime response1Time = DateTime.Now;
                            // Duration covers only the session lookup and the preinit round trip,
                            // not the vend-money call. For example, a preinit response 350 ms
                            // after the start gives 350.
                            transaction.Duration = Convert.ToInt32((response1Time - totalTimeTime).TotalMilliseconds);
                            
                            string oneCardTransID = null;
                            if (response1.IsSuccessStatusCode)
                            {
                                Task<string> readResponse1 = response1.Content.ReadAsStringAsync();
                                readResponse1.Wait();
                                var jsonObject1 = JObject.Parse(readResponse1.Result);
                                oneCardTransID = (string) jsonObject1["OneCardTransID"];

                                // The vend-money call must carry the id returned by preinit; if
                                // preinit gives none, the purchase stops here as a failure.
                                if (!string.IsNullOrEmpty(oneCardTransID))
                                {
                                    HttpRequestMessage request2 = GetClientRequest(HttpMethod.Post, "transactions/onecard/vendmoney/process");
                                    VendMoneyDTO vendMoney = new VendMoneyDTO()
                                    {
                                        SessionID = tempSessionId,
                                        CustomerNumber = 0,
                                        AccountID = tempAccountId,
                                        AccountType = 10,
                                        TranType = ((int) OneCardTransactionTypes.VendMoney).ToString(),
                                        ProcessingType = "OneCardOnly",
                                        OneCardTransID = oneCardTransID,
                                        BillType = 0,
                                        Amount = transaction.Sale.GrandTotal,
                                        Units = 0,
                                        UnitMode = false,
                                        TranDateTime = DateTime.Now,
                                        IsAsync = false,
                                        CardEntry = 2
                                    };

                                    string tranPayload = JsonConvert.SerializeObject(vendMoney, jsonSerializationSettings);
                                    // The exact request body is stored on the transaction before
                                    // sending, so it is kept even if the send fails.
                                    transaction.TransactionRequest = tranPayload;
                                    
                                    request2.Content = new StringContent(tranPayload, System.Text.Encoding.UTF8, "application/json");
                                    // Send
                                    Task<HttpResponseMessage> task2 = client.SendAsync(request2, HttpCompletionOption.ResponseContentRead);
                                    task2.Wait();
                                    HttpResponseMessage response2 = (HttpResponseMessage) task2.Result;
                                    // Appends the status code, the reason phrase and the
                                    // response's string form; the response body is appended later
                                    // only when it parses into a ResponseDTO with a Result.
                                    transaction.TransactionResult += string.Format("({0} {1})  {2} ", task2.Result.StatusCode, task2.Result.ReasonPhrase, task2.Result);
                                    
                                    if (response2.IsSuccessStatusCode)
                                    {
                                        Task<string> readResponse2 = response2.Content.ReadAsStringAsync();
                                        readResponse2.Wait();
                                        
                                        ResponseDTO responseDTO = JsonConvert.DeserializeObject<ResponseDTO>(readResponse2.Result);
                                        // A body that deserializes to null, or that has no Result,
                                        // is treated as a failure and its text is not appended to
                                        // TransactionResult.
                                        if (responseDTO?.Result != null)
                                        {
                                            transaction.TransactionResult += readResponse2.Result;
                                            if (responseDTO.Result.TransactionPass)
                                            {
                                                // On success the remote transaction id replaces the
                                                // local one, and the balance including credit
                                                // becomes the stored account balance.
                                                transaction.TransactionId = responseDTO.OneCardTransID;
                                                transaction.StoredValueInfo = new AccountInfo()
                                                {
                                                    AccountId = responseDTO.StandardAccountID, // encrypted or provider cardNumber
                                                    Balance = responseDTO.Result.BalancePlusCredit,
                                                    Attributes = new Dictionary<string, string>()
                                                };
                                                logger.Info("StoredValuePurchase Success: AccountId: " +  responseDTO.StandardAccountID + 
                                                            " New Available Balance: " + responseDTO.Result.BalancePlusCredit.ToString("c") +
                                                            "  New Balance: " +  responseDTO.Result.BalanceNoCredit.ToString("c"));
                                                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                                // Sales rows are written only for a passing
                                                // purchase; SaveToDB below runs for both pass and
                                                // fail.
                                                creditHandlerService.SaveSalesToDB(transaction);
                                            }
                                            else
                                            {
                                                // A response that does not pass is saved as FAILURE
                                                // without writing sales rows.
                                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                            }
                                        }
                                        else
                                        {
                                            logger.Error("OneCard - VendMoney VendMoney TransactionPass = false");
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        }
                                        
                                        // Runs for every parsed response, whether it passed or
                                        // failed.
                                        creditHandlerService.SaveToDB(transaction);
                                    }
                                    else
                                    {
                                        logger.Error("OneCard - VendMoney PreInit Failure: OneCardTransId is empty");
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        creditHandlerService.SaveToDB(transaction);
                                    }
                                }
                                else
                                {
                                    logger.Error("OneCard - VendMoney PreInit Failure: OneCardTransId is empty");
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    creditHandlerService.SaveToDB(transaction);
                                }
                            }
                            else
                            {
                                logger.Error("OneCard - VendMoney PreInit Failure: Unable to get OneCardTransId");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                creditHandlerService.SaveToDB(transaction);
                            }
                        }
                        else
                        {
                            logger.Error("OneCard - VendMoney Failure: Missing or invalid StoredValue Track2");
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            creditHandlerService.SaveToDB(transaction);
                        }
                    }
                    else
                    {
                        logger.Error("OneCard - VendMoney Failure: Missing or invalid StoredValue CardSwipe");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);
                    }
                }
                else
                {
                    logger.Error("OneCard - VendMoney Failure: Missing or invalid SessionId");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }
        }

        /// <summary>
        /// Balance inquiry using the same session, preinit and process sequence as
        /// StoredValuePurchase, but it posts an inquiry for an amount of zero. It never writes
        /// sales rows.
        /// </summary>
        public void Inquiry(TransactionData transaction)
        {
            try
            {
                string tempSessionId = GetSessionId();
                if (!string.IsNullOrEmpty(tempSessionId))
                {
                    // As in the purchase path, only swipes already marked as stored value qualify,
                    // and the first one supplies the account id.
                    if (transaction.CardSwipes != null && transaction.CardSwipes.Where(x => x.CardType == CardType.StoredValue).Any())
                    {
                        string tempAccountId = transaction.CardSwipes.Where(x => x.CardType == CardType.StoredValue).FirstOrDefault().Track2Masked;
                        if (!string.IsNullOrEmpty(tempAccountId))
                        {
                            HttpRequestMessage request1 = GetClientRequest(HttpMethod.Post, "transactions/preinit");
                            PreInitDTO preInit = new PreInitDTO();
                            preInit.SessionID = tempSessionId;
                            preInit.TranDateTime = DateTime.Now;
                            JsonSerializerSettings jsonSerializationSettings = new JsonSerializerSettings()
                            {
                                DateFormatString = "yyyy-MM-dd HH:mm:ss"
                            };
                            string preInitPayload = JsonConvert.SerializeObject(preInit, jsonSerializationSettings);
                            request1.Content = new StringContent(preInitPayload, System.Text.Encoding.UTF8, "application/json");
                            // Send
                            Task<HttpResponseMessage> task1 = client.SendAsync(request1, HttpCompletionOption.ResponseContentRead);
                            task1.Wait();
                            HttpResponseMessage response1 = (HttpResponseMessage)task1.Result;
                            
                            string oneCardTransID = null;
                            if (response1.IsSuccessStatusCode)
                            {
                                Task<string> readResponse1 = response1.Content.ReadAsStringAsync();
                                readResponse1.Wait();
                                var jsonObject1 = JObject.Parse(readResponse1.Result);
                                oneCardTransID = (string) jsonObject1["OneCardTransID"];

                                if (!string.IsNullOrEmpty(oneCardTransID))
                                {
                                    HttpRequestMessage request2 = GetClientRequest(HttpMethod.Post, "transactions/onecard/inquiry/process");
                                    InquiryDTO inquiry = new InquiryDTO()
                                    {
                                        SessionID = tempSessionId,
                                        CustomerNumber = 0,
                                        AccountID = tempAccountId,
                                        AccountType = 10,
                                        TranType = ((int)OneCardTransactionTypes.Inquiry).ToString(),
                                        BillType = 0,
                                        Amount = 0.0M,
                                        TranDateTime = DateTime.Now,
                                        SpField = 11,
                                        IsAsync = false,
                                        OneCardTransID = oneCardTransID,
                                        ReturnPicture = false,  
                                        CardEntry = 2
                                    };

                                    var tranPayload = JsonConvert.SerializeObject(inquiry, jsonSerializationSettings);
                                    transaction.TransactionRequest = tranPayload;
                                    
                                    request2.Content = new StringContent(tranPayload,
                                        System.Text.Encoding.UTF8, "application/json");
                                    // Send
                                    Task<HttpResponseMessage> task2 = client.SendAsync(request2, HttpCompletionOption.ResponseContentRead);
                                    task2.Wait();
                                    HttpResponseMessage response2 = (HttpResponseMessage) task2.Result;
                                    // Appends the status code, the reason phrase and the
                                    // response's string form, in the same format as the purchase
                                    // path apart from spacing.
                                    transaction.TransactionResult += string.Format("({0} {1}) {2} ", task2.Result.StatusCode,
                                        task2.Result.ReasonPhrase, task2.Result);
                                    if (response2.IsSuccessStatusCode)
                                    {
                                        Task<string> readResponse2 = response2.Content.ReadAsStringAsync();
                                        readResponse2.Wait();

                                        ResponseDTO responseDTO = JsonConvert.DeserializeObject<ResponseDTO>(readResponse2.Result);
                                        if (responseDTO?.Result != null)
                                        {
                                            transaction.TransactionResult += readResponse2.Result;
                                            if (responseDTO.Result.TransactionPass)
                                            {
                                                // The stored balance is the one including credit;
                                                // the no-credit balance is only logged.
                                                transaction.TransactionId = responseDTO.OneCardTransID;
                                                transaction.StoredValueInfo = new AccountInfo()
                                                {
                                                    AccountId = responseDTO.StandardAccountID, // encrypted or provider cardNumber
                                                    Balance = responseDTO.Result.BalancePlusCredit,
                                                    Attributes = new Dictionary<string, string>()
                                                };
                                                logger.Info("StoredValueInquiry Success: AccountId: " +  responseDTO.StandardAccountID + 
                                                            " New Available Balance: " + responseDTO.Result.BalancePlusCredit.ToString("c") +
                                                            "  New Balance: " +  responseDTO.Result.BalanceNoCredit.ToString("c"));
                                                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                                            }
                                            else
                                            {
                                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                            }
                                            
                                            // Both a passing and a failing parsed response are
                                            // saved, but never as sales.
                                            creditHandlerService.SaveToDB(transaction);
                                        }
                                        else
                                        {
                                            logger.Error("OneCard - Inquiry Failure");
                                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                            creditHandlerService.SaveToDB(transaction);
                                        }
                                    }
                                    else
                                    {
                                        logger.Error("OneCard - Inquiry PreInit Failure: OneCardTransId is empty");
                                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                        creditHandlerService.SaveToDB(transaction);
                                    }
                                }
                                else
                                {
                                    logger.Error(
                                        "OneCard - Inquiry PreInit Failure: OneCardTransId is empty");
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    creditHandlerService.SaveToDB(transaction);
                                }
                            }
                            else
                            {
                                logger.Error(
                                    "OneCard - Inquiry PreInit Failure: Unable to get OneCardTransId");
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                creditHandlerService.SaveToDB(transaction);
                            }
                        }
                        else
                        {
                            logger.Error("OneCard - Inquiry Failure: Missing or invalid StoredValue Track2");
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            creditHandlerService.SaveToDB(transaction);
                        }
                    }
                    else
                    {
                        logger.Error("OneCard - Inquiry Failure: Missing or invalid StoredValue CardSwipe");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);
                    }
                }
                else
                {
                    logger.Error("OneCard - Inquiry Failure: Missing or invalid SessionId");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }
        }

        /// <summary>
        /// Refunds are supported only for non-stored-value cards: swipes are classified first, then
        /// stored-value refunds are saved as FAILURE and the rest go to the heartland handler.
        /// </summary>
        public void CreditReversal(TransactionData transaction)
        {
            transaction.CardSwipes.ForEach(x => GetCardDataType(x));
            if (transaction.IsStoredValue())
            {
                logger.Error("OneCard - Transaction Type: " + transaction.TransactionType.ToString() +
                             " - is not supported for OneCard");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }
            else
            {
                heartland.CreditReversal(transaction);
            }
        }

        /// <summary>
        /// Capability flags: only NFC and authorization are reported as supported; promotion codes,
        /// fingerprint, offline credit, device-driven flow and account management are not.
        /// </summary>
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
            return false;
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

        /// <summary>
        /// Authorizations go entirely to the heartland handler; stored-value cards are not checked
        /// here.
        /// </summary>
        public void CreditAuth(TransactionData transaction)
        {
            heartland.CreditAuth(transaction);
        }

        /// <summary>
        /// Stored-value reversal is not supported: this only logs and leaves the transaction's
        /// status and storage untouched.
        /// </summary>
        public void StoredAuth(TransactionData transaction, decimal AmountRefund)
        {
            logger.Error("ONECARD-Reverse StoredValue- TransactionId: " + transaction.TransactionId +
                         " is unsupported");
        }

        /// <summary>
        /// Handles a sale transaction
        /// </summary>
        /// <param name="transaction"></param>
        public void CreditSale(TransactionData transaction)
        {
            heartland.CreditSale(transaction);
        }
        
    }
}
