// Stand-in for the Apriva gateway, for tests and trials: the OAuth2 token route and the charge
// (sale or auth), capture and reverse routes of pay/v2/payments, serving what
// 003_ServiceCreditHandler/src/Apriva.cs sends. It listens on http://127.0.0.1:5081.
//
// Credentials: client id "kiosk", client secret "kiosk-secret" (any other pair gets 401), product
// id "kiosk" (the token path is /o/kiosk/oauth2/token), scope "payments", platform key
// "kiosk-platform-key" (header Apriva-Platform-Key). Tokens last 3600 seconds.
//
// Rules of a charge, checked in this order (amounts are in cents, as sent):
//   - a card whose number (the digits before '=' or '^' in any track text) ends in 0002 is
//     declined: response_code "05", DECLINED;
//   - an amount ending in .13 is declined: response_code "05", DECLINED;
//   - an amount ending in .77 is a partial approval of half the amount (rounded down) when
//     allow_partial_auth is true: response_code "10", PARTIAL APPROVAL, approved_amount; without
//     allow_partial_auth it is declined: response_code "51", INSUFFICIENT FUNDS;
//   - any other amount is approved: response_code "0", APPROVED.
// Every charge gets a host_transaction_id ("H" and a number). A repeated unique_request_id with the
// same body answers the first result again. Capture takes the host_transaction_id of an approved
// charge made with capture false; reverse takes it too. An unknown id answers 404 with
// response_code "25"; a known id that cannot be captured or reversed (declined, captured,
// reversed) answers 409 with "12".
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.Servers
{
    /// <summary>
    /// The Apriva gateway stand-in; its settings and rules are in the file's top comment.
    /// </summary>
    public static class AprivaServer
    {
        #region Settings

        public const int Port = 5081;
        public const string ClientId = "kiosk";
        public const string ClientSecret = "kiosk-secret";
        public const string ProductId = "kiosk";
        public const string Scope = "payments";
        public const string PlatformKey = "kiosk-platform-key";
        public const int TokenSeconds = 3600;
        public const string DeclinedCardEnding = "0002";
        public const int DeclinedCents = 13;
        public const int PartialCents = 77;

        #endregion Settings

        #region State

        /// <summary>
        /// A charge as the stand-in keeps it.
        /// </summary>
        private class Charge
        {
            public string HostTransactionId;
            public string ResponseCode;
            public int Amount;
            public int ApprovedAmount;
            public bool Capture;
            public bool Captured;
            public bool Reversed;
            public string AuthCode;
        }

        private static readonly object sync = new object();
        private static readonly Dictionary<string, DateTime> tokens = new Dictionary<string, DateTime>();
        private static readonly Dictionary<string, Charge> charges = new Dictionary<string, Charge>();
        private static readonly Dictionary<string, (string Body, int Status, string Response)> requests = new Dictionary<string, (string, int, string)>();
        private static int nextId = 1000;
        private static readonly Regex cardNumber = new Regex(@"(\d[\d*]{11,18})(?=[=^]|$)");

        #endregion State

        /// <summary>
        /// Builds the stand-in on 127.0.0.1:port; the caller starts and stops it. Charges and
        /// tokens are kept for the life of the process.
        /// </summary>
        public static WebApplication Create(int port = Port)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();

            app.MapPost("/o/{productId}/oauth2/token", (Delegate)Token);
            app.MapPost("/pay/v2/payments/charge", (Delegate)ChargeCard);
            app.MapPost("/pay/v2/payments/capture", (Delegate)CaptureCharge);
            app.MapPost("/pay/v2/payments/reverse", (Delegate)ReverseCharge);
            return app;
        }

        #region Routes

        private static IResult Token(HttpContext context, string productId)
        {
            string header = context.Request.Headers.Authorization.ToString();
            string expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(ClientId + ":" + ClientSecret));
            if (header != expected)
            {
                return Log("token", Results.Json(new Dictionary<string, object> { { "error", "invalid_client" } }, statusCode: 401));
            }

            if (productId != ProductId)
            {
                return Log("token", Results.Json(new Dictionary<string, object> { { "error", "unknown_product" } }, statusCode: 404));
            }

            var form = context.Request.HasFormContentType ? context.Request.ReadFormAsync().Result : null;
            if (form == null || form["grant_type"] != "client_credentials")
            {
                return Log("token", Results.Json(new Dictionary<string, object> { { "error", "unsupported_grant_type" } }, statusCode: 400));
            }

            if (form["scope"] != Scope)
            {
                return Log("token", Results.Json(new Dictionary<string, object> { { "error", "invalid_scope" } }, statusCode: 400));
            }

            string token = Guid.NewGuid().ToString("N");
            lock (sync)
            {
                tokens[token] = DateTime.UtcNow.AddSeconds(TokenSeconds);
            }

            return Log("token", Results.Json(new Dictionary<string, object>
            {
                { "access_token", token },
                { "token_type", "Bearer" },
                { "access_expires_in", TokenSeconds.ToString() },
                { "scope", Scope }
            }));
        }

        private static IResult ChargeCard(HttpContext context)
        {
            if (!Authorized(context, out IResult refused, out string body, out JsonNode json))
            {
                return Log("charge", refused);
            }

            string uniqueRequestId = (string)json["unique_request_id"];
            int amount = (int?)json["amount"] ?? 0;
            if (string.IsNullOrEmpty(uniqueRequestId) || amount <= 0 || (json["magstripe_card_data"] == null && json["emv_card_data"] == null))
            {
                return Log("charge", Answer(400, null, "30", "FORMAT ERROR"));
            }

            lock (sync)
            {
                // A repeated request answers the first result again.
                if (requests.TryGetValue(uniqueRequestId, out var earlier) && earlier.Body == body)
                {
                    return Log("charge " + uniqueRequestId + " (repeated)", Results.Content(earlier.Response, "application/json", Encoding.UTF8, earlier.Status));
                }

                var charge = new Charge
                {
                    HostTransactionId = "H" + Interlocked.Increment(ref nextId),
                    Amount = amount,
                    Capture = (bool?)json["capture"] ?? true,
                    AuthCode = "A" + (nextId % 100000).ToString("D5")
                };
                string text;
                string card = CardNumber(json);
                if (card != null && card.EndsWith(DeclinedCardEnding))
                {
                    charge.ResponseCode = "05";
                    text = "DECLINED";
                }
                else if (amount % 100 == DeclinedCents)
                {
                    charge.ResponseCode = "05";
                    text = "DECLINED";
                }
                else if (amount % 100 == PartialCents)
                {
                    if ((bool?)json["allow_partial_auth"] == true)
                    {
                        charge.ResponseCode = "10";
                        charge.ApprovedAmount = amount / 2;
                        text = "PARTIAL APPROVAL";
                    }
                    else
                    {
                        charge.ResponseCode = "51";
                        text = "INSUFFICIENT FUNDS";
                    }
                }
                else
                {
                    charge.ResponseCode = "0";
                    charge.ApprovedAmount = amount;
                    text = "APPROVED";
                }

                charge.Captured = charge.ApprovedAmount > 0 && charge.Capture;
                charges[charge.HostTransactionId] = charge;
                var response = new Dictionary<string, object>
                {
                    { "host_transaction_id", charge.HostTransactionId },
                    { "response_code", charge.ResponseCode },
                    { "response_text", text },
                    { "auth_code", charge.ApprovedAmount > 0 ? charge.AuthCode : null },
                    { "amount", amount },
                    { "approved_amount", charge.ApprovedAmount },
                    { "mid", "STANDIN-MID" },
                    { "tid", "STANDIN-TID" }
                };
                string responseJson = System.Text.Json.JsonSerializer.Serialize(response);
                requests[uniqueRequestId] = (body, 200, responseJson);
                return Log("charge " + uniqueRequestId + " " + amount + " capture=" + charge.Capture + " card=" + (card ?? "?"), Results.Content(responseJson, "application/json", Encoding.UTF8, 200));
            }
        }

        private static IResult CaptureCharge(HttpContext context)
        {
            if (!Authorized(context, out IResult refused, out _, out JsonNode json))
            {
                return Log("capture", refused);
            }

            string id = (string)json["host_transaction_id"];
            lock (sync)
            {
                if (string.IsNullOrEmpty(id) || !charges.TryGetValue(id, out Charge charge))
                {
                    return Log("capture " + id, Answer(404, id, "25", "UNKNOWN HOST TRANSACTION ID"));
                }

                if (charge.ApprovedAmount == 0 || charge.Capture || charge.Captured || charge.Reversed)
                {
                    return Log("capture " + id, Answer(409, id, "12", "INVALID TRANSACTION - NOT AN OPEN AUTHORIZATION"));
                }

                charge.Captured = true;
                return Log("capture " + id, Answer(200, id, "0", "CAPTURED", charge.AuthCode));
            }
        }

        private static IResult ReverseCharge(HttpContext context)
        {
            if (!Authorized(context, out IResult refused, out _, out JsonNode json))
            {
                return Log("reverse", refused);
            }

            string id = (string)json["host_transaction_id"];
            lock (sync)
            {
                if (string.IsNullOrEmpty(id) || !charges.TryGetValue(id, out Charge charge))
                {
                    return Log("reverse " + id, Answer(404, id, "25", "UNKNOWN HOST TRANSACTION ID"));
                }

                if (charge.ApprovedAmount == 0 || charge.Reversed)
                {
                    return Log("reverse " + id, Answer(409, id, "12", "INVALID TRANSACTION - NOT REVERSIBLE"));
                }

                charge.Reversed = true;
                return Log("reverse " + id, Answer(200, id, "0", "REVERSED", charge.AuthCode));
            }
        }

        #endregion Routes

        #region Helpers

        /// <summary>
        /// Checks the bearer token and the platform key, and reads the JSON body.
        /// </summary>
        private static bool Authorized(HttpContext context, out IResult refused, out string body, out JsonNode json)
        {
            refused = null;
            json = null;
            body = new System.IO.StreamReader(context.Request.Body).ReadToEndAsync().Result;
            string header = context.Request.Headers.Authorization.ToString();
            string token = header.StartsWith("Bearer ") ? header.Substring(7) : null;
            bool valid;
            lock (sync)
            {
                valid = token != null && tokens.TryGetValue(token, out DateTime expires) && expires > DateTime.UtcNow;
            }

            if (!valid)
            {
                refused = Answer(401, null, "401", "UNAUTHORIZED - INVALID OR EXPIRED TOKEN");
                return false;
            }

            if (context.Request.Headers["Apriva-Platform-Key"] != PlatformKey)
            {
                refused = Answer(403, null, "403", "FORBIDDEN - UNKNOWN PLATFORM KEY");
                return false;
            }

            try
            {
                json = JsonNode.Parse(body);
            }
            catch (Exception)
            {
                json = null;
            }

            if (json == null)
            {
                refused = Answer(400, null, "30", "FORMAT ERROR");
                return false;
            }

            return true;
        }

        /// <summary>
        /// The card number in the charge's track texts, or null.
        /// </summary>
        private static string CardNumber(JsonNode json)
        {
            var texts = new[]
            {
                (string)json["magstripe_card_data"]?["track_2_data"],
                (string)json["magstripe_card_data"]?["track_1_data"],
                (string)json["magstripe_card_data"]?["encrypted_combined_track_data"],
                (string)json["magstripe_card_data"]?["encrypted_track2_data"],
                (string)json["emv_card_data"]?["encrypted_track2_data"]
            };
            return texts.Where(x => !string.IsNullOrEmpty(x)).Select(x => cardNumber.Match(x)).Where(x => x.Success).Select(x => x.Groups[1].Value).FirstOrDefault();
        }

        private static IResult Answer(int status, string hostTransactionId, string responseCode, string responseText, string authCode = null)
        {
            return Results.Json(new Dictionary<string, object>
            {
                { "host_transaction_id", hostTransactionId },
                { "response_code", responseCode },
                { "response_text", responseText },
                { "auth_code", authCode },
                { "mid", "STANDIN-MID" },
                { "tid", "STANDIN-TID" }
            }, statusCode: status);
        }

        private static IResult Log(string what, IResult result)
        {
            Console.WriteLine("apriva " + what + " -> " + ((result as IStatusCodeHttpResult)?.StatusCode ?? 200));
            return result;
        }

        #endregion Helpers
    }
}
