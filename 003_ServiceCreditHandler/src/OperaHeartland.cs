/*
 * Routes kiosk payment transactions to one of several back ends. Card sales, authorizations,
 * reversals and token registration go to the shared heartland object, while stored-value sales go
 * to a VE-cash sales endpoint, a room-charge posting against a hotel reservation, or a purchase
 * endpoint. ProcessTransaction is the entry point: it records the attempt, dispatches on
 * transaction type and card kind, and each handler writes its outcome onto the TransactionData and
 * persists it through creditHandlerService. All HTTP calls share one lazily created HttpClient and
 * block on their tasks, so each handler finishes before ProcessTransaction returns. Reservation
 * calls first get a bearer token through GetToken, which caches it until it expires, and
 * RoomCharge posts to the reservation id that ReservationLookup stores in transaction.Token.
 */
using DataModel;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler.Ohip;
using Service.CreditHandler.TalveNo;
using Service.CreditHandler.VeCash;
using Service.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;

namespace Service.CreditHandler
{
    /// <summary>
    /// Implements ICreditHandlerClient partly with its own HTTP calls and partly by delegating to
    /// heartland. Per-call state (accountName, is400Error, the cached OHIP token) lives in fields,
    /// so overlapping calls on one instance would share those fields.
    /// </summary>
    public class OperaHeartland : ICreditHandlerClient
    {
        public string StoredValueName { get; private set; }

        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();

        private ICreditHandlerService creditHandlerService;

        private IConfigurationService configurationService;

        /// <summary>
        /// Card-processing delegate: batching, card typing, credit sale, auth, reversal and token
        /// registration are passed to it unchanged.
        /// </summary>
        private Heartland heartland;
        /// <summary>
        /// Created on first use by GetClient and then reused for every request, including token
        /// requests.
        /// </summary>
        private HttpClient client = null;
        private bool offlineCC;
        private string kioskName;
        /// <summary>
        /// Card-number prefixes that send a stored-value sale to StoredValueVECardPurchase. While
        /// this is null, that route is skipped and the sale falls through to the room-charge or
        /// purchase checks.
        /// </summary>
        private List<string> veCardPrefix;
        private string veCashUrl;
        private string veCashToken;
        private string globalConnectUrl;
        private string globalConnectToken;
        /// <summary>
        /// Set by ProcessTransaction to the current card number for the prefix test. The purchase
        /// methods read their own local copy from the transaction instead.
        /// </summary>
        private string accountName;

        private string ohipAppKey;
        private string ohipHotelId;
        private string ohipClientId;
        private string ohipClientSecret;
        private string ohipPassword;
        private string ohipUrl;
        private string ohipUsername;
        private string ohipCashierId;
        private string ohipTransactionCode;
        /// <summary>
        /// Bearer token and the local time it stops being reused. tokenExpiration starts at
        /// DateTime.MinValue, so the first GetToken call always requests a new token.
        /// </summary>
        private string ohipToken;
        private DateTime tokenExpiration;

        /// <summary>
        /// Public flags. ProcessTransaction resets is400Error to false at the start of every
        /// transaction.
        /// </summary>
        public bool isAddingNewCard = false;
        public bool is400Error = false;
        public bool isNewCardAddedToAccount = false;
        public string webToken;
        public string ResultMessage;


        /// <summary>
        /// Reads every setting once, so configuration changes made after construction are not seen
        /// by this instance. webToken and veCashToken both come from the same setting, and offline
        /// card sales default to false when the setting is missing.
        /// </summary>
        public OperaHeartland(ICreditHandlerService creditHandlerService, Heartland heartland, IConfigurationService configurationService)
        {
            this.heartland = heartland;
            this.configurationService = configurationService;
            this.creditHandlerService = creditHandlerService;

            StoredValueName = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_STOREDVALUENAME);
            kioskName = configurationService.GetValue(SettingNames.NAME);
            offlineCC = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false);
            webToken = configurationService.GetValue(SettingNames.STOREDVALUECARD_WEBTOKEN);
            ohipAppKey = configurationService.GetValue(SettingNames.CREDITHANDLER_OHIP_APIKEY);
            ohipHotelId = configurationService.GetValue(SettingNames.CREDITHANDLER_OHIP_HOTELID);
            ohipClientId = configurationService.GetValue(SettingNames.CREDITHANDLER_OHIP_CLIENTID);
            ohipClientSecret = configurationService.GetValue(SettingNames.CREDITHANDLER_OHIP_CLIENTSECRET);
            ohipUrl = configurationService.GetValue(SettingNames.CREDITHANDLER_OHIP_URL);
            ohipUsername = configurationService.GetValue(SettingNames.CREDITHANDLER_OHIP_USERNAME);
            ohipPassword = configurationService.GetValue(SettingNames.CREDITHANDLER_OHIP_PASSWORD);
            ohipCashierId = configurationService.GetValue(SettingNames.CREDITHANDLER_OHIP_CASHIERID);
            ohipTransactionCode = configurationService.GetValue(SettingNames.CREDITHANDLER_OHIP_TRANSACTIONCODE);
            veCashUrl = configurationService.GetValue(SettingNames.CREDITHANDLER_CASHCARD_URI);
            veCashToken = configurationService.GetValue(SettingNames.STOREDVALUECARD_WEBTOKEN);
            globalConnectUrl = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOURI);
            globalConnectToken = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOTOKEN);
        }

        public void BatchTransactions(List<TransactionData> transactions)
        {
            heartland.BatchTransactions(transactions);
        }

        /// <summary>
        /// Barcode payments are not offered by this handler: both checks answer false for any
        /// input.
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            return false;
        }

        public bool HasBarcodePayment()
        {
            return false;
        }

        public void GetCardDataType(CardData cardData)
        {
            heartland.GetCardDataType(cardData);
        }

        /// <summary>
        /// Entry point for a single transaction. Each branch leaves a final Status on the
        /// transaction and normally saves it. The closing check turns any status still at
        /// PROCESSING into SUBMITTED.
        /// </summary>
        public void ProcessTransaction(TransactionData transaction)
        {
            is400Error = false;
            // Captured before dispatch because the VE-card prefix test below reads this field
            // rather than the transaction.
            accountName = transaction.GetStoredValueCardNumber();
            // Registers the attempt with the service before any back end is contacted, so even an
            // attempt that later throws has been recorded.
            this.creditHandlerService.NewAttempt(transaction);
            switch (transaction.TransactionType)
            {
                case DataModel.TransactionType.Sale:
                    // Each swipe is typed through heartland before IsStoredValue is asked, so the
                    // stored-value decision sees the classified card data.
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));

                    if (transaction.IsStoredValue())
                    {
                        // First stored-value route: a card number starting with any configured
                        // prefix, for example "VE" matching "VE12345", goes to the VE-cash
                        // endpoint. This wins over the room-charge and purchase routes.
                        if(veCardPrefix != null && veCardPrefix.Any(accountName.StartsWith))
                        {
                            StoredValueVECardPurchase(transaction);
                        }
                        else if(transaction.Message == "CheckOutWithRoomCharge")
                        {
                            // Reached only when Message is exactly "CheckOutWithRoomCharge"
                            // (ordinal, case-sensitive). The charge is posted to the reservation
                            // held in transaction.Token, so that id must already be set.
                            RoomCharge(transaction);
                        }
                        else
                        {
                            // Any other stored-value sale goes to the purchase endpoint at
                            // globalConnectUrl.
                            StoredValuePurchase(transaction);
                        }
                    }
                    else if (transaction.GetGrandTotal() > 0)
                    {
                        // A non-stored-value sale with a positive total goes to heartland. A total
                        // of zero or less takes the local branch below, and no card back end is
                        // contacted.
                        CreditSale(transaction);
                    }
                    else
                    {
                        // The synthetic transaction id is the current Unix time in whole seconds.
                        // It also appears in the result text, for example "SUCCESS - Zero amount
                        // transaction " followed by that number.
                        transaction.TransactionId = new DateTimeOffset(System.DateTime.Now).ToUnixTimeSeconds().ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        // Saved both as a sale and as a transaction record, the same pair of calls
                        // the successful handlers make.
                        creditHandlerService.SaveSalesToDB(transaction);
                        creditHandlerService.SaveToDB(transaction);
                    }

                    break;
                case DataModel.TransactionType.RegisterToken:
                    // The flag is set on the shared heartland instance before delegating. Nothing
                    // in this class clears it, so it stays set for later calls through that
                    // instance.
                    heartland.isVECard = true;
                    heartland.RegisterToken(transaction);
                    break;
                case DataModel.TransactionType.UnregisterToken:
                    heartland.isVECard = true;
                    heartland.UnregisterToken(transaction);
                    break;
                case DataModel.TransactionType.Auth:
                    // An auth only reaches heartland for a positive total. A zero or negative
                    // total is approved locally, exactly like the zero-amount sale above.
                    if (transaction.GetGrandTotal() > 0)
                    {
                        CreditAuth(transaction);
                    }
                    else
                    {
                        transaction.TransactionId = new DateTimeOffset(System.DateTime.Now).ToUnixTimeSeconds().ToString();
                        transaction.TransactionResult = "SUCCESS - Zero amount transaction " + transaction.TransactionId;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveSalesToDB(transaction);
                        creditHandlerService.SaveToDB(transaction);
                    }
                    break;
                case DataModel.TransactionType.Reversal:
                    transaction.CardSwipes.ForEach(x => GetCardDataType(x));

                    // Stored-value reversals are rejected outright: the transaction is marked
                    // FAILURE and saved without contacting any back end.
                    if (transaction.IsStoredValue())
                    {
                        logger.Error("OneCard - Transaction Type: " + transaction.TransactionType + " - is not supported for OneCard");
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);
                    }
                    else
                    {
                        // Card reversals set the same heartland flag as token registration before
                        // delegating.
                        heartland.isVECard = true;
                        CreditReversal(transaction);
                    }
                    break;
                default:
                    // Any other transaction type is failed and saved here, so the closing
                    // PROCESSING check does not apply to it.
                    logger.Error("VeCashCard - Transaction Type: " + transaction.TransactionType + " - is unknown");
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);
                    break;

            }
            // Covers handlers that return without setting a final status, such as those whose
            // catch block only logs. A transaction still at PROCESSING is saved as SUBMITTED
            // rather than left in progress.
            if (transaction.Status == CreditHandlerTransactionStatus.PROCESSING)
            {
                transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
                creditHandlerService.SaveToDB(transaction);
            }

        }
        /// <summary>
        /// Creates the shared client once. Later calls return immediately, so the settings below
        /// are applied only on the first call.
        /// </summary>
        public void GetClient()
        {
            if (client == null)
            {
                // These ServicePointManager settings are process-wide. They force TLS 1.2 and
                // refresh cached DNS entries every 60,000 ms for every HTTP connection in the
                // application, not only this client's.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
                var httpClientHandler = new HttpClientHandler()
                {
                    AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate
                };
                // The handler decompresses gzip and deflate responses automatically, so callers
                // read plain text from Content.
                client = new HttpClient(httpClientHandler);
            }
        }
        /// <summary>
        /// Builds a request for url + action + query string, with the given Authorization value and
        /// a JSON Accept header. On any exception it logs and returns null, and callers then fail
        /// inside their own try blocks.
        /// </summary>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string url, string action, string authorization, Dictionary<string, string> queryString = null)
        {
            HttpRequestMessage clientRequest = null;
            Uri uri = null;
            StringBuilder query = new StringBuilder();
            try
            {
                // Keys and values are percent-escaped and joined with "?" before the first pair
                // and "&" between pairs. For example, {roomId: "101 A", searchType: "InHouse"}
                // becomes "?roomId=101%20A&searchType=InHouse".
                if (queryString != null && queryString.Any())
                {
                    bool firstKey = true;
                    foreach (var key in queryString)
                    {
                        if (!firstKey)
                        {
                            query.Append("&");
                        }
                        else
                        {
                            query.Append("?");
                        }
                        query.AppendFormat("{0}={1}", Uri.EscapeDataString(key.Key), Uri.EscapeDataString(key.Value));
                        firstKey = false;
                    }
                    query.ToString();
                }
                GetClient();

                // Guarantees exactly one separator before action, so "base" and "base/" both yield
                // "base/sales" for action "sales".
                if (!url.EndsWith("/"))
                {
                    url += "/";
                }
                uri = new Uri(url + action + query.ToString());
                clientRequest = new HttpRequestMessage(method, uri);
                // The value is sent exactly as given. Callers pass "Bearer " plus a token, or a
                // raw token for the purchase endpoint.
                clientRequest.Headers.Add("Authorization", authorization);
                clientRequest.Headers.Add("Accept", "application/json");
                // Limits how long a pooled connection to this host is reused (60,000 ms), so
                // long-lived connections are recycled and pick up DNS changes.
                ServicePointManager.FindServicePoint(uri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception occurred while creating a request " + url + action);
            }

            return clientRequest;
        }

        /// <summary>
        /// Returns true when a usable token is in ohipToken. It reuses the cached token until
        /// tokenExpiration; otherwise it runs an OAuth2 password-grant request. Any failure,
        /// including a non-success status, returns false and leaves the previous token and expiry
        /// unchanged.
        /// </summary>
        public bool GetToken()
        {
            bool returnValue = false;
            string action = "oauth/v1/tokens";
            try
            {
                // The check uses local time against an expiry computed in local time, so a token
                // is reused for the full expires_in period with no margin.
                if (tokenExpiration > DateTime.Now)
                {
                    returnValue = true;
                    logger.Info(String.Format("OHIP GetToken - Using Cached token expiring @ {0}",tokenExpiration));
                }
                else
                {
                    // Appends the slash to the field itself, so every later request built from
                    // ohipUrl already has it.
                    if (!ohipUrl.EndsWith("/"))
                    {
                        ohipUrl += "/";
                    }
                    logger.Info("OHIP GetToken: " + ohipUrl + action);
                    Uri uri = new Uri(ohipUrl + action);
                    HttpRequestMessage request = new HttpRequestMessage(HttpMethod.Post, uri);
                    ServicePointManager.FindServicePoint(uri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

                    // User credentials travel in the form-encoded body with grant_type=password.
                    // The client id and secret go in the Basic header below.
                    Dictionary<string, string> formContent = new Dictionary<string, string>();
                    formContent.Add("username", ohipUsername);
                    formContent.Add("password", ohipPassword);
                    formContent.Add("grant_type", "password");

                    // Basic credentials are "clientId:clientSecret" as ASCII, then Base64. For
                    // example, "abc:xyz" becomes "YWJjOnh5eg==".
                    var clientCredentials = ohipClientId + ":" + ohipClientSecret;

                    var plainTextBytes = Encoding.ASCII.GetBytes(clientCredentials);
                    var base64clientCredentials = Convert.ToBase64String(plainTextBytes);
                    request.Headers.Authorization = new AuthenticationHeaderValue("Basic", base64clientCredentials);
                    request.Headers.Add("x-app-key", ohipAppKey);
                    request.Headers.Add("Accept", "application/json");
                    request.Content = new FormUrlEncodedContent(formContent);

                    GetClient();
                    // Blocks on the send and on reading the body, so the token is known before any
                    // reservation call continues.
                    var response = client.SendAsync(request);
                    response.Wait();
                    var content = response.Result.Content.ReadAsStringAsync();
                    content.Wait();

                    if (response.Result.IsSuccessStatusCode)
                    {
                        TokenResponseDto result = Newtonsoft.Json.JsonConvert.DeserializeObject<TokenResponseDto>(content.Result);
                        int tokenValidity;
                        // If ExpiresIn is not an integer, neither the token nor an expiry is
                        // stored, and false is returned.
                        if(!Int32.TryParse(result.ExpiresIn, out tokenValidity))
                        {
                            logger.Error("OHIP GetToken - Unable to parse tokenExpiration - assuming 3600 seconds");
                        }
                        else
                        {
                            ohipToken = result.AccesToken;
                            // Example: an ExpiresIn of "3600" at time t caches the token until t +
                            // 3600 s. Calls after that fetch a new one.
                            tokenExpiration = DateTime.Now.AddSeconds(tokenValidity);
                            logger.Info(String.Format("OHIP GetToken - New Token expires in {0} seconds @ {1}", tokenValidity, tokenExpiration));
                            returnValue = true;
                        }
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception occurred while attempting to obtain a OHIP token @ "+ohipUrl + " on action:"+action);
            }
            return returnValue;
        }

        /// <summary>
        /// Finds the in-house reservation for a room and guest surname and returns its reservation
        /// id, which is also stored in transaction.Token for RoomCharge. Returns null when no token
        /// is available, the call fails or nothing matches. On a non-success HTTP status, Status is
        /// left unchanged.
        /// </summary>
        public string ReservationLookup(TransactionData transaction)
        {
            string reservationId = null;
            var action = "rsv/v1/hotels/" + ohipHotelId + "/reservations";
            try
            {
                if (GetToken())
                {
                    Dictionary<string, string> queryParameters = new Dictionary<string, string>();
                    // SearchEntry is sent as the roomId query value, and only in-house
                    // reservations are requested.
                    queryParameters.Add("roomId", transaction.StoredValueInfo.SearchEntry);
                    queryParameters.Add("searchType", "InHouse");
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Get, ohipUrl, action, "Bearer " + ohipToken, queryParameters);
                    request.Headers.Add("x-app-key", ohipAppKey);
                    request.Headers.Add("x-hotelid", ohipHotelId);
                    var response = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                    response.Wait();
                    var content = response.Result.Content.ReadAsStringAsync();
                    content.Wait();
                    if (response.Result.IsSuccessStatusCode)
                    {
                        var result = Newtonsoft.Json.JsonConvert.DeserializeObject<LookupRoomResponseDto>(content.Result);
                        if (result.Reservations.ReservationInfo != null && result.Reservations.ReservationInfo.Any())
                        {
                            // A reservation matches when the surname equals LastName ignoring case
                            // and now falls in [arrival, departure). For example, arrival the day
                            // before and departure tomorrow matches, while a departure of today at
                            // 00:00 does not. The first match that has an id of type "Reservation"
                            // wins; an unparseable date throws and lands in the catch as FAILURE.
                            var matchedReservations = result.Reservations.ReservationInfo
                                .Where(x =>
                                x.ReservationGuest.Surname.Equals(transaction.StoredValueInfo.LastName, StringComparison.OrdinalIgnoreCase) &&
                                DateTime.Parse(x.RoomStay.ArrivalDate) <= DateTime.Now && DateTime.Now < DateTime.Parse(x.RoomStay.DepartureDate)
                                )
                                .ToList()
                                .Where(x => x.ReservationIdList.Any(m => m.Type.Equals("Reservation")))
                                .FirstOrDefault();
                            if(matchedReservations != null)
                            {
                                // The id of type "Reservation" is picked from the id list, since a
                                // reservation can carry ids of other types.
                                reservationId = matchedReservations.ReservationIdList.FirstOrDefault(x => x.Type.Equals("Reservation")).Id;
                                transaction.Token = reservationId;
                                transaction.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.EXISTINGACCOUNT;
                                transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                            }
                            else
                            {
                                logger.Error("RoomSearch Error: " + content.Result);
                                transaction.Message = "Reservation not found";
                                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            }
                        }
                        else
                        {
                            // Reached when the search succeeded but returned no reservations at
                            // all. The guest sees the same "Reservation not found" message as a
                            // surname or date mismatch.
                            logger.Error("An unhandled exception occurred while attempting to lookup an OHIP reservation");
                            transaction.Message = "Reservation not found";
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        }
                    }
                }

            }
            catch (Exception e)
            {
                // Any exception marks the transaction FAILURE but does not save it, and the return
                // value stays null.
                logger.Error(e, "An unhandled exception occurred while attempting to lookup an OHIP reservation");
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
            }

            return reservationId;
        }



/// <summary>
/// Posts the sale total as a single charge to the reservation in transaction.Token. On success it
/// records the posting number as TransactionId and saves both sale and transaction. A thrown
/// exception is only logged, leaving Status for ProcessTransaction's closing check.
/// </summary>
public void RoomCharge(TransactionData transaction)
        {
            // The URL embeds transaction.Token directly, so ReservationLookup (or another caller)
            // must have set it before this runs.
            var roomChargeAction = "csh/v1/hotels/" + ohipHotelId + "/reservations/"+ transaction.Token+"/charges";
            try
            {
                if (GetToken())
                {
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Post, ohipUrl, roomChargeAction, "Bearer " + ohipToken, null);
                    request.Headers.Add("x-app-key", ohipAppKey);
                    request.Headers.Add("x-hotelid", ohipHotelId);
                    // An existing TransactionId2 is kept, so re-running the same transaction sends
                    // the same PostingReference.
                    if(String.IsNullOrEmpty(transaction.TransactionId2))
                    {
                        transaction.TransactionId2 = transaction.GenerateTimestamp().ToString();
                    }

                    // The amount is always sent in USD whatever the sale's own currency;
                    // GetGrandTotal supplies the value.
                    Currency currency = new Currency
                    {
                        Amount = transaction.GetGrandTotal(),
                        CurrencyCode = "USD"
                    };
                    var price = currency;

                    // One charge with quantity 1 for the whole total, using the configured
                    // transaction code; the kiosk name goes in the remark.
                    Charge charge = new Charge
                    {
                        TransactionCode = ohipTransactionCode,
                        Price = price,
                        PostingReference = transaction.TransactionId2,
                        PostingQuantity = 1,
                        PostingRemark = kioskName
                    };

                    // PostIt is sent as false on every charge.
                    var criteria = new Criteria
                    {
                        HotelId = ohipHotelId,
                        CashierId = ohipCashierId,
                        Charges = new[] { charge },
                        PostIt = false
                    };

                    var requestRoomChargeDto = new RoomChargeRequestDto
                    {

                        Criteria = criteria
                    };

                    var jsonRequest = Newtonsoft.Json.JsonConvert.SerializeObject(requestRoomChargeDto);
                    request.Content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
                    // The full request JSON is stored on the transaction; it contains no card
                    // data, only reservation and charge details.
                    transaction.TransactionRequest = jsonRequest;
                    var response = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                    response.Wait();
                    var content = response.Result.Content.ReadAsStringAsync();
                    content.Wait();
                    // The raw response body is stored whether the call succeeds or fails.
                    transaction.TransactionResult = content.Result;

                    if (response.Result.IsSuccessStatusCode)
                    {
                        RoomChargeResponseDto result = Newtonsoft.Json.JsonConvert.DeserializeObject<RoomChargeResponseDto>(content.Result);
                        var posting = result.Postings.FirstOrDefault();
                        // Only the first posting is read, and its transaction number becomes
                        // TransactionId.
                        transaction.TransactionId = posting.TransactionNo.ToString();
                        logger.Info(String.Format("RoomCharge Success: {0} {1}", posting.TransactionNo, posting.TransactionAmount));
                        transaction.StoredValueInfo.StoredValueTransactionType = StoredValueTransactionType.DEBIT;
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        // The reservation id is stored as the badge number so the sale record
                        // points at the room charged.
                        transaction.BadgeNum = transaction.Token;
                        creditHandlerService.SaveSalesToDB(transaction);
                        creditHandlerService.SaveToDB(transaction);
                    }
                    else
                    {
                        // On a non-success status the body is logged, the transaction is saved as
                        // FAILURE and no sale row is written.
                        logger.Error("RoomCharge Error: " + content.Result);
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);
                    }
                }

            }
            catch (Exception e)
            {
                logger.Error(e, "RoomCharge Error - An unhandled exception has occurred while attempting a request");
            }
        }

        /// <summary>
        /// Fixed capability answers for callers of this handler. Fingerprint, offline card, NFC and
        /// auth report true; promotion codes, device-driven flow and account management report
        /// false.
        /// </summary>
        public bool HasPromotionCodes()
        {
            return false;
        }
        public bool HasFingerprint()
        {
            return true;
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

        /// <summary>
        /// Sends a stored-value purchase with per-item prices and taxes to the purchase endpoint.
        /// On success it replaces StoredValueInfo with the returned balances; on a decline it saves
        /// FAILURE and flags insufficient funds. Exceptions are only logged.
        /// </summary>
        public void StoredValuePurchase(TransactionData transaction)
        {
            var action = "migrate/purchase";
            try
            {
                HttpRequestMessage request = GetClientRequest(HttpMethod.Post, globalConnectUrl, action, globalConnectToken);

                // Item price includes the deposit: Price + Deposit - Discount + Fee. Tax applies
                // the sum of the four rates to that figure, rounded to 2 places with midpoints
                // away from zero. Example: Price 10, Deposit 1, Discount 0, Fee 0 and rate 0.0825
                // give price 11 and tax 0.9075, rounded to 0.91; all-zero rates give tax 0.
                var items = transaction.Sale.SaleItems.Select(x => new ItemDto
                {
                    barcode = x.ScannedBarcode,
                    price = x.Price + x.Deposit - x.Discount + x.Fee,
                    deposit = x.Deposit,
                    description = x.ProductName,
                    tax = (x.TaxRate1 + x.TaxRate2 + x.TaxRate3 + x.TaxRate4 > 0) ? Math.Round((x.Price + x.Deposit - x.Discount + x.Fee) * x.TaxRate1
                    + (x.Price + x.Deposit - x.Discount + x.Fee) * x.TaxRate2
                    + (x.Price + x.Deposit - x.Discount + x.Fee) * x.TaxRate3
                    + (x.Price + x.Deposit - x.Discount + x.Fee) * x.TaxRate4, 2, MidpointRounding.AwayFromZero)
                    : 0,

                    quantity = x.Quantity
                })
                .ToArray();

                // A new GUID is used only when no external reference exists yet, so retries keep
                // the same reference.
                if (String.IsNullOrEmpty(transaction.TransactionId2))
                {
                    transaction.TransactionId2 = Guid.NewGuid().ToString();
                }

                var accountName = transaction.GetStoredValueCardNumber();

                var talveNoDto = new PurchaseDto
                {
                    card_number = accountName,
                    device_serial_number = kioskName,
                    external_reference_id = transaction.TransactionId2,
                    items = items
                };

                // The real request body, with the actual card number, is serialized before the
                // masking below. Only the copy stored in TransactionRequest carries the
                // placeholder.
                var jsonRequest = Newtonsoft.Json.JsonConvert.SerializeObject(talveNoDto);
                request.Content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");

                // The stored copy shows "**** BARCODE ****" when the transaction has a non-empty
                // barcode, otherwise "**** CARD_SWIPE ****".
                talveNoDto.card_number = (transaction.Barcode?.Length > 0) ? "**** BARCODE ****" : "**** CARD_SWIPE ****";
                transaction.TransactionRequest = Newtonsoft.Json.JsonConvert.SerializeObject(talveNoDto);

                var response = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                response.Wait();
                var content = response.Result.Content.ReadAsStringAsync();
                content.Wait();
                // Appends rather than replaces, in the form "(402 Payment Required) {...}", so
                // text from earlier attempts stays in front.
                transaction.TransactionResult += String.Format("({0} {1}) {2}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, content.Result);

                if (response.Result.IsSuccessStatusCode)
                {
                    // Parsing starts at the first "{", skipping any text before the JSON. A body
                    // with no "{" makes Substring throw, and the outer catch only logs.
                    PurchaseResponseDto result = Newtonsoft.Json.JsonConvert.DeserializeObject<PurchaseResponseDto>(content.Result.Substring(content.Result.IndexOf("{")));
                    transaction.TransactionId = result.transaction_id.ToString();
                    // The whole StoredValueInfo is replaced: AccountId and Balance come from the
                    // response, and the points balance is kept as the "Points_Balance" attribute.
                    transaction.StoredValueInfo = new AccountInfo
                    {
                        AccountId = result.account_id,
                        Balance = result.new_available_balance,
                        Attributes = new Dictionary<string, string> {
                            { "Points_Balance", result.new_points_balance.ToString() } }
                    };
                    logger.Info(String.Format("StoredValuePurchase Success: AccountId: {0} New Available Balance: {1}  New Points Balance: {2}", result.account_id, result.new_available_balance, result.new_points_balance));
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveSalesToDB(transaction);
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    DeclinedResponseDto declinedResponse = Newtonsoft.Json.JsonConvert.DeserializeObject<DeclinedResponseDto>(content.Result.Substring(content.Result.IndexOf("{")));
                    logger.Error(String.Format("StoredValuePurchase Error: ({0} {1}) {2}: {3}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, declinedResponse.code, declinedResponse.message));
                    // The search covers the whole accumulated TransactionResult, including the
                    // status line and body just appended.
                    if (transaction.TransactionResult.Contains("Insufficient Funds"))
                    {
                        transaction.InsufficientFunds = true;
                    }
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
        /// Sends a VE-cash sale for the sale's grand total. On success it records the returned id,
        /// account token and current balance, and saves both sale and transaction. On failure it
        /// saves FAILURE; exceptions are only logged.
        /// </summary>
        public void StoredValueVECardPurchase(TransactionData transaction)
        {
            try
            {
                // The endpoint is "sales" under veCashUrl, with the stored-value web token as the
                // bearer token.
                HttpRequestMessage request = GetClientRequest(HttpMethod.Post, veCashUrl, "sales", "Bearer " + veCashToken);

                var items = transaction.Sale.SaleItems.Select(x => new ItemDto
                {
                    barcode = x.ScannedBarcode,
                    price = x.Price - x.Discount + x.Fee,
                    deposit = x.Deposit,
                    description = x.ProductName,
                    tax = (x.TaxRate1 + x.TaxRate2 + x.TaxRate3 + x.TaxRate4 > 0) ? Math.Round((x.Price  - x.Discount + x.Fee) * x.TaxRate1
                    + (x.Price  - x.Discount + x.Fee) * x.TaxRate2
                    + (x.Price  - x.Discount + x.Fee) * x.TaxRate3
                    + (x.Price  - x.Discount + x.Fee) * x.TaxRate4, 2, MidpointRounding.AwayFromZero)
                    : 0,
                    quantity = x.Quantity
                })
                .ToArray();
                if (String.IsNullOrEmpty(transaction.TransactionId2))
                {
                    transaction.TransactionId2 = Guid.NewGuid().ToString();
                }

                var accountName = transaction.GetStoredValueCardNumber();

                // Each call sends a fresh GUID as id, so a retry is a new request to the endpoint.
                // "T" and "Z" are written as literal characters; TransactionDate is formatted as
                // stored, with no UTC conversion. totalAmount is taken from Sale.GrandTotal.
                var veCashDto = new PurchaseVECashDto
                {
                    id = Guid.NewGuid(),
                    accountToken = accountName,
                    equipmentId = configurationService.GetValue(SettingNames.NAME),
                    saleType = "SALE",
                    totalAmount = transaction.Sale.GrandTotal,
                    transactionDate = transaction.TransactionDate.ToString("yyyy-MM-ddTHH:mm:ss.fffZ")
                };
                var jsonRequest = Newtonsoft.Json.JsonConvert.SerializeObject(veCashDto);
                request.Content = new StringContent(jsonRequest, Encoding.UTF8, "application/json");
                transaction.TransactionRequest = jsonRequest;

                var response = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                response.Wait();
                var content = response.Result.Content.ReadAsStringAsync();
                content.Wait();
                transaction.TransactionResult += String.Format("({0} {1}) {2}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, content.Result);

                if (response.Result.IsSuccessStatusCode)
                {
                    // Unlike the purchase method, the body is parsed as-is, without skipping to
                    // the first "{".
                    PurchaseResponseVECASHDto result = Newtonsoft.Json.JsonConvert.DeserializeObject<PurchaseResponseVECASHDto>(content.Result);
                    transaction.TransactionId = result.id.ToString();
                    // The account token returned by the endpoint becomes the badge number, and
                    // currentBalance is converted to decimal for the balance.
                    transaction.BadgeNum = result.accountToken;
                    transaction.StoredValueInfo = new AccountInfo
                    {
                        Balance = Convert.ToDecimal(result.currentBalance)
                  
                    };
                    logger.Info(string.Format("StoredValuePurchase Success: New Available Balance: {0}", result.totalAmount));
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveSalesToDB(transaction);
                    creditHandlerService.SaveToDB(transaction);
                }
                else
                {
                    logger.Error("StoredVECASHCardPurchase Error: " + content.Result);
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
        /// Reversal, sale and auth for cards are delegated to heartland unchanged; status and
        /// saving are handled there.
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
        /// Stored-value refunds are not supported: this only logs the transaction id and does not
        /// change Status or save anything.
        /// </summary>
        public void StoredAuth(TransactionData transaction, decimal AmountRefund)
        {
            logger.Error("OPERAHEARTLAND-Reverse StoredValue- TransactionId: " + transaction.TransactionId + " is unsupported");
        }




    }
}
