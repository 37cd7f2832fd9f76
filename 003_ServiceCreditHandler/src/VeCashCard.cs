/*
 * Routes kiosk payment transactions either to a stored-value card web API or to the card
 * processors held in the heartland and uSAT fields. The choice depends on card prefixes, swipe
 * track data and transaction type. ProcessTransaction is the entry point. It reads the account
 * number, classifies swipes and barcodes, then either delegates to the processors or calls one of
 * the stored-value methods. Each stored-value method builds a request with GetClientRequest,
 * blocks on the shared HttpClient, maps the HTTP status onto the transaction's Status and flags,
 * and saves through creditHandlerService. The public flags isVECard, isUSATCard, isBAC and
 * is400Error are set by one call and read by later ones. isVECard decides which base URI and
 * Authorization header GetClientRequest uses, so most stored-value methods set it to true before
 * building a request.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using System.Web;
using DataModel;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using static Service.CreditHandler.TalveNo;
using Service.CreditHandler.VeCash;
using Service.Device;
using static System.Net.Mime.MediaTypeNames;

namespace Service.CreditHandler
{
    /// <summary>
    /// Implements ICreditHandlerClient. Its flags live on the instance and are not reset between
    /// transactions except where a method clears them, so results of one call can steer the next,
    /// as HasAccountManagement and GetClientRequest show.
    /// </summary>
    public class VeCashCard : ICreditHandlerClient
    {
        /// <summary>
        /// Services
        /// </summary>
        private ICreditHandlerService creditHandlerService;
        /// <summary>
        /// Read by the constructor for the kiosk name, token and offline setting. Most methods also
        /// read it again on each call, for prefixes, case sensitivity, tokenization and base URIs,
        /// so changes to those settings take effect without a new instance.
        /// </summary>
        private IConfigurationService configurationService;
        /// <summary>
        /// Handles every credit-card sale, auth, reversal and batch, and parses swipes whose track
        /// does not match StoredValuePrefixes.
        /// </summary>
        private Heartland heartland;
        /// <summary>
        /// Parses swipes that match StoredValuePrefixes, or every swipe while isConvertingBarcode
        /// is true.
        /// </summary>
        private USAT uSAT;
        /// <summary>
        /// Stays null until GetClientRequest runs for the first time, which the constructor's
        /// RequiredFields call does. After that the one instance is reused by every request method.
        /// </summary>
        private HttpClient client;

        private readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Member variables
        /// </summary>
        private bool offlineCC;
        /// <summary>
        /// Sent as the equipment name in the RequiredFields, terms, create-account and merge
        /// requests. It is read once at construction, so a renamed kiosk needs a new instance.
        /// </summary>
        private string kioskName;
        /// <summary>
        /// Base URI last chosen by GetClientRequest for the current isVECard value. It is rewritten
        /// on every request, so it only reflects the most recent call.
        /// </summary>
        private string uri;
        /// <summary>
        /// Account number taken from the transaction at the start of ProcessTransaction. The
        /// stored-value branches pass it to IsVeCashCard to decide whether to call the API.
        /// </summary>
        private string accountName;
        public string StoredValueName { get; private set; }
        /// <summary>
        /// Nothing in this class sets it to true. StoredValueSearchAccount reads it to choose the
        /// search field and to decide whether to merge, and resets it to false after handling any
        /// HTTP response.
        /// </summary>
        public bool isAddingNewCard;
        /// <summary>
        /// Cleared at the start of most API calls and set when the API answers 400 or 401.
        /// StoredValueConvertCard sets it on 403 instead. It stays readable by callers after the
        /// method returns.
        /// </summary>
        public bool is400Error;
        /// <summary>
        /// Cleared before each merge reply is examined and set only when a merge succeeds for a
        /// transaction that is not REGISTER_TOKEN.
        /// </summary>
        public bool isNewCardAddedToAccount;
        /// <summary>
        /// While true, GetCardDataType sends every swipe to the uSAT object without looking at
        /// track data. StoredValueVECardAccountDetails clears it on a POSSIBLE PARTIAL MATCH reply;
        /// nothing in this class sets it to true.
        /// </summary>
        public bool isConvertingBarcode;
        /// <summary>
        /// True selects the cash-card URI and Bearer header in GetClientRequest; false selects the
        /// TALVENOURI setting and the raw key header. It is true after construction because
        /// RequiredFields sets it.
        /// </summary>
        public bool isVECard;
        /// <summary>
        /// Passed to GetStoredValueVeCashCardNumber to choose which number a transaction reports.
        /// It is also OR-ed into ProcessTransaction's stored-value checks, changes the purchase
        /// failure message, and triggers the Track2 rebuild on a 404 from the account lookup.
        /// </summary>
        public bool isUSATCard;
        /// <summary>
        /// Set by IsVeCashCard when a barcode matched no prefix and tokenization is on. Cleared at
        /// the start of IsVeCashCard and GetCardDataType.
        /// </summary>
        public bool isBAC;
        /// <summary>
        /// Sent as the Bearer token on every cash-card request. It is read once in the constructor,
        /// before RequiredFields needs it.
        /// </summary>
        public string webToken;
        /// <summary>
        /// Cleared before examining the reply in several methods. On 403 it takes the API's detail
        /// text in create, update and merge, or the numeric status in StoredValueSearchAccount, for
        /// the caller to show.
        /// </summary>
        public string ResultMessage;
        /// <summary>
        /// Rebuilt from the comma-separated prefix setting on each IsBarcodePayment and
        /// IsVeCashCard call, with each entry trimmed. For example, a setting of "12, 34" gives
        /// ["12", "34"].
        /// </summary>
        private List<string> veCardPrefix;

        /// <summary>
        /// Built once in the constructor and never changed. A barcode or masked track that starts
        /// with one of these entries sets both isVECard and isUSATCard.
        /// </summary>
        private List<string> StoredValuePrefixes;



        /// <summary>
        /// Reads settings first because RequiredFields, called next, builds a cash-card request
        /// that needs kioskName and webToken. The constructor therefore makes a blocking HTTP call.
        /// StoredValuePrefixes is filled only after that call returns, and RequiredFields does not
        /// use it.
        /// </summary>
        public VeCashCard(ICreditHandlerService creditHandlerService, Heartland heartland, USAT uSAT, IConfigurationService configurationService)
        {
            this.heartland = heartland;
            this.uSAT = uSAT;
            this.configurationService = configurationService;
            this.creditHandlerService = creditHandlerService;

            StoredValueName = configurationService.GetValue(Service.Configuration.Enums.SettingNames.CREDITHANDLER_CASHCARD_STOREDVALUENAME);
            kioskName = configurationService.GetValue(SettingNames.NAME);
            // When true, StoredValueVeCardReLoad sends a card-funded reload even though its
            // dependent card sale has not yet succeeded, and marks that sale offline.
            offlineCC = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false);
            webToken = configurationService.GetValue(SettingNames.STOREDVALUECARD_WEBTOKEN);

            // Saves the kiosk's required registration fields into configuration. It also leaves
            // isVECard true, which is the state the instance starts in.
            RequiredFields();

            // Entries are compared with StartsWith as plain text. They are checked only after the
            // configured prefixes, and always case-sensitively.
            StoredValuePrefixes = new List<string>()
            {
                "639621",
                "639600",
                "6396", //for DEMO: any 6396** card
            };


        }

        /// <summary>
        /// Client handles batching for creditcard only. Needs revisiting.
        /// </summary>
        /// <param name="transactions"></param>
        public void BatchTransactions(List<TransactionData> transactions)
        {
            // The whole list goes to heartland unfiltered; this class keeps no batch of its own.
            heartland.BatchTransactions(transactions);
        }

        /// <summary>
        /// Returns true when IsVeCashCard accepts the barcode or, failing that, when the
        /// tokenization setting is on. A null or empty barcode returns false with isVECard cleared.
        /// Example: barcode "639621001" with no configured prefix matching it is accepted by
        /// IsVeCashCard through StoredValuePrefixes, so the method returns true.
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            bool barcodePayment = false;
            // Cleared up front so an empty barcode leaves isVECard false. A later GetClientRequest
            // then targets the TALVENOURI setting.
            isVECard = false;
            veCardPrefix = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX).Split(',').Select(p => p.Trim()).ToList();
            if (!string.IsNullOrEmpty(barcode))
            {
                if (IsVeCashCard(barcode))
                {
                    logger.Info($"IsBarcodePayment = True {barcode} is correct length for VECARD");
                    barcodePayment = true;
                }
                else
                {
                    // Reached only when IsVeCashCard returned false. The tokenization setting is
                    // read again here and can accept the barcode on its own.
                    if (configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_TOKENIZATION, true))
                    {
                        logger.Info($"IsBarcodePayment = True {barcode}. Tokenization is enabled.");
                        barcodePayment = true;

                    }
                    else
                    {

                        logger.Warn($"GetStoredValueCardNumber Barcode detected {barcode} is not VeCashcard");
                    }

                }
            }
            return barcodePayment;
        }

        /// <summary>
        /// Classifies a barcode in priority order. First come the configured prefixes, matched
        /// case-insensitively unless the case-sensitive setting is on. Then come the fixed
        /// StoredValuePrefixes, and last the tokenization setting as a catch-all. Example: with the
        /// prefix setting "VE" and case-insensitive matching, "ve1234" matches the first rule and
        /// sets only isVECard. "639621..." with no configured match sets isVECard and isUSATCard. A
        /// null or empty barcode clears isUSATCard and isBAC but leaves isVECard as it was, and
        /// returns that value.
        /// </summary>
        public bool IsVeCashCard(string barcode)
        {
            isUSATCard = false;
            isBAC = false;
            bool casesensitive = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_CASESENSITIVE, false);
            veCardPrefix = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX).Split(',').Select(p => p.Trim()).ToList();

            if (!string.IsNullOrEmpty(barcode))
            {
                if (!casesensitive)
                {
                    
                    // Not case sensitive, compare case insensitive.
                    if (veCardPrefix != null && veCardPrefix.Any(s => barcode.StartsWith(s, StringComparison.CurrentCultureIgnoreCase)))
                    {
                        // CurrentCultureIgnoreCase compares under the current thread culture, so
                        // the prefix "ve" matches a barcode starting "VE".
                        isVECard = true;
                    }
                    else if (StoredValuePrefixes.Any(barcode.StartsWith))   
                    {
                        isVECard = true;
                        // isUSATCard makes the account lookup and purchase use the uSAT form of
                        // the card number from GetStoredValueVeCashCardNumber.
                        isUSATCard = true;
                    }
                    else
                    {
                        // With tokenization on, any unmatched barcode is still accepted as a
                        // stored-value token and flagged isBAC. With it off, isVECard is cleared
                        // and the method returns false.
                        if (configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_TOKENIZATION, true))
                        {
                            isBAC = true;
                            isVECard = true;
                        }
                        else
                        {
                            isVECard = false;
                        }
                    }
                }
                else
                {
                    // Case sensitive, compare case sensitive.
                    if (veCardPrefix != null && veCardPrefix.Any(barcode.StartsWith))
                    {
                        isVECard = true;
                    }
                    else if (StoredValuePrefixes.Any(barcode.StartsWith))
                    {
                        isVECard = true;
                        isUSATCard = true;
                    }
                    else
                    {
                        // Same fallback as the case-insensitive branch; the two branches differ
                        // only in how configured prefixes are compared.
                        if (configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_TOKENIZATION, true))
                        {
                            isBAC = true;
                            isVECard = true;
                        }
                        else
                        {
                            isVECard = false;
                        }
                    }
                }
            }

            // Returns the shared field rather than a local, so the answer persists and steers the
            // next GetClientRequest and HasAccountManagement.
            return isVECard;
        }

        /// <summary>
        /// Reports no barcode payment capability to the interface caller, whatever IsBarcodePayment
        /// would answer for a given barcode.
        /// </summary>
        public bool HasBarcodePayment()
        {
            return false;
        }

        /// <summary>
        /// Decides whether uSAT or heartland parses a swipe. The flags persist on the instance, so
        /// when ProcessTransaction classifies several swipes, the last swipe decides isUSATCard. On
        /// the heartland path isVECard is left as it was.
        /// </summary>
        public void GetCardDataType(CardData cardData)
        {
            isBAC = false;
            // While isConvertingBarcode is true, the masked track is not inspected and uSAT always
            // parses the swipe.
            if (!isConvertingBarcode)
            {
                // Skips the first character of the masked track and matches the next six against
                // the prefixes, so "X639621..." matches "639621". A null track yields an empty
                // string, which never matches and routes the swipe to Heartland.
                if (StoredValuePrefixes.Any(new string(cardData.Track2Masked?.Substring(1).Take(6).ToArray()).StartsWith))
                {
                    isVECard = true;
                    isUSATCard = true;
                    uSAT.GetCardDataType(cardData);
                }
                else
                {
                    isUSATCard = false;
                    heartland.GetCardDataType(cardData);
                }
            }
            else
            {
                isVECard = true;
                isUSATCard = true;
                uSAT.GetCardDataType(cardData);
            }
        }

        /// <summary>
        /// Dispatches on TransactionType. Each branch either finishes the transaction itself or
        /// hands it to a method that sets Status and saves. After the switch, a transaction still
        /// in PROCESSING is moved to SUBMITTED and saved, which covers branches that made no
        /// request. accountName is computed with whatever isUSATCard value earlier calls left,
        /// before the SALE branch reclassifies swipes.
        /// </summary>
        public void ProcessTransaction(TransactionData transaction)
        {
            // Reset so a 400 or 401 from an earlier transaction is not reported for this one.
            is400Error = false;
            accountName = transaction.GetStoredValueVeCashCardNumber(isUSATCard);
            // Whether transaction is successful or not notify the service the transaction has begun so it can notify the UI
            creditHandlerService.NewAttempt(transaction);

            switch (transaction.TransactionType)
            {
                case TransactionType.SALE:
                    // Lets uSAT or heartland parse each swipe. For stored-value sales, the flags
                    // this sets are rewritten by the IsVeCashCard call just below.
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));

                    if (transaction.IsStoredValue())
                    {
                        // IsVeCashCard runs first and rewrites isUSATCard, so the right-hand
                        // operand reads the value just derived from accountName, not the one
                        // GetCardDataType set. When neither holds, no request is made and the
                        // final PROCESSING check applies.
                        if (IsVeCashCard(accountName) || isUSATCard)
                        {
                            StoredValueVECardPurchase(transaction);
                        }
                    }
                    else
                    {
                        //check if zero price to avoid creditsale error
                        if (transaction.GetGrandTotal() > 0)
                        {
                            // CreditSale sets heartland's isVECard flag before delegating the
                            // charge.
                            CreditSale(transaction);
                        }
                        else
                        {
                            // Mark transaction as success because the transaction is zero amount
                            transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                            // The id is whole seconds since the Unix epoch, so two zero-amount
                            // transactions created in the same second get the same TransactionId.
                            transaction.TransactionResult = $"SUCCESS - Zero amount transaction {transaction.TransactionId}";
                            transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                            // Sales rows are written only when this is not a reload, so a
                            // zero-total reload is kept as a transaction record but not as a sale.
                            if (transaction.ReloadAmount == 0)
                            {
                                //Service should handle saving locally prior to sending to Portal
                                // in case portal / network is offline. Merge conflicts will be handled when syncing.
                                creditHandlerService.SaveSalesToDB(transaction);
                            }
                            // Saved as SUCCESS, so the PROCESSING check after the switch does not
                            // save it a second time.
                            creditHandlerService.SaveToDB(transaction);
                        }


                    }
                    break;
                case TransactionType.BALANCE_INQUIRY:
                    // Same left-to-right order as the sale branch, with no swipe classification
                    // first. isUSATCard here comes only from IsVeCashCard on accountName.
                    if (IsVeCashCard(accountName) || isUSATCard)
                    {
                        StoredValueVECardAccountDetails(transaction);
                    }
                    break;
                case TransactionType.REGISTER_TOKEN:
                    // Registration is done as a merge through StoredValueAddNewCardToAccount,
                    // which sends Token rather than Barcode for this transaction type.
                    RegisterToken(transaction);
                    break;
                case TransactionType.UNREGISTER_TOKEN:
                    // No request is sent. Success is recorded locally when StoredValueInfo and
                    // Token are both set.
                    UnregisterToken(transaction);
                    break;
                case TransactionType.RELOAD:
                    // As in the other stored-value branches, IsVeCashCard on accountName sets
                    // isUSATCard before it is read.
                    if (IsVeCashCard(accountName) || isUSATCard)
                    {
                        StoredValueVeCardReLoad(transaction);
                    }
                    break;

                case TransactionType.AUTH:
                    // Auth uses the same zero-total handling as the sale branch but does not check
                    // for stored value. Every non-zero auth goes to CreditAuth and so to
                    // heartland.
                    if (transaction.GetGrandTotal() > 0)
                    {
                        CreditAuth(transaction);
                    }
                    else
                    {
                        // Mark transaction as success because the transaction is zero amount
                        transaction.TransactionId = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
                        transaction.TransactionResult = $"SUCCESS - Zero amount transaction {transaction.TransactionId}";
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        if (transaction.ReloadAmount == 0)
                        {
                            creditHandlerService.SaveSalesToDB(transaction);
                        }
                        creditHandlerService.SaveToDB(transaction);
                    }
                    break;
                case TransactionType.REVERSAL:
                    // Swipes are classified for reversals too. Only non-stored-value transactions
                    // are sent to heartland; stored-value ones make no request here.
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));

                    if (!transaction.IsStoredValue())
                    {
                        // heartland's flag is set before the call, the same way CreditSale and
                        // CreditReversal do it.
                        heartland.isVECard = true;
                        heartland.CreditReversal(transaction);
                    }
                    break;
                default:
                    // Unknown types fail and are saved immediately, so they never reach the
                    // SUBMITTED step below.
                    logger.Error("VeCashCard - Transaction Type: " + transaction.TransactionType.ToString() + " - is unknown");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                    break;
            }

            // A transaction still in PROCESSING here had no final outcome from its branch, for
            // example a stored-value check that did not pass or a method that only logged an
            // exception. It is saved once as SUBMITTED.
            if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
            {
                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                creditHandlerService.SaveToDB(transaction);
            }
        }

        /// <summary>
        /// Builds a request for either TalveNo or the cash-card API, depending on isVECard.
        /// </summary>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string action, Dictionary<string, string> queryString = null)
        {
            // The URI is built before the try, so a malformed base URI or action throws to the
            // caller. Failures inside the try are logged and return null.
            HttpRequestMessage ClientRequest = null;
            Uri ClientUri;
            StringBuilder query = new StringBuilder();

            // isVECard is read at call time, which is why the stored-value methods set it before
            // asking for a request.
            if (!isVECard)
            {
                uri = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOURI);
                // The TALVENOURI path appends the action as given. No api-version and no
                // queryString entries are added even when queryString is passed.
                ClientUri = new Uri(uri + action);
            }
            else
            {
                uri = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_URI);

                // VECASH api version
                var additionalProperties = new Dictionary<string, string>
                {
                    {"api-version", "3.1"}
                };

                if (queryString != null)
                {
                    // The api-version pair always comes first in the query. A caller key named
                    // "api-version" makes ToDictionary throw on the duplicate, and because this
                    // runs before the try it escapes this method. Example: {"a":"b"} gives
                    // "?api-version=3.1&a=b".
                    additionalProperties = additionalProperties.Concat(queryString).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
                }
                // api-version goes on every request; after query text written into the action
                // string it follows an "&".
                bool first = !action.Contains("?");
                // Example: the action "/Tokens/validate?token=a" already contains "?", so the loop
                // writes "&api-version=3.1" and the URI ends
                // "/Tokens/validate?token=a&api-version=3.1". The action "/sales" gets
                // "?api-version=3.1".
                foreach (KeyValuePair<string, string> property in additionalProperties)
                {
                    if (!first)
                    {
                        query.Append("&");
                    }
                    else
                    {
                        query.Append("?");
                    }

                    // Keys and values are percent-escaped here. The action string is not, so
                    // callers escape their own path segments with EscapePathSegment and their
                    // query values with HttpUtility.UrlEncode.
                    query.AppendFormat("{0}={1}", Uri.EscapeDataString(property.Key), Uri.EscapeDataString(property.Value));
                    first = false;
                }

                // Base URI, action and query are joined by plain string concatenation, with no
                // separator added between them.
                ClientUri = new Uri(uri + action + query.ToString());
            }



            try
            {
                // The TALVENOTOKEN key is read on every request, including cash-card requests that
                // send the Bearer token instead.
                var uscKey = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOTOKEN);


                // The client and the ServicePointManager settings are set up together on the first
                // request only. ServicePointManager settings are static and apply to the whole
                // process.
                if (client == null)
                {
                    // Sets TLS 1.2 as the protocol for ServicePointManager-managed connections
                    // across the process.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    // DNS lookups are cached for one minute (60000 ms).
                    ServicePointManager.DnsRefreshTimeout = (int)(TimeSpan.FromMinutes(1.0).TotalMilliseconds);

                    // Gzip and deflate replies are decompressed before ReadAsStringAsync sees
                    // them.
                    client = new HttpClient(new HttpClientHandler()
                    {
                        AutomaticDecompression = System.Net.DecompressionMethods.GZip | System.Net.DecompressionMethods.Deflate
                    });
                }

                if (!uri.EndsWith("/"))
                    uri += "/";

                ClientRequest = new HttpRequestMessage(method, ClientUri);

                if (!isVECard)
                {
                    // The TalveNo key is sent as the raw Authorization value, while the
                    // cash-card path uses a Bearer token.
                    ClientRequest.Headers.Add("Authorization", uscKey);
                    // Only the TALVENOURI path sends an explicit JSON Accept header.
                    ClientRequest.Headers.Add("Accept", "application/json");
                }
                else
                {
                    // webToken was read once in the constructor, so a changed token in settings
                    // takes effect only for a new instance.
                    ClientRequest.Headers.Add("Authorization", "Bearer " + webToken);
                }

                // Pooled connections to this endpoint are closed after one minute (60000 ms), so
                // new connections are opened and fresh DNS answers are used.
                ServicePointManager.FindServicePoint(ClientUri).ConnectionLeaseTimeout = (int)(TimeSpan.FromMinutes(1.0).TotalMilliseconds);
            }
            catch (Exception e)
            {
                // Returns null after logging. Callers pass the result straight to SendAsync, which
                // rejects a null request and throws into the caller's own catch block.
                logger.Error(e, "An unhandled exception occurred while creating a request " + uri + action);
            }
            return ClientRequest;
        }


        /// <summary>
        /// Fetches the required registration fields for this kiosk and writes them into
        /// configuration. Non-success replies, exceptions and an unreachable API are all left with
        /// the stored setting unchanged.
        /// </summary>
        public void RequiredFields()
        {
            HttpResponseMessage response = null;
            // Forces the cash-card URI and Bearer header. This runs during construction, before
            // any transaction has set the flag.
            isVECard = true;
            try
            {
                // EscapePathSegment turns an empty kiosk name into an empty segment, giving
                // "/Equipment//RequiredFields".
                HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "/Equipment/" + EscapePathSegment(kioskName) + "/RequiredFields", null);
                
                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                // Blocks the calling thread until the reply arrives. The only limit is
                // HttpClient's own timeout, which is not changed here.
                results.Wait();
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                if (response.IsSuccessStatusCode)
                {
                    // Round-tripping through VeCashCardRequiredFields keeps only the properties
                    // that type maps, since Json.NET skips unknown JSON members by default.
                    var requiredFields = JsonConvert.DeserializeObject<VeCashCardRequiredFields>(readTask.Result);
                    configurationService.SetValue(SettingNames.STOREDVALUE_REQUIRED_FIELDS, JsonConvert.SerializeObject(requiredFields));
                    configurationService.SaveToDB(true);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "VeCashCard an unhandled exception has occurred while attempting to getting RequiredFields");
            }
        }
        /// <summary>
        /// Percent-escapes a value as one path segment. For example, "a/b c" becomes "a%2Fb%20c",
        /// so a slash in an id cannot add a path level. Null or empty input gives an empty string.
        /// </summary>
        private static string EscapePathSegment(string value)
        {
            return string.IsNullOrEmpty(value) ? string.Empty : Uri.EscapeDataString(value);
        }

        /// <summary>
        /// Delegates to the merge call when StoredValueInfo is present. Without it nothing is sent,
        /// and the status is left for ProcessTransaction's final check.
        /// </summary>
        private void RegisterToken(TransactionData transaction)
        {
            try
            {

                if (transaction.StoredValueInfo != null)
                { 
                    StoredValueAddNewCardToAccount(transaction);                               
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "VecashCard an unhandled exception has occurred while trying to Register Fingerprint on Transaction:" + transaction.TransactionId);
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }
        }
        /// <summary>
        /// Makes no network call. With both StoredValueInfo and Token present, it logs and saves
        /// SUCCESS; otherwise the transaction is left untouched.
        /// </summary>
        private void UnregisterToken(TransactionData transaction)
        {
            try
            {
                if (transaction.StoredValueInfo != null && transaction.Token != null)
                {
                    logger.Info($"TalveNo Unregister Token: {transaction.Id} Success");
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "VecashCard an unhandled exception has occurred while trying to Unregister fingerprint on Transaction:" + transaction.TransactionId);
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }
        }

        /// <summary>
        /// Sets heartland's isVECard flag before delegating, as CreditReversal does; CreditAuth
        /// delegates without setting it.
        /// </summary>
        public void CreditSale(TransactionData transaction)
        {
            heartland.isVECard = true;
            heartland.CreditSale(transaction);
        }

        /// <summary>
        /// Loads value onto a stored-value account; a positive ReloadAmount is required. For a
        /// card-funded reload with no ReloadTransaction yet, it first builds, saves and submits a
        /// dependent credit-card sale. The load is then sent only if that sale succeeded, or if
        /// offline card sales are enabled. Cash reloads are sent immediately. Any exception saves
        /// the transaction as FAILURE.
        /// </summary>
        public void StoredValueVeCardReLoad(TransactionData transaction)
        {
            isVECard = true;

            try
            {
                if (transaction.ReloadAmount > 0)
                {
                    if (transaction.ReloadTransaction == null)  //if stored value NFC reload
                    {
                        if (transaction.CardSwipes.Where(x => x.CardType == CardType.CREDIT).Any())  //if mixed cash/credit  card
                        {
                            // Hack to get accurate cc bin type of stored value card
                            transaction.CardSwipes.ForEach(x => GetCardDataType(x));

                            // The dependent sale carries only the credit swipes and charges
                            // exactly ReloadAmount as one item. For example, a 20.00 reload gives
                            // GrandTotal 20.00 and one SaleItem priced 20.00 with quantity 1.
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
                                Offline = transaction.Offline
                            };

                            // Saved first so its database id exists and can be linked through
                            // ReloadTransactionId before it is submitted.
                            transaction.ReloadTransaction.Id = creditHandlerService.SaveToDB(transaction.ReloadTransaction);
                            transaction.ReloadTransactionId = transaction.ReloadTransaction.Id;
                            // From here the parent transaction reports the dependent card sale as
                            // its Sale.
                            transaction.Sale = transaction.ReloadTransaction.Sale;
                            // The status checked below is whatever SubmitTransaction leaves on the
                            // dependent sale; it starts out as SUBMITTED.
                            creditHandlerService.SubmitTransaction(transaction.ReloadTransaction);
                        }
                    }

                    bool continueReload = false;

                    // An existing TransactionId2 is kept, so a retried transaction reuses the same
                    // idempotency value.
                    if (string.IsNullOrEmpty(transaction.TransactionId2))
                        transaction.TransactionId2 = Guid.NewGuid().ToString(); //IdempotencyToken

                    // accountToken is StoredValueInfo.Barcode, so StoredValueInfo must be set; if
                    // it is null, the throw is caught and the reload fails. The id is a fresh GUID
                    // on each call. The date goes out in UTC with milliseconds, so local 10:00 at
                    // UTC−5 is sent as 15:00:00.000Z.
                    ReloadCashCardDto reloadCashCardDto = new ReloadCashCardDto()
                    {
                        id = Guid.NewGuid(),
                        accountToken = transaction.StoredValueInfo.Barcode,
                        equipmentId = configurationService.GetValue(SettingNames.NAME),
                        saleType = "LOAD",
                        fundingUnit = "usd",
                        totalAmount = (double)transaction.ReloadAmount,
                        transactionDate = transaction.TransactionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
                    };

                    // Cash reloads skip all dependent-sale checks.
                    if (transaction.TransactionMethod == TransactionMethod.CASH)
                    {
                        reloadCashCardDto.load_type = "cash";
                        continueReload = true;
                    }
                    else
                    {
                        // Check dependant transaction for success
                        if (transaction.ReloadTransaction?.Status != CreditHandlerTransactionStatus.FAILURE)
                        {
                            // Reached when the dependent sale did not fail, and also when there is
                            // none, because a null ReloadTransaction compares unequal to FAILURE.
                            reloadCashCardDto.load_type = "card";
                            if (transaction.ReloadTransaction?.Status == CreditHandlerTransactionStatus.SUCCESS)
                            {
                                continueReload = true;
                            
                                logger.Info($"VECashCard Reload: ID:{transaction.Id} Dependent Credit Card Transaction has been approved ID:{transaction.ReloadTransactionId} Amount:{transaction.ReloadTransaction.ReloadAmount:c}");
                            }
                            else
                            {
                                // With offline card sales enabled, the dependent card sale is
                                // marked offline and the reload request goes out now.
                                if (offlineCC && transaction.ReloadTransaction != null)
                                {
                                    transaction.ReloadTransaction.Offline = true;
                                    continueReload = true;
                                    // We will reload offline and process the CC transaction when we can later before upload
                                }
                            }
                        }
                        else
                        {
                            // TransactionResult is appended to, so any earlier text stays ahead of
                            // the failure note.
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            transaction.TransactionResult += $"VeCashCard Reload Failure: Dependent CreditSale transaction ID:({transaction.ReloadTransaction.Id}) failure";
                            creditHandlerService.SaveToDB(transaction);
                        }
                    }
                    // With a non-cash method, no dependent sale and no success, continueReload
                    // stays false. No request is sent and the status is left for
                    // ProcessTransaction's final check.
                    if (continueReload)
                    {
                        SendReload(transaction, reloadCashCardDto);
                    }
                }
                else
                {
                    // A zero or negative amount fails without contacting the API.
                    logger.Error("StoredValueLoad Error - No Reload Amount specified");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValueLoad Error - An unhandled exception has occurred while trying to reload a stored value card");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }

        }
        /// <summary>
        /// Posts the load to /sales and maps the reply. Success updates balance and ids and saves
        /// both the reload row and the transaction. A 400 or 401 sets is400Error, and any other
        /// status is parsed as a decline. Each path, including the catch, ends with Status set and
        /// the transaction saved.
        /// </summary>
        public void SendReload(TransactionData transaction, ReloadCashCardDto reloadCashCardDto)
        {
            try
            {
                HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "/sales", null);
                is400Error = false;
                // The body is serialized before card_number is overwritten, so only the copy kept
                // in TransactionRequest carries the mask text.
                request.Content = new StringContent(JsonConvert.SerializeObject(reloadCashCardDto), Encoding.UTF8, "application/json");
                // Redact card number
                reloadCashCardDto.card_number = transaction.Barcode?.Length > 0 ? "**** BARCODE ****" : "**** CARD_SWIPE ****";

                transaction.TransactionRequest = JsonConvert.SerializeObject(reloadCashCardDto);
                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                // Overwrites any earlier TransactionResult with the status and the raw body, for
                // example "(200 OK) {...}".
                transaction.TransactionResult = $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) {readTask.Result}";

                if (results.Result.IsSuccessStatusCode)
                {

                    // Parsing starts at the first "{", which skips any text before the JSON
                    // object. With no "{" present, IndexOf returns -1 and Substring throws into
                    // the catch.
                    PurchaseResponseVECASHDto purchaseResponseDto = JsonConvert.DeserializeObject<PurchaseResponseVECASHDto>(readTask.Result.Substring(readTask.Result.IndexOf("{")));

                    logger.Info($"VeCashCard Reload Success: AccountId: {purchaseResponseDto.id} New Available Balance: {purchaseResponseDto.currentBalance} ");

                    //start@20210818
                    transaction.StoredValueInfo.AccountId = purchaseResponseDto.id.ToString();
                    transaction.StoredValueInfo.Balance = (decimal)purchaseResponseDto.currentBalance;
                    // AccountId and TransactionId both take the sale id returned by the API.
                    transaction.TransactionId = purchaseResponseDto.id.ToString();
                    transaction.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.RELOAD;
                    //end@20210818

                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveReloadToDB(transaction);
                    creditHandlerService.SaveToDB(transaction);
                }
                else if (results.Result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                        results.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    // 400 and 401 replies are recorded without parsing the body.
                    is400Error = true;
                    logger.Error($"VeCashCard GetAccountInfo Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {

                    // A decline body is parsed from its first "{". A body without JSON throws into
                    // the catch, which fails the reload as well.
                    DeclinedResponseDto purchaseResponseDto = JsonConvert.DeserializeObject<DeclinedResponseDto>(readTask.Result.Substring(readTask.Result.IndexOf("{")));

                    logger.Error($"VeCashCard Reload Failure: ({(int)results.Result.StatusCode} {results.Result.ReasonPhrase})" +
                        $"  {purchaseResponseDto.code}: {purchaseResponseDto.message}");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);
            }
        }

        /// <summary>
        /// Looks up the account holder for the transaction's card number and rebuilds
        /// StoredValueInfo from the reply. It then picks the account whose token matches Barcode,
        /// or Token when Barcode is empty. A 404 becomes a registration prompt, or an
        /// unregistered-card message for a uSAT partial match. A body mentioning Terms of Service
        /// triggers GetTermsOfService. Exceptions are only logged, leaving Status unchanged.
        /// </summary>
        public void StoredValueVECardAccountDetails(TransactionData transaction)
        {
            HttpResponseMessage response = null;
            isVECard = true;
            try
            {
                // The card number comes from GetStoredValueVeCashCardNumber with the current
                // isUSATCard and is escaped as a single path segment.
                HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "/Accounts/" + EscapePathSegment(transaction.GetStoredValueVeCashCardNumber(isUSATCard)) +"/AccountHolder");

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();
                is400Error = false;
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                // Appends the status and the body length, not the body itself, to
                // TransactionResult.
                transaction.TransactionResult += $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) Length:{readTask.Result.Length}";

                if (results.Result.IsSuccessStatusCode)
                {
                    var userAccountDetailsDto = JsonConvert.DeserializeObject<VECashAccountDetailsDto>(readTask.Result);

                    // StoredValueInfo is about to be replaced, so the incoming
                    // StoredValueTransactionType is captured first.
                    StoredValueTransactionType storedValueTransactionType = StoredValueTransactionType.ACCOUNTINFO;

                    if (transaction.StoredValueInfo?.StoredValueTransactionType != null)
                    {
                        storedValueTransactionType = transaction.StoredValueInfo.StoredValueTransactionType;
                    }

                    // The new AccountInfo holds only what the reply supplies plus the card number.
                    // Fields the old one had, such as PinNumber, are dropped.
                    transaction.StoredValueInfo = new AccountInfo
                    {
                        
                        AccountHolderId = userAccountDetailsDto.Id.ToString(),
                        Barcode = transaction.GetStoredValueVeCashCardNumber(isUSATCard),
                        Balance = (decimal)userAccountDetailsDto.CurrentBalance,
                        FirstName = userAccountDetailsDto.FirstName,
                        LastName = userAccountDetailsDto.LastName,
                        Email = userAccountDetailsDto.Email,
                        PhoneNumber = userAccountDetailsDto.PhoneNumber,
                        isSMSChecked = userAccountDetailsDto.UsePhone, 
                        isEmailChecked = userAccountDetailsDto.UseEmail,
                        
                    };

                    //start@11ago2021
                    transaction.StoredValueInfo.PasskitStatus = userAccountDetailsDto.PasskitStatus ?? 0; //unknown
                    transaction.StoredValueInfo.PasskitUri = userAccountDetailsDto.PasskitUri;
                    transaction.StoredValueInfo.NewTerms = userAccountDetailsDto.NewTerms;
                    transaction.StoredValueInfo.TermsDTO = userAccountDetailsDto.Terms;
                    //End@11ago2021

                    if (userAccountDetailsDto.Accounts != null && userAccountDetailsDto.Accounts.Length > 0)
                    {
                        // Barcode is matched first when set; Token is tried only when Barcode is
                        // empty. The first account whose own Token, or any entry in its
                        // AccountTokens, equals the value supplies AccountId.
                        if (!string.IsNullOrEmpty(transaction.Barcode))
                        {
                            string accountId = userAccountDetailsDto.Accounts
                                .Where(a => (a.AccountTokens != null && a.AccountTokens.Any(t => t.Token == transaction.Barcode))
                                    || a.Token == transaction.Barcode)
                                .Select(a => a.Id)
                                .FirstOrDefault();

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
                            string accountId = userAccountDetailsDto.Accounts
                                .Where(a => (a.AccountTokens != null && a.AccountTokens.Any(t => t.Token == transaction.Token))
                                    || a.Token == transaction.Token)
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

                    //Keep Passkit status open only for this transaction. Do not persist in db 
                    if ((storedValueTransactionType != StoredValueTransactionType.ACCOUNTINFO) && (storedValueTransactionType == StoredValueTransactionType.PASSKIT))
                    {
                        // Only PASSKIT is copied back onto the new StoredValueInfo. Any other
                        // incoming type is replaced by the AccountInfo default.
                        transaction.StoredValueInfo.StoredValueTransactionType = storedValueTransactionType;
                    }

                    logger.Info($"VeCashCard GetAccountInfo Success: AccountHolderId: {transaction.GetStoredValueVeCashCardNumber(isUSATCard)} Balance: {userAccountDetailsDto.CurrentBalance}");
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                    creditHandlerService.SaveToDB(transaction);
                }
                else if (results.Result.StatusCode == System.Net.HttpStatusCode.NotFound)
                {
                    // The body must be exactly the JSON string "POSSIBLE PARTIAL MATCH", with the
                    // quotes, and only uSAT cards test for it.
                    if ((isUSATCard) && (readTask.Result== "\"POSSIBLE PARTIAL MATCH\""))
                    {
                        // The barcode becomes the part of the first swipe's Track2 before "=". For
                        // example, "1234=5678" gives "1234". A transaction with no swipes throws
                        // into the catch.
                        transaction.Barcode = transaction.CardSwipes[0].Track2.Split('=')[0];
                        transaction.Message = "UsatCardNotRegistered";
                        transaction.StoredValueInfo = new AccountInfo();
                        
                        isConvertingBarcode = false;
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        logger.Info("VeCashCard GetAccountInfo Failure: AccountHolderId: " + transaction.GetStoredValueVeCashCardNumber(isUSATCard) + " - POSSIBLE PARTIAL MATCH");

                    }
                    else
                    {
                        if (isUSATCard)
                        {
                            // For uSAT cards the barcode is rebuilt from Track2 here as well,
                            // before it is stored as AccountId below.
                            transaction.Barcode = transaction.CardSwipes[0].Track2.Split('=')[0];
                        }

                        // The 404 leaves a StoredValueInfo of type REGISTER with the card number
                        // as AccountId, then saves FAILURE.
                        transaction.StoredValueInfo = new AccountInfo
                        {
                            AccountId = transaction.Barcode,
                            StoredValueTransactionType = StoredValueTransactionType.REGISTER
                        };
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);

                    }
                }
                else if (readTask.Result.Contains("Terms of Service"))
                {
                    // This test comes before the 400/401 test, so a 400 whose body mentions Terms
                    // of Service is handled as a terms prompt and does not set is400Error.
                    transaction.IsToSRequired = true;


                    // GetTermsOfService attaches the current terms to StoredValueInfo before the
                    // failure is saved.
                    GetTermsOfService(transaction);
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;

                    creditHandlerService.SaveToDB(transaction);

                    logger.Info("VeCashCard GetAccountInfo Failure: AccountHolderId: " + transaction.GetStoredValueVeCashCardNumber(isUSATCard) + " - Terms of Service");
                }
                else if (results.Result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                        results.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error($"VeCashCard GetAccountInfo Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {

                    logger.Error($"VeCashCard GetAccountInfo Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }


            }
            catch (Exception e)
            {
                // Only logs. Status is not changed here, so ProcessTransaction's final PROCESSING
                // check decides what is saved.
                logger.Error(e, "VeCashCard an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }

        }
        /// <summary>
        /// Checks an account holder's PIN by fetching the holder with it. On success the
        /// transaction is marked TOKEN method and SUCCESS, and the reply body is not read beyond
        /// its length.
        /// </summary>
        public void StoredValueVECardAccountInfoDetails(TransactionData transaction)
        {
            HttpResponseMessage response = null;
            isVECard = true;
            try
            {
                // The action already contains "?", so GetClientRequest appends "&api-version=3.1".
                // HttpUtility.UrlEncode writes a space in the PIN as "+".
                HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "/AccountHolders/" + EscapePathSegment(transaction.StoredValueInfo.AccountHolderId) + "?PIN=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.PinNumber));

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();
                is400Error = false;
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                transaction.TransactionResult += $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) Length:{readTask.Result.Length}";

                if (results.Result.IsSuccessStatusCode)
                { 
                    logger.Info("TalveNo GetAccountInfo Success: AccountId: " + transaction.GetStoredValueVeCashCardNumber(isUSATCard));


                    //start@20190429
                    transaction.TransactionMethod = TransactionMethod.TOKEN;
                    //end@20190429
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                    creditHandlerService.SaveToDB(transaction);
                }
                else if (results.Result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                        results.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error($"VeCashCard GetAccountInfo Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    logger.Error($"VeCashCard GetAccountInfo Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }


            }
            catch (Exception e)
            {
                logger.Error(e, "TalveNo an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }

        }
        /// <summary>
        /// Validates a card barcode against the card ID the user entered. On success it copies the
        /// API's account holder id, account id and token onto the transaction and sets Message to
        /// "ConverIDMatched". Any non-success other than 400 or 401 is reported as "Card Id does
        /// not match".
        /// </summary>
        public void StoredValueCheckConvertCardWithID(TransactionData transaction)
        {
            HttpResponseMessage response = null;
            isVECard = true;
            try
            {

                // Both barcode and card ID are URL-encoded into the query, and StoredValueInfo
                // must be non-null.
                HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "/Tokens/validate?token=" + HttpUtility.UrlEncode(transaction.Barcode) + "&validationText=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.CardID));

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();
                is400Error = false;
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                transaction.TransactionResult += $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) Length:{readTask.Result.Length}";

                if (results.Result.IsSuccessStatusCode)
                {
                    var checkIDresult = JsonConvert.DeserializeObject<VECashTokenValidate>(readTask.Result);

                    logger.Info("VeCashCard Check CARDID Success: AccountId: " + transaction.GetStoredValueVeCashCardNumber(isUSATCard));


                    //start@20190429
                    transaction.Message = "ConverIDMatched";
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                    transaction.TransactionMethod = TransactionMethod.TOKEN;
                    transaction.StoredValueInfo.AccountHolderId = checkIDresult.AccountHolderId;
                    transaction.StoredValueInfo.AccountId = checkIDresult.AccountId;

                    // Token is replaced by the API's token. StoredValueConvertCard uses it to
                    // build its claim path.
                    transaction.Token = checkIDresult.Token;
                    //end@20190429
                    creditHandlerService.SaveToDB(transaction);
                }
                else if (results.Result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                        results.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error($"VeCashCard Check CARDID Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    logger.Error($"VeCashCard Check CARDID Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Message = "Card Id does not match";
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }


            }
            catch (Exception e)
            {
                logger.Error(e, "TalveNo an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }
        }

        /// <summary>
        /// Claims a token for an account holder. It posts the barcode, card ID and PIN to the
        /// token's claim path, and on success clears Token and rebuilds StoredValueInfo from the
        /// returned holder. It relies on Token and the StoredValueInfo ids already being set, as
        /// StoredValueCheckConvertCardWithID leaves them.
        /// </summary>
        public void StoredValueConvertCard(TransactionData transaction)
        {
            HttpResponseMessage response = null;
            isVECard = true;
            try
            {

                HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "/Tokens/" + EscapePathSegment(transaction.Token) + "/claim");

                var checkvaluecardclaim = new VECashTokenValidate
                {
                    AccountId = transaction.StoredValueInfo.AccountId,
                    AccountHolderId = transaction.StoredValueInfo.AccountHolderId,
                    Password = transaction.StoredValueInfo.PinNumber,
                    Token = transaction.Barcode,
                    ValidationText = transaction.StoredValueInfo.CardID
                };
                // The body is serialized with the real PIN. Password is masked before the second
                // serialization, so the copy in TransactionRequest never holds the PIN.
                request.Content = new StringContent(JsonConvert.SerializeObject(checkvaluecardclaim), Encoding.UTF8, "application/json");
                checkvaluecardclaim.Password = "****";
                transaction.TransactionRequest = JsonConvert.SerializeObject(checkvaluecardclaim);

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                transaction.TransactionResult += $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) Length:{readTask.Result.Length}";

                if (results.Result.IsSuccessStatusCode)
                {
                    // Token is cleared before the reply is parsed, so a success body that fails to
                    // parse still leaves Token null.
                    transaction.Token = null;
                    var checkIDresult = JsonConvert.DeserializeObject<VECashAccountDetailsDto>(readTask.Result);

                    StoredValueTransactionType storedValueTransactionType = StoredValueTransactionType.ACCOUNTINFO;

                    if (transaction.StoredValueInfo?.StoredValueTransactionType != null)
                    {
                        storedValueTransactionType = transaction.StoredValueInfo.StoredValueTransactionType;
                    }

                    transaction.StoredValueInfo = new AccountInfo
                    {
                        AccountHolderId = checkIDresult.Id.ToString(),
                        Barcode = transaction.GetStoredValueVeCashCardNumber(isUSATCard),
                        Balance = (decimal)checkIDresult.CurrentBalance,
                        FirstName = checkIDresult.FirstName,
                        LastName = checkIDresult.LastName,
                        Email = checkIDresult.Email,
                        PhoneNumber = checkIDresult.PhoneNumber,
                        isSMSChecked = checkIDresult.UsePhone,
                        isEmailChecked = checkIDresult.UseEmail,
                        PasskitStatus = checkIDresult.PasskitStatus ?? 0,
                        PasskitUri = checkIDresult.PasskitUri,

                        TermsDTO = checkIDresult.Terms,
                        NewTerms = checkIDresult.NewTerms

                    };

                    // Message is set only when the API reports no new terms; with NewTerms true it
                    // keeps its earlier value.
                    if (!checkIDresult.NewTerms)
                    {
                        transaction.Message = "Account is claimed";
                    }

                    logger.Info("VeCashCard Card Claimed Success: Cardnumber: " + checkvaluecardclaim.Token);


                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                    creditHandlerService.SaveToDB(transaction);
                }
                else if (results.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    // Here a 403 sets is400Error; 400 and 401 fall through to the generic failure
                    // branch.
                    is400Error = true;
                    logger.Error($"VeCashCard Claimed CARDID Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    logger.Error($"VeCashCard Claimed CARDID Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }


            }
            catch (Exception e)
            {
                logger.Error(e, "VeCashCard an unhandled exception has occurred while attempting to StoredValueConvertCard on Transaction: " + transaction.TransactionId);
            }
        }
        /// <summary>
        /// Creates an account holder for the card from the profile and PIN in StoredValueInfo, with
        /// the kiosk as equipmentId. On success it rebuilds StoredValueInfo, sets AccountId and
        /// Token from the returned accounts, and marks the type REGISTER. On failure it sets
        /// ResultMessage, is400Error or the terms prompt depending on the status, then saves
        /// FAILURE.
        /// </summary>
        public void StoredValueVECardCreateAccount(TransactionData transactionData)
        {
            isVECard = true;
            HttpResponseMessage response = null;
            try
            {

                HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "/AccountHolders?equipmentId=" + HttpUtility.UrlEncode(kioskName));

                is400Error = false;
                // CurrentBalance is sent from StoredValueInfo.Balance converted from decimal to
                // double, and the card ID goes out as ValidationText.
                VECashAccountDetailsDto accountDetailsDto = new VECashAccountDetailsDto
                {
                    Token = transactionData.GetStoredValueVeCashCardNumber(isUSATCard),
                    FirstName = transactionData.StoredValueInfo.FirstName,
                    LastName = transactionData.StoredValueInfo.LastName,
                    Email = transactionData.StoredValueInfo.Email,
                    PhoneNumber = transactionData.StoredValueInfo.PhoneNumber,

                    Password = transactionData.StoredValueInfo.PinNumber,

                    UseEmail = transactionData.StoredValueInfo.isEmailChecked,
                    UsePhone = transactionData.StoredValueInfo.isSMSChecked,

                    CurrentBalance = (double)transactionData.StoredValueInfo.Balance,
                    ValidationText = transactionData.StoredValueInfo.CardID
                };


                // Uses the same serialize-then-mask order as the claim request, so the stored
                // request never shows the PIN.
                request.Content = new StringContent(JsonConvert.SerializeObject(accountDetailsDto), Encoding.UTF8, "application/json");
                accountDetailsDto.Password = "****";
                transactionData.TransactionRequest = JsonConvert.SerializeObject(accountDetailsDto);

                // The debug line shows the token and balance with the PIN position replaced by
                // asterisks.
                logger.Debug($"VeCashCard_CreateAccount{accountDetailsDto.Token} - **** -  {accountDetailsDto.CurrentBalance}");

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                transactionData.TransactionResult += $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) Length:{readTask.Result.Length}";
                logger.Debug($"VeCashCard_CreateAccount{(int)results.Result.StatusCode} - {results.Result.ReasonPhrase} -  {readTask.Result.Length}");

                // Cleared before every outcome so a 403 detail from an earlier call does not carry
                // over.
                ResultMessage = string.Empty;
                if (results.Result.IsSuccessStatusCode)
                {

                    var createAccountResults = JsonConvert.DeserializeObject<VECashAccountDetailsDto>(readTask.Result);

                    // Every field except Barcode and PinNumber comes from the reply. PinNumber is
                    // copied from the old StoredValueInfo, and Barcode from the transaction.
                    transactionData.StoredValueInfo = new AccountInfo
                    {
                        AccountHolderId = createAccountResults.Id.ToString(),
                        Barcode = transactionData.Barcode,
                        Balance = (decimal)createAccountResults.CurrentBalance,
                        FirstName = createAccountResults.FirstName,
                        LastName = createAccountResults.LastName,
                        Email = createAccountResults.Email,
                        PhoneNumber = createAccountResults.PhoneNumber,
                        isSMSChecked = createAccountResults.UsePhone,
                        isEmailChecked = createAccountResults.UseEmail,
                        TermsDTO = createAccountResults.Terms,
                        PinNumber = transactionData.StoredValueInfo.PinNumber
                    };

                    

                    //start@12dec2019

                    if (createAccountResults.Accounts.Length > 1)
                    {
                        // getting the account id with the same token as the transaction token.

                        transactionData.StoredValueInfo.AccountId = createAccountResults.Accounts.Where(x => x.Token == transactionData.Barcode).First().Id;
                    }
                    else
                    {
                        // With one account its id is used directly. With several, the first whose
                        // Token equals Barcode is used, and First throws into the catch when none
                        // does.
                        transactionData.StoredValueInfo.AccountId = createAccountResults.Accounts[0].Id.ToString();
                    }
                    //end@12dec2019
                    
                    transactionData.Token = createAccountResults.Accounts[0].Token;

                    transactionData.TransactionMethod = TransactionMethod.TOKEN;
                    transactionData.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.REGISTER;

                    logger.Info($"VECashCard StoredValueVECardCreateAccount Success: AccountId: {transactionData.GetStoredValueVeCashCardNumber(isUSATCard)} Balance: {createAccountResults.Accounts[0].CurrentBalance}");
                    transactionData.Status = CreditHandlerTransactionStatus.SUCCESS;

                    creditHandlerService.SaveToDB(transactionData);
                }
                else
                {
                    if (results.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        // A 403 body is parsed as JSON and its "detail" text kept in
                        // ResultMessage, and the type becomes EXISTINGACCOUNT. A body without
                        // "detail" throws into the catch, which only logs.
                        ResultMessage = JObject.Parse(readTask.Result)["detail"].ToString();
                        transactionData.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.EXISTINGACCOUNT;
                    }
                    else if(results.Result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                        results.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        is400Error = true;
                        logger.Error($"VeCashCard Create Account Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    }
                    else if (readTask.Result.Contains("Terms of Service"))
                    {
                        // Here the 400/401 test comes first, so a 400 that mentions Terms of
                        // Service counts as a 400 and fetches no terms.
                        transactionData.IsToSRequired = true;
                        GetTermsOfService(transactionData);
                        logger.Error("VeCashCard Create Account Error: Terms of Service");
                    }
                    else

                    {
                        logger.Error($"VeCashCard Create Account Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    }
                    // All failure branches end here, so FAILURE is saved once whichever branch
                    // ran.
                    transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transactionData);
                }
                }
            catch (Exception e)
            {
                logger.Error(e, "VECashCard an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transactionData.TransactionId);
            }
        }

        //start@22jun
        public void StoredValueVECardUpdateInfo(TransactionData transactionData)
        {
            isVECard = true;
            HttpResponseMessage response = null;
            try
            {

                HttpRequestMessage request = GetClientRequest(HttpMethod.Put, "/AccountHolders/" + EscapePathSegment(transactionData.StoredValueInfo.AccountHolderId));
                is400Error = false;
                // Active is always sent as true, and PasskitStatus passes through unchanged from
                // StoredValueInfo.
                VECashAccountDetailsDto accountDetailsDto = new VECashAccountDetailsDto
                {
                    Token = transactionData.StoredValueInfo.Barcode,
                    FirstName = transactionData.StoredValueInfo.FirstName,
                    LastName = transactionData.StoredValueInfo.LastName,
                    Email = transactionData.StoredValueInfo.Email,
                    PhoneNumber = transactionData.StoredValueInfo.PhoneNumber,
                    Password = transactionData.StoredValueInfo.PinNumber,
                    Id = transactionData.StoredValueInfo.AccountHolderId,
                    UseEmail = transactionData.StoredValueInfo.isEmailChecked,
                    UsePhone = transactionData.StoredValueInfo.isSMSChecked,
                    PasskitStatus = transactionData.StoredValueInfo.PasskitStatus,
                    Active = true,
                };


                request.Content = new StringContent(JsonConvert.SerializeObject(accountDetailsDto), Encoding.UTF8, "application/json");
                accountDetailsDto.Password = "****";
                transactionData.TransactionRequest = JsonConvert.SerializeObject(accountDetailsDto);

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                transactionData.TransactionResult += $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) Length:{readTask.Result.Length}";
                ResultMessage = string.Empty;
                if (results.Result.IsSuccessStatusCode)
                {
                    if (transactionData.StoredValueInfo.StoredValueTransactionType == StoredValueTransactionType.PASSKIT)
                    {
                        var createAccountResults = JsonConvert.DeserializeObject<VECashAccountDetailsDto>(readTask.Result);
                        // The type is read before StoredValueInfo is replaced and written back
                        // after it, since the new AccountInfo would otherwise hold the default
                        // type.
                        StoredValueTransactionType storedValueTransactionType = transactionData.StoredValueInfo.StoredValueTransactionType;

                        transactionData.StoredValueInfo = new AccountInfo
                        {
                            AccountHolderId = createAccountResults.Id.ToString(),
                            Barcode = transactionData.GetStoredValueVeCashCardNumber(isUSATCard),
                            Balance = (decimal)createAccountResults.CurrentBalance,
                            FirstName = createAccountResults.FirstName,
                            LastName = createAccountResults.LastName,
                            Email = createAccountResults.Email,
                            PhoneNumber = createAccountResults.PhoneNumber,
                            isSMSChecked = createAccountResults.UsePhone,
                            isEmailChecked = createAccountResults.UseEmail,
                            PinNumber = transactionData.StoredValueInfo.PinNumber,

                            //start@11ago2021
                            PasskitStatus = createAccountResults.PasskitStatus ?? 0,
                            PasskitUri = createAccountResults.PasskitUri,
                            //end@11ago2021
                        };
                        transactionData.StoredValueInfo.StoredValueTransactionType = storedValueTransactionType;
                        logger.Info($"VECashCard StoredValueVECardUpdateInfo Success: AccountHolderId: {transactionData.GetStoredValueVeCashCardNumber(isUSATCard)} Balance: {createAccountResults.CurrentBalance}");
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
                else
                {
                    if (results.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        // JObject.Parse needs a JSON object body. Anything else throws into the
                        // catch, which logs without saving.
                        ResultMessage = JObject.Parse(readTask.Result)["detail"].ToString();
                        transactionData.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.EXISTINGACCOUNT;
                        logger.Error($"VECashCard Info Update Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                        transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                    else if (results.Result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                        results.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        is400Error = true;
                        logger.Error($"VECashCard Info Update Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                        transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                    else
                    {
                        logger.Error($"VECashCard Info Update Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                        transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "VECashCard an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transactionData.TransactionId);
            }
        }
        /// <summary>
        /// Looks up an account holder by search text and PIN. With isAddingNewCard set, it searches
        /// by SearchEntry, then Email, then PhoneNumber. It copies the holder and first account
        /// into StoredValueInfo and continues into StoredValueAddNewCardToAccount to merge the
        /// card. Otherwise it copies the holder onto the transaction, sets Barcode to the first
        /// account's token, and saves SUCCESS.
        /// </summary>
        public void StoredValueSearchAccount(TransactionData transaction)
        {
            HttpResponseMessage response = null;
            HttpRequestMessage request = null;
            isVECard = true;
            try
            {
                is400Error = false;
                // When adding a card with SearchEntry, Email and PhoneNumber all empty, request
                // stays null and SendAsync throws into the catch.
                if (isAddingNewCard)
                {
                    if (!string.IsNullOrEmpty(transaction.StoredValueInfo.SearchEntry))
                    {
                        request = GetClientRequest(HttpMethod.Get, "/AccountHolders/search?" + "searchString=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.SearchEntry) + "&PIN=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.PinNumber));
                    }
                    else if (!string.IsNullOrEmpty(transaction.StoredValueInfo.Email))
                    {
                        request = GetClientRequest(HttpMethod.Get, "/AccountHolders/search?" + "searchString=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.Email) + "&PIN=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.PinNumber));
                    }
                    else if (!string.IsNullOrEmpty(transaction.StoredValueInfo.PhoneNumber))
                    {
                        request = GetClientRequest(HttpMethod.Get, "/AccountHolders/search?" + "searchString=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.PhoneNumber) + "&PIN=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.PinNumber));
                    }
                }
                else
                {
                    request = GetClientRequest(HttpMethod.Get, "/AccountHolders/search?" + "searchString=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.SearchEntry) + "&PIN=" + HttpUtility.UrlEncode(transaction.StoredValueInfo.PinNumber));
                }

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                transaction.TransactionResult += $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) Length:{readTask.Result.Length}";
                
                if (results.Result.IsSuccessStatusCode)
                {
                    var searchAccountsDto = JsonConvert.DeserializeObject<VECashAccountDetailsDto>(readTask.Result);
                    if (isAddingNewCard)
                    {
                        // PinNumber and PinNumberMergingAccount are carried over from the old
                        // StoredValueInfo because the merge sends them as target and source
                        // passwords.
                        transaction.StoredValueInfo = new AccountInfo
                        {
                            Balance = (decimal)searchAccountsDto.CurrentBalance,
                            FirstName = searchAccountsDto.FirstName,
                            LastName = searchAccountsDto.LastName,
                            PhoneNumber = searchAccountsDto.PhoneNumber,
                            Email = searchAccountsDto.Email,
                            isSMSChecked = searchAccountsDto.UsePhone,
                            isEmailChecked = searchAccountsDto.UseEmail,
                            PinNumber = transaction.StoredValueInfo.PinNumber,
                            PinNumberMergingAccount = transaction.StoredValueInfo.PinNumberMergingAccount,

                            //start@11ago2021
                            PasskitStatus = searchAccountsDto.PasskitStatus ?? 0,
                            PasskitUri = searchAccountsDto.PasskitUri,
                            //end@11ago2021
                        };
                        // This AccountHolderId selects the merge path /AccountHolders/{id}/merge.
                        transaction.StoredValueInfo.AccountHolderId = searchAccountsDto.Id.ToString();
                        transaction.TransactionMethod = TransactionMethod.TOKEN;
                        if (searchAccountsDto.Accounts.Length > 0)
                        {
                            //start@12dec2019
                            transaction.StoredValueInfo.Barcode = searchAccountsDto.Accounts[0].Token;
                            transaction.StoredValueInfo.AccountId = searchAccountsDto.Accounts[0].Id;
                            //end@12dec2019
                        }
                        // The merge sets Status and saves on its own, so this branch does not
                        // save.
                        StoredValueAddNewCardToAccount(transaction);
                    }
                    else
                    {
                        // StoredValueTransactionType is carried across the rebuild; PinNumber is
                        // not.
                        transaction.StoredValueInfo = new AccountInfo
                        {
                            AccountHolderId = searchAccountsDto.Id.ToString(),
                            Balance = (decimal)searchAccountsDto.CurrentBalance,
                            FirstName = searchAccountsDto.FirstName,
                            LastName = searchAccountsDto.LastName,
                            PhoneNumber = searchAccountsDto.PhoneNumber,
                            Email = searchAccountsDto.Email,
                            isSMSChecked = searchAccountsDto.UsePhone,
                            isEmailChecked = searchAccountsDto.UseEmail,
                            StoredValueTransactionType = transaction.StoredValueInfo.StoredValueTransactionType,

                            //start@11ago2021
                            PasskitStatus = searchAccountsDto.PasskitStatus ?? 0,
                            PasskitUri = searchAccountsDto.PasskitUri,
                            //end@11ago2021

                            //start@17sep2021
                            NewTerms = searchAccountsDto.NewTerms,
                            TermsDTO = searchAccountsDto.Terms
                            //end@17sep2021
                        };
                        transaction.TransactionMethod = TransactionMethod.TOKEN;
                        if (searchAccountsDto.Accounts.Length > 0)
                        {
                            //start@12dec2019
                            transaction.StoredValueInfo.Barcode = searchAccountsDto.Accounts[0].Token;
                            // Both StoredValueInfo.Barcode and the transaction's Barcode take the
                            // first account's token, so later purchase or terms calls use that
                            // token.
                            transaction.Barcode = searchAccountsDto.Accounts[0].Token;
                            //end@12dec2019
                        }
                        logger.Info($"VECashCard StoredValueSearchAccount Success: AccountId: {transaction.GetStoredValueVeCashCardNumber(isUSATCard)} Balance: {searchAccountsDto.Accounts.FirstOrDefault()?.CurrentBalance}");
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                        creditHandlerService.SaveToDB(transaction);
                    }
                }
                else if (readTask.Result.Contains("Terms of Service"))
                {
                    // The terms test runs before the 403 and 400/401 tests, so any failing body
                    // that mentions Terms of Service takes this branch.
                    logger.Error($"VECashCard StoredValueSearchAccount Error: ({readTask.Result} {(int)results.Result.StatusCode})");

                    //start@17sep2021
                    transaction.IsToSRequired = true;
                    GetTermsOfService(transaction);
                    //end@17sep2021
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else if (results.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                {
                    logger.Error($"VECashCard StoredValueSearchAccount Error: ({readTask.Result} {(int)results.Result.StatusCode})");

                    // ResultMessage holds the numeric status, "403" here, not the detail text that
                    // create, update and merge store.
                    ResultMessage = ((int)results.Result.StatusCode).ToString();

                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else if (results.Result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                        results.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error($"VECashCard StoredValueSearchAccount Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {

                    ResultMessage = ((int)results.Result.StatusCode).ToString();
                    logger.Error($"VECashCard StoredValueSearchAccount Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
                // Reset after any handled reply, so each add-card flow needs isAddingNewCard set
                // again. An exception skips this reset.
                isAddingNewCard = false;
            }
            catch (Exception e)
            {
                logger.Error(e, "VECashCard an unhandled exception has occurred while attempting to StoredValueSearchAccount on Transaction: " + transaction.TransactionId);
            }
        }
        /// <summary>
        /// Merges a card into an existing account holder. The body carries the transaction's
        /// Barcode, or its Token for REGISTER_TOKEN, plus the kiosk name, both PINs and the card
        /// ID. For REGISTER_TOKEN a success only sets Status. Otherwise StoredValueInfo is rebuilt
        /// from the reply, using the account whose Token equals the Barcode sent.
        /// </summary>
        public void StoredValueAddNewCardToAccount(TransactionData transactionData)
        {
            isVECard = true;
            HttpResponseMessage response = null;
            try
            {
                // AccountHolderId must already be set, by a search or an earlier lookup, because
                // it names the holder being merged into.
                HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "/AccountHolders/" + EscapePathSegment(transactionData.StoredValueInfo.AccountHolderId) + "/merge");
                MergeVECashAccounts mergeVECashAccounts;
                
                mergeVECashAccounts = new MergeVECashAccounts
                {
                    token = transactionData.Barcode,
                    equipmentName = kioskName,
                    sourcePassword = transactionData.StoredValueInfo.PinNumberMergingAccount,
                    targetPassword = transactionData.StoredValueInfo.PinNumber,
                    validationText = transactionData.StoredValueInfo.CardID
                };

                if (transactionData.TransactionType == TransactionType.REGISTER_TOKEN)
                {
                    mergeVECashAccounts.token = transactionData.Token;
                }


                request.Content = new StringContent(JsonConvert.SerializeObject(mergeVECashAccounts), Encoding.UTF8, "application/json");
                // Both passwords are masked after the body is built, so the stored request shows
                // neither PIN.
                mergeVECashAccounts.sourcePassword = "****";
                mergeVECashAccounts.targetPassword = "****";
                transactionData.TransactionRequest = JsonConvert.SerializeObject(mergeVECashAccounts);

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                // Overwrites TransactionResult, unlike most other methods here, so text appended
                // by a preceding StoredValueSearchAccount is replaced.
                transactionData.TransactionResult = $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) Length:{readTask.Result.Length}";

                ResultMessage = string.Empty;
                // Cleared before the status check so it reflects only this merge.
                isNewCardAddedToAccount = false;

                if (results.Result.IsSuccessStatusCode)
                {
                    transactionData.Message = "StoredValueAddNewCardToAccount";
                    if (transactionData.TransactionType == TransactionType.REGISTER_TOKEN)
                    {
                        logger.Info($"VecashCard Register Fingerprint: {transactionData.Id} Success");
                        transactionData.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                    else
                    {
                        isNewCardAddedToAccount = true;
                        var createAccountResults = JsonConvert.DeserializeObject<VECashAccountDetailsDto>(readTask.Result);

                        transactionData.StoredValueInfo = new AccountInfo
                        {
                            AccountHolderId = createAccountResults.Id.ToString(),
                            Barcode = createAccountResults.Accounts[0].Token,
                            Balance = (decimal)createAccountResults.CurrentBalance,
                            Email = createAccountResults.Email,
                            PhoneNumber = createAccountResults.PhoneNumber
                        };

                        if (createAccountResults.Accounts.Length > 1)
                        {
                            // With several accounts, the matching one is found three times by
                            // comparing Token to the transaction's Barcode. The third lookup
                            // writes the same token back to Barcode. No match makes FirstOrDefault
                            // return null, and the member access throws into the catch.
                            transactionData.StoredValueInfo.AccountId = createAccountResults.Accounts.Where(x => x.Token == transactionData.Barcode).FirstOrDefault().Id.ToString();
                            
                            transactionData.StoredValueInfo.Barcode = createAccountResults.Accounts.Where(x => x.Token == transactionData.Barcode).FirstOrDefault().Token.ToString();
                            transactionData.Barcode = createAccountResults.Accounts.Where(x => x.Token == transactionData.Barcode).FirstOrDefault().Token.ToString();
                        }
                        else
                        {
                            transactionData.StoredValueInfo.AccountId = createAccountResults.Accounts[0].Id.ToString();
                            transactionData.Barcode = createAccountResults.Accounts[0].Token;
                        }

                        logger.Info($"VECashCard StoredValueAddNewCardToAccount Success: Barcode: {createAccountResults.Accounts[0].Token} Account: {transactionData.StoredValueInfo.AccountHolderId}");
                        transactionData.Status = CreditHandlerTransactionStatus.SUCCESS;

                        creditHandlerService.SaveToDB(transactionData);
                    }
                }
                else
                {
                    if (results.Result.StatusCode == System.Net.HttpStatusCode.Forbidden)
                    {
                        logger.Error($"VeCashCard Adding New Card Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                        // Unlike create and update, a 403 here leaves StoredValueTransactionType
                        // unchanged.
                        ResultMessage = JObject.Parse(readTask.Result)["detail"].ToString();
                        transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                    else if (results.Result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                        results.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        is400Error = true;
                        logger.Error($"VeCashCard Adding New Card Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                        transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                    else
                    {
                        logger.Error($"VeCashCard Adding New Card Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                        transactionData.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transactionData);
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "VECashCard an unhandled exception has occurred while attempting to StoredValueAddNewCardToAccount: " + transactionData.TransactionId);
            }
        }

        /// <summary>
        /// Asks the API to start a PIN reset for the holder found by SearchEntry. The outcome
        /// depends only on the status code; the body is used only for its length and the error log.
        /// </summary>
        public void StoredValuePinRecover(TransactionData transactionData)
        {
            isVECard = true;
            HttpResponseMessage response = null;
            try
            {
                HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "/AccountHolders/createReset?searchString=" + HttpUtility.UrlEncode(transactionData.StoredValueInfo.SearchEntry));
                is400Error = false;
                
                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                transactionData.TransactionResult += $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) Length:{readTask.Result.Length}";
                ResultMessage = string.Empty;
                if (results.Result.IsSuccessStatusCode)
                {                   
                    logger.Info("VECashCard Reset Pin- success. Search entry: " + transactionData.StoredValueInfo.SearchEntry);
                    transactionData.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transactionData);
                }
                else if (results.Result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                          results.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                {
                    is400Error = true;
                    logger.Error($"VeCashCard Reset Pin- Error: ({readTask.Result} {(int)results.Result.StatusCode})");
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
            catch (Exception e)
            {
                logger.Error(e, "VECashCard an unhandled exception has occurred while attempting to StoredValuePinRecover: " + transactionData.TransactionId);
            }

        }

        /// <summary>
        /// Charges the sale's GrandTotal to the stored-value account through /sales with saleType
        /// SALE. Success replaces StoredValueInfo with the new balance and contact settings, then
        /// saves the sale and the transaction. A failure is classified by text in the stored result
        /// as insufficient funds, unregistered, terms required or a 400/401, then saved as FAILURE.
        /// </summary>
        public void StoredValueVECardPurchase(TransactionData transaction)
        {
            isVECard = true;
            HttpResponseMessage response = null;
            try
            {
                HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "/sales");

                if (string.IsNullOrEmpty(transaction.TransactionId2))
                    transaction.TransactionId2 = Guid.NewGuid().ToString(); //IdempotencyToken

                // accountToken uses GetStoredValueVeCashCardNumber with the isUSATCard value set
                // just before this call, and the grand total goes out unconverted.
                PurchaseVECashDto purchaseVECashDto = new PurchaseVECashDto()
                {
                    id = Guid.NewGuid(),
                    accountToken = transaction.GetStoredValueVeCashCardNumber(isUSATCard),
                    equipmentId = configurationService.GetValue(SettingNames.NAME),
                    saleType = "SALE",
                    totalAmount = transaction.Sale.GrandTotal,
                    transactionDate = transaction.TransactionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                };

                request.Content = new StringContent(JsonConvert.SerializeObject(purchaseVECashDto), Encoding.UTF8, "application/json");
                // No field is masked before the request is stored.
                transaction.TransactionRequest = JsonConvert.SerializeObject(purchaseVECashDto);

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();
                is400Error = false;
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                // Overwrites TransactionResult with status and full body, for example "(400 Bad
                // Request) {...}". The failure checks below search this text.
                transaction.TransactionResult = $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) {readTask.Result}";

                if (results.Result.IsSuccessStatusCode)
                {
                    // Parsed from the start of the body, without the search for "{" that
                    // SendReload uses.
                    PurchaseResponseVECASHDto purchaseResponseDto = JsonConvert.DeserializeObject<PurchaseResponseVECASHDto>(readTask.Result);

                    transaction.TransactionId = purchaseResponseDto.id.ToString();

                    //start@20190515
                    transaction.BadgeNum = purchaseResponseDto.accountToken;
                    // accountHolder must be present in the reply. The new AccountInfo has no
                    // AccountId, Barcode or AccountHolderId.
                    transaction.StoredValueInfo = new AccountInfo
                    {
                        Balance = Convert.ToDecimal(purchaseResponseDto.currentBalance),
                        Email = purchaseResponseDto.accountHolder.Email,
                        PhoneNumber = purchaseResponseDto.accountHolder.PhoneNumber,
                        isEmailChecked = purchaseResponseDto.accountHolder.UseEmail,
                        isSMSChecked = purchaseResponseDto.accountHolder.UsePhone
                    };

                    //end@20190515

                    logger.Info($"StoredValuePurchase Success: New Available Balance: {purchaseResponseDto.totalAmount}");
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;

                    creditHandlerService.SaveSalesToDB(transaction);
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    logger.Error("StoredVECASHCardPurchase Error: " + readTask.Result);
                    // The checks are ordered and exclusive. A body mentioning both insufficient
                    // funds and Terms of Service sets only InsufficientFunds.
                    if (transaction.TransactionResult.Contains("Insufficient funds"))
                    {
                        transaction.InsufficientFunds = true;
                    }
                    else if(transaction.TransactionResult.Contains("Invalid account token"))
                    {
                        transaction.IsNotRegistered = true;
                    }
                    else if (transaction.TransactionResult.Contains("Terms of Service"))
                    {
                        transaction.IsToSRequired = true;
                        // GetTermsOfService only attaches the terms. ApprovedTermsOfService later
                        // retries this purchase once they are accepted.
                        GetTermsOfService(transaction);
                    }
                    else if(results.Result.StatusCode == System.Net.HttpStatusCode.BadRequest ||
                        results.Result.StatusCode == System.Net.HttpStatusCode.Unauthorized)
                    {
                        is400Error = true;
                        logger.Error($"VeCashCard Reset Pin- Error: ({results.Result} {(int)results.Result.StatusCode})");
                    }

                    if (isUSATCard)
                    {
                        // For uSAT cards Message is set whatever the failure reason was.
                        transaction.Message = "This is a USATCard";
                    }
                    

                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                // Only logs. Status is not changed, so ProcessTransaction's final check decides
                // whether it is saved as SUBMITTED.
                logger.Error(e, "StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }
        }
        /// <summary>
        /// Sends a REVERSE sale for AmountRefund on the stored-value account. Success records the
        /// new balance, sets OPENAUTH and saves both sale and transaction. Failure is only logged,
        /// with Status unchanged and nothing saved.
        /// </summary>
        public void StoredAuth(TransactionData transaction, decimal AmountRefund)
        {
            isVECard = true;
            HttpResponseMessage response = null;
            try
            {
                HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "/sales");

                // Instead of returning the whole amount, only return usedamount - AmountRefund is the amount used, and not the amount cancel.

                if (string.IsNullOrEmpty(transaction.TransactionId2))
                    transaction.TransactionId2 = Guid.NewGuid().ToString(); //IdempotencyToken

                PurchaseVECashDto purchaseVECashDto = new PurchaseVECashDto()
                {
                    id = Guid.NewGuid(),
                    accountToken = transaction.GetStoredValueVeCashCardNumber(isUSATCard),
                    equipmentId = configurationService.GetValue(SettingNames.NAME),
                    saleType = "REVERSE",
                    totalAmount = AmountRefund,
                    transactionDate = transaction.TransactionDate.ToUniversalTime().ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                };

                request.Content = new StringContent(JsonConvert.SerializeObject(purchaseVECashDto), Encoding.UTF8, "application/json");
                transaction.TransactionRequest = JsonConvert.SerializeObject(purchaseVECashDto);

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();
                is400Error = false;
                response = results.Result;

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                // Appends to TransactionResult here, while the purchase overwrites it.
                transaction.TransactionResult += $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) {readTask.Result}";

                if (results.Result.IsSuccessStatusCode)
                {
                    PurchaseResponseVECASHDto purchaseResponseDto = JsonConvert.DeserializeObject<PurchaseResponseVECASHDto>(readTask.Result);

                    transaction.TransactionId = purchaseResponseDto.id.ToString();

                    //start@20190515
                    transaction.BadgeNum = purchaseResponseDto.accountToken;
                    transaction.StoredValueInfo = new AccountInfo
                    {
                        Balance = Convert.ToDecimal(purchaseResponseDto.currentBalance),
                        Email = purchaseResponseDto.accountHolder.Email,
                        PhoneNumber = purchaseResponseDto.accountHolder.PhoneNumber,
                        isEmailChecked = purchaseResponseDto.accountHolder.UseEmail,
                        isSMSChecked = purchaseResponseDto.accountHolder.UsePhone
                    };

                    //end@20190515

                    transaction.Status = CreditHandlerTransactionStatus.OPENAUTH;



                    creditHandlerService.SaveSalesToDB(transaction);

                    // OpenAuth gets closed in backoffice after settlement.
                    creditHandlerService.SaveToDB(transaction);
                    logger.Info("Stored Card REVERSE Success: " + purchaseVECashDto.accountToken);
                }
                else
                {
                    logger.Error("Stored Card REVERSE Error: " + purchaseVECashDto.accountToken);

                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }
        }
        /// <summary>
        /// Fetches the kiosk's current terms and stores them as a one-element TermsDTO array on
        /// StoredValueInfo, creating StoredValueInfo when it is null. A non-success reply adds only
        /// status text, and exceptions are logged.
        /// </summary>
        private void GetTermsOfService(TransactionData transaction)
        {
            try
            {
                HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "/Terms/Equipment/" + EscapePathSegment(kioskName));

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                results.Wait();
                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                transaction.TransactionResult += $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase}) Length:{readTask.Result.Length}";
                if (results.Result.IsSuccessStatusCode)
                {
                    TermsDTO termsToS = JsonConvert.DeserializeObject<TermsDTO>(readTask.Result);


                    if (transaction.StoredValueInfo == null)
                    {
                        transaction.StoredValueInfo = new AccountInfo();
                    }

                    // ApprovedTermsOfService later reads element 0 of this array as the terms
                    // being accepted.
                    transaction.StoredValueInfo.TermsDTO = new TermsDTO[] { termsToS };
                }

            }
            catch (Exception e)
            {
                logger.Error(e, "GetTermsOfService Error - An unhandled exception has occurred while attempting GetTermsOfService");
            }
        }
        /// <summary>
        /// Records acceptance of StoredValueInfo.TermsDTO[0] for the card, then continues. A
        /// balance inquiry is left typed REGISTER; any other type retries
        /// StoredValueVECardPurchase. It needs StoredValueInfo with at least one TermsDTO entry,
        /// otherwise the exception is logged and nothing is sent.
        /// </summary>
        public void ApprovedTermsOfService(TransactionData transaction)
        {
            try
            {

                HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "/Terms/Accept");

                AccountHolderTermsDTO termsAccepted = new AccountHolderTermsDTO
                {
                    token = transaction.Barcode,
                    termsId = transaction.StoredValueInfo.TermsDTO[0].id,
                };

                // The token sent is Barcode when set, otherwise Token, otherwise
                // StoredValueInfo.Barcode. With all three empty it stays as the empty Barcode.
                if (string.IsNullOrEmpty(transaction.Barcode) && !string.IsNullOrEmpty(transaction.Token))
                {
                    termsAccepted.token = transaction.Token;
                }
                else if (string.IsNullOrEmpty(transaction.Barcode) && string.IsNullOrEmpty(transaction.Token))
                {
                    if (!string.IsNullOrEmpty(transaction.StoredValueInfo?.Barcode))
                    {
                        termsAccepted.token = transaction.StoredValueInfo.Barcode;
                    }
                }

                request.Content = new StringContent(JsonConvert.SerializeObject(termsAccepted), Encoding.UTF8, "application/json");
                transaction.TransactionRequest = JsonConvert.SerializeObject(termsAccepted);

                Task<HttpResponseMessage> results = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                results.Wait();

                Task<string> readTask = results.Result.Content.ReadAsStringAsync();
                readTask.Wait();

                transaction.TransactionResult = $"({(int)results.Result.StatusCode} {results.Result.ReasonPhrase})";
                // Terms state is cleared before the status is checked, so even a rejected
                // acceptance leaves NewTerms and IsToSRequired false and TermsDTO null.
                transaction.StoredValueInfo.NewTerms = false;
                transaction.StoredValueInfo.TermsDTO = null;
                transaction.IsToSRequired = false;


                if (results.Result.IsSuccessStatusCode)
                {
                    if (transaction.TransactionType == TransactionType.BALANCE_INQUIRY)
                    {
                        // A balance-inquiry success is not saved here; the REGISTER type is left
                        // on StoredValueInfo for the caller.
                        transaction.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.REGISTER;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    }
                    else
                    {
                        // The retried purchase sets Status, saves, and replaces TransactionResult
                        // with its own reply.
                        StoredValueVECardPurchase(transaction);
                    }
                }
                else
                {
                    logger.Error($"VeCashCard ApprovedTermsOfService Error: ({readTask.Result} {(int)results.Result.StatusCode})");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "GetTermsOfService Error - An unhandled exception has occurred while attempting GetTermsOfService");
            }
        }
        /// <summary>
        /// Same delegation as the REVERSAL case in ProcessTransaction.
        /// </summary>
        public void CreditReversal(TransactionData transaction)
        {
            heartland.isVECard = true;
            heartland.CreditReversal(transaction);
        }
        /// <summary>
        /// Fixed capability answers; among these only HasAccountManagement depends on instance
        /// state.
        /// </summary>
        public bool HasPromotionCodes() { return false; }
        public bool HasFingerprint() { return true; }
        public bool HasOfflineCC() { return true; }
        public bool HasNFC() { return true; }
        public bool HasAuth() { return true; }
        public bool DeviceDriven() { return false; }
        /// <summary>
        /// Returns isVECard, so the answer follows whichever call last set it. It is true right
        /// after construction because RequiredFields sets it.
        /// </summary>
        public bool HasAccountManagement() {
            
            if (isVECard)
            {
                return true;
            }
            else
            {
                return false;
            }
        }

        /// <summary>
        /// Non-zero auths from ProcessTransaction end here, passed to heartland as they are.
        /// </summary>
        public void CreditAuth(TransactionData transaction)
        {
            heartland.CreditAuth(transaction);
        }

    }
}
