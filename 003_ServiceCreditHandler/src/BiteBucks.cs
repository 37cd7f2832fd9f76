/*
 * Drives a stored-value and loyalty card web API for a kiosk: it sorts scanned barcodes by
 * configured prefixes, builds authenticated HTTP requests, and runs account, card, reload, sale,
 * terms and points calls. Most call methods set isVECard to true and get a request from
 * GetClientRequest, which creates the shared HttpClient on first use; they then block on SendAsync
 * and read the body as a string. Results are written into the TransactionData passed in and saved
 * through creditHandlerService, while exceptions are logged and swallowed. Public flags such as
 * is400Error, ResultMessage, isUSATCard and isNewCardAddedToAccount keep the last call's outcome,
 * so calls on one instance depend on their order.
 */
using DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler;
using static Service.CreditHandler.TalveNo;
using Service.CreditHandler.VeCash;
using Service.Session;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Web;

namespace Service.CreditHandler
{
#pragma warning disable S112 // General exceptions should never be thrown

    /// <summary>
    /// Every method reads and writes the same instance fields (isVECard, uri, is400Error,
    /// ResultMessage and the card flags), so a caller learns the outcome of a call by reading those
    /// fields after it returns, before the next call overwrites them.
    /// </summary>
    public class BiteBucks : ILoyaltyHandlerClient
    {

        #region Properties

        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        private readonly ICreditHandlerService creditHandlerService;
        private readonly IConfigurationService configurationService;
        /// <summary>
        /// Created by the first GetClientRequest call and reused for every later request; it is
        /// null until then, so the constructor's RequiredFields call is what normally creates it.
        /// </summary>
        private System.Net.Http.HttpClient client;
        private readonly bool offlineCC;

        /// <summary>
        /// Equipment name used in request paths and bodies. It is read from the NAME setting in the
        /// constructor and replaced by CheckCredentials, after which every later call on this
        /// instance uses the new name.
        /// </summary>
        private string kioskName;
        /// <summary>
        /// Base address picked by the latest GetClientRequest call: the connect URI or the cash
        /// card URI, depending on isVECard at that moment. It is reread from configuration on every
        /// request, so a settings change applies to the next call.
        /// </summary>
        private string uri;
        /// <summary>
        /// Card number resolved from the transaction by SendReload, GetAccountInfo and
        /// StoredValueSales. GetAccountInfo copies it back into transaction.Barcode when a USAT
        /// card lookup returns 404.
        /// </summary>
        private string accountName;
        /// <summary>
        /// Set to true only after a successful merge that is not REGISTER_TOKEN;
        /// ISNewCardAddedToAccount returns it once and clears it.
        /// </summary>
        public bool isNewCardAddedToAccount = false;
        /// <summary>
        /// Selects the branch in GetClientRequest: false targets the connect URI with the raw
        /// connect token, true the cash card URI with the Bearer token. IsVeCashCard also stores
        /// its classification here, and HasAccountManagement returns it.
        /// </summary>
        public bool isVECard = false;
        /// <summary>
        /// True when the last IsVeCashCard call matched a StoredValuePrefixes entry but no cash
        /// card prefix. It is passed to GetStoredValueVeCashCardNumber to choose which number the
        /// transaction yields.
        /// </summary>
        public bool isUSATCard = false;
        /// <summary>
        /// Bearer token for the cash card API, read from the STOREDVALUECARD_WEBTOKEN setting;
        /// CheckCredentials replaces it with the entered token for all later calls.
        /// </summary>
        public string webToken;
        /// <summary>
        /// Text returned by TransationErrorMessage. Create, update and merge fill it from the 403
        /// response detail, search fills it with the numeric status code, and several methods clear
        /// it once a response arrives.
        /// </summary>
        public string ResultMessage;
        public string StoredValueName { get; private set; }
        /// <summary>
        /// Set to true when a call gets 400 or 401, or 403 in StoredValueConvertCard. Most methods
        /// reset it to false around the send, but StoredValueConvertCard and
        /// StoredValueAddNewCardToAccount do not, so after those it can still hold a value from an
        /// earlier call.
        /// </summary>
        public bool is400Error { get; set; }
        /// <summary>
        /// True when the last IsVeCashCard call matched no prefix and accepted the barcode only
        /// because tokenization is enabled.
        /// </summary>
        public bool isBAC { get; set; }
        /// <summary>
        /// Cleared by GetAccountInfo on a USAT partial match; no other method in this class reads
        /// or sets it.
        /// </summary>
        public bool isConvertingBarcode { get; set; }

        /// <summary>
        /// Cash card prefixes, reloaded from CREDITHANDLER_CASHCARD_PREFIX on every
        /// IsBarcodePayment and IsVeCashCard call, so a settings change applies to the next scan.
        /// </summary>
        List<string> veCardPrefix = new List<string>();
        /// <summary>
        /// Built once in the constructor from the USAT loyalty and magnet prefix settings; a
        /// barcode that matches only this list is marked as a USAT card.
        /// </summary>
        List<string> StoredValuePrefixes = new List<string>();


        #endregion

        #region Constructor
        /// <summary>
        /// Construction makes a blocking network request through RequiredFields. Failures of that
        /// request are only logged, so an instance is still created when the API cannot be reached.
        /// </summary>
        public BiteBucks(ICreditHandlerService creditHandlerService, IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
            this.creditHandlerService = creditHandlerService;
            // StoredValueName, kioskName, webToken and StoredValuePrefixes are read once here; the
            // URI and cash card prefix settings, by contrast, are reread on each call.
            StoredValueName = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_STOREDVALUENAME);
            kioskName = configurationService.GetValue(SettingNames.NAME);
            webToken = configurationService.GetValue(SettingNames.STOREDVALUECARD_WEBTOKEN);
            // Must stay after the kioskName and webToken assignments: RequiredFields builds its
            // path from kioskName and, with isVECard forced true, sends webToken as the Bearer
            // token.
            RequiredFields();
            string values = configurationService.GetValue(SettingNames.CREDITHANDLER_USAT_LOYALTY_PREFIX);
            string veValue = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_MAGNET_PREFIX);
            // Both settings are split on commas and trimmed, for example "12, 34" gives "12" and
            // "34". A missing setting throws here if GetValue returns null. Empty entries are
            // dropped, so an empty setting adds no prefix.
            StoredValuePrefixes = values.Split(',').Select(x => x.Trim()).Concat(veValue.Split(',').ToList().Select(x => x.Trim())).Where(x => x.Length > 0).ToList();

            // Logs the tokenization setting, read with a default of true, which IsVeCashCard and
            // IsBarcodePayment use to accept barcodes that match no prefix.
            logger.Info($"Bring Any Card Feature=> {configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_TOKENIZATION, true)}");

        }
        #endregion


        #region Methods
        /// <summary>
        /// Returns true when IsVeCashCard accepts the barcode or when tokenization is enabled. Null
        /// or empty input returns false without calling IsVeCashCard.
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            bool isBarcode = false;
            // Cleared first so that an empty barcode, which skips IsVeCashCard, leaves isVECard
            // false and HasAccountManagement then reports false.
            isVECard = false;
            // A missing prefix setting makes Split throw here if GetValue returns null; nothing in
            // this method catches it.
            veCardPrefix = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX).Split(',').Select(p => p.Trim()).ToList(); ;
            if (!string.IsNullOrEmpty(barcode))
            {
                // IsVeCashCard also sets isUSATCard and isBAC, which later calls read when they
                // resolve the card number.
                if (IsVeCashCard(barcode))
                {
                    logger.Info("IsBarcodePayment = True " + barcode + " is correct length for VECARD");
                    isBarcode = true;
                }
                else if (configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_TOKENIZATION, true))
                {
                    logger.Info("IsBarcodePayment = True " + barcode + ". Tokenization is enabled.");
                    isBarcode = true;
                }
                else
                {
                    logger.Warn("GetStoredValueCardNumber Barcode detected " + barcode + " is not VeCashcard");
                }
            }
            return isBarcode;

        }
        /// <summary>
        /// Classifies a barcode by checking, in order, the cash card prefixes, then
        /// StoredValuePrefixes, then the tokenization setting. For example, with cash card prefix
        /// "12" and USAT prefix "34", "1299" sets only isVECard, "3499" sets isVECard and
        /// isUSATCard, and "5599" sets isBAC and isVECard if tokenization is on, else isVECard
        /// false. A null or empty barcode runs no branch and returns whatever isVECard already
        /// held.
        /// </summary>
        public bool IsVeCashCard(string barcode)
        {
            // Reset on every call, so these two flags describe only the latest barcode; isVECard
            // is not reset here.
            isUSATCard = false;
            isBAC = false;
            // Defaults to false, so without the setting the cash card prefixes match ignoring
            // case.
            var CaseSensitiveValue = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_CASESENSITIVE, false);
            // Unlike StoredValuePrefixes, empty entries are kept here; StartsWith with an empty
            // string is true, so an empty prefix setting matches every non-empty barcode as a cash
            // card.
            veCardPrefix = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX).Split(',').Select(p => p.Trim()).ToList(); ;
            if (!string.IsNullOrEmpty(barcode))
            {
                if (!CaseSensitiveValue)
                {
                    if (veCardPrefix != null && veCardPrefix.Any(s => barcode.StartsWith(s, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        isVECard = true;
                    }
                    else if (StoredValuePrefixes.Any(barcode.StartsWith))
                    {
                        isVECard = true;
                        isUSATCard = true;
                    }
                    else if (configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_TOKENIZATION, true))
                    {
                        isBAC = true;
                        isVECard = true;
                    }
                    else
                        isVECard = false;

                }
                else
                {

                    // Case-sensitive branch: the same order of checks, with an exact-case match on
                    // the cash card prefixes.
                    if (veCardPrefix != null && veCardPrefix.Any(barcode.StartsWith))
                    {
                        isVECard = true;
                    }
                    else if (StoredValuePrefixes.Any(barcode.StartsWith))
                    {
                        isVECard = true;
                        isUSATCard = true;
                    }
                    else if (configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_TOKENIZATION, true))
                    {
                        isBAC = true;
                        isVECard = true;
                    }
                    else
                        isVECard = false;
                }
            }
            return isVECard;
        }
        /// <summary>
        /// Always reports barcode support, whatever the prefix settings say.
        /// </summary>
        public bool HasBarcodePayment() => true;
        /// <summary>
        /// This builds an authenticated request. When isVECard is false it targets the connect URI
        /// with the raw connect token as Authorization and takes no query string. When isVECard is
        /// true it targets the cash card URI with a Bearer token and appends api-version=3.1 and
        /// the query dictionary, if one is passed. It returns null if building the request throws,
        /// and callers then fail on SendAsync inside their own catch blocks.
        /// </summary>
        public HttpRequestMessage GetClientRequest(System.Net.Http.HttpMethod method, string action, Dictionary<string, string> queryString = null)
        {
            HttpRequestMessage request = null;
            Uri uriWithQueryString = null;
            StringBuilder stringBuilder = new StringBuilder();
            // The URI is built here, before the try below, so a malformed URI setting throws out
            // of this method instead of returning null. A missing setting concatenates to just the
            // action, a relative path, which also throws UriFormatException.
            if (!isVECard)
            {
                uri = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOURI);
                // The action is appended with no separator, so the setting's trailing slash and
                // the action's leading slash decide the path; every action passed in this class
                // starts with "/".
                uriWithQueryString = new Uri(uri + action);
            }
            else
            {
                uri = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_URI);
                // api-version goes on every request, followed by the caller's queryString if one
                // is passed; after query text written into the action string they follow an "&".
                var alwaysIncludeQueryStrings = new Dictionary<string, string>
                {
                 { "api-version", "3.1" },
                };

                if (queryString != null)
                {
                    // Concat keeps api-version first. A caller key that repeats api-version makes
                    // ToDictionary throw ArgumentException, which is outside the try and reaches
                    // the caller.
                    alwaysIncludeQueryStrings = alwaysIncludeQueryStrings.Concat(queryString).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }
                // Checks the action for an existing query so the result has one well-formed query
                // string: "/sales" gets "?" before the first pair, while
                // "/Tokens/validate?token=A&validationText=B" gets "&".
                bool first = !action.Contains("?");
                foreach (var kvp in alwaysIncludeQueryStrings)
                {
                    if (!first)
                    {
                        stringBuilder.Append("&");
                    }
                    else
                    {
                        stringBuilder.Append("?");
                    }
                    // Only these pairs are escaped; query text already inside the action is sent
                    // as the caller wrote it, so callers must escape their own values.
                    stringBuilder.AppendFormat("{0}={1}", Uri.EscapeDataString(kvp.Key), Uri.EscapeDataString(kvp.Value));
                    first = false;
                }
                uriWithQueryString = new Uri(uri + action + stringBuilder.ToString());
            }

            try
            {
                // Read on every request, though only the connect branch sends it.
                var UStoken = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOTOKEN);
                // The client is created once and reused. The TLS 1.2 and DNS refresh settings on
                // ServicePointManager are process-wide and are applied only with that first
                // creation.
                if (client == null)
                {
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
                    client = new System.Net.Http.HttpClient(new HttpClientHandler
                    {
                        AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate,
                    });
                }
                if (!uri.EndsWith("/"))
                {
                    uri += "/";
                }
                request = new HttpRequestMessage(method, uriWithQueryString);
                if (!isVECard)
                {
                    // The connect token is sent exactly as configured, without a scheme such as
                    // Bearer, and JSON is requested explicitly.
                    request.Headers.Add("Authorization", UStoken);
                    request.Headers.Add("Accept", "application/json");
                }
                else
                {
                    request.Headers.Add("Authorization", "Bearer " + webToken);
                }
                // Limits how long a pooled connection to this endpoint is kept; with the
                // one-minute DNS refresh, a change in the host's address takes effect within about
                // a minute instead of staying on an open connection.
                ServicePointManager.FindServicePoint(uriWithQueryString).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception occurred while creating a request " + uri + action);
            }
            return request;
        }
        /// <summary>
        /// Fetches the equipment's required field list from the cash card API and stores it in the
        /// STOREDVALUE_REQUIRED_FIELDS setting, saved to the database. A non-success response
        /// leaves the stored setting as it was; exceptions, including a failed connection, are only
        /// logged.
        /// </summary>
        public void RequiredFields()
        {
            // Forced to true so the request goes to the cash card URI with the Bearer token, since
            // this runs from the constructor before any barcode is classified.
            isVECard = true;
            try
            {
                // kioskName goes into the path unescaped, so a name with spaces or slashes changes
                // the URL.
                var request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/Equipment/" + kioskName + "/RequiredFields");
                var postTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                // Blocks the calling thread until the response arrives; a failed send surfaces as
                // an AggregateException from Wait and is caught below.
                postTask.Wait();
                var contentTask = postTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                if (postTask.Result.IsSuccessStatusCode)
                {

                    // Deserializing and serializing again stores only what
                    // VeCashCardRequiredFields maps, in its own JSON shape, rather than the raw
                    // body.
                    var Required = JsonConvert.DeserializeObject<VeCashCardRequiredFields>(contentTask.Result);
                    string requiredFields = JsonConvert.SerializeObject(Required);
                    configurationService.SetValue(SettingNames.STOREDVALUE_REQUIRED_FIELDS, requiredFields);
                    configurationService.SaveToDB(true);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "BiteBucks an unhandled exception has occurred while attempting to getting RequiredFields");
            }
        }
        /// <summary>
        /// Tests an entered token and equipment name against the status endpoint and returns a
        /// message for display: the WWW-Authenticate parameter if the response has that header,
        /// otherwise the body's validationMessage, or the exception message on failure.
        /// </summary>
        public string CheckCredentials(string VeCashCardApiTokenEntry, string Name)
        {
            // Both values are kept on the instance before the request, so every later call uses
            // them even when the check fails.
            webToken = VeCashCardApiTokenEntry;
            kioskName = Name;
            string result = "Waiting....";
            try
            {
                // isVECard is not set here; the request follows whatever branch the current value
                // selects, and only the cash card branch sends webToken.
                var request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/Status/Equipment/" + kioskName);
                var postTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                postTask.Wait();
                var WwwAuthenticate = postTask.Result.Headers.WwwAuthenticate.FirstOrDefault();
                if (WwwAuthenticate != null)
                {
                    var value = WwwAuthenticate.Parameter;
                    Console.WriteLine(value);
                    result = value;
                }
                else
                {
                    var contentTask = postTask.Result.Content.ReadAsStringAsync();
                    contentTask.Wait();
                    JObject jsonResult = JObject.Parse(contentTask.Result);
                    // A body without validationMessage makes the indexer return null and ToString
                    // throw, so the catch returns the exception message instead.
                    result = jsonResult["validationMessage"].ToString();
                }
                return result;
            }
            catch (Exception ex)
            {
                result = ex.Message;
                logger.Error(ex, "BiteBucks an unhandled exception has occurred while attempting to getting CheckCredentials");
            }
            return result;
        }
        /// <summary>
        /// Registers a token by merging it into the account in StoredValueInfo; with REGISTER_TOKEN
        /// the merge sends transaction.Token instead of the barcode. Without StoredValueInfo it
        /// does nothing and leaves the status unchanged.
        /// </summary>
        public void RegisterToken(TransactionData transaction)
        {
            try
            {
                if (transaction.StoredValueInfo != null)
                {
                    StoredValueAddNewCardToAccount(transaction);
                }
            }
            catch (Exception ex)
            {
                // Unlike the request methods in this class, which only log, this handler marks the
                // transaction FAILURE and saves it.
                logger.Error(ex, "VecashCard an unhandled exception has occurred while trying to Register Fingerprint on Transaction:" + transaction.TransactionId);
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }
        }
        /// <summary>
        /// Makes no request: when StoredValueInfo and Token are both present it marks the
        /// transaction SUCCESS and saves it, otherwise it does nothing.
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
                logger.Error(ex, "VecashCard an unhandled exception has occurred while trying to Unregister fingerprint on Transaction:" + transaction.TransactionId);
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }
        }
        /// <summary>
        /// Posts a reload sale for the card and, on success, stores the returned sale id and new
        /// balance and records the reload through SaveReloadToDB as well as SaveToDB. Duration
        /// covers the whole call, request building included.
        /// </summary>
        public void SendReload(TransactionData transaction, ReloadTwoModelDto reloadCashCardDto)
        {
            var startTime = DateTime.Now;
            // Reads the card number with the isUSATCard value left by the previous classification,
            // then reclassifies that number; isVECard is forced true afterwards because
            // IsVeCashCard can set it false.
            accountName = transaction.GetStoredValueVeCashCardNumber(isUSATCard);
            IsVeCashCard(accountName);
            isVECard = true;
            try
            {
                var request = GetClientRequest(System.Net.Http.HttpMethod.Post, "/sales");
                // Cleared only after the request is built; a 400 or 401 sets it again below.
                is400Error = false;
                ReloadCashCardDto details = new ReloadCashCardDto()
                {
                    id = reloadCashCardDto.id,
                    accountToken = accountName,
                    equipmentId = reloadCashCardDto.equipmentId,
                    saleType = reloadCashCardDto.saleType,
                    fundingUnit = reloadCashCardDto.fundingUnit,
                    totalAmount = reloadCashCardDto.totalAmount,
                    transactionDate = reloadCashCardDto.transactionDate,
                    currentBalance = reloadCashCardDto.currentBalance,
                    salePaymentTypes = new List<SalePaymentTypes>()
                    {
                        new SalePaymentTypes()
                        {
                          // Each reload sends one payment line with a fresh id carrying the full
                          // amount; load_type "cash" maps to payment type 3 and any other value,
                          // null included, to 2.
                          id = Guid.NewGuid(),
                          Amount = reloadCashCardDto.totalAmount,
                          PaymentType = reloadCashCardDto.load_type == "cash" ?  3 : 2
                        },
                    }
                };
                request.Content = new StringContent(JsonConvert.SerializeObject(details), Encoding.UTF8, "application/json");
                // Masks the card number on the caller's DTO only; details was built from other
                // fields and already serialized above, so the request is unaffected.
                reloadCashCardDto.card_number = transaction.Barcode?.Length > 0 ? "**** BARCODE ****" : "**** CARD_SWIPE ****";
                // The stored request copy is the full body, account token included.
                transaction.TransactionRequest = JsonConvert.SerializeObject(details);
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                // Replaces rather than appends the result, for example "(200 OK) {…}" followed by
                // the full body.
                transaction.TransactionResult = string.Format("({0} {1}) {2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result);
                var endTime = DateTime.Now;
                // Milliseconds since the method started; for example 1.2346 seconds gives 1235, as
                // Convert.ToInt32 rounds.
                transaction.Duration = Convert.ToInt32((endTime - startTime).TotalMilliseconds);
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    // Parsing starts at the first "{" so any text before the JSON is skipped; a
                    // body with no "{" makes Substring(-1) throw, and the catch then leaves the
                    // status unsaved.
                    var responseResult = JsonConvert.DeserializeObject<PurchaseResponseVECASHDto>(contentTask.Result.Substring(contentTask.Result.IndexOf("{")));
                    logger.Info(string.Format("BiteBucks Reload Success: AccountId: {0} New Available Balance: {1} ", responseResult.id, responseResult.currentBalance));
                    // A transaction without StoredValueInfo gets a new one so the account id and
                    // balance have a place to go.
                    if (transaction.StoredValueInfo == null)
                    {
                        transaction.StoredValueInfo = new AccountInfo();
                    }
                    transaction.StoredValueInfo.AccountId = responseResult.id.ToString();
                    transaction.StoredValueInfo.Balance = (decimal)responseResult.currentBalance;
                    transaction.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.NONE;
                    transaction.TransactionId = responseResult.id.ToString();
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transaction);
                    creditHandlerService.SaveReloadToDB(transaction);
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.BadRequest || responseTask.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error(string.Format("BiteBucks SendReload Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    // Other failures are read as a decline with a code and message, using the same
                    // first-"{" rule as the success path.
                    var response = JsonConvert.DeserializeObject<DeclinedResponseDto>(contentTask.Result.Substring(contentTask.Result.IndexOf("{")));
                    logger.Error(string.Format("BiteBucks Reload Failure: ({0} {1})  {2}: {3}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, response.code, response.message));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);

                }
            }
            catch (Exception ex)
            {
                // An exception leaves Status and the database as they were; only the log records
                // it.
                logger.Error(ex, "An unhandled exception has occurred");
            }
        }
        /// <summary>
        /// Looks up the card token and fills StoredValueInfo from the account holder data. A
        /// success with new terms, a 404, a terms message or any error ends as FAILURE with a flag
        /// telling the caller why: IsToSRequired, a REGISTER marker for an unknown card, or the
        /// USAT partial-match message.
        /// </summary>
        public void GetAccountInfo(TransactionData transaction)
        {
            // As in SendReload, the number is read with the previous isUSATCard and then
            // reclassified.
            accountName = transaction.GetStoredValueVeCashCardNumber(isUSATCard);
            IsVeCashCard(accountName);
            isVECard = true;
            try
            {
                // The path recomputes the number with the isUSATCard just set by IsVeCashCard, so
                // it can differ from accountName; the value is not escaped.
                var request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/Tokens/" + transaction.GetStoredValueVeCashCardNumber(isUSATCard));
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                is400Error = false;
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                // Appends only the status and body length, keeping earlier results for the same
                // transaction.
                transaction.TransactionResult += string.Format("({0} {1}) Length:{2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length);
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    var responseResult = JsonConvert.DeserializeObject<VeCashCardAccountTokenDTO>(contentTask.Result);
                    // Remembered before StoredValueInfo is replaced below; only PASSKIT is carried
                    // over to the new object.
                    StoredValueTransactionType storedValueTransactionType = StoredValueTransactionType.NONE;
                    if (transaction.StoredValueInfo?.StoredValueTransactionType != null)
                    {
                        storedValueTransactionType = transaction.StoredValueInfo.StoredValueTransactionType;
                    }

                    // New terms: the account data is kept, the equipment terms are fetched into
                    // StoredValueInfo.TermsDTO, and the call ends as FAILURE with IsToSRequired
                    // set. CurrentBalance.Value throws if the balance is null, and the catch
                    // swallows it with no status saved.
                    if (responseResult.NewTerms)
                    {
                        transaction.IsToSRequired = true;
                        transaction.StoredValueInfo = new AccountInfo
                        {
                            AccountHolderId = responseResult.AccountHolderId.ToString(),
                            Barcode = transaction.GetStoredValueVeCashCardNumber(isUSATCard),
                            Balance = responseResult.CurrentBalance.Value,
                            FirstName = responseResult.AccountHolder.FirstName,
                            LastName = responseResult.AccountHolder.LastName,
                            Email = responseResult.AccountHolder.Email,
                            PhoneNumber = responseResult.AccountHolder.PhoneNumber,
                            isSMSChecked = responseResult.AccountHolder.UsePhone,
                            isEmailChecked = responseResult.AccountHolder.UseEmail,
                            PasskitUri = responseResult.AccountHolder.PasskitUri,
                            PasskitStatus = responseResult.AccountHolder.PasskitStatus ?? 0,
                            NewTerms = responseResult.AccountHolder.NewTerms,
                            TermsDTO = responseResult.AccountHolder.Terms,
                            LoyaltyStatus = responseResult.LoyaltyStatus
                        };
                        // GetTermsOfService replaces the TermsDTO just copied from the account
                        // holder when its own request succeeds.
                        GetTermsOfService(transaction);
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);
                        logger.Info("BiteBucks GetAccountInfo Failure: AccountHolderId: " + transaction.GetStoredValueVeCashCardNumber(isUSATCard) + " - Terms of Service");

                    }
                    else if (responseResult.IsGiftCard)
                    {
                        transaction.StoredValueInfo = new AccountInfo
                        {
                            Barcode = transaction.GetStoredValueVeCashCardNumber(isUSATCard),
                            Balance = responseResult.CurrentBalance.Value,
                            GiftCard = responseResult.IsGiftCard
                        };
                        logger.Info(string.Format("BiteBucks GetAccountInfo Success: AccountHolderId: {0} Balance: {1}", transaction.GetStoredValueVeCashCardNumber(isUSATCard), responseResult.CurrentBalance));
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transaction);
                    }

                    else
                    {
                        transaction.StoredValueInfo = new AccountInfo
                        {
                            AccountHolderId = responseResult.AccountHolderId.ToString(),
                            Barcode = transaction.GetStoredValueVeCashCardNumber(isUSATCard),
                            Balance = responseResult.CurrentBalance.Value,
                            FirstName = responseResult.AccountHolder.FirstName,
                            LastName = responseResult.AccountHolder.LastName,
                            Email = responseResult.AccountHolder.Email,
                            PhoneNumber = responseResult.AccountHolder.PhoneNumber,
                            isSMSChecked = responseResult.AccountHolder.UsePhone,
                            isEmailChecked = responseResult.AccountHolder.UseEmail,
                            PasskitUri = responseResult.AccountHolder.PasskitUri,
                            PasskitStatus = responseResult.AccountHolder.PasskitStatus ?? 0,
                            NewTerms = responseResult.AccountHolder.NewTerms,
                            TermsDTO = responseResult.AccountHolder.Terms,
                            LoyaltyStatus = responseResult.LoyaltyStatus
                        };

                        // Picks the account matching the card. && binds tighter than ||, so an
                        // account matches when one of its AccountTokens equals the value or its
                        // own Token does. For example, with barcode "A", accounts {Token "B",
                        // tokens ["A"]} and {Token "C"} give the first account's Id.
                        if (responseResult.AccountHolder?.Accounts?.Length > 0)
                        {
                            // Barcode takes precedence over Token; when neither is set no
                            // AccountId is assigned.
                            if (!string.IsNullOrEmpty(transaction.Barcode))
                            {
                                string accountId = responseResult.AccountHolder.Accounts
                                    .Where(a => a.AccountTokens != null && a.AccountTokens.Any(t => t.Token == transaction.Barcode) || a.Token == transaction.Barcode)
                                    .Select(a => a.Id)
                                    .FirstOrDefault();
                                // No match leaves AccountId unset and only logs a warning; the
                                // status is still SUCCESS.
                                if (!string.IsNullOrEmpty(accountId))
                                {
                                    transaction.StoredValueInfo.AccountId = accountId;
                                }
                                else
                                {
                                    logger.Warn("No matching account found for Barcode (" + transaction.Barcode + ") in transaction " + transaction.TransactionId);
                                }
                            }
                            else if (!string.IsNullOrEmpty(transaction.Token))
                            {
                                string accountId = responseResult.AccountHolder.Accounts
                                    .Where(a => a.AccountTokens != null && a.AccountTokens.Any(t => t.Token == transaction.Token) || a.Token == transaction.Token)
                                    .Select(a => a.Id)
                                    .FirstOrDefault();
                                if (!string.IsNullOrEmpty(accountId))
                                {
                                    transaction.StoredValueInfo.AccountId = accountId;
                                }
                                else
                                {
                                    logger.Warn("No matching account found for Token (" + transaction.Token + ") in transaction " + transaction.TransactionId);
                                }
                            }
                        }
                        else
                        {
                            // Without an Accounts list, the response's top-level AccountId is
                            // used.
                            if (!string.IsNullOrEmpty(responseResult.AccountId.ToString()))
                            {
                                transaction.StoredValueInfo.AccountId = responseResult.AccountId.ToString();
                            }
                        }


                        // Only a PASSKIT type survives the rebuild; any other incoming type is not
                        // copied to the new object.
                        if (storedValueTransactionType != StoredValueTransactionType.NONE && storedValueTransactionType == StoredValueTransactionType.PASSKIT)
                        {
                            transaction.StoredValueInfo.StoredValueTransactionType = storedValueTransactionType;
                        }

                        logger.Info(string.Format("BiteBucks GetAccountInfo Success: AccountHolderId: {0} Balance: {1}", transaction.GetStoredValueVeCashCardNumber(isUSATCard), responseResult.CurrentBalance));
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transaction);

                    }
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    // The body is compared with the JSON string literal, quotes included. In this
                    // branch the transaction is marked FAILURE but not saved, and
                    // transaction.Barcode is replaced with the resolved number.
                    if (isUSATCard && contentTask.Result == "\"POSSIBLE PARTIAL MATCH\"")
                    {
                        transaction.Barcode = accountName;
                        transaction.Message = "UsatCardNotRegistered";
                        transaction.StoredValueInfo = new AccountInfo();
                        isConvertingBarcode = false;
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        logger.Info("BiteBucks GetAccountInfo Failure: AccountHolderId: " + transaction.GetStoredValueVeCashCardNumber(isUSATCard) + " - POSSIBLE PARTIAL MATCH");
                    }
                    else
                    {
                        // Other 404s mark the card for registration: AccountId holds the barcode
                        // and the type is REGISTER, with USAT cards first switched to the resolved
                        // number.
                        if (isUSATCard)
                        {
                            transaction.Barcode = accountName;
                        }
                        transaction.StoredValueInfo = new AccountInfo { AccountId = transaction.Barcode, StoredValueTransactionType = StoredValueTransactionType.REGISTER };
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);
                    }
                }
                else if (contentTask.Result.Contains("Terms of Service"))
                {
                    transaction.IsToSRequired = true;
                    GetTermsOfService(transaction);
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                    logger.Info("BiteBucks GetAccountInfo Failure: AccountHolderId: " + transaction.GetStoredValueVeCashCardNumber(isUSATCard) + " - Terms of Service");
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.BadRequest || responseTask.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error(string.Format("BiteBucks GetAccountInfo Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    logger.Error(string.Format("BiteBucks GetAccountInfo Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception ex)
            {
                // On exceptions the status is left unchanged and unsaved.
                logger.Error(ex, "BiteBucks an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }


        }
        /// <summary>
        /// Verifies an account holder and PIN against the cash card API. On success it only marks
        /// the transaction TOKEN and SUCCESS; the response body is not read into StoredValueInfo.
        /// </summary>
        public void StoredValueVECardAccountInfoDetails(TransactionData transaction)
        {
            isVECard = true;
            try
            {
                // The PIN travels in the query string unescaped; because the action already has
                // "?", GetClientRequest appends api-version with "&". StoredValueInfo must be set,
                // or the NullReferenceException ends in the catch with no status saved.
                var request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/AccountHolders/" + transaction.StoredValueInfo.AccountHolderId + "?PIN=" + transaction.StoredValueInfo.PinNumber);
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                is400Error = false;
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                transaction.TransactionResult += string.Format("({0} {1}) Length:{2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length);
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    logger.Info("TalveNo GetAccountInfo Success: AccountId: " + transaction.GetStoredValueVeCashCardNumber(isUSATCard));
                    transaction.TransactionMethod = TransactionMethod.TOKEN;
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transaction);
                }

                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.BadRequest || responseTask.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error(string.Format("BiteBucks GetAccountInfo Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    logger.Error(string.Format("BiteBucks GetAccountInfo Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "TalveNo an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }
        }
        /// <summary>
        /// Validates the scanned token against the card ID typed in. A match copies the holder id,
        /// account id and token from the response into the transaction and sets Message to a fixed
        /// marker; a failure other than 400/401 sets the mismatch message.
        /// </summary>
        public void CheckCardID(TransactionData transaction)
        {
            isVECard = true;
            try
            {
                // Both values go into the query unescaped, and StoredValueInfo must be set.
                var request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/Tokens/validate?token=" + transaction.Barcode + "&validationText=" + transaction.StoredValueInfo.CardID);
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                is400Error = false;
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                transaction.TransactionResult += string.Format("({0} {1}) Length:{2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length);
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    var responseResult = JsonConvert.DeserializeObject<VECashTokenValidate>(contentTask.Result);
                    logger.Info("BiteBucks Check CARDID Success: AccountId: " + transaction.GetStoredValueVeCashCardNumber(isUSATCard));
                    transaction.Message = "ConverIDMatched";
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    transaction.TransactionMethod = TransactionMethod.TOKEN;
                    transaction.StoredValueInfo.AccountHolderId = responseResult.AccountHolderId;
                    transaction.StoredValueInfo.AccountId = responseResult.AccountId;
                    transaction.Token = responseResult.Token;
                    creditHandlerService.SaveToDB(transaction);
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.BadRequest || responseTask.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error(string.Format("BiteBucks Check CARDID Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    logger.Error(string.Format("BiteBucks Check CARDID Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Message = "Card Id does not match";
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "TalveNo an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }
        }
        /// <summary>
        /// Claims the account behind transaction.Token for the scanned barcode, sending account,
        /// holder, PIN and card ID. On success the pending Token is cleared and StoredValueInfo is
        /// rebuilt from the returned holder; PinNumber is not carried into the new object.
        /// </summary>
        public void StoredValueConvertCard(TransactionData transaction)
        {
            isVECard = true;
            try
            {
                var request = GetClientRequest(System.Net.Http.HttpMethod.Post, "/Tokens/" + transaction.Token + "/claim");
                VECashTokenValidate tokenDetails = new VECashTokenValidate()
                {
                    AccountId = transaction.StoredValueInfo.AccountId,
                    AccountHolderId = transaction.StoredValueInfo.AccountHolderId,
                    Password = transaction.StoredValueInfo.PinNumber,
                    Token = transaction.Barcode,
                    ValidationText = transaction.StoredValueInfo.CardID
                };
                // Serialized here, before the masking below, so the server receives the real PIN.
                request.Content = new StringContent(JsonConvert.SerializeObject(tokenDetails), Encoding.UTF8, "application/json");
                // The PIN is masked in the copy kept in TransactionRequest, which is saved with
                // the transaction.
                tokenDetails.Password = "****";
                transaction.TransactionRequest = JsonConvert.SerializeObject(tokenDetails);
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                transaction.TransactionResult += string.Format("({0} {1}) Length:{2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length);
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    transaction.Token = null;
                    var responseResult = JsonConvert.DeserializeObject<AccountHolderDTO>(contentTask.Result);
                    transaction.StoredValueInfo = new AccountInfo
                    {
                        AccountHolderId = responseResult.Id.ToString(),
                        Barcode = transaction.GetStoredValueVeCashCardNumber(isUSATCard),
                        Balance = (decimal)responseResult.CurrentBalance,
                        FirstName = responseResult.FirstName,
                        LastName = responseResult.LastName,
                        Email = responseResult.Email,
                        PhoneNumber = responseResult.PhoneNumber,
                        isSMSChecked = responseResult.UsePhone,
                        isEmailChecked = responseResult.UseEmail,
                        PasskitUri = responseResult.PasskitUri,
                        PasskitStatus = responseResult.PasskitStatus ?? 0,
                        TermsDTO = responseResult.Terms,
                        NewTerms = responseResult.NewTerms,
                        LoyaltyStatus = responseResult.LoyaltyStatus
                    };
                    // Message is set only when no new terms are pending, so a claim that still
                    // needs terms acceptance is told apart by NewTerms and an empty Message.
                    if (!responseResult.NewTerms)
                    {
                        transaction.Message = "Account is claimed";
                    }
                    logger.Info("BiteBucks Card Claimed Success: Cardnumber: " + tokenDetails.Token);
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transaction);
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    is400Error = true;
                    logger.Error(string.Format("BiteBucks Claimed CARDID Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    logger.Error(string.Format("BiteBucks Claimed CARDID Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "BiteBucks an unhandled exception has occurred while attempting to StoredValueConvertCard on Transaction: " + transaction.TransactionId);
            }
        }
        /// <summary>
        /// Creates an account holder for the card with the details in StoredValueInfo. Success
        /// rebuilds StoredValueInfo, keeping the PIN, picks the account id, sets Token and marks
        /// the type REGISTER; failure saves FAILURE after setting ResultMessage, EXISTINGACCOUNT,
        /// is400Error or the terms flags, depending on the response.
        /// </summary>
        public void StoredValueVECardCreateAccount(TransactionData transactionData)
        {
            isVECard = true;
            try
            {
                // kioskName goes unescaped into the query, and api-version follows it with "&".
                var request = GetClientRequest(System.Net.Http.HttpMethod.Post, "/AccountHolders?equipmentId=" + kioskName);
                is400Error = false;
                AccountHolderDTO cardDetails = new AccountHolderDTO()
                {
                    Token = transactionData.GetStoredValueVeCashCardNumber(isUSATCard),
                    Password = transactionData.StoredValueInfo.PinNumber,
                    CurrentBalance = (double)transactionData.StoredValueInfo.Balance,
                    ValidationText = transactionData.StoredValueInfo.CardID,
                    FirstName = transactionData.StoredValueInfo.FirstName,
                    LastName = transactionData.StoredValueInfo.LastName,
                    Email = transactionData.StoredValueInfo.Email,
                    PhoneNumber = transactionData.StoredValueInfo.PhoneNumber,
                    UseEmail = transactionData.StoredValueInfo.isEmailChecked,
                    UsePhone = transactionData.StoredValueInfo.isSMSChecked,
                };
                // Gift cards are created with a zero balance in the request whatever
                // StoredValueInfo holds.
                if (transactionData.StoredValueInfo.GiftCard)
                {
                    cardDetails.CurrentBalance = 0.00;
                }
                // Serialized before the PIN is masked, so only the stored copy and the debug log
                // show the mask.
                request.Content = new StringContent(JsonConvert.SerializeObject(cardDetails), Encoding.UTF8, "application/json");
                cardDetails.Password = "****";
                transactionData.TransactionRequest = JsonConvert.SerializeObject(cardDetails);
                logger.Debug(string.Format("VeCashCard_CreateAccount{0} - {1} -  {2}", cardDetails.Token, "****", cardDetails.CurrentBalance));
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                transactionData.TransactionResult += string.Format("({0} {1}) Length:{2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length);
                logger.Debug(string.Format("VeCashCard_CreateAccount{0} - {1} -  {2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length));
                // Cleared after the response so a success reports no error text.
                ResultMessage = string.Empty;
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    var responseResult = JsonConvert.DeserializeObject<AccountHolderDTO>(contentTask.Result);
                    transactionData.StoredValueInfo = new AccountInfo
                    {
                        AccountHolderId = responseResult.Id.ToString(),
                        Barcode = transactionData.Barcode,
                        Balance = (decimal)responseResult.CurrentBalance,
                        FirstName = responseResult.FirstName,
                        LastName = responseResult.LastName,
                        Email = responseResult.Email,
                        PhoneNumber = responseResult.PhoneNumber,
                        isSMSChecked = responseResult.UsePhone,
                        isEmailChecked = responseResult.UseEmail,
                        TermsDTO = responseResult.Terms,
                        PinNumber = transactionData.StoredValueInfo.PinNumber,
                        LoyaltyStatus = responseResult.LoyaltyStatus
                    };

                    // With several accounts, the one whose token equals the barcode is used; First
                    // throws when none matches, leaving StoredValueInfo replaced but the status
                    // unsaved. With no accounts at all, Accounts[0] throws the same way.
                    if (responseResult.Accounts.Length > 1)
                    {
                        transactionData.StoredValueInfo.AccountId = responseResult.Accounts.Where(x => x.Token == transactionData.Barcode).First().Id;
                    }
                    else
                    {
                        transactionData.StoredValueInfo.AccountId = responseResult.Accounts[0].Id.ToString();
                    }

                    // Token always comes from the first account, even when AccountId came from a
                    // different one.
                    transactionData.Token = responseResult.Accounts[0].Token;
                    transactionData.TransactionMethod = TransactionMethod.TOKEN;
                    transactionData.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.REGISTER;
                    logger.Info(string.Format("VECashCard StoredValueVECardCreateAccount Success: AccountId: {0} Balance: {1}", transactionData.GetStoredValueVeCashCardNumber(isUSATCard), responseResult.Accounts[0].CurrentBalance));
                    transactionData.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transactionData);
                }
                else
                {
                    // For 403 the detail text is split on "|" and everything after the first part
                    // is kept, joined by spaces: "CODE|Email|in use" gives "Email in use". The
                    // type is then set to EXISTINGACCOUNT.
                    if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        dynamic response = JObject.Parse(contentTask.Result);
                        ResultMessage = response["detail"].ToString();
                        string[] ErrorResultMessageSplit = ResultMessage.Split('|');
                        ResultMessage = String.Join(" ", ErrorResultMessageSplit.Skip(1));
                        transactionData.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.EXISTINGACCOUNT;
                    }
                    else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.BadRequest || responseTask.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        is400Error = true;
                        logger.Error(string.Format("BiteBucks Create Account Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    }
                    else if (contentTask.Result.Contains("Terms of Service"))
                    {
                        transactionData.IsToSRequired = true;
                        GetTermsOfService(transactionData);
                        logger.Error("BiteBucks Create Account Error: Terms of Service");
                    }
                    else
                    {
                        logger.Error(string.Format("BiteBucks Create Account Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    }
                    // Every non-success branch ends here with FAILURE and a save.
                    transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transactionData);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "VECashCard an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transactionData.TransactionId);
            }
        }
        /// <summary>
        /// Writes the holder details from StoredValueInfo back to the account with Active set true.
        /// A PASSKIT update rebuilds StoredValueInfo from the response; other successes keep the
        /// object as sent.
        /// </summary>
        public void StoredValueVECardUpdateInfo(TransactionData transactionData)
        {
            isVECard = true;
            try
            {
                var request = GetClientRequest(System.Net.Http.HttpMethod.Put, "/AccountHolders/" + transactionData.StoredValueInfo.AccountHolderId);
                is400Error = false;
                AccountHolderDTO updateInfoDTO = new AccountHolderDTO()
                {
                    Token = transactionData.StoredValueInfo.Barcode,
                    Password = transactionData.StoredValueInfo.PinNumber,
                    Id = transactionData.StoredValueInfo.AccountHolderId,
                    FirstName = transactionData.StoredValueInfo.FirstName,
                    LastName = transactionData.StoredValueInfo.LastName,
                    Email = transactionData.StoredValueInfo.Email,
                    PhoneNumber = transactionData.StoredValueInfo.PhoneNumber,
                    UseEmail = transactionData.StoredValueInfo.isEmailChecked,
                    UsePhone = transactionData.StoredValueInfo.isSMSChecked,
                    PasskitStatus = transactionData.StoredValueInfo.PasskitStatus,
                    Active = true,
                };
                request.Content = new StringContent(JsonConvert.SerializeObject(updateInfoDTO), Encoding.UTF8, "application/json");
                updateInfoDTO.Password = "****";
                transactionData.TransactionRequest = JsonConvert.SerializeObject(updateInfoDTO);
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                // Replaces TransactionResult, unlike the lookups that append.
                transactionData.TransactionResult = string.Format("({0} {1}) Length:{2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length);
                ResultMessage = string.Empty;
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    // The PASSKIT type is saved before StoredValueInfo is replaced and set again
                    // afterwards, because the new object is built without it; the PIN is copied
                    // over for the same reason.
                    if (transactionData.StoredValueInfo.StoredValueTransactionType == StoredValueTransactionType.PASSKIT)
                    {

                        var responseResult = JsonConvert.DeserializeObject<AccountHolderDTO>(contentTask.Result);
                        StoredValueTransactionType storedValueTransactionType = transactionData.StoredValueInfo.StoredValueTransactionType;
                        transactionData.StoredValueInfo = new AccountInfo
                        {
                            AccountHolderId = responseResult.Id.ToString(),
                            Barcode = transactionData.GetStoredValueVeCashCardNumber(isUSATCard),
                            Balance = (decimal)responseResult.CurrentBalance,
                            FirstName = responseResult.FirstName,
                            LastName = responseResult.LastName,
                            Email = responseResult.Email,
                            PhoneNumber = responseResult.PhoneNumber,
                            isSMSChecked = responseResult.UsePhone,
                            isEmailChecked = responseResult.UseEmail,
                            PinNumber = transactionData.StoredValueInfo.PinNumber,
                            PasskitUri = responseResult.PasskitUri,
                            PasskitStatus = responseResult.PasskitStatus ?? 0,
                            LoyaltyStatus = responseResult.LoyaltyStatus
                        };
                        transactionData.StoredValueInfo.StoredValueTransactionType = storedValueTransactionType;
                        logger.Info(string.Format("VECashCard StoredValueVECardUpdateInfo Success: AccountHolderId: {0} Balance: {1}", transactionData.GetStoredValueVeCashCardNumber(isUSATCard), responseResult.CurrentBalance));
                        transactionData.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                    else
                    {
                        logger.Info("VECashCard Info Update Success: AccountId: " + transactionData.GetStoredValueVeCashCardNumber(isUSATCard));
                        transactionData.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    dynamic response = JObject.Parse(contentTask.Result);
                    ResultMessage = response["detail"].ToString();
                    string[] ErrorResultMessageSplit = ResultMessage.Split('|');
                    ResultMessage = String.Join(" ", ErrorResultMessageSplit.Skip(1));
                    transactionData.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.EXISTINGACCOUNT;
                    logger.Error(string.Format("VECashCard Info Update Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transactionData);
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.BadRequest || responseTask.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error(string.Format("VECashCard Info Update Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transactionData);
                }
                else
                {
                    logger.Error(string.Format("VECashCard Info Update Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transactionData);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "VECashCard an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transactionData.TransactionId);
            }
        }
        /// <summary>
        /// Finds an account holder by a search string and PIN. With isAddingNewCard it loads the
        /// found holder and merges the scanned card into it through StoredValueAddNewCardToAccount,
        /// which saves the result; otherwise it loads the holder and its first card into the
        /// transaction and saves SUCCESS.
        /// </summary>
        public void StoredValueSearchAccount(TransactionData transaction, bool isAddingNewCard)
        {
            isVECard = true;
            try
            {
                HttpRequestMessage request = null;
                is400Error = false;
                // For adding a card, the search string is the first non-empty of SearchEntry,
                // Email and PhoneNumber; the phone number and PIN are not URL-encoded. If all
                // three are empty, request stays null, SendAsync throws, and the catch ends the
                // call with nothing saved.
                if (isAddingNewCard)
                {
                    if (!string.IsNullOrEmpty(transaction.StoredValueInfo.SearchEntry))
                    {
                        request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/AccountHolders/search?searchString=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.SearchEntry) + "&PIN=" + transaction.StoredValueInfo.PinNumber);
                    }
                    else if (!string.IsNullOrEmpty(transaction.StoredValueInfo.Email))
                    {
                        request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/AccountHolders/search?searchString=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.Email) + "&PIN=" + transaction.StoredValueInfo.PinNumber);
                    }
                    else if (!string.IsNullOrEmpty(transaction.StoredValueInfo.PhoneNumber))
                    {
                        request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/AccountHolders/search?searchString=" + transaction.StoredValueInfo.PhoneNumber + "&PIN=" + transaction.StoredValueInfo.PinNumber);
                    }
                }
                else
                {
                    // Otherwise SearchEntry is always used; HttpUtility.UrlEncode returns null for
                    // null, which concatenates as an empty search string.
                    request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/AccountHolders/search?searchString=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.SearchEntry) + "&PIN=" + transaction.StoredValueInfo.PinNumber);
                }
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                transaction.TransactionResult += string.Format("({0} {1}) Length:{2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length);
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    var responseResult = JsonConvert.DeserializeObject<AccountHolderDTO>(contentTask.Result);
                    if (isAddingNewCard)
                    {
                        // The barcode entered for the new card is copied to transaction.Barcode
                        // before StoredValueInfo is replaced, because the merge sends
                        // transaction.Barcode as the card to add.
                        transaction.Barcode = transaction.StoredValueInfo.Barcode;
                        transaction.StoredValueInfo = new AccountInfo
                        {
                            Balance = (decimal)responseResult.CurrentBalance,
                            FirstName = responseResult.FirstName,
                            LastName = responseResult.LastName,
                            PhoneNumber = responseResult.PhoneNumber,
                            Email = responseResult.Email,
                            isSMSChecked = responseResult.UsePhone,
                            isEmailChecked = responseResult.UseEmail,
                            PinNumber = transaction.StoredValueInfo.PinNumber,
                            PinNumberMergingAccount = transaction.StoredValueInfo.PinNumberMergingAccount,
                            PasskitUri = responseResult.PasskitUri,
                            PasskitStatus = responseResult.PasskitStatus ?? 0,
                            LoyaltyStatus = responseResult.LoyaltyStatus
                        };
                        // The holder id set here is the one the merge posts to, and both PINs kept
                        // above are the target and source passwords it sends.
                        transaction.StoredValueInfo.AccountHolderId = responseResult.Id.ToString();
                        transaction.TransactionMethod = TransactionMethod.TOKEN;
                        // With no accounts, Barcode and AccountId stay unset and the merge still
                        // runs.
                        if (responseResult.Accounts.Length > 0)
                        {
                            transaction.StoredValueInfo.Barcode = responseResult.Accounts[0].Token;
                            transaction.StoredValueInfo.AccountId = responseResult.Accounts[0].Id;
                        }
                        StoredValueAddNewCardToAccount(transaction);
                    }
                    else
                    {
                        transaction.StoredValueInfo = new AccountInfo
                        {
                            AccountHolderId = responseResult.Id.ToString(),
                            Balance = (decimal)responseResult.CurrentBalance,
                            FirstName = responseResult.FirstName,
                            LastName = responseResult.LastName,
                            PhoneNumber = responseResult.PhoneNumber,
                            Email = responseResult.Email,
                            isSMSChecked = responseResult.UsePhone,
                            isEmailChecked = responseResult.UseEmail,
                            StoredValueTransactionType = transaction.StoredValueInfo.StoredValueTransactionType,
                            PasskitUri = responseResult.PasskitUri,
                            PasskitStatus = responseResult.PasskitStatus ?? 0,
                            NewTerms = responseResult.NewTerms,
                            TermsDTO = responseResult.Terms,
                            LoyaltyStatus = responseResult.LoyaltyStatus
                        };
                        transaction.TransactionMethod = TransactionMethod.TOKEN;
                        // The first account's token becomes the transaction barcode, so later
                        // sales and lookups use that card.
                        if (responseResult.Accounts.Length > 0)
                        {
                            transaction.StoredValueInfo.Barcode = responseResult.Accounts[0].Token;
                            transaction.Barcode = responseResult.Accounts[0].Token;
                            logger.Info(string.Format("VECashCard StoredValueSearchAccount Success: AccountId: {0} Balance: {1}", transaction.GetStoredValueVeCashCardNumber(isUSATCard), responseResult.Accounts[0].CurrentBalance));
                        }
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transaction);
                    }
                }
                else if (contentTask.Result.Contains("Terms of Service"))
                {
                    logger.Error(string.Format("VECashCard StoredValueSearchAccount Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.IsToSRequired = true;
                    GetTermsOfService(transaction);
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    logger.Error(string.Format("VECashCard StoredValueSearchAccount Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    // 403 and unclassified failures put the numeric status in ResultMessage, for
                    // example "403"; 400 and 401 leave it as it was, since this method never
                    // clears it.
                    ResultMessage = ((int)responseTask.Result.StatusCode).ToString();
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.BadRequest || responseTask.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error(string.Format("VECashCard StoredValueSearchAccount Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    ResultMessage = ((int)responseTask.Result.StatusCode).ToString();
                    logger.Error(string.Format("VECashCard StoredValueSearchAccount Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "VECashCard an unhandled exception has occurred while attempting to StoredValueSearchAccount on Transaction: " + transaction.TransactionId);
            }
        }
        /// <summary>
        /// Read-once flag: returns true once after a successful merge and clears it, so a second
        /// call returns false until the next merge sets it again.
        /// </summary>
        public bool ISNewCardAddedToAccount()
        {
            if (isNewCardAddedToAccount)
            {
                isNewCardAddedToAccount = false;
                return true;
            }
            return isNewCardAddedToAccount;
        }
        /// <summary>
        /// Merges a card, or a token for REGISTER_TOKEN, into the account holder in
        /// StoredValueInfo, authorizing with the merging account's PIN as source and the holder's
        /// PIN as target.
        /// </summary>
        public void StoredValueAddNewCardToAccount(TransactionData transactionData)
        {
            isVECard = true;
            try
            {
                // The holder id in the path is the merge target; the card named in the body is
                // merged into it.
                var request = GetClientRequest(System.Net.Http.HttpMethod.Post, "/AccountHolders/" + transactionData.StoredValueInfo.AccountHolderId + "/merge");
                MergeVECashAccounts details = new MergeVECashAccounts()
                {
                    token = transactionData.Barcode,
                    equipmentName = kioskName,
                    sourcePassword = transactionData.StoredValueInfo.PinNumberMergingAccount,
                    targetPassword = transactionData.StoredValueInfo.PinNumber,
                    validationText = transactionData.StoredValueInfo.CardID
                };

                // REGISTER_TOKEN sends the stored token in place of the barcode; the rest of the
                // body is unchanged.
                if (transactionData.TransactionType == TransactionType.REGISTER_TOKEN)
                {
                    details.token = transactionData.Token;
                }
                // Both passwords are masked only after the request body is serialized, so the
                // stored copy never holds them.
                request.Content = new StringContent(JsonConvert.SerializeObject(details), Encoding.UTF8, "application/json");
                details.sourcePassword = "****";
                details.targetPassword = "****";
                transactionData.TransactionRequest = JsonConvert.SerializeObject(details);
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                // Replaces TransactionResult with the status and body length.
                transactionData.TransactionResult = string.Format("({0} {1}) Length:{2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length);
                ResultMessage = string.Empty;
                // Cleared before the result is known, so any failure below leaves it false.
                isNewCardAddedToAccount = false;
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    transactionData.Message = "StoredValueAddNewCardToAccount";
                    // A REGISTER_TOKEN success only saves SUCCESS; StoredValueInfo stays as it was
                    // and the new-card flag stays false.
                    if (transactionData.TransactionType == TransactionType.REGISTER_TOKEN)
                    {
                        logger.Info(string.Format("VecashCard Register Fingerprint: {0} Success", transactionData.Id));
                        transactionData.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                    else
                    {
                        // Set before the response is parsed; if parsing or the account lookup
                        // throws, the catch clears it again.
                        isNewCardAddedToAccount = true;
                        var responseResult = JsonConvert.DeserializeObject<AccountHolderDTO>(contentTask.Result);
                        transactionData.StoredValueInfo = new AccountInfo
                        {
                            AccountHolderId = responseResult.Id.ToString(),
                            Barcode = responseResult.Accounts[0].Token,
                            Balance = (decimal)responseResult.CurrentBalance,
                            Email = responseResult.Email,
                            PhoneNumber = responseResult.PhoneNumber,
                            LoyaltyStatus = responseResult.LoyaltyStatus

                        };
                        // With several accounts, AccountId comes from the one whose token equals
                        // transaction.Barcode; FirstOrDefault gives null when none matches and the
                        // following .Id throws into the catch. With one account, its token
                        // replaces transaction.Barcode.
                        if (responseResult.Accounts.Length > 1)
                        {
                            transactionData.StoredValueInfo.AccountId = responseResult.Accounts.Where(x => x.Token == transactionData.Barcode).FirstOrDefault().Id.ToString();
                            transactionData.StoredValueInfo.Barcode = responseResult.Accounts.Where(x => x.Token == transactionData.Barcode).FirstOrDefault().Token.ToString();
                            transactionData.Barcode = responseResult.Accounts.Where(x => x.Token == transactionData.Barcode).FirstOrDefault().Token.ToString();
                        }
                        else
                        {
                            transactionData.StoredValueInfo.AccountId = responseResult.Accounts[0].Id.ToString();
                            transactionData.Barcode = responseResult.Accounts[0].Token;
                        }
                        logger.Info("VECashCard StoredValueAddNewCardToAccount Success: Barcode: " + responseResult.Accounts[0].Token + " Account: " + transactionData.StoredValueInfo.AccountHolderId);
                        transactionData.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    logger.Error(string.Format("BiteBucks Adding New Card Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    // Same detail parsing as account creation; is400Error is not touched for 403.
                    dynamic response = JObject.Parse(contentTask.Result);
                    ResultMessage = response["detail"].ToString();
                    string[] ErrorResultMessageSplit = ResultMessage.Split('|');
                    ResultMessage = String.Join(" ", ErrorResultMessageSplit.Skip(1));
                    transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transactionData);
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.BadRequest || responseTask.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error(string.Format("BiteBucks Adding New Card Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transactionData);
                }
                else
                {
                    logger.Error(string.Format("BiteBucks Adding New Card Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transactionData);
                }
            }
            catch (Exception ex)
            {
                isNewCardAddedToAccount = false;
                logger.Error(ex, "VECashCard an unhandled exception has occurred while attempting to StoredValueAddNewCardToAccount: " + transactionData.TransactionId);
            }

        }
        /// <summary>
        /// Asks the API to start a PIN reset for the account found by SearchEntry. Only the status
        /// and body length are kept; the response is not parsed.
        /// </summary>
        public void StoredValuePinRecover(TransactionData transactionData)
        {
            isVECard = true;
            try
            {
                // The search string goes into the query unescaped, and api-version follows it with
                // "&".
                var request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/AccountHolders/createReset?searchString=" + transactionData.StoredValueInfo.SearchEntry);
                is400Error = false;
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                transactionData.TransactionResult += string.Format("({0} {1}) Length:{2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length);
                ResultMessage = string.Empty;
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    logger.Info("VECashCard Reset Pin- success. Search entry: " + transactionData.StoredValueInfo.SearchEntry);
                    transactionData.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transactionData);
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.BadRequest || responseTask.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error(string.Format("BiteBucks Reset Pin- Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transactionData);
                }
                else
                {
                    logger.Error("VECashCard Reset Pin- Error. Search entry: " + transactionData.StoredValueInfo.SearchEntry);
                    transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transactionData);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "VECashCard an unhandled exception has occurred while attempting to StoredValuePinRecover: " + transactionData.TransactionId);
            }
        }
        /// <summary>
        /// Sale, reversal, capture and auth share StoredValueSales, which picks the sale type from
        /// transaction.TransactionType, not from which entry point was called.
        /// </summary>
        public void StoredValueSale(TransactionData transaction)
        {
            StoredValueSales(transaction);
        }
        /// <summary>
        /// Goes through StoredValueSales; only TransactionType REVERSAL makes it send a VOID.
        /// </summary>
        public void StoredReversal(TransactionData transaction)
        {
            StoredValueSales(transaction);
        }
        /// <summary>
        /// Goes through StoredValueSales; a CAPTURE needs the TransactionId stored by the earlier
        /// AUTH and sends AuthAmount.
        /// </summary>
        public void StoredCapture(TransactionData transaction)
        {
            StoredValueSales(transaction);
        }
        /// <summary>
        /// Goes through StoredValueSales; AUTH is the default sale type there, so any type it does
        /// not match is also sent as AUTH.
        /// </summary>
        public void StoredAuth(TransactionData transaction)
        {
            StoredValueSales(transaction);
        }
        /// <summary>
        /// Posts one sale request whose type follows TransactionType and updates balance, ids and
        /// status from the response. The AUTH path ends as OPENAUTH with the returned id in
        /// TransactionId, which a later CAPTURE or VOID sends as authId.
        /// </summary>
        public void StoredValueSales(TransactionData transaction)
        {
            var startTime = DateTime.Now;
            accountName = transaction.GetStoredValueVeCashCardNumber(isUSATCard);
            IsVeCashCard(accountName);
            isVECard = true;
            try
            {
                var request = GetClientRequest(System.Net.Http.HttpMethod.Post, "/sales");
                // Starts as an AUTH for the grand total; the branches below change type, token and
                // amount. equipmentId is read from the NAME setting here, not from kioskName, so
                // CheckCredentials does not change it; transactionDate is UTC with milliseconds
                // and a Z suffix.
                PurchaseVECashDto details = new PurchaseVECashDto()
                {
                    id = Guid.NewGuid(),
                    accountToken = transaction.GetStoredValueVeCashCardNumber(isUSATCard),
                    equipmentId = configurationService.GetValue(SettingNames.NAME),
                    saleType = "AUTH",
                    totalAmount = transaction.Sale.GrandTotal,
                    transactionDate = transaction.TransactionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                };
                if (transaction.TransactionType == TransactionType.SALE)
                {
                    // A SALE first clears LoyaltyDiscount, so only this response can set it.
                    transaction.LoyaltyDiscount = 0;
                    details.saleType = "SALE";
                    if (transaction.IsSplitPayment)
                    {
                        // A split SALE charges only this leg's AuthAmount.
                        details.totalAmount = transaction.AuthAmount;
                    }
                }
                else if (transaction.TransactionType == TransactionType.CAPTURE)
                {
                    // CAPTURE and VOID send an empty account token and refer to the authorization
                    // by the TransactionId stored from the AUTH response.
                    details.accountToken = string.Empty;
                    details.saleType = "CAPTURE";
                    details.totalAmount = transaction.AuthAmount;
                    details.authId = transaction.TransactionId;
                }
                else if (transaction.TransactionType == TransactionType.REVERSAL)
                {
                    details.accountToken = string.Empty;
                    details.saleType = "VOID";
                    // A VOID keeps the grand total as its amount.
                    details.authId = transaction.TransactionId;
                }
                if (transaction.TransactionType == TransactionType.AUTH && transaction.IsSplitPayment)
                {
                    details.totalAmount = transaction.AuthAmount;
                }
                // For an AUTH on a gift card, the amount is capped at the known balance,
                // overriding a split amount set above. For example, a grand total of 12.50 on a
                // card holding 8.00 sends 8.00.
                if (transaction.StoredValueInfo != null && transaction.StoredValueInfo.GiftCard)
                {
                    if (transaction.Sale.GrandTotal > transaction.StoredValueInfo.Balance)
                    {
                        if (transaction.TransactionType == TransactionType.AUTH)
                        {
                            details.totalAmount = transaction.StoredValueInfo.Balance;
                        }
                    }
                }
                request.Content = new StringContent(JsonConvert.SerializeObject(details), Encoding.UTF8, "application/json");
                // TransactionRequest and TransactionResult are appended, so a transaction sent
                // more than once keeps every request and response.
                transaction.TransactionRequest += JsonConvert.SerializeObject(details);
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                // Cleared only after the send; 400 or 401 set it again below.
                is400Error = false;
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                transaction.TransactionResult += string.Format("({0} {1}) {2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result);
                var endTime = DateTime.Now;
                transaction.Duration = Convert.ToInt32((endTime - startTime).TotalMilliseconds);
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    PurchaseResponseVECASHDto purchaseResponse = JsonConvert.DeserializeObject<PurchaseResponseVECASHDto>(contentTask.Result);
                    // The returned id replaces TransactionId; a later CAPTURE or VOID sends it as
                    // authId.
                    transaction.TransactionId = purchaseResponse.id.ToString();
                    transaction.BadgeNum = purchaseResponse.accountToken;
                    // A gift card keeps its StoredValueInfo and has the balance and contact fields
                    // updated; any other card gets a new AccountInfo, so earlier fields such as
                    // AccountHolderId are dropped.
                    if (transaction.StoredValueInfo != null && transaction.StoredValueInfo.GiftCard)
                    {
                        transaction.StoredValueInfo.Balance = Convert.ToDecimal(purchaseResponse.currentBalance);
                        transaction.StoredValueInfo.Email = purchaseResponse.accountTokenDTO?.AccountHolder?.Email;
                        transaction.StoredValueInfo.PhoneNumber = purchaseResponse.accountTokenDTO?.AccountHolder?.PhoneNumber;
                        transaction.StoredValueInfo.isEmailChecked = purchaseResponse.accountTokenDTO?.AccountHolder != null ? purchaseResponse.accountTokenDTO.AccountHolder.UseEmail : false;
                        transaction.StoredValueInfo.isSMSChecked = purchaseResponse.accountTokenDTO?.AccountHolder != null ? purchaseResponse.accountTokenDTO.AccountHolder.UsePhone : false;
                        transaction.StoredValueInfo.LoyaltyStatus = purchaseResponse.LoyaltyStatus;
                        transaction.StoredValueInfo.GiftCardName = purchaseResponse.GiftCardName;
                    }
                    else
                    {
                        transaction.StoredValueInfo = new AccountInfo
                        {
                            Balance = Convert.ToDecimal(purchaseResponse.currentBalance),
                            Email = purchaseResponse.accountTokenDTO?.AccountHolder?.Email,
                            PhoneNumber = purchaseResponse.accountTokenDTO?.AccountHolder?.PhoneNumber,
                            isEmailChecked = purchaseResponse.accountTokenDTO?.AccountHolder != null ? purchaseResponse.accountTokenDTO.AccountHolder.UseEmail : false,
                            isSMSChecked = purchaseResponse.accountTokenDTO?.AccountHolder != null ? purchaseResponse.accountTokenDTO.AccountHolder.UsePhone : false,
                            LoyaltyStatus = purchaseResponse.LoyaltyStatus
                        };
                        // Points earned are copied only when the response has a LoyaltyStatus.
                        if (transaction.StoredValueInfo.LoyaltyStatus != null)
                        {
                            transaction.StoredValueInfo.LoyaltyStatus.EarnedPoints = purchaseResponse.PointsEarned;
                        }
                    }

                    // SaleDetails must be present; a null list throws into the catch after the
                    // card data was set but before the status is saved.
                    if (purchaseResponse.SaleDetails.Count > 0)
                    {
                        transaction.StoredValueInfo.AccountId = purchaseResponse.SaleDetails[0].accountId;
                    }

                    // For a split SALE or AUTH, AuthAmount records what was actually sent, which
                    // can be the capped gift card balance.
                    if (transaction.IsSplitPayment && transaction.TransactionType != TransactionType.CAPTURE && transaction.TransactionType != TransactionType.REVERSAL)
                    {
                        transaction.AuthAmount = details.totalAmount;
                    }
                    // A split payment keeps an existing TransactionId2 across its legs; otherwise
                    // a new timestamp id is generated on each success.
                    if (!transaction.IsSplitPayment || string.IsNullOrEmpty(transaction.TransactionId2))
                    {
                        transaction.TransactionId2 = transaction.GenerateTimestamp().ToString();
                    }

                    if (transaction.TransactionType == TransactionType.SALE)
                    {
                        // A response total below the grand total, rounded to cents with banker's
                        // rounding, is stored in LoyaltyDiscount; it holds the charged amount, not
                        // the difference. For example, 10.00 charged as 8.125 gives 8.12.
                        if (transaction.Sale.GrandTotal > Math.Round(decimal.Parse(purchaseResponse.totalAmount.ToString()), 2))
                        {
                            transaction.LoyaltyDiscount = Math.Round(decimal.Parse(purchaseResponse.totalAmount.ToString()), 2);
                            logger.Info(string.Format("Loyalty discount applied. Transaction ID: {0} Original amount: {1}, New amount: {2}", transaction.Id, transaction.Sale.GrandTotal, Math.Round(decimal.Parse(purchaseResponse.totalAmount.ToString()), 2)));
                        }
                    }
                    // SuppressEvents stays true across the status change and save, and
                    // RaisePendingEvents runs only after it is cleared.
                    transaction.SuppressEvents = true;
                    // An AUTH stays open as OPENAUTH for a later CAPTURE or VOID; every other type
                    // ends as SUCCESS.
                    if (details.saleType == "AUTH")
                    {
                        transaction.Status = CreditHandlerTransactionStatus.OPENAUTH;
                    }
                    else
                    {
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    }
                    creditHandlerService.SaveToDB(transaction);
                    transaction.SuppressEvents = false;
                    transaction.RaisePendingEvents();
                    // Only CAPTURE and SALE go to SaveSalesToDB, with GrandTotal replaced by the
                    // charged amount when a loyalty discount applied; that change happens after
                    // SaveToDB.
                    if (transaction.TransactionType == TransactionType.CAPTURE || transaction.TransactionType == TransactionType.SALE)
                    {
                        if (transaction.LoyaltyDiscount > 0)
                        {
                            transaction.Sale.GrandTotal = transaction.LoyaltyDiscount;
                        }
                        creditHandlerService.SaveSalesToDB(transaction);
                    }
                }
                else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.PaymentRequired)
                {
                    // A 402 body carries a detail field that is itself a JSON string; its
                    // AvailableFunds becomes the balance of a new gift card StoredValueInfo, so a
                    // following AUTH is capped at that amount by the gift card check above.
                    dynamic response = JsonConvert.DeserializeObject<Object>(contentTask.Result);
                    dynamic message = JsonConvert.DeserializeObject<Object>((string)response.detail);
                    transaction.StoredValueInfo = new AccountInfo
                    {
                        Balance = message.AvailableFunds,
                        GiftCard = true
                    };
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    // A failed SALE also drops its split-payment id and amount.
                    if (transaction.TransactionType == TransactionType.SALE)
                    {
                        transaction.TransactionId2 = string.Empty;
                        transaction.AuthAmount = 0.00m;
                    }
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    logger.Error("StoredVECASHCardPurchase Error: " + contentTask.Result);
                    // Matches text in TransactionResult, which holds every response appended for
                    // this transaction, so text from an earlier response can also set these flags.
                    // The checks run in order and only the first match applies.
                    if (transaction.TransactionResult.Contains("Insufficient funds"))
                    {
                        transaction.InsufficientFunds = true;
                    }
                    else if (transaction.TransactionResult.Contains("Invalid account token"))
                    {
                        transaction.IsNotRegistered = true;
                    }
                    else if (transaction.TransactionResult.Contains("Terms of Service"))
                    {
                        transaction.IsToSRequired = true;
                        GetTermsOfService(transaction);
                    }
                    else if (responseTask.Result.StatusCode == System.Net.HttpStatusCode.BadRequest || responseTask.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        is400Error = true;
                        logger.Error(string.Format("BiteBucks Reset Pin- Error: ({0} {1})", responseTask.Result, (int)responseTask.Result.StatusCode));
                    }
                    // USAT cards get a fixed Message on any of these failures, in addition to the
                    // flags above.
                    if(isUSATCard)
                    {
                        transaction.Message = "This is a USATCard";
                    }
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception ex)
            {
                // Exceptions leave Status as it was and nothing is saved.
                logger.Error(ex, "StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }
        }
        /// <summary>
        /// Fetches the equipment's current terms and stores them as a one-element TermsDTO array,
        /// which ApprovedTermsOfService reads at index 0. It uses isVECard as the caller left it;
        /// every caller in this class sets it true first. Failures change only TransactionResult.
        /// </summary>
        private void GetTermsOfService(TransactionData transaction)
        {
            try
            {
                var request = GetClientRequest(System.Net.Http.HttpMethod.Get, "/Terms/Equipment/" + kioskName);
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                transaction.TransactionResult += string.Format("({0} {1}) Length:{2}", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase, contentTask.Result.Length);
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    TermsDTO[] termsDTO = { JsonConvert.DeserializeObject<TermsDTO>(contentTask.Result) };
                    // Created when missing so the terms have somewhere to go, for example after a
                    // failed sale that had no account data.
                    if (transaction.StoredValueInfo == null)
                    {
                        transaction.StoredValueInfo = new AccountInfo();
                    }
                    transaction.StoredValueInfo.TermsDTO = termsDTO;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "GetTermsOfService Error - An unhandled exception has occurred while attempting GetTermsOfService");
            }
        }
        /// <summary>
        /// Posts a points claim for the phone number, using StoredValueInfo.Balance as the amount
        /// and a new id. isVECard is not set here, so the cash card URI is used only if an earlier
        /// call left it true. The outcome is saved either way, with TransactionResult holding only
        /// the status.
        /// </summary>
        public void ClaimPoints(TransactionData transaction)
        {

            try
            {
                var request = GetClientRequest(System.Net.Http.HttpMethod.Post, "/Loyalty/Points/Claim");
                PointsClaimDTO details = new PointsClaimDTO()
                {
                    Id = Guid.NewGuid(),
                    Phone = transaction.StoredValueInfo.PhoneNumber,
                    Amount = transaction.StoredValueInfo.Balance,
                    CreatedAt = DateTime.UtcNow,
                    EquipmentName = kioskName
                };
                request.Content = new StringContent(JsonConvert.SerializeObject(details), Encoding.UTF8, "application/json");
                transaction.TransactionRequest = JsonConvert.SerializeObject(details);
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                transaction.TransactionResult = string.Format("({0} {1})", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase);
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                }
                else
                {
                    logger.Error(string.Format("BiteBucks ApprovedTermsOfService Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                }
                creditHandlerService.SaveToDB(transaction);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "GetTermsOfService Error - An unhandled exception has occurred while attempting GetTermsOfService");
            }
        }
        /// <summary>
        /// This accepts the first loaded terms for the card token: the barcode, then
        /// transaction.Token, then StoredValueInfo.Barcode. For an account lookup (the login,
        /// BALANCE_INQUIRY) it then marks REGISTER. For any other type it retries the sale right
        /// away.
        /// </summary>
        public void ApprovedTermsOfService(TransactionData transaction)
        {
            try
            {
                var request = GetClientRequest(System.Net.Http.HttpMethod.Post, "/Terms/Accept");
                // TermsDTO[0] must exist, so GetTermsOfService has to have loaded terms first;
                // otherwise the exception is caught and nothing is saved.
                AccountHolderTermsDTO details = new AccountHolderTermsDTO()
                {
                    token = transaction.Barcode,
                    termsId = transaction.StoredValueInfo.TermsDTO[0].id
                };
                if (string.IsNullOrEmpty(transaction.Barcode) && !string.IsNullOrEmpty(transaction.Token))
                {
                    details.token = transaction.Token;
                }
                else if (string.IsNullOrEmpty(transaction.Barcode) && string.IsNullOrEmpty(transaction.Token))
                {
                    if (!string.IsNullOrEmpty(transaction.StoredValueInfo?.Barcode))
                    {
                        details.token = transaction.StoredValueInfo.Barcode;
                    }
                }
                request.Content = new StringContent(JsonConvert.SerializeObject(details), Encoding.UTF8, "application/json");
                // The stored request copy is the same body: a token and a terms id, with no PIN to
                // mask.
                transaction.TransactionRequest = JsonConvert.SerializeObject(details);
                var responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                responseTask.Wait();
                var contentTask = responseTask.Result.Content.ReadAsStringAsync();
                contentTask.Wait();
                transaction.TransactionResult = string.Format("({0} {1})", (int)responseTask.Result.StatusCode, responseTask.Result.ReasonPhrase);
                // The terms state is cleared before the outcome is checked, so a rejected
                // acceptance also ends with IsToSRequired false and no terms loaded.
                transaction.StoredValueInfo.NewTerms = false;
                transaction.StoredValueInfo.TermsDTO = null;
                transaction.IsToSRequired = false;
                if (responseTask.Result.IsSuccessStatusCode)
                {
                    if (transaction.TransactionType == TransactionType.BALANCE_INQUIRY)
                    {
                        transaction.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.REGISTER;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transaction);
                    }
                    else
                    {
                        // The retry runs StoredValueSales with the transaction's current
                        // TransactionType, so an AUTH is sent again as AUTH and that method sets
                        // and saves the status.
                        StoredValueSale(transaction);
                    }
                }
                else
                {
                    logger.Error(string.Format("BiteBucks ApprovedTermsOfService Error: ({0} {1})", contentTask.Result, (int)responseTask.Result.StatusCode));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "GetTermsOfService Error - An unhandled exception has occurred while attempting GetTermsOfService");
            }
        }
        /// <summary>
        /// Fixed capability answers for this handler; none of them depends on configuration.
        /// </summary>
        public bool HasPromotionCodes() => false;
        public bool HasFingerprint() => true;
        public bool HasOfflineCC() => true;
        public bool HasNFC() => true;
        public bool HasAuth() => true;
        public bool DeviceDriven() => false;
        /// <summary>
        /// Returns the text left by the last call that set ResultMessage.
        /// </summary>
        public string TransationErrorMessage() => ResultMessage;
        /// <summary>
        /// Follows isVECard, so the answer depends on the last classification or call that set it.
        /// </summary>
        public bool HasAccountManagement()
        {
            if (isVECard)
            {
                return true;
            }
            else
                return false;
        }

        public bool LoginCheckout()
        {
            return true;
        }
        public void MoreCardRegistation(TransactionData transaction)
        {
            logger.Error("BiteBucks doesn't support StoredValueRedeemPromo");
        }
        public void StoredValueRedeemPromoCode(TransactionData transaction)
        {
        }
        #endregion
    }
#pragma warning restore S112 // General exceptions should never be thrown
}
