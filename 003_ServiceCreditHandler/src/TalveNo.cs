/*
 * Connects the kiosk's loyalty and stored-value operations to a REST server. Each operation that
 * talks to the server first calls GetClientRequest, which builds the request and creates the
 * shared HttpClient on first use, so it must run before `client` is touched. The operation then
 * blocks on the send and on reading the body, and appends the status and body to
 * TransactionResult. Finally it sets Status and saves the transaction through
 * creditHandlerService. RegisterToken and UnregisterToken only record the transaction locally, and
 * the members in the last region return fixed answers or do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using DataModel;
using System.Net.Http;
using Service.Configuration.Enums;
using Service.Configuration;
using Newtonsoft.Json;
using System.Text;
using static Service.CreditHandler.TalveNo;
using System.Threading.Tasks;
using System.Net;
using Newtonsoft.Json.Linq;

namespace Service.CreditHandler
{
    public partial class TalveNo : ILoyaltyHandlerClient
    {
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        public String StoredValueName { get; private set; }

        private string uri;
        private string webToken;
        private string kioskName;
        /// <summary>
        /// Created once, by the first GetClientRequest call, and reused for every later request
        /// made by this instance.
        /// </summary>
        HttpClient client = null;
        /// <summary>
        /// Compared with the first six characters of the card number in GetAccountInfo and
        /// StoredValueSale, where a match switches the card to the account_info form.
        /// </summary>
        static string QUADPREFIX = "585710";
        IConfigurationService configurationService = null;
        ICreditHandlerService creditHandlerService = null;

        public bool is400Error { get; set; }

        public bool isBAC { get; set; }

        public bool isConvertingBarcode { get; set; }

        /// <summary>
        /// Only the web token and kiosk name are read here; the base URI and authorization token
        /// are read again on every request in GetClientRequest, so changes to those two settings
        /// apply without building a new instance.
        /// </summary>
        public TalveNo(ICreditHandlerService creditHandlerService, IConfigurationService configurationService)
        {
            this.configurationService = configurationService;
            this.creditHandlerService = creditHandlerService;
            StoredValueName = "TalveNo";

            webToken = configurationService.GetValue(SettingNames.STOREDVALUECARD_WEBTOKEN);
            kioskName = configurationService.GetValue(SettingNames.NAME);
        }

        /// <summary>
        /// Builds a request for base URI + action with the Authorization and Accept headers set,
        /// creating the shared client on the first call. Any exception, such as a missing base URI
        /// setting or a malformed address, is logged and null is returned. Callers then fail when
        /// they set message.Content and end up in their own catch block.
        /// </summary>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string action, Dictionary<string, string> queryString = null)
        {
            HttpRequestMessage result = null;
            String baseUri = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOURI);
            try
            {
                string token = configurationService.GetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOTOKEN);

                if (client == null)
                {
                    // These ServicePointManager settings are static and affect the whole process.
                    // They are applied only when the client is first created, and the assignment
                    // replaces any protocol list that was set before.
                    ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                    // TimeSpan.FromMinutes(1).TotalMilliseconds is 60000, so resolved host
                    // addresses are cached for one minute.
                    ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

                    client = new HttpClient(new HttpClientHandler
                    {
                        AutomaticDecompression = DecompressionMethods.Deflate | DecompressionMethods.GZip
                    });
                }

                // Guarantees the separator before the action, so a base ending in /api and action
                // migrate/load combine to /api/migrate/load instead of /apimigrate/load.
                if (!baseUri.EndsWith("/"))
                {
                    baseUri += "/";
                }

                Uri uri = new Uri(baseUri + action);

                result = new HttpRequestMessage(method, uri);
                // The configured token is used as the whole header value; no scheme is added in
                // front of it.
                result.Headers.Add("Authorization", token);

                result.Headers.Add("Accept", "application/json");

                // Limits reuse of a pooled connection to this host to 60000 ms. With the DNS
                // timeout above, new connections pick up address changes within about a minute.
                ServicePointManager.FindServicePoint(uri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception occurred while creating a request " + baseUri + action);
            }

            return result;
        }

        /// <summary>
        /// Only the length is tested: any non-empty string of exactly 14 characters counts as a
        /// barcode, whether or not it is all digits. Null or empty input returns false without
        /// logging.
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            bool result = false;
            // Barcode is always 14 digits
            if (!String.IsNullOrEmpty(barcode))
            {
                if (barcode.Length != 14)
                {
                    // The barcode itself is masked in the log; only its actual length is written.
                    logger.Warn(String.Format("GetStoredValueCardNumber Barcode detected {0} is not the correct length {1}", "**** BARCODE ****", barcode.Length));
                }
                else
                {
                    logger.Info("IsBarcodePayment = True " + "**** BARCODE ****" + " is correct length for TalveNo");
                    result = true;
                }
            }

            return result;
        }

        /// <summary>
        /// Makes no server call: the card number becomes the transaction's Token and a success row
        /// is saved. When StoredValueInfo is null, nothing is saved and Status is left unchanged.
        /// </summary>
        public void RegisterToken(TransactionData transaction)
        {
            try
            {
                if (transaction.StoredValueInfo != null)
                {
                    logger.Info(String.Format("TalveNo Register Token: {0} Success", transaction.Id));

                    //Save the StoredValueCardNumber as the Token to the transaction
                    transaction.Token = transaction.GetStoredValueCardNumber();
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;  //Set status = 1 for Master
                    creditHandlerService.SaveToDB(transaction);                 //Add row to two-models.CreditHandler
                }
            }
            catch (Exception e)
            {
                // Failures, such as GetStoredValueCardNumber throwing, are still recorded, with a
                // FAILURE row saved for the transaction.
                logger.Error(e, "TalveNo an unhandled exception has occurred while trying to RegisterToken on Transaction:" 
                    + transaction.TransactionId);
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;  //Set status = 1 for Master
                creditHandlerService.SaveToDB(transaction);                 //Add row to two-models.CreditHandler
            }
        }

        /// <summary>
        /// The reload body is built by the caller and posted as is. This method changes
        /// reload.card_number afterwards, so the caller's object holds the placeholder once the
        /// method has run.
        /// </summary>
        public void SendReload(TransactionData transaction, ReloadTwoModelDto reload)
        {
            try
            {
                HttpRequestMessage message = GetClientRequest(HttpMethod.Post, "migrate/load");
                //----------For card and barcode------------
                message.Content = new StringContent(JsonConvert.SerializeObject(reload), Encoding.UTF8, "application/json");

                //Log without card numbers or barcodes
                reload.card_number = transaction.Barcode?.Length > 0 ? "**** BARCODE ****" : "**** CARD_SWIPE ****";

                // The HTTP body was serialized before card_number was overwritten, so the server
                // receives the real number while TransactionRequest stores only the placeholder.
                // Swapping the two steps would send the placeholder to the server.
                transaction.TransactionRequest = JsonConvert.SerializeObject(reload);

                //Send the reload request
                Task<HttpResponseMessage> response = client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
                // Blocks the calling thread until the response and then its body have arrived;
                // every call here is synchronous from the caller's view.
                response.Wait();
                Task<string> contents = response.Result.Content.ReadAsStringAsync();
                contents.Wait();

                // Appended, not assigned, so earlier results on the same transaction remain; a 404
                // would add text like "(404 Not Found) " followed by the body.
                transaction.TransactionResult += String.Format("({0} {1}) {2}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, contents.Result);

                if (response.Result.IsSuccessStatusCode)
                {
                    // Parsing starts at the first '{', which skips any text before the JSON. If
                    // the body has no '{', IndexOf returns -1 and Substring throws; the catch at
                    // the end then only logs, leaving Status unchanged and saving nothing.
                    var responseDto = (Service.CreditHandler.TalveNo.PurchaseResponseDto)JsonConvert.DeserializeObject(contents.Result.Substring(contents.Result.IndexOf("{")), typeof(Service.CreditHandler.TalveNo.PurchaseResponseDto));
                    logger.Info(String.Format("Heartland Reload Success: AccountId: {0} New Available Balance: {1}  New Points Balance: {2}", responseDto.account_id, responseDto.new_available_balance, responseDto.new_points_balance));

                    transaction.StoredValueInfo = new AccountInfo()
                    {
                        AccountId = responseDto.account_id,
                        Balance = responseDto.new_available_balance
                    };
                    // The server's transaction id replaces TransactionId, so later reversals or
                    // lookups use the server-side id.
                    transaction.TransactionId = responseDto.transaction_id.ToString();
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    // The reload row is saved before the general credit-handler row, and both
                    // calls see the same updated transaction.
                    creditHandlerService.SaveReloadToDB(transaction);      //Add row to two-models.Reload
                    creditHandlerService.SaveToDB(transaction);            //Add row to two-models.CreditHandler
                }
                else
                {
                    //Deserialize the error response
                    var responseDto = (DeclinedResponseDto)JsonConvert.DeserializeObject(contents.Result.Substring(contents.Result.IndexOf("{")), typeof(DeclinedResponseDto));
                    // Error bodies are expected to carry code and message fields, and both go only
                    // to the log. The full body is already in TransactionResult.
                    logger.Error(String.Format("Heartland Reload Failure: ({0} {1})  {2}: {3}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, responseDto.code, responseDto.message));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);            //Add row to two-models.CreditHandler
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred");
            }
        }

        /// <summary>
        /// Runs only when TransactionId is set; without one the method returns without saving
        /// anything. The reversal gets a fresh external reference id in TransactionId2, and the
        /// current TransactionId is sent as the original reference, marked as a purchase.
        /// </summary>
        public void StoredReversal(TransactionData transaction)
        {
            try
            {
                if (!string.IsNullOrEmpty(transaction.TransactionId))
                {
                    HttpRequestMessage message = GetClientRequest(HttpMethod.Post, "migrate/reversal", null);

                    //Generate an external transaction id
                    transaction.TransactionId2 = Guid.NewGuid().ToString();

                    Service.CreditHandler.TalveNo.ReversalDto reversalDto = new Service.CreditHandler.TalveNo.ReversalDto()
                    {
                        external_reference_id = transaction.TransactionId2,
                        original_external_reference_id = transaction.TransactionId,
                        original_transaction_type = "purchase",
                        device_serial_number = kioskName
                    };

                    // Null fields are left out of the JSON. The same string is stored as
                    // TransactionRequest and sent as the body, because this request holds no card
                    // number to mask.
                    transaction.TransactionRequest = JsonConvert.SerializeObject(reversalDto,
                            Newtonsoft.Json.Formatting.None,
                            new JsonSerializerSettings
                            {
                                NullValueHandling = NullValueHandling.Ignore
                            });

                    message.Content = new StringContent(transaction.TransactionRequest, Encoding.UTF8, "application/json");

                    //Send the reversal request to stored value server
                    Task<HttpResponseMessage> response = client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
                    response.Wait();                               //Returns on response recieved http call finished returning
                    Task<string> contents = response.Result.Content.ReadAsStringAsync();
                    contents.Wait();                               //Returns on response content received

                    transaction.TransactionResult += String.Format("({0} {1}) {2}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, contents.Result);

                    if (response.Result.IsSuccessStatusCode)
                    {
                        // Unlike the error branch, the success body is parsed as a whole, with no
                        // skipping to the first '{'.
                        var responseDto = (Service.CreditHandler.TalveNo.ReversalResponseDto)JsonConvert.DeserializeObject(contents.Result, typeof(Service.CreditHandler.TalveNo.ReversalResponseDto));
                        logger.Info(String.Format("Reversal Success: TXID: {0} Transaction Amount: {1} New Balance: {2}",
                            responseDto.transaction_id, responseDto.net_transaction_amount, responseDto.new_available_balance));
                        // After success, TransactionId holds the reversal's server id, replacing
                        // the id of the purchase that was reversed.
                        transaction.TransactionId = responseDto.transaction_id.ToString();
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transaction);        //Add row to two-models.CreditHandler
                    }
                    else
                    {
                        var responseDto = (Service.CreditHandler.TalveNo.DeclinedResponseDto)JsonConvert.DeserializeObject(contents.Result.Substring(contents.Result.IndexOf("{")), typeof(Service.CreditHandler.TalveNo.DeclinedResponseDto));
                        logger.Error(String.Format("StoredValueReversal Error: ({0} {1})  {2}: {3}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, responseDto.code, responseDto.message));
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);        //Add row to two-models.CreditHandler
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValueReversal Error - An unhandled exception has occurred");
                // Unlike SendReload, an exception here still saves the transaction with FAILURE
                // status.
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);        //Add row to two-models.CreditHandler
            }
        }

        /// <summary>
        /// Looks up the account and copies its balances onto StoredValueInfo. On an HTTP error a
        /// FAILURE row is saved; on an exception the error is only logged and nothing is saved.
        /// </summary>
        public void GetAccountInfo(TransactionData transaction)
        {
            try
            {
                // Substring(0, 6) throws for card numbers shorter than six characters, so such
                // input goes straight to the catch block.
                string accountId = transaction.GetStoredValueCardNumber();
                // Cards with this prefix are known to the server by their account_info, as
                // StoredValueSale sends them.
                if (accountId.Substring(0, 6) == QUADPREFIX)
                {
                    // For a 19-character number that starts with the prefix, only the first 15
                    // characters are kept, giving "quadbb~" followed by those 15 characters. A
                    // matching number shorter than 15 characters makes Substring throw.
                    accountId = "quadbb~" + accountId.Substring(0, 15);
                }

                // The account id is placed directly into the URL path.
                HttpRequestMessage message = GetClientRequest(HttpMethod.Get, "migrate/account/" + accountId, null);

                Task<HttpResponseMessage> response = client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
                response.Wait();                               //Returns on response recieved http call finished returning
                Task<string> contents = response.Result.Content.ReadAsStringAsync();
                contents.Wait();                               //Returns on response content received

                // Only the body length is recorded here, not the body, so account details are kept
                // out of TransactionResult.
                transaction.TransactionResult += String.Format("({0} {1}) Length:{2}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, contents.Result.Length);

                if (response.Result.IsSuccessStatusCode)
                {
                    var result = (Service.CreditHandler.TalveNo.AccountDetailsDto)JsonConvert.DeserializeObject(contents.Result.Substring(contents.Result.IndexOf("{")), typeof(Service.CreditHandler.TalveNo.AccountDetailsDto));
                    
                    // Extra values are stored as strings in Attributes under fixed keys; code
                    // reading them must use the same key spelling and parse them back.
                    transaction.StoredValueInfo = new AccountInfo()
                    {
                        AccountId = result.account_Id,
                        Balance = result.available_balance,
                        Attributes = new Dictionary<string, string>
                        {
                            { "Active", result.active.ToString() },
                            { "Points_Balance", result.points_balance.ToString() },
                            { "Current_Balance", result.current_balance.ToString() }
                        }
                    };

                    logger.Info(String.Format("TalveNo GetAccountInfo Success: AccountId: {0} Balance: {1} Active: {2} Points Balance: {3}",
                    result.account_Id, result.available_balance, result.active.ToString(), result.points_balance));

                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    creditHandlerService.SaveToDB(transaction);        //Add row to two-models.CreditHandler
                }
                else
                {
                    //Deserialize the error response
                    var responseDto = (Service.CreditHandler.TalveNo.DeclinedResponseDto)JsonConvert.DeserializeObject(contents.Result.Substring(contents.Result.IndexOf("{")), typeof(Service.CreditHandler.TalveNo.DeclinedResponseDto));
                    logger.Error(String.Format("TalveNo GetAccountInfo Error: ({0} {1}) {2}: {3}", response.Result.StatusCode, response.Result.ReasonPhrase, responseDto.code, responseDto.message));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);        //Add row to two-models.CreditHandler
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "TalveNo an unhandled exception has occurred while attempting to GetAccountInfo on Transaction: " + transaction.TransactionId);
            }
        }

        /// <summary>
        /// Turns the sale's items into a purchase request, charges the card and saves both a sales
        /// row and a credit-handler row on success. On an HTTP error a FAILURE row is saved. On an
        /// exception the error is only logged and nothing is saved.
        /// </summary>
        public void StoredValueSale(TransactionData transaction)
        {
            try
            {
                HttpRequestMessage message = GetClientRequest(HttpMethod.Post, "migrate/purchase");

                // The item price leaves out the deposit, but the tax base includes it. Each rate
                // is applied to the base separately, and the sum is rounded once to two places,
                // away from zero. Example: Price 2.00, Deposit 0.10, no discount or fee, TaxRate1
                // 0.0625: base 2.10 gives 0.13125, which rounds to tax 0.13, while price is 2.00.
                Service.CreditHandler.TalveNo.ItemDto[] items = transaction.Sale.SaleItems.Select(x =>
                {
                    return new Service.CreditHandler.TalveNo.ItemDto
                    {
                        barcode = x.ScannedBarcode,
                        price = x.Price - x.Discount + x.Fee,
                        deposit = x.Deposit,
                        description = x.ProductName,
                        tax = x.TaxRate1 + x.TaxRate2 + x.TaxRate3 + x.TaxRate4 > 0M ?
                            Math.Round(((x.Price + x.Deposit - x.Discount + x.Fee) * x.TaxRate1) +
                                    ((x.Price + x.Deposit - x.Discount + x.Fee) * x.TaxRate2) +
                                    ((x.Price + x.Deposit - x.Discount + x.Fee) * x.TaxRate3) +
                                    ((x.Price + x.Deposit - x.Discount + x.Fee) * x.TaxRate4), 2,
                                    MidpointRounding.AwayFromZero) :
                            0M,
                        quantity = x.Quantity
                    };
                }).ToArray();

                //Padding
                foreach (var item in items)
                {
                    // A negative price, such as a discount larger than the price, is zeroed along
                    // with its tax, and the shortfall is taken from the deposit, which never goes
                    // below zero. Example: price -0.05 and deposit 0.10 give deposit 0.05; price
                    // -0.30 and deposit 0.10 give -0.20, which is clamped to 0. The loop changes
                    // the ItemDto objects in the array directly.
                    if (item.price < 0)
                    {
                        item.tax = 0;
                        if (item.deposit > 0)
                        {
                            item.deposit = item.deposit + item.price;
                        }
                        if (item.deposit < 0)
                        {
                            item.deposit = 0;
                        }
                        item.price = 0;
                    }
                }

                // An existing TransactionId2 is reused, so a repeated purchase call on the same
                // transaction sends the same external reference id.
                if (String.IsNullOrEmpty(transaction.TransactionId2))
                {
                    transaction.TransactionId2 = Guid.NewGuid().ToString();
                }

                string accountId = transaction.GetStoredValueCardNumber();

                //Send the purchase request
                PurchaseDto purchaseDto = new PurchaseDto()
                {
                    device_serial_number = kioskName,
                    external_reference_id = transaction.TransactionId2,
                    items = items
                };

                // Exactly one of account_info or card_number is set, depending on the prefix; the
                // same prefix and 15-character rule as in GetAccountInfo applies.
                if (accountId.Substring(0, 6) == QUADPREFIX)
                {
                    purchaseDto.account_info = "quadbb~" + accountId.Substring(0, 15);
                }
                else
                {
                    purchaseDto.card_number = accountId;
                }

                //----------For card and barcode------------
                message.Content = new StringContent(JsonConvert.SerializeObject(purchaseDto), Encoding.UTF8, "application/json");

                //Log without card numbers or barcodes
                purchaseDto.card_number = transaction.Barcode?.Length > 0 ? "**** BARCODE ****" : "**** CARD_SWIPE ****";

                // The HTTP body was serialized before the card number was replaced, so only the
                // stored copy holds the placeholder. Setting card_number here also adds the
                // placeholder to a prefixed purchase that had used account_info.
                transaction.TransactionRequest = JsonConvert.SerializeObject(purchaseDto);

                //Send the purchase request
                Task<HttpResponseMessage> response = client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
                response.Wait();
                Task<string> contents = response.Result.Content.ReadAsStringAsync();
                contents.Wait();

                transaction.TransactionResult += String.Format("({0} {1}) {2}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, contents.Result);

                if (response.Result.IsSuccessStatusCode)
                {
                    var responseDto = (Service.CreditHandler.TalveNo.PurchaseResponseDto)JsonConvert.DeserializeObject(contents.Result.Substring(contents.Result.IndexOf("{")), typeof(Service.CreditHandler.TalveNo.PurchaseResponseDto));
                    
                    // The sent external reference stays in TransactionId2, and TransactionId now
                    // holds the server's id.
                    transaction.TransactionId = responseDto.transaction_id.ToString(); // This will be the transaction Id itemized for each row for post transactions
                    transaction.StoredValueInfo = new AccountInfo
                    {
                        AccountId = responseDto.account_id,
                        Balance = responseDto.new_available_balance,
                        Attributes = new Dictionary<string, string> { { "Points_Balance", responseDto.new_points_balance.ToString() } }
                    };

                    logger.Info(String.Format("StoredValuePurchase Success: AccountId: {0} New Available Balance: {1}  New Points Balance: {2}",
                        responseDto.account_id, responseDto.new_available_balance, responseDto.new_points_balance));
                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                    // The sales row is saved before the credit-handler row.
                    creditHandlerService.SaveSalesToDB(transaction); // two-models.Sales
                    creditHandlerService.SaveToDB(transaction); // two-models.CreditHadlerTransactionsTable
                }
                else
                {
                    //Deserialize the error response
                    var responseDto = (Service.CreditHandler.TalveNo.DeclinedResponseDto)JsonConvert.DeserializeObject(contents.Result.Substring(contents.Result.IndexOf("{")), typeof(Service.CreditHandler.TalveNo.DeclinedResponseDto));
                    logger.Error(String.Format("StoredValuePurchase Error: ({0} {1}) {2}: {3}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, responseDto.code, responseDto.message));
                    
                    // The check runs on the whole accumulated TransactionResult, including the
                    // body just appended, so the phrase in the error body sets InsufficientFunds.
                    if (transaction.TransactionResult.Contains("Insufficient Funds"))
                    {
                        transaction.InsufficientFunds = true;
                    }

                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    creditHandlerService.SaveToDB(transaction);        //Add row to two-models.CreditHandler
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValuePurchase Error - An unhandled exception has occurred while attempting a Loyalty Purchase");
            }
        }

        /// <summary>
        /// Does nothing when no promo code is set. Otherwise the code is redeemed against either
        /// the swiped card or the barcode, and a SUCCESS or FAILURE row is saved, including when an
        /// exception occurs.
        /// </summary>
        public void StoredValueRedeemPromoCode(TransactionData transaction)
        {
            try
            {
                if (!string.IsNullOrEmpty(transaction.PromoCode))
                {
                    HttpRequestMessage message = GetClientRequest(HttpMethod.Post, "migrate/redeem/promotion");

                    // Only one identifier is filled: card when there is no barcode, oan when there
                    // is one. The other stays null and is left out of the body by
                    // NullValueHandling.Ignore.
                    Service.CreditHandler.TalveNo.RedeemPromoCodeDto redeemPromoCodeDto = new Service.CreditHandler.TalveNo.RedeemPromoCodeDto()
                    {
                        promo_code = transaction.PromoCode,  
                        card = String.IsNullOrEmpty(transaction.Barcode) ? transaction.GetStoredValueCardNumber() : null,
                        oan = !string.IsNullOrEmpty(transaction.Barcode) ? transaction.Barcode : null
                    };

                    message.Content = new StringContent(JsonConvert.SerializeObject(redeemPromoCodeDto,
                        Newtonsoft.Json.Formatting.None,
                        new JsonSerializerSettings
                        {
                            NullValueHandling = NullValueHandling.Ignore
                        }), Encoding.UTF8, "application/json");

                    // Both fields are masked after the body was built, so the stored request shows
                    // both placeholders no matter which field was sent, and nulls appear because
                    // default settings are used.
                    redeemPromoCodeDto.card = "**** CARD_SWIPE ****";
                    redeemPromoCodeDto.oan = "**** BARCODE ****";
                    transaction.TransactionRequest = JsonConvert.SerializeObject(redeemPromoCodeDto);

                    //Send the redeem promotion request
                    Task<HttpResponseMessage> response = client.SendAsync(message, HttpCompletionOption.ResponseContentRead);
                    response.Wait();                               //Returns on response recieved http call finished returning
                    Task<string> contents = response.Result.Content.ReadAsStringAsync();
                    contents.Wait();                               //Returns on response content received

                    transaction.TransactionResult += String.Format("({0} {1}) {2}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, contents.Result);

                    if (response.Result.IsSuccessStatusCode)
                    {
                        // The success body is parsed as a whole, with no skipping to the first
                        // '{'.
                        var responseDto = JsonConvert.DeserializeObject<Service.CreditHandler.TalveNo.RedeemPromoCodeResponseDto>(contents.Result);
                        logger.Info(String.Format("Heartland Reload Success: Redeemed Code: {0} Redeemed Credit: {1} New Balance: {2}", responseDto.redeemed_code, responseDto.redeemed_credit, responseDto.new_balance));
                        // No AccountId is set here; the new balance and the redeemed credit are
                        // the only account data kept.
                        transaction.StoredValueInfo = new AccountInfo()
                        {
                            Balance = responseDto.new_balance,
                            Attributes = new Dictionary<string, string>
                            {
                                { "Redeemed_Credit", responseDto.redeemed_credit.ToString() }
                            }
                        };
                        transaction.TransactionId = responseDto.transaction_id.ToString();
                        transaction.Status = CreditHandlerTransactionStatus.SUCCESS;
                        creditHandlerService.SaveToDB(transaction);            //Add row to two-models.CreditHandler
                    }
                    else
                    {
                        //Deserialize the error response
                        var responseDto = (Service.CreditHandler.TalveNo.DeclinedResponseDto)JsonConvert.DeserializeObject(contents.Result.Substring(contents.Result.IndexOf("{")), typeof(Service.CreditHandler.TalveNo.DeclinedResponseDto));
                        logger.Error(String.Format("StoredValueRedeemPromoCode Error: ({0} {1})  {2}: {3}", (int)response.Result.StatusCode, response.Result.ReasonPhrase, responseDto.code, responseDto.message));
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        creditHandlerService.SaveToDB(transaction);            //Add row to two-models.CreditHandler
                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "StoredValueRedeemPromoCode Error - An unhandled exception has occurred while trying to redeem a promo code");
                // The appended text marks the transaction so the failure can be seen in
                // TransactionResult as well as in the log.
                transaction.TransactionResult += "Error - An unhandled exception has occurred while trying to redeem a promo code";
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                creditHandlerService.SaveToDB(transaction);               //Add row to two-models.CreditHandler
            }
        }

        /// <summary>
        /// Makes no server call. A success row is saved only when both StoredValueInfo and Token
        /// are set; otherwise nothing is saved and Status is left unchanged.
        /// </summary>
        public void UnregisterToken(TransactionData transaction)
        {
            try
            {
                if (transaction.StoredValueInfo != null && transaction.Token != null)
                {
                    logger.Info(String.Format("TalveNo Unregister Token: {0} Success", transaction.Id));

                    transaction.Status = CreditHandlerTransactionStatus.SUCCESS;  //Set status = 1 for Master
                    creditHandlerService.SaveToDB(transaction);                 //Add row to two-models.CreditHandler
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "TalveNo an unhandled exception has occurred while trying to Unregister token on Transaction:" 
                    + transaction.TransactionId);
                transaction.Status = CreditHandlerTransactionStatus.FAILURE;  //Set status = 1 for Master
                creditHandlerService.SaveToDB(transaction);                 //Add row to two-models.CreditHandler
            }
        }

        #region Unsupported Features
        /// <summary>
        /// The Has*, DeviceDriven and other flag methods below return fixed values and read no
        /// configuration, so what callers see as capabilities is decided only here.
        /// </summary>
        public bool HasBarcodePayment()
        {
            return true;
        }

        public bool HasPromotionCodes()
        {
            return true;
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

        public bool HasAuth() { return true; }

        public bool HasAccountManagement() { return true; }

        /// <summary>
        /// The empty methods below neither contact the server nor change or save the transaction,
        /// so callers get no Status update from them.
        /// </summary>
        public void StoredValueSearchAccount(TransactionData transaction, bool isAddingNewCard) { }

        public void StoredValueVECardAccountInfoDetails(TransactionData transaction) { }

        public void StoredValueVECardCreateAccount(TransactionData transaction) { }

        public void StoredValueVECardUpdateInfo(TransactionData transaction) { }

        /// <summary>
        /// Always returns null, so callers get no error text from this handler.
        /// </summary>
        public String TransationErrorMessage() { return null; }

        public void StoredValueAddNewCardToAccount(TransactionData transaction) { }

        public void StoredValueConvertCard(TransactionData transaction) { }

        public void StoredValuePinRecover(TransactionData transaction) { }
        public void StoredAuth(TransactionData transaction) { }
        public void StoredCapture(TransactionData transaction) { }

        public bool ISNewCardAddedToAccount() { return false; }
        public bool LoginCheckout() { return false; }
        public void MoreCardRegistation(TransactionData transaction) { }
        public void ApprovedTermsOfService(TransactionData transaction) { }
        public void CheckCardID(TransactionData transaction) { }
        public void ClaimPoints(TransactionData transaction) { }

        #endregion // Unsupported Features
    }
}
