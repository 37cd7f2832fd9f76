// Stand-in for the TalveNo "migrate" stored-value server (REST/JSON), for tests and trials: the
// five routes that 003_ServiceCreditHandler/src/TalveNo.cs calls (purchase, reversal, load,
// account, redeem promotion). It listens on http://127.0.0.1:5084; point the kiosk at it with
// CreditHandler.Heartland.TalveNoUri = http://127.0.0.1:5084 and
// CreditHandler.Heartland.TalveNoToken = kiosk-talveno-token.
//
// Every route needs the header Authorization equal to the token (no scheme), else 401. Errors are
// {"code":..., "message":...}. An account is named by its card number, except a card starting
// 585710, which is known only as its account_info, "quadbb~" and the first 15 digits (as the kiosk
// sends it). The accounts it starts with (name: available balance, points):
//   quadbb~585710000000001 (card 5857100000000012): 20.00, 0
//   40000000000001 (a 14-digit barcode card):          25.00, 0
// Rules:
//   - POST migrate/purchase charges the sum of (price + deposit + tax) x quantity of its items to
//     the account named by account_info or card_number: an unknown account is 404
//     ACCOUNT_NOT_FOUND, a total over the available balance 402 INSUFFICIENT_FUNDS ("Insufficient
//     Funds"), no items or a negative total 400 INVALID_REQUEST. A purchase earns one point a whole
//     unit. A repeated external_reference_id answers the first purchase again, charging nothing.
//   - POST migrate/reversal gives back a purchase named by original_external_reference_id, which
//     may be the purchase's external_reference_id or its transaction_id (the kiosk sends the
//     latter); unknown is 404 TRANSACTION_NOT_FOUND, reversed already 409 ALREADY_REVERSED.
//   - POST migrate/load adds amount (above zero, else 400) to the account named by card_number
//     (unknown: 404); a repeated external_reference_id answers the first load again.
//   - GET migrate/account/{name} answers the account, or 404.
//   - POST migrate/redeem/promotion credits promo_code to the account named by card or oan: code
//     WELCOME5 credits 5.00, once an account (409 ALREADY_REDEEMED); another code is 404
//     PROMO_NOT_FOUND.
// Control endpoint (no authorization): GET /stub/accounts   the accounts: name, balance, points.
using System;
using System.Collections.Generic;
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
    /// The TalveNo stand-in; its settings and rules are in the file's top comment. Each
    /// WebApplication that Create builds has its own accounts.
    /// </summary>
    public static class TalveNoServer
    {
        #region Settings

        public const int Port = 5084;
        public const string Token = "kiosk-talveno-token";
        public const string PromoCode = "WELCOME5";
        public const decimal PromoCredit = 5.00m;

        #endregion Settings

        #region State

        /// <summary>
        /// A stored-value account.
        /// </summary>
        private class Account
        {
            public string Name;
            public string Id;
            public decimal Balance;
            public decimal Points;
            public bool Redeemed;
        }

        /// <summary>
        /// A purchase or a load, kept by its external reference.
        /// </summary>
        private class Entry
        {
            public string TransactionId;
            public string Account;
            public decimal Amount;
            public bool Reversed;
            public JsonObject Answer;
        }

        /// <summary>
        /// The state of one stand-in.
        /// </summary>
        private class State
        {
            public readonly object Sync = new object();
            public readonly List<Account> Accounts = new List<Account>
            {
                new Account { Name = "quadbb~585710000000001", Id = "A-1001", Balance = 20.00m },
                new Account { Name = "40000000000001", Id = "A-1002", Balance = 25.00m }
            };
            public readonly Dictionary<string, Entry> Entries = new Dictionary<string, Entry>();
            public int NextId = 7000;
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
            var state = new State();

            app.MapPost("/migrate/purchase", (HttpContext context) => Run(state, context, "purchase", Purchase));
            app.MapPost("/migrate/reversal", (HttpContext context) => Run(state, context, "reversal", Reversal));
            app.MapPost("/migrate/load", (HttpContext context) => Run(state, context, "load", Load));
            app.MapPost("/migrate/redeem/promotion", (HttpContext context) => Run(state, context, "promotion", Promotion));
            app.MapGet("/migrate/account/{name}", (HttpContext context, string name) => Run(state, context, "account " + name, (s, json) => AccountDetails(s, name)));
            app.MapGet("/stub/accounts", () =>
            {
                lock (state.Sync)
                {
                    var list = new JsonArray();
                    state.Accounts.ForEach(x => list.Add(new JsonObject { ["name"] = x.Name, ["balance"] = x.Balance, ["points"] = x.Points }));
                    return Results.Content(list.ToJsonString(), "application/json");
                }
            });
            return app;
        }

        #region Routes

        private static IResult Purchase(State state, JsonNode json)
        {
            string reference = (string)json["external_reference_id"];
            if (reference != null && state.Entries.TryGetValue(reference, out Entry earlier))
            {
                return Ok(earlier.Answer);
            }

            Account account = Find(state, (string)json["account_info"] ?? (string)json["card_number"]);
            if (account == null)
            {
                return Error(404, "ACCOUNT_NOT_FOUND", "Account not found");
            }

            var items = json["items"] as JsonArray;
            decimal total = items?.Sum(x => (((decimal?)x["price"] ?? 0) + ((decimal?)x["deposit"] ?? 0) + ((decimal?)x["tax"] ?? 0)) * ((int?)x["quantity"] ?? 0)) ?? 0;
            if (items == null || items.Count == 0 || total < 0)
            {
                return Error(400, "INVALID_REQUEST", "A purchase needs items and a total of zero or more");
            }

            if (total > account.Balance)
            {
                return Error(402, "INSUFFICIENT_FUNDS", "Insufficient Funds: available balance " + account.Balance.ToString("0.00"));
            }

            account.Balance -= total;
            account.Points += Math.Floor(total);
            var entry = new Entry { TransactionId = NewId(state), Account = account.Name, Amount = total };
            entry.Answer = Balances(account, entry.TransactionId);
            state.Entries[reference ?? entry.TransactionId] = entry;
            return Ok(entry.Answer);
        }

        private static IResult Reversal(State state, JsonNode json)
        {
            string original = (string)json["original_external_reference_id"] ?? string.Empty;
            Entry entry = state.Entries.TryGetValue(original, out Entry byReference) ? byReference : state.Entries.Values.FirstOrDefault(x => x.TransactionId == original);
            if (entry == null || entry.Amount < 0)
            {
                return Error(404, "TRANSACTION_NOT_FOUND", "No purchase " + original);
            }

            if (entry.Reversed)
            {
                return Error(409, "ALREADY_REVERSED", "Purchase " + original + " is reversed already");
            }

            Account account = Find(state, entry.Account);
            account.Balance += entry.Amount;
            entry.Reversed = true;
            return Ok(new JsonObject
            {
                ["transaction_id"] = NewId(state),
                ["net_transaction_amount"] = -entry.Amount,
                ["new_available_balance"] = account.Balance
            });
        }

        private static IResult Load(State state, JsonNode json)
        {
            string reference = (string)json["external_reference_id"];
            if (reference != null && state.Entries.TryGetValue(reference, out Entry earlier))
            {
                return Ok(earlier.Answer);
            }

            Account account = Find(state, (string)json["card_number"]);
            if (account == null)
            {
                return Error(404, "ACCOUNT_NOT_FOUND", "Account not found");
            }

            decimal amount = (decimal?)json["amount"] ?? 0;
            if (amount <= 0)
            {
                return Error(400, "INVALID_REQUEST", "A load needs an amount above zero");
            }

            account.Balance += amount;
            // Loads are kept with a negative amount, so a reversal does not take them.
            var entry = new Entry { TransactionId = NewId(state), Account = account.Name, Amount = -amount };
            entry.Answer = Balances(account, entry.TransactionId);
            state.Entries[reference ?? entry.TransactionId] = entry;
            return Ok(entry.Answer);
        }

        private static IResult AccountDetails(State state, string name)
        {
            Account account = Find(state, name);
            if (account == null)
            {
                return Error(404, "ACCOUNT_NOT_FOUND", "Account not found");
            }

            return Ok(new JsonObject
            {
                ["account_Id"] = account.Id,
                ["available_balance"] = account.Balance,
                ["active"] = true,
                ["points_balance"] = account.Points,
                ["current_balance"] = account.Balance
            });
        }

        private static IResult Promotion(State state, JsonNode json)
        {
            Account account = Find(state, (string)json["card"] ?? (string)json["oan"]);
            if (account == null)
            {
                return Error(404, "ACCOUNT_NOT_FOUND", "Account not found");
            }

            if ((string)json["promo_code"] != PromoCode)
            {
                return Error(404, "PROMO_NOT_FOUND", "Unknown promotion code");
            }

            if (account.Redeemed)
            {
                return Error(409, "ALREADY_REDEEMED", "The promotion is redeemed already on this account");
            }

            account.Redeemed = true;
            account.Balance += PromoCredit;
            return Ok(new JsonObject
            {
                ["redeemed_code"] = PromoCode,
                ["redeemed_credit"] = PromoCredit,
                ["new_balance"] = account.Balance,
                ["transaction_id"] = NewId(state)
            });
        }

        #endregion Routes

        #region Helpers

        /// <summary>
        /// Checks the token, reads the JSON body (none for a GET) and runs the route under the
        /// state's lock.
        /// </summary>
        private static IResult Run(State state, HttpContext context, string what, Func<State, JsonNode, IResult> route)
        {
            IResult result;
            if (context.Request.Headers.Authorization.ToString() != Token)
            {
                result = Error(401, "UNAUTHORIZED", "Invalid token");
            }
            else
            {
                JsonNode json = null;
                if (HttpMethods.IsPost(context.Request.Method))
                {
                    try
                    {
                        json = JsonNode.Parse(new System.IO.StreamReader(context.Request.Body).ReadToEndAsync().Result);
                    }
                    catch (Exception)
                    {
                        json = null;
                    }
                }

                if (json == null && HttpMethods.IsPost(context.Request.Method))
                {
                    result = Error(400, "INVALID_REQUEST", "The body is not JSON");
                }
                else
                {
                    lock (state.Sync)
                    {
                        result = route(state, json);
                    }
                }
            }

            Console.WriteLine("talveno " + what + " -> " + ((result as IStatusCodeHttpResult)?.StatusCode ?? 200));
            return result;
        }

        private static Account Find(State state, string name)
        {
            return state.Accounts.FirstOrDefault(x => x.Name == name);
        }

        private static string NewId(State state)
        {
            return Interlocked.Increment(ref state.NextId).ToString();
        }

        /// <summary>
        /// The answer of a purchase or a load.
        /// </summary>
        private static JsonObject Balances(Account account, string transactionId)
        {
            return new JsonObject
            {
                ["account_id"] = account.Id,
                ["new_available_balance"] = account.Balance,
                ["new_points_balance"] = account.Points,
                ["transaction_id"] = transactionId
            };
        }

        private static IResult Ok(JsonObject answer)
        {
            return Results.Content(answer.ToJsonString(), "application/json", Encoding.UTF8, 200);
        }

        private static IResult Error(int status, string code, string message)
        {
            return Results.Content(new JsonObject { ["code"] = code, ["message"] = message }.ToJsonString(), "application/json", Encoding.UTF8, status);
        }

        #endregion Helpers
    }
}
