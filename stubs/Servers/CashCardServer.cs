// Stand-in for the cash-card stored-value server (REST/JSON), for tests and trials: the routes
// that 003_ServiceCreditHandler/src/BiteBucks.cs calls, from the required fields it asks for when
// it is built to sales, auths, captures, voids, reloads, accounts, PIN recovery, terms and points.
// It listens on http://127.0.0.1:5085; point the kiosk at it with CreditHandler.CashCard.Uri =
// http://127.0.0.1:5085 (no trailing slash), StoredValueCard.WebToken = kiosk-cashcard-token,
// CreditHandler.CashCard.Prefix = CC,GC, CreditHandler.USAT.Loyalty.Prefix = 639621 and
// CreditHandler.CashCard.Magnet.Prefix = 639600.
//
// Every route needs Authorization: Bearer kiosk-cashcard-token, else 401 with a WWW-Authenticate
// header, and the query parameter api-version=3.1, else 400. Errors are {"detail":"CODE|text"},
// except those of a reload, {"code":..., "message":...}.
//
// Cards (tokens) it starts with (token: holder, PIN, balance):
//   CC0000000001: Ada Lovelace, ada@example.com, 5550000001, PIN 1234, 25.00
//   CC0000000002: Bob Hope, bob@example.com, 5550000002, PIN 4321, 10.00; has not accepted the
//                 current terms
//   GC0000000001: a gift card, "Kiosk Gift Card", 10.00
//   CC0000000009: a card nobody has claimed, card id (validation text) ABC123, 5.00
// Routes and rules:
//   GET  /Equipment/{name}/RequiredFields   the account fields the kiosk asks for.
//   GET  /Status/Equipment/{name}           {"validationMessage":"Valid"}.
//   GET  /Tokens/{token}                    the card with its account and holder; unknown 404
//                                           (a 639621 card: the JSON string "POSSIBLE PARTIAL
//                                           MATCH"); NewTerms while the holder has not accepted.
//   GET  /Tokens/validate?token=&validationText=   the unclaimed card whose card id is the text
//                                           ({AccountHolderId, AccountId, Token}), else 404.
//   POST /Tokens/{token}/claim              adds body Token (a new card) to that card's account;
//                                           a holder's account needs its PIN in Password (403),
//                                           an unclaimed one gets a holder with that PIN.
//   POST /AccountHolders?equipmentId=       a new holder with the card of body Token (its balance
//                                           kept when the card is known and unclaimed, else 0);
//                                           403 when the card has a holder or the email is in use,
//                                           400 without a PIN.
//   GET  /AccountHolders/{id}?PIN=          the holder when the PIN is right (403), 404 unknown.
//   PUT  /AccountHolders/{id}               updates the contact fields (and the PIN if sent).
//   GET  /AccountHolders/search?searchString=&PIN=   the holder with that email, phone or card;
//                                           404 none, 403 wrong PIN.
//   POST /AccountHolders/{id}/merge         moves the card of body token into the holder: 403
//                                           unless targetPassword is the holder's PIN, and, for a
//                                           card of another holder, sourcePassword that holder's;
//                                           an unknown card becomes a new account of the holder.
//   GET  /AccountHolders/createReset?searchString=   200 when a holder has that email, phone or
//                                           card (a PIN reset is "sent"), else 404.
//   GET  /Terms/Equipment/{name}            the current terms {id, termsOfService}.
//   POST /Terms/Accept                      the holder of body token accepts termsId (400 unless
//                                           it is the current terms, 404 unknown card).
//   POST /Loyalty/Points/Claim              adds one point a whole unit of Amount to the holder
//                                           with that Phone or Email (404 none).
//   POST /sales                             saleType SALE, AUTH, CAPTURE, VOID or LOAD:
//     - transactionDate must be UTC ISO text not later than now (5 minutes' grace), else 400;
//     - SALE and AUTH charge (AUTH holds) totalAmount on accountToken's account: unknown card 404
//       "Invalid account token"; a holder that has not accepted the terms 403 "Terms of
//       Service"; over the available balance 400 "Insufficient funds", or for a gift card 402
//       with detail {"AvailableFunds":n}. A sale earns the holder one point a whole unit;
//     - CAPTURE charges totalAmount (at most the hold, else 400) of the AUTH named by authId and
//       frees the hold; VOID frees an AUTH's hold or gives a SALE back; an unknown authId is 404,
//       one already captured or voided 409;
//     - LOAD adds totalAmount (above zero, and equal to the sum of salePaymentTypes when they are
//       sent, else 400) to accountToken's account (unknown 404).
//     A repeated sale id answers the first answer again.
// Control endpoint (no authorization): GET /stub/accounts   the cards: token, holder, balance, held.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.Servers
{
    /// <summary>
    /// The cash-card stand-in; its settings and rules are in the file's top comment. Each
    /// WebApplication that Create builds has its own holders, accounts and sales.
    /// </summary>
    public static class CashCardServer
    {
        #region Settings

        public const int Port = 5085;
        public const string WebToken = "kiosk-cashcard-token";
        public const string ApiVersion = "3.1";
        public const string TermsId = "terms-2";
        public const string PartialMatchPrefix = "639621";

        #endregion Settings

        #region State

        /// <summary>
        /// An account holder.
        /// </summary>
        private class Holder
        {
            public string Id;
            public string FirstName;
            public string LastName;
            public string Email;
            public string Phone;
            public string Pin;
            public bool UseEmail;
            public bool UsePhone;
            public int PasskitStatus;
            public string AcceptedTerms = TermsId;
            public int Points;
        }

        /// <summary>
        /// A stored-value account; its first card is its own token.
        /// </summary>
        private class Account
        {
            public string Id = Guid.NewGuid().ToString();
            public string HolderId;
            public decimal Balance;
            public decimal Held;
            public List<string> Cards = new List<string>();
            public string ValidationText;
            public bool GiftCard;
            public string GiftCardName;
        }

        /// <summary>
        /// A sale, auth or reload as the stand-in keeps it.
        /// </summary>
        private class Sale
        {
            public string Id;
            public string Type;
            public Account Account;
            public string Card;
            public decimal Amount;
            public decimal Held;
            public bool Done;
            public int Status;
            public string Answer;
        }

        /// <summary>
        /// The state of one stand-in.
        /// </summary>
        private class State
        {
            public readonly object Sync = new object();
            public readonly List<Holder> Holders = new List<Holder>();
            public readonly List<Account> Accounts = new List<Account>();
            public readonly Dictionary<string, Sale> Sales = new Dictionary<string, Sale>();
            public readonly Dictionary<string, Guid> CardIds = new Dictionary<string, Guid>();
            public int NextDetail = 1;

            public State()
            {
                var ada = new Holder { Id = "a1000000-0000-0000-0000-000000000001", FirstName = "Ada", LastName = "Lovelace", Email = "ada@example.com", Phone = "5550000001", Pin = "1234", UseEmail = true };
                var bob = new Holder { Id = "a1000000-0000-0000-0000-000000000002", FirstName = "Bob", LastName = "Hope", Email = "bob@example.com", Phone = "5550000002", Pin = "4321", AcceptedTerms = "terms-1" };
                Holders.AddRange(new[] { ada, bob });
                Accounts.Add(new Account { HolderId = ada.Id, Balance = 25.00m, Cards = { "CC0000000001" } });
                Accounts.Add(new Account { HolderId = bob.Id, Balance = 10.00m, Cards = { "CC0000000002" } });
                Accounts.Add(new Account { Balance = 10.00m, Cards = { "GC0000000001" }, GiftCard = true, GiftCardName = "Kiosk Gift Card" });
                Accounts.Add(new Account { Balance = 5.00m, Cards = { "CC0000000009" }, ValidationText = "ABC123" });
            }
        }

        #endregion State

        /// <summary>
        /// Builds the stand-in on 127.0.0.1:port; the caller starts and stops it.
        /// </summary>
        public static WebApplication Create(int port = Port)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();
            var s = new State();

            app.MapGet("/Equipment/{name}/RequiredFields", (HttpContext c) => Run(s, c, (x, q, b) => Ok(new JsonObject { ["FirstName"] = true, ["LastName"] = true, ["Email"] = true, ["PhoneNumber"] = false, ["Pin"] = true })));
            app.MapGet("/Status/Equipment/{name}", (HttpContext c) => Run(s, c, (x, q, b) => Ok(new JsonObject { ["validationMessage"] = "Valid" })));
            app.MapGet("/Tokens/validate", (HttpContext c) => Run(s, c, ValidateCard));
            app.MapGet("/Tokens/{token}", (HttpContext c, string token) => Run(s, c, (x, q, b) => CardDetails(x, token)));
            app.MapPost("/Tokens/{token}/claim", (HttpContext c, string token) => Run(s, c, (x, q, b) => ClaimCard(x, token, b)));
            app.MapPost("/AccountHolders", (HttpContext c) => Run(s, c, CreateHolder));
            app.MapGet("/AccountHolders/search", (HttpContext c) => Run(s, c, SearchHolder));
            app.MapGet("/AccountHolders/createReset", (HttpContext c) => Run(s, c, (x, q, b) => FindHolder(x, q["searchString"]) != null ? Ok(new JsonObject()) : Detail(404, "NOTFOUND|No account holder found")));
            app.MapGet("/AccountHolders/{id}", (HttpContext c, string id) => Run(s, c, (x, q, b) => CheckPin(x, id, q["PIN"])));
            app.MapPut("/AccountHolders/{id}", (HttpContext c, string id) => Run(s, c, (x, q, b) => UpdateHolder(x, id, b)));
            app.MapPost("/AccountHolders/{id}/merge", (HttpContext c, string id) => Run(s, c, (x, q, b) => Merge(x, id, b)));
            app.MapGet("/Terms/Equipment/{name}", (HttpContext c) => Run(s, c, (x, q, b) => Ok(Terms())));
            app.MapPost("/Terms/Accept", (HttpContext c) => Run(s, c, AcceptTerms));
            app.MapPost("/Loyalty/Points/Claim", (HttpContext c) => Run(s, c, ClaimPoints));
            app.MapPost("/sales", (HttpContext c) => Run(s, c, Sales));
            app.MapGet("/stub/accounts", () =>
            {
                lock (s.Sync)
                {
                    var list = new JsonArray();
                    s.Accounts.ForEach(x => list.Add(new JsonObject { ["token"] = x.Cards[0], ["holder"] = x.HolderId, ["balance"] = x.Balance, ["held"] = x.Held }));
                    return Results.Content(list.ToJsonString(), "application/json");
                }
            });
            return app;
        }

        #region Cards and holders

        private static IResult CardDetails(State s, string card)
        {
            Account account = FindAccount(s, card);
            if (account == null)
            {
                return card.StartsWith(PartialMatchPrefix)
                    ? Results.Content("\"POSSIBLE PARTIAL MATCH\"", "application/json", Encoding.UTF8, 404)
                    : Detail(404, "NOTFOUND|Invalid account token");
            }

            Holder holder = s.Holders.FirstOrDefault(x => x.Id == account.HolderId);
            return Ok(new JsonObject
            {
                ["Id"] = CardId(s, card).ToString(),
                ["AccountId"] = account.Id,
                ["AccountHolderId"] = holder?.Id,
                ["Token"] = card,
                ["CurrentBalance"] = account.Balance - account.Held,
                ["NewTerms"] = holder != null && holder.AcceptedTerms != TermsId,
                ["IsGiftCard"] = account.GiftCard,
                ["GiftCardName"] = account.GiftCardName,
                ["LoyaltyStatus"] = holder != null ? Loyalty(holder, null) : null,
                ["AccountHolder"] = holder != null ? HolderJson(s, holder) : new JsonObject()
            });
        }

        private static IResult ValidateCard(State s, IQueryCollection query, JsonNode body)
        {
            Account account = s.Accounts.FirstOrDefault(x => x.HolderId == null && x.ValidationText != null && x.ValidationText == query["validationText"]);
            if (account == null || string.IsNullOrEmpty(query["token"]))
            {
                return Detail(404, "NOTFOUND|The card id does not match a card");
            }

            return Ok(new JsonObject { ["AccountHolderId"] = null, ["AccountId"] = account.Id, ["Token"] = account.Cards[0] });
        }

        private static IResult ClaimCard(State s, string card, JsonNode body)
        {
            Account account = FindAccount(s, card);
            string newCard = (string)body["Token"];
            string pin = (string)body["Password"];
            if (account == null || string.IsNullOrEmpty(newCard))
            {
                return Detail(404, "NOTFOUND|Invalid account token");
            }

            if (FindAccount(s, newCard) != null && FindAccount(s, newCard) != account)
            {
                return Detail(403, "EXISTS|The new card already belongs to an account");
            }

            Holder holder = s.Holders.FirstOrDefault(x => x.Id == account.HolderId);
            if (holder == null)
            {
                if (string.IsNullOrEmpty(pin))
                {
                    return Detail(400, "PIN|A PIN is required");
                }
                holder = new Holder { Id = Guid.NewGuid().ToString(), Pin = pin };
                s.Holders.Add(holder);
                account.HolderId = holder.Id;
            }
            else if (holder.Pin != pin)
            {
                return Detail(403, "PIN|Invalid PIN");
            }

            if (!account.Cards.Contains(newCard))
            {
                account.Cards.Add(newCard);
            }
            return Ok(HolderJson(s, holder));
        }

        private static IResult CreateHolder(State s, IQueryCollection query, JsonNode body)
        {
            string card = (string)body["Token"];
            string email = (string)body["Email"];
            if (string.IsNullOrEmpty(card) || string.IsNullOrEmpty((string)body["Password"]))
            {
                return Detail(400, "REQUIRED|A card and a PIN are required");
            }

            Account account = FindAccount(s, card);
            if (account?.HolderId != null)
            {
                return Detail(403, "EXISTS|This card already belongs to an account");
            }

            if (!string.IsNullOrEmpty(email) && s.Holders.Any(x => string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase)))
            {
                return Detail(403, "EMAIL|This email is already in use");
            }

            var holder = new Holder { Id = Guid.NewGuid().ToString(), Pin = (string)body["Password"] };
            SetContact(holder, body);
            s.Holders.Add(holder);
            if (account == null)
            {
                account = new Account { Cards = { card } };
                s.Accounts.Add(account);
            }
            account.HolderId = holder.Id;
            return Ok(HolderJson(s, holder));
        }

        private static IResult CheckPin(State s, string id, string pin)
        {
            Holder holder = s.Holders.FirstOrDefault(x => x.Id == id);
            if (holder == null)
            {
                return Detail(404, "NOTFOUND|No account holder " + id);
            }

            return holder.Pin == pin ? Ok(HolderJson(s, holder)) : Detail(403, "PIN|Invalid PIN");
        }

        private static IResult UpdateHolder(State s, string id, JsonNode body)
        {
            Holder holder = s.Holders.FirstOrDefault(x => x.Id == id);
            if (holder == null)
            {
                return Detail(404, "NOTFOUND|No account holder " + id);
            }

            string email = (string)body["Email"];
            if (!string.IsNullOrEmpty(email) && s.Holders.Any(x => x != holder && string.Equals(x.Email, email, StringComparison.OrdinalIgnoreCase)))
            {
                return Detail(403, "EMAIL|This email is already in use");
            }

            SetContact(holder, body);
            holder.PasskitStatus = (int?)body["PasskitStatus"] ?? holder.PasskitStatus;
            if (!string.IsNullOrEmpty((string)body["Password"]))
            {
                holder.Pin = (string)body["Password"];
            }
            return Ok(HolderJson(s, holder));
        }

        private static IResult SearchHolder(State s, IQueryCollection query, JsonNode body)
        {
            Holder holder = FindHolder(s, query["searchString"]);
            if (holder == null)
            {
                return Detail(404, "NOTFOUND|No account holder found");
            }

            return holder.Pin == query["PIN"] ? Ok(HolderJson(s, holder)) : Detail(403, "PIN|Invalid PIN");
        }

        private static IResult Merge(State s, string id, JsonNode body)
        {
            Holder holder = s.Holders.FirstOrDefault(x => x.Id == id);
            string card = (string)body["token"];
            if (holder == null || string.IsNullOrEmpty(card))
            {
                return Detail(404, "NOTFOUND|No account holder " + id);
            }

            if (holder.Pin != (string)body["targetPassword"])
            {
                return Detail(403, "PIN|Invalid PIN");
            }

            Account account = FindAccount(s, card);
            if (account == null)
            {
                account = new Account { Cards = { card } };
                s.Accounts.Add(account);
            }
            else if (account.HolderId != null && account.HolderId != holder.Id)
            {
                if (s.Holders.First(x => x.Id == account.HolderId).Pin != (string)body["sourcePassword"])
                {
                    return Detail(403, "PIN|Invalid PIN of the card's account");
                }
            }
            else if (account.HolderId == null && account.ValidationText != null && account.ValidationText != (string)body["validationText"])
            {
                return Detail(403, "CARDID|The card id does not match");
            }

            account.HolderId = holder.Id;
            return Ok(HolderJson(s, holder));
        }

        private static IResult AcceptTerms(State s, IQueryCollection query, JsonNode body)
        {
            Account account = FindAccount(s, (string)body["token"]);
            Holder holder = s.Holders.FirstOrDefault(x => x.Id == account?.HolderId);
            if (holder == null)
            {
                return Detail(404, "NOTFOUND|Invalid account token");
            }

            if ((string)body["termsId"] != TermsId)
            {
                return Detail(400, "TERMS|Unknown terms " + (string)body["termsId"]);
            }

            holder.AcceptedTerms = TermsId;
            return Ok(new JsonObject());
        }

        private static IResult ClaimPoints(State s, IQueryCollection query, JsonNode body)
        {
            Holder holder = FindHolder(s, (string)body["Phone"]) ?? FindHolder(s, (string)body["Email"]);
            if (holder == null)
            {
                return Detail(404, "NOTFOUND|No account holder found");
            }

            holder.Points += (int)Math.Floor((decimal?)body["Amount"] ?? 0);
            return Ok(new JsonObject());
        }

        #endregion Cards and holders

        #region Sales

        private static IResult Sales(State s, IQueryCollection query, JsonNode body)
        {
            string id = (string)body["id"] ?? Guid.NewGuid().ToString();
            if (s.Sales.TryGetValue(id, out Sale earlier))
            {
                return Results.Content(earlier.Answer, "application/json", Encoding.UTF8, earlier.Status);
            }

            string type = ((string)body["saleType"] ?? string.Empty).ToUpperInvariant();
            decimal amount = (decimal?)body["totalAmount"] ?? 0;
            if (!DateTime.TryParse((string)body["transactionDate"], CultureInfo.InvariantCulture, DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal, out DateTime date)
                || date > DateTime.UtcNow.AddMinutes(5))
            {
                return Detail(400, "DATE|transactionDate must be UTC and not in the future");
            }

            if (string.IsNullOrEmpty((string)body["equipmentId"]))
            {
                return Detail(400, "REQUIRED|equipmentId is required");
            }

            var sale = new Sale { Id = id, Type = type, Card = (string)body["accountToken"], Amount = amount };
            IResult refused;
            switch (type)
            {
                case "SALE":
                case "AUTH":
                    refused = Charge(s, sale);
                    break;
                case "CAPTURE":
                case "VOID":
                    refused = Settle(s, sale, (string)body["authId"]);
                    break;
                case "LOAD":
                    refused = Load(s, sale, body["salePaymentTypes"] as JsonArray);
                    break;
                default:
                    refused = Detail(400, "SALETYPE|Unknown saleType " + type);
                    break;
            }

            if (refused != null)
            {
                return refused;
            }

            Holder holder = s.Holders.FirstOrDefault(x => x.Id == sale.Account.HolderId);
            int earned = 0;
            if (holder != null && (type == "SALE" || type == "CAPTURE"))
            {
                earned = (int)Math.Floor(sale.Amount);
                holder.Points += earned;
            }

            var answer = new JsonObject
            {
                ["id"] = sale.Id,
                ["accountToken"] = sale.Card,
                ["currentBalance"] = sale.Account.Balance - sale.Account.Held,
                ["totalAmount"] = sale.Amount,
                ["SaleDetails"] = new JsonArray(new JsonObject { ["id"] = s.NextDetail++, ["accountId"] = sale.Account.Id, ["saleId"] = sale.Id, ["fundingPlanId"] = "default" }),
                ["LoyaltyStatus"] = holder != null ? Loyalty(holder, earned) : null,
                ["PointsEarned"] = earned,
                ["GiftCardName"] = sale.Account.GiftCardName,
                ["accountTokenDTO"] = new JsonObject { ["AccountHolder"] = holder != null ? HolderJson(s, holder) : null },
                ["accountHolder"] = holder != null ? new JsonObject { ["Email"] = holder.Email, ["PhoneNumber"] = holder.Phone, ["UseEmail"] = holder.UseEmail, ["UsePhone"] = holder.UsePhone } : null
            };
            sale.Status = 200;
            sale.Answer = answer.ToJsonString();
            s.Sales[sale.Id] = sale;
            return Results.Content(sale.Answer, "application/json", Encoding.UTF8, 200);
        }

        /// <summary>
        /// A SALE or AUTH: null when charged (or held), else the refusal.
        /// </summary>
        private static IResult Charge(State s, Sale sale)
        {
            sale.Account = FindAccount(s, sale.Card);
            if (sale.Account == null)
            {
                return Detail(404, "NOTFOUND|Invalid account token");
            }

            Holder holder = s.Holders.FirstOrDefault(x => x.Id == sale.Account.HolderId);
            if (holder != null && holder.AcceptedTerms != TermsId)
            {
                return Detail(403, "TERMS|Terms of Service must be accepted");
            }

            if (sale.Amount <= 0)
            {
                return Detail(400, "AMOUNT|totalAmount must be above zero");
            }

            decimal available = sale.Account.Balance - sale.Account.Held;
            if (sale.Amount > available)
            {
                return sale.Account.GiftCard
                    ? Detail(402, new JsonObject { ["AvailableFunds"] = available }.ToJsonString())
                    : Detail(400, "FUNDS|Insufficient funds");
            }

            if (sale.Type == "AUTH")
            {
                sale.Held = sale.Amount;
                sale.Account.Held += sale.Amount;
            }
            else
            {
                sale.Account.Balance -= sale.Amount;
            }
            return null;
        }

        /// <summary>
        /// A CAPTURE or VOID of an earlier sale: null when done, else the refusal.
        /// </summary>
        private static IResult Settle(State s, Sale sale, string authId)
        {
            if (authId == null || !s.Sales.TryGetValue(authId, out Sale original) || (original.Type != "AUTH" && original.Type != "SALE"))
            {
                return Detail(404, "NOTFOUND|Unknown authId " + authId);
            }

            if (original.Done || (sale.Type == "CAPTURE" && original.Type != "AUTH"))
            {
                return Detail(409, "SETTLED|" + authId + " cannot be settled again");
            }

            if (sale.Type == "CAPTURE" && (sale.Amount <= 0 || sale.Amount > original.Held))
            {
                return Detail(400, "AMOUNT|A capture takes above zero and at most the hold " + original.Held.ToString("0.00", CultureInfo.InvariantCulture));
            }

            sale.Account = original.Account;
            sale.Card = original.Card;
            original.Account.Held -= original.Held;
            if (sale.Type == "CAPTURE")
            {
                original.Account.Balance -= sale.Amount;
            }
            else if (original.Type == "SALE")
            {
                original.Account.Balance += original.Amount;
                sale.Amount = original.Amount;
            }
            else
            {
                sale.Amount = original.Held;
            }
            original.Held = 0;
            original.Done = true;
            return null;
        }

        /// <summary>
        /// A LOAD: null when loaded, else the refusal.
        /// </summary>
        private static IResult Load(State s, Sale sale, JsonArray payments)
        {
            sale.Account = FindAccount(s, sale.Card);
            if (sale.Account == null)
            {
                return Error(404, "ACCOUNT_NOT_FOUND", "Invalid account token");
            }

            if (sale.Amount <= 0 || (payments != null && payments.Count > 0 && payments.Sum(x => (decimal?)x["Amount"] ?? 0) != sale.Amount))
            {
                return Error(400, "INVALID_AMOUNT", "totalAmount must be above zero and equal the payments");
            }

            sale.Account.Balance += sale.Amount;
            return null;
        }

        #endregion Sales

        #region Helpers

        /// <summary>
        /// Checks the token and the api-version, reads the JSON body of a POST or PUT and runs the
        /// route under the state's lock.
        /// </summary>
        private static IResult Run(State s, HttpContext context, Func<State, IQueryCollection, JsonNode, IResult> route)
        {
            IResult result;
            var request = context.Request;
            if (request.Headers.Authorization.ToString() != "Bearer " + WebToken)
            {
                context.Response.Headers.WWWAuthenticate = "Bearer error=\"invalid_token\"";
                result = Detail(401, "UNAUTHORIZED|Invalid token");
            }
            else if (request.Query["api-version"] != ApiVersion)
            {
                result = Detail(400, "APIVERSION|api-version " + ApiVersion + " is required");
            }
            else
            {
                JsonNode body = new JsonObject();
                if (HttpMethods.IsPost(request.Method) || HttpMethods.IsPut(request.Method))
                {
                    try
                    {
                        body = JsonNode.Parse(new System.IO.StreamReader(request.Body).ReadToEndAsync().Result);
                    }
                    catch (Exception)
                    {
                        body = null;
                    }
                }

                if (body == null)
                {
                    result = Detail(400, "BODY|The body is not JSON");
                }
                else
                {
                    lock (s.Sync)
                    {
                        result = route(s, request.Query, body);
                    }
                }
            }

            Console.WriteLine("cashcard " + request.Method + " " + request.Path + " -> " + ((result as IStatusCodeHttpResult)?.StatusCode ?? 200));
            return result;
        }

        private static Account FindAccount(State s, string card)
        {
            return string.IsNullOrEmpty(card) ? null : s.Accounts.FirstOrDefault(x => x.Cards.Contains(card));
        }

        /// <summary>
        /// The holder with that email, phone number or card, or null.
        /// </summary>
        private static Holder FindHolder(State s, string search)
        {
            if (string.IsNullOrEmpty(search))
            {
                return null;
            }

            string holderId = FindAccount(s, search)?.HolderId;
            return s.Holders.FirstOrDefault(x => string.Equals(x.Email, search, StringComparison.OrdinalIgnoreCase) || x.Phone == search || x.Id == holderId);
        }

        private static Guid CardId(State s, string card)
        {
            if (!s.CardIds.TryGetValue(card, out Guid id))
            {
                id = Guid.NewGuid();
                s.CardIds[card] = id;
            }
            return id;
        }

        private static void SetContact(Holder holder, JsonNode body)
        {
            holder.FirstName = (string)body["FirstName"] ?? holder.FirstName;
            holder.LastName = (string)body["LastName"] ?? holder.LastName;
            holder.Email = (string)body["Email"] ?? holder.Email;
            holder.Phone = (string)body["PhoneNumber"] ?? holder.Phone;
            holder.UseEmail = (bool?)body["UseEmail"] ?? holder.UseEmail;
            holder.UsePhone = (bool?)body["UsePhone"] ?? holder.UsePhone;
        }

        private static JsonObject Terms()
        {
            return new JsonObject { ["id"] = TermsId, ["termsOfService"] = "Stored value is not refundable." };
        }

        private static JsonObject Loyalty(Holder holder, int? earned)
        {
            return new JsonObject
            {
                ["CurrentTierName"] = holder.Points >= 100 ? "Gold" : "Member",
                ["NextTierName"] = holder.Points >= 100 ? null : "Gold",
                ["CurrentPoints"] = holder.Points,
                ["NextPoints"] = holder.Points >= 100 ? null : 100,
                ["EarnedPoints"] = earned
            };
        }

        /// <summary>
        /// The holder as the AccountHolder answers carry it, with its accounts.
        /// </summary>
        private static JsonObject HolderJson(State s, Holder holder)
        {
            var accounts = s.Accounts.Where(x => x.HolderId == holder.Id).ToList();
            var accountList = new JsonArray();
            foreach (var account in accounts)
            {
                var cards = new JsonArray();
                account.Cards.ForEach(x => cards.Add(new JsonObject { ["Id"] = CardId(s, x).ToString(), ["Token"] = x }));
                accountList.Add(new JsonObject { ["Id"] = account.Id, ["Token"] = account.Cards[0], ["CurrentBalance"] = account.Balance - account.Held, ["AccountTokens"] = cards });
            }

            bool newTerms = holder.AcceptedTerms != TermsId;
            return new JsonObject
            {
                ["Id"] = holder.Id,
                ["FirstName"] = holder.FirstName,
                ["LastName"] = holder.LastName,
                ["Email"] = holder.Email,
                ["PhoneNumber"] = holder.Phone,
                ["UseEmail"] = holder.UseEmail,
                ["UsePhone"] = holder.UsePhone,
                ["PasskitUri"] = null,
                ["PasskitStatus"] = holder.PasskitStatus,
                ["Active"] = true,
                ["NewTerms"] = newTerms,
                ["CurrentBalance"] = accounts.Sum(x => x.Balance - x.Held),
                ["LoyaltyStatus"] = Loyalty(holder, null),
                ["Terms"] = newTerms ? new JsonArray(Terms()) : new JsonArray(),
                ["Accounts"] = accountList
            };
        }

        private static IResult Ok(JsonObject answer)
        {
            return Results.Content(answer.ToJsonString(), "application/json", Encoding.UTF8, 200);
        }

        private static IResult Detail(int status, string detail)
        {
            return Results.Content(new JsonObject { ["detail"] = detail }.ToJsonString(), "application/json", Encoding.UTF8, status);
        }

        private static IResult Error(int status, string code, string message)
        {
            return Results.Content(new JsonObject { ["code"] = code, ["message"] = message }.ToJsonString(), "application/json", Encoding.UTF8, status);
        }

        #endregion Helpers
    }
}
