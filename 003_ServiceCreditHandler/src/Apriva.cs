/*
 * Sends card payments to the Apriva payment API and records the outcome on each queued
 * transaction. ProcessTransaction routes a transaction to a charge that captures at once
 * (CreditSale), a charge held open for later capture (CreditAuth), or a reversal (CreditReversal).
 * BatchTransactions later captures the held ones. Every call first gets an OAuth2 bearer token
 * from GetToken, which caches the token until it expires. GetClientRequest then builds the request
 * on one lazily created HttpClient. Settings are read into private fields at construction and read
 * again whenever the configuration service raises SettingsUpdated. Results go back through
 * ICreditHandlerService, mainly SaveToDB and SaveSalesToDB.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using DataModel;
using Newtonsoft.Json;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler.AprivaDto;
using Service.Device;

namespace Service.CreditHandler
{
    /// <summary>
    /// Implements ICreditHandlerClient for Apriva. It blocks on each HTTP task with Wait, so every
    /// public call is synchronous and runs its calls in order.
    /// </summary>
    public class Apriva : ICreditHandlerClient
    {
        readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Receives attempt, sales, reversal and transaction records; every payment method reports
        /// its result through it.
        /// </summary>
        private ICreditHandlerService creditHandlerService;
        private IConfigurationService configurationService;
        /// <summary>
        /// Created once by GetClient and reused by every request in this class; it is not rebuilt
        /// when settings change.
        /// </summary>
        private HttpClient client;

        /// <summary>
        /// The client secret. It is paired with aprivaUsername in the Basic header of the token
        /// request.
        /// </summary>
        private string aprivaPassword;
        private string aprivaPlatformKey;
        private string aprivaProductId;
        /// <summary>
        /// Base URL of the token endpoint. GetToken may append a trailing "/" to it, and the change
        /// stays until InitSettings reloads the value.
        /// </summary>
        private string aprivaTokenUrl;
        private string aprivaAccessUri;
        private string aprivaScope;
        private string aprivaUrl;

        private string aprivaUsername;
        /// <summary>
        /// Bearer token from the last successful GetToken; it is sent as "Bearer " plus this value
        /// on every payment call.
        /// </summary>
        private string aprivaToken;

        /// <summary>
        /// Starts as DateTime.MinValue, so the first GetToken always fetches. While it is later
        /// than now, GetToken reuses aprivaToken without calling the server.
        /// </summary>
        private DateTime tokenExpiration;
        /// <summary>
        /// Set by GetToken on a failed or throwing token request, and read by CheckCredentials to
        /// build its failure text.
        /// </summary>
        private string TokenError;

        /// <summary>
        /// Apriva takes cards only; it has no stored value.
        /// </summary>
        public string StoredValueName { get; private set; } = string.Empty;

        public Apriva(
            IConfigurationService configurationService,
            ICreditHandlerService creditHandlerService
        )
        {
            this.creditHandlerService = creditHandlerService;
            this.configurationService = configurationService;
            // The handler is subscribed before InitSettings runs, so no settings change can be
            // missed between the two steps.
            this.configurationService.SettingsUpdated += ConfigurationService_SettingsUpdated;
            this.InitSettings();
        }

        public void GetClient()
        {
            if (this.client == null)
            {
                // Changes process-wide ServicePointManager settings: it forces TLS 1.2 and
                // refreshes cached DNS entries every minute. Other HTTP users in the same process
                // see these changes too.
                System.Net.ServicePointManager.SecurityProtocol = System.Net.SecurityProtocolType.Tls12;
                System.Net.ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

                // Responses are decompressed from GZip or Deflate before ReadAsStringAsync sees
                // them.
                this.client = new HttpClient(new HttpClientHandler
                {
                    AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
                });
            }
        }

        /// <summary>
        /// Tests the configured credentials by forcing a fresh token request, and returns a text
        /// starting with "Success:", "Failure:" or "Error:".
        /// </summary>
        public string CheckCredentials()
        {
            string retVal = "Waiting....";
            try
            {
                //Determine if we have a valid token     
                this.tokenExpiration = DateTime.Now;
                // The expiration was set to now just before this call, so the cache check in
                // GetToken fails and a real token request is made. Afterwards the new token is
                // cached for later payment calls.
                if (this.GetToken())
                {
                    retVal = $"Success: Token obtained - expires @ {this.tokenExpiration}";
                }
                else
                {
                    retVal = "Failure: " + this.TokenError;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "Apriva CheckCredentials - An unhandled exception occurred while attempting to check credentials");
                retVal = "Error: " + ex.Message;
            }

            return retVal;
        }

        /// <summary>
        /// Returns true when a usable token is in aprivaToken. This is either the cached one or one
        /// just fetched with an OAuth2 client_credentials request. On any failure it returns false,
        /// and TokenError holds the reason unless the expiry could not be parsed.
        /// </summary>
        public bool GetToken()
        {
            this.TokenError = string.Empty;
            bool retVal = false;
            // For example, product id "P1" gives the action path "o/P1/oauth2/token".
            string actionPath = "o/" + this.aprivaProductId + "/oauth2/token";

            try
            {
                if (this.tokenExpiration > DateTime.Now)
                {
                    retVal = true;
                    logger.Info($"Apriva GetToken - Using Cached token expiring @ {this.tokenExpiration}");
                }
                else
                {
                    //Ensure last entry is a "/"
                    if (!aprivaTokenUrl.EndsWith("/")) aprivaTokenUrl += "/";
                    logger.Info("Apriva GetToken: " + this.aprivaTokenUrl + actionPath);

                    var uri = new Uri(aprivaTokenUrl + actionPath);
                    var tokenRequest = new HttpRequestMessage(HttpMethod.Post, uri);

                    // Limits each pooled connection to this host to one minute of use. Together
                    // with the one-minute DNS refresh set in GetClient, new connections pick up
                    // address changes.
                    System.Net.ServicePointManager.FindServicePoint(uri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

                    // Seconds since the Unix epoch in UTC, sent with the form fields.
                    string timestamp = DateTimeOffset.UtcNow.ToUnixTimeSeconds().ToString();

                    var tokenPost = new Dictionary<string, string>
                    {
                        { "grant_type", "client_credentials" },
                        { "scope" , aprivaScope },
                        { "timestamp" , timestamp },
                        { "access_uri", aprivaAccessUri },
                    };

                    string authPayload = aprivaUsername + ":" + aprivaPassword;
                    // Standard Basic authentication: "id:secret" is encoded as ASCII bytes and
                    // then as Base64.
                    string authorization = Convert.ToBase64String(Encoding.ASCII.GetBytes(authPayload));
                    tokenRequest.Headers.Authorization = new AuthenticationHeaderValue("Basic", authorization);
                    tokenRequest.Headers.Add("Accept", "application/json");
                    tokenRequest.Content = new FormUrlEncodedContent(tokenPost);

                    // The client must exist before SendAsync; the token call can be the first
                    // request this class makes.
                    this.GetClient();
                    var response = this.client.SendAsync(tokenRequest);
                    response.Wait();

                    var output = response.Result.Content.ReadAsStringAsync();
                    output.Wait();

                    if (response.Result.IsSuccessStatusCode)
                    {
                        //Get the access token 
                        var tokenResponse = JsonConvert.DeserializeObject<TokenResponseDto>(output.Result);
                        int expireTime;
                        // AccessExpiresIn is a string in the response. For example, "3600" gives
                        // an expiration one hour from now. When it does not parse, the token is
                        // not stored and the method returns false with TokenError left empty.
                        if (int.TryParse(tokenResponse.AccessExpiresIn, out expireTime))
                        {
                            this.aprivaToken = tokenResponse.AccesToken;
                            this.tokenExpiration = DateTime.Now.AddSeconds(expireTime);
                            this.logger.Info($"Apriva GetToken - New Token expires in {expireTime} seconds @ {this.tokenExpiration}");
                            retVal = true;
                        }
                        else
                        {
                            logger.Error("Apriva GetToken - Unable to parse tokenExpiration - assuming 3600 seconds");
                        }
                    }
                    else
                    {
                        // A non-success status keeps both the status code and the raw body in
                        // TokenError for CheckCredentials to show.
                        this.TokenError = $"Apriva GetToken - Error obtaining token: {response.Result.StatusCode} - {output.Result}";
                        this.logger.Error(this.TokenError);
                    }
                }
            }
            catch (Exception ex)
            {
                // Exceptions, such as an unset token URL or a network failure, are turned into a
                // false result with a message that names the URL and action path.
                TokenError = "An unhandled exception occurred while attempting to obtain a OHIP token @ " + this.aprivaTokenUrl + " on action:" + actionPath + " - " + ex.Message;
                logger.Error(ex, "An unhandled exception occurred while attempting to obtain a OHIP token @ " + this.aprivaTokenUrl + " on action:" + actionPath);
            }

            return retVal;
        }

        /// <summary>
        /// Builds a request to url plus action, with an optional escaped query string and the given
        /// Authorization and Accept headers. If building it throws, for example on a malformed URI,
        /// the error is only logged and null is returned.
        /// </summary>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string url, string action, string authorization, Dictionary<string, string> queryString = null)
        {
            HttpRequestMessage request = null;
            Uri uri = null;
            StringBuilder sb = new StringBuilder();
            try
            {
                if (queryString != null && queryString.Any())
                {
                    bool firstItem = true;
                    foreach (var qs in queryString)
                    {
                        // For example, {"a":"1","b":"x y"} becomes "?a=1&b=x%20y". The first pair
                        // gets "?" and each later pair gets "&".
                        if (firstItem)
                        {
                            sb.Append("?");
                        }
                        else
                        {
                            sb.Append("&");
                        }
                        sb.AppendFormat("{0}={1}", Uri.EscapeDataString(qs.Key), Uri.EscapeDataString(qs.Value));
                        firstItem = false;
                    }
                }
                // Makes sure the shared client exists, because the payment methods call
                // client.SendAsync directly on the request returned here.
                GetClient();
                //Ensure last entry is a "/"
                if (!url.EndsWith("/")) url += "/";

                uri = new Uri(url + action + sb.ToString());
                request = new HttpRequestMessage(method, uri);

                // The header is added as raw text, so the caller passes the full value, such as
                // "Bearer " plus the token.
                request.Headers.Add("Authorization", authorization);
                request.Headers.Add("Accept", "application/json");
                System.Net.ServicePointManager.FindServicePoint(uri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception occurred while creating a request " + url + action);
            }

            return request;
        }

        private void ConfigurationService_SettingsUpdated(object sender, EventArgs e)
        {
            this.InitSettings();
        }

        /// <summary>
        /// Reads every Apriva setting into its field. Any field may be null if a setting is
        /// missing. The cached token and its expiration are not reset, so a changed client id takes
        /// effect only after the current token expires.
        /// </summary>
        public void InitSettings()
        {
            this.aprivaUrl = configurationService.GetValue(SettingNames.CREDITHANDLER_APRIVA_URL);
            this.aprivaTokenUrl = configurationService.GetValue(SettingNames.CREDITHANDLER_APRIVA_TOKENURL);
            this.aprivaAccessUri = configurationService.GetValue(SettingNames.CREDITHANDLER_APRIVA_ACCESSURI);
            this.aprivaScope = configurationService.GetValue(SettingNames.CREDITHANDLER_APRIVA_SCOPE);

            this.aprivaUsername = configurationService.GetValue(SettingNames.CREDITHANDLER_APRIVA_CLIENTID);
            this.aprivaPassword = configurationService.GetValue(SettingNames.CREDITHANDLER_APRIVA_CLIENTSECRET);
            this.aprivaPlatformKey = configurationService.GetValue(SettingNames.CREDITHANDLER_APRIVA_PLATFORMKEY);
            this.aprivaProductId = configurationService.GetValue(SettingNames.CREDITHANDLER_APRIVA_PRODUCTID);
        }

        /// <summary>
        /// Routes a queued transaction: SALE to CreditSale, AUTH to CreditAuth, REVERSAL to
        /// CreditReversal. A sale or auth of zero succeeds without a call. A transaction left
        /// PROCESSING, for example when no token could be had, goes back to SUBMITTED for a retry.
        /// </summary>
        public void ProcessTransaction(TransactionData transaction)
        {
            // Registers the attempt before any routing, so unsupported types and zero-amount sales
            // are counted as attempts too.
            this.creditHandlerService.NewAttempt(transaction);

            switch (transaction.TransactionType)
            {
                case TransactionType.SALE:
                case TransactionType.AUTH:
                    // Card types must be set first: the sale and the auth take the CREDIT swipe.
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));
                    // Any total of zero or less takes the no-call path, not only an exact zero.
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
                        // A nonzero ReloadAmount skips the sales record and saves only the
                        // transaction.
                        if (transaction.ReloadAmount == 0)
                        {
                            this.creditHandlerService.SaveSalesToDB(transaction);
                        }

                        this.creditHandlerService.SaveToDB(transaction);
                    }
                    break;
                case TransactionType.REVERSAL:
                    CreditReversal(transaction);
                    break;
                default:
                    logger.Error("Apriva - TransactionType: " + transaction.TransactionType.ToString() + " is unsupported");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    this.creditHandlerService.SaveToDB(transaction);
                    break;
            }

            // A method that exits before setting a status leaves PROCESSING in place. This happens
            // when no token is available or when a call throws before the result is saved.
            if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
            {
                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                this.creditHandlerService.SaveToDB(transaction);
            }
        }

        /// <summary>
        /// Every card Apriva takes is a credit card.
        /// </summary>
        public void GetCardDataType(CardData cardData)
        {
            // Called for every swipe before a sale or auth, so the CREDIT filter in CreditSale and
            // CreditAuth matches the first swipe.
            cardData.CardType = CardType.CREDIT;
        }

        public void CreditReversal(TransactionData transaction)
        {
            // A reversal identifies the original payment by its host id, TransactionId, sent as
            // host_transaction_id, as the capture sends it.
            string actionPath = "pay/v2/payments/reverse";

            try
            {
                // Without a token nothing is sent or saved, and ProcessTransaction then decides on
                // the retry from the unchanged status.
                if (this.GetToken())
                {
                    HttpRequestMessage tenderCardRequest = this.GetClientRequest(
                    HttpMethod.Post,
                    aprivaUrl,
                    actionPath,
                    "Bearer " + aprivaToken
                );

                    tenderCardRequest.Headers.Add("Apriva-Platform-Key", aprivaPlatformKey);
                    tenderCardRequest.Headers.Add("Apriva-SDK", "2.0");
                    tenderCardRequest.Headers.Add("Apriva-Agent", "ReadyApi");

                    var reversePayload = new ReverseRequestDto
                    {
                        HostTransactionId = transaction.TransactionId,
                    };

                    // Fields that are null are left out of the JSON body.
                    string json = JsonConvert.SerializeObject(reversePayload,
                        Newtonsoft.Json.Formatting.None,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        });

                    tenderCardRequest.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    // The exact JSON sent is kept on the transaction alongside the raw response in
                    // TransactionResult.
                    transaction.TransactionRequest = json;

                    var response = this.client.SendAsync(tenderCardRequest, HttpCompletionOption.ResponseContentRead);
                    response.Wait();
                    var output = response.Result.Content.ReadAsStringAsync();
                    output.Wait();

                    string auditMessage = string.Empty;
                    var charge = JsonConvert.DeserializeObject<ChargeReponseDto>(output.Result);

                    // TransactionId is replaced by the id the reversal response returns, so the
                    // error audit text below shows that id, not the original payment's.
                    transaction.TransactionId = charge.HostTransactionId;
                    transaction.TransactionResult = output.Result;

                    // ResponseCode is compared as the string "0"; any other value, including null,
                    // counts as failure.
                    if (charge.ResponseCode == "0")
                    {
                        auditMessage = $"Apriva CreditReversal: Transaction - Success: {charge.HostTransactionId} tid: {charge.Tid}";
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    }
                    else
                    {
                        auditMessage = $"Apriva CreditReversal: Transaction - Error: {transaction.TransactionId}-{charge.ResponseText}";
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    }

                    // The audit message is handed to the service before the transaction itself is
                    // saved, whether or not the reversal succeeded.
                    this.creditHandlerService.ReverseTransaction(auditMessage);
                    this.creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                this.logger.Error(e, "Apriva Credit Reverse Error - An unhandled exception has occurred while attempting a Credit Reverse");
            }
        }

        /// <summary>
        /// Sends a charge with Capture set to true, so the payment is settled at once. The charge
        /// takes the first CREDIT swipe and uses EMV data when that swipe has EMV tags, or
        /// magstripe data otherwise.
        /// </summary>
        public void CreditSale(TransactionData transaction)
        {
            string actionPath = "pay/v2/payments/charge";
            try
            {
                // Taken before GetToken, so Duration also includes any token fetch.
                DateTime startTime = DateTime.Now;
                if (this.GetToken())
                {
                    HttpRequestMessage tenderCardRequest = this.GetClientRequest(
                    HttpMethod.Post,
                    aprivaUrl,
                    actionPath,
                    "Bearer " + aprivaToken
                );

                    tenderCardRequest.Headers.Add("Apriva-Platform-Key", aprivaPlatformKey);
                    tenderCardRequest.Headers.Add("Apriva-SDK", "2.0");
                    tenderCardRequest.Headers.Add("Apriva-Agent", "ReadyApi");
                    // TransactionId2 is kept once set, so a resubmitted transaction sends the same
                    // unique request id again.
                    if (string.IsNullOrEmpty(transaction.TransactionId2))
                    {
                        transaction.TransactionId2 = transaction.GenerateTimestamp().ToString();
                    }

                    // ProcessTransaction has already marked every swipe CREDIT, so this is the
                    // first swipe. With no swipes it is null, and the later cardData access throws
                    // into the outer catch.
                    var cardData = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).FirstOrDefault();

                    var chargePayload = new ChargeRequestDto
                    {
                        AllowPartialAuth = true,
                        Capture = true,
                        UniqueRequestId = transaction.TransactionId2,
                        Amount = (int)(transaction.Sale.GrandTotal * 100),
                        CardReaderInfo = new CardReaderInfoDto
                        {
                            Name = "mattest",
                            EmvCapable = true,
                            EncryptedDataProfile = "generic"
                        }
                    };

                    if (transaction.IsSplitPayment)
                    {
                        // For a split payment the amount is AuthAmount cast to int, with no
                        // multiplication by 100 here.
                        chargePayload.Amount = (int)transaction.AuthAmount;
                    }

                    // A non-empty EmvTags selects the EMV block. The ignore-null setting used
                    // later then leaves the unused magstripe block out of the JSON.
                    if (!string.IsNullOrEmpty(cardData.EmvTags))
                    {
                        chargePayload.EmvCardData = new EmvCardDataDto
                        {
                            ArqcTlv = new ArqcTlvDto
                            {
                                NonSensitiveTlv = cardData.EmvTags
                            },
                            EncryptedTrack2Data = cardData.Track2,
                            EncryptedTrackDataKsn = cardData.KeySerialNumber,
                            CvmType = "no_cvm",
                            Contactless = cardData.Contactless,
                            MagstripeData = false,
                            Kernel = "contact",
                            KernelHash = "sdfg"
                        };
                    }
                    else
                    {
                        chargePayload.MagstripeCardData = new MagstripeCardDataDto
                        {
                            EncryptedCombinedTrackData = cardData.Track1 + cardData.Track2,
                            EncryptedTrackDataKsn = cardData.KeySerialNumber,
                            EmvFallback = !cardData.Fallback.Equals(FallBackStatus.NONE)
                        };
                    }
                    string json = JsonConvert.SerializeObject(chargePayload, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });

                    tenderCardRequest.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    transaction.TransactionRequest = json;

                    var response = this.client.SendAsync(tenderCardRequest, HttpCompletionOption.ResponseContentRead);
                    response.Wait();
                    logger.Debug($"Apriva charge result {response.Result.StatusCode}");

                    var output = response.Result.Content.ReadAsStringAsync();
                    output.Wait();
                    DateTime endTime = DateTime.Now;
                    // Elapsed milliseconds from before the token check to the end of reading the
                    // response.
                    transaction.Duration = Convert.ToInt32((endTime - startTime).TotalMilliseconds);

                    ChargeReponseDto charge = null;
                    try
                    {
                        // An unreadable body is logged in full and then rethrown to the outer
                        // catch. In that case nothing is saved and the status stays as it was.
                        charge = JsonConvert.DeserializeObject<ChargeReponseDto>(output.Result);
                    }
                    catch (Exception ex)
                    {
                        logger.Error(ex, output.Result);
                        throw;
                    }
                    transaction.TransactionId = charge.HostTransactionId;
                    transaction.TransactionResult = output.Result;

                    if (charge.ResponseCode == "0")
                    {
                        transaction.AuthorizationCode = charge.AuthorizationCode;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        if (transaction.ReloadAmount == 0)
                        {
                            // Sales containing any item whose name includes "TestItem" are marked
                            // SUCCESS and saved as transactions, but no sales record is written.
                            if (!transaction.Sale.SaleItems.Where(x => x.ProductName.Contains("TestItem")).Any())
                            {
                                this.creditHandlerService.SaveSalesToDB(transaction);
                            }
                        }
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        this.logger.Info($"Credit Sale: Transaction - Error: {transaction.Id} No valid cardswipes");
                    }

                    // Saved after both success and failure.
                    this.creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                this.logger.Error(e, "Apriva Sale Error - An unhandled exception has occurred while attempting a Credit Sale");
            }
        }

        /// <summary>
        /// Sends a charge with Capture set to false, which holds the amount without settling it. On
        /// success the transaction becomes OPENAUTH and waits for BatchTransaction to capture it by
        /// its host id.
        /// </summary>
        public void CreditAuth(TransactionData transaction)
        {
            string actionPath = "pay/v2/payments/charge";
            try
            {
                if (this.GetToken())
                {
                    HttpRequestMessage tenderCardRequest = this.GetClientRequest(
                        HttpMethod.Post,
                        aprivaUrl,
                        actionPath,
                        "Bearer " + aprivaToken
                    );

                    tenderCardRequest.Headers.Add("Apriva-Platform-Key", aprivaPlatformKey);
                    tenderCardRequest.Headers.Add("Apriva-SDK", "2.0");
                    tenderCardRequest.Headers.Add("Apriva-Agent", "ReadyApi");
                    if (string.IsNullOrEmpty(transaction.TransactionId2))
                    {
                        transaction.TransactionId2 = transaction.GenerateTimestamp().ToString();
                    }

                    // Unlike CreditSale, this sends only the masked Track 2 of the first CREDIT
                    // swipe, with no encrypted or EMV data.
                    var chargePayload = new ChargeRequestDto
                    {
                        AllowPartialAuth = true,
                        Capture = false,
                        UniqueRequestId = transaction.TransactionId2,
                        Amount = (int)(transaction.Sale.GrandTotal * 100),
                        MagstripeCardData = new MagstripeCardDataDto
                        {
                            Track2Data = transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).FirstOrDefault().Track2Masked
                        },
                        CardReaderInfo = new CardReaderInfoDto
                        {
                            Name = "mattest",
                            EmvCapable = true,
                            EncryptedDataProfile = "generic"
                        }
                    };

                    if (transaction.IsSplitPayment)
                    {
                        chargePayload.Amount = (int)transaction.AuthAmount;
                    }

                    string json = JsonConvert.SerializeObject(chargePayload, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings
                    {
                        NullValueHandling = NullValueHandling.Ignore
                    });

                    tenderCardRequest.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    transaction.TransactionRequest = json;

                    var response = this.client.SendAsync(tenderCardRequest, HttpCompletionOption.ResponseContentRead);
                    response.Wait();
                    var output = response.Result.Content.ReadAsStringAsync();
                    output.Wait();

                    var charge = JsonConvert.DeserializeObject<ChargeReponseDto>(output.Result);

                    transaction.TransactionId = charge.HostTransactionId;
                    transaction.TransactionResult = output.Result;

                    // A successful auth writes the sales record at once, with no ReloadAmount or
                    // test-item check as in CreditSale.
                    if (charge.ResponseCode == "0")
                    {
                        transaction.Status = CreditHandlerTransactionStatus.OPENAUTH;
                        this.creditHandlerService.SaveSalesToDB(transaction);
                    }
                    else
                    {
                        this.logger.Info($"Apriva CreditAuth: Transaction - Error: {transaction.Id} - {charge.ResponseText}");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    }

                    this.creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                this.logger.Error(e, "Apriva Auth Error - An unhandled exception has occurred while attempting a Auth Purchase");
            }
        }


        /// <summary>
        /// Captures every transaction in the list whose status is OPENAUTH. Others are ignored.
        /// </summary>
        public void BatchTransactions(List<TransactionData> transactions)
        {
            try
            {
                // ToList takes a snapshot before the loop, so the status changes made by
                // BatchTransaction do not affect which items are visited. BatchTransaction catches
                // its own errors, so one failure does not stop the rest.
                transactions.Where(x => x.Status == CreditHandlerTransactionStatus.OPENAUTH).ToList().ForEach(x =>
                {
                    this.BatchTransaction(x);
                });
            }
            catch (Exception ex)
            {
                // Reached only by errors outside BatchTransaction, such as a null list.
                logger.Error(ex, "Apriva - BatchTransactions - An unhandled exception has occurred");
            }
        }

        /// <summary>
        /// Captures one held auth by sending its host id to the capture endpoint. The outcome,
        /// SUCCESS or FAILURE, is saved. If no token is available the transaction stays OPENAUTH
        /// for the next batch run.
        /// </summary>
        public void BatchTransaction(TransactionData transaction)
        {
            string actionPath = "pay/v2/payments/capture";
			try
			{
				if (this.GetToken())
				{
					HttpRequestMessage batchRequest = this.GetClientRequest(
						HttpMethod.Post,
						aprivaUrl,
						actionPath,
						"Bearer " + aprivaToken
					);

					batchRequest.Headers.Add("Apriva-Platform-Key", aprivaPlatformKey);
					batchRequest.Headers.Add("Apriva-SDK", "2.0");
					batchRequest.Headers.Add("Apriva-Agent", "ReadyApi");

					// The capture body has the same shape as the reversal body: just
					// host_transaction_id.
					var batchPayload = new ReverseRequestDto
					{
						HostTransactionId = transaction.TransactionId,
					};

					string json = JsonConvert.SerializeObject(batchPayload,
						Newtonsoft.Json.Formatting.None,
						new JsonSerializerSettings
						{
							NullValueHandling = NullValueHandling.Ignore
						});

					batchRequest.Content = new StringContent(json, Encoding.UTF8, "application/json");
					transaction.TransactionRequest = json;

					var response = this.client.SendAsync(batchRequest, HttpCompletionOption.ResponseContentRead);
					response.Wait();
					var output = response.Result.Content.ReadAsStringAsync();
					output.Wait();

					var batchResponse = JsonConvert.DeserializeObject<ChargeReponseDto>(output.Result);

					// Unlike the other calls, TransactionId is not replaced here, so later calls
					// keep the id from the auth.
					transaction.TransactionResult = output.Result;

					if (batchResponse.ResponseCode == "0")
					{
						transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
						logger.Info("Apriva AddToBatch Success: " + transaction.TransactionId);
					}
					else
					{
						transaction.Status = CreditHandlerTransactionStatus.FAILURE;
						logger.Info("Apriva AddToBatch Error: " + transaction.TransactionId);
					}

					this.creditHandlerService.SaveToDB(transaction);
				}
			}
			catch (Exception e)
			{
				this.logger.Error(e, "Apriva Auth Error - An unhandled exception has occurred while attempting a Auth Purchase");
			}
		}
       
        /// <summary>
        /// These flags tell callers which features this handler offers. Each is a fixed value and
        /// does not depend on settings.
        /// </summary>
        public bool DeviceDriven()
        {
            return false;
        }

        public bool HasAuth()
        {
            return true;
        }

        public bool HasNFC()
        {
            return true;
        }

        public bool HasOfflineCC()
        {
            return true;
        }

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

        public bool HasAccountManagement()
        {
            return false;
        }

        /// <summary>
        /// Stored-value reversal is not supported: it only logs.
        /// </summary>
        public void StoredAuth(TransactionData transaction, decimal AmountRefund)
        {
            logger.Error("Apriva-Reverse StoredValue- TransactionId: " + transaction.TransactionId + " is unsupported");
        }
    }
}
