// Stand-in for the Heartland card gateway, for tests and trials: the one SOAP operation at
// /PosGateway, answering the PosRequests that 003_ServiceCreditHandler/src/Heartland.cs sends
// (SOAP 1.1, namespace http://Hps.Exchange.PosGateway). It listens on http://127.0.0.1:5087.
//
// Credentials in the request header: UserName "kiosk", Password "kiosk-secret", LicenseId 101,
// SiteId 102, DeviceId 103; any other answers GatewayRspCode -2, "Authentication Error".
//
// Rules, by the element under Transaction (every answer gets a new GatewayTxnId in its header):
//   - CreditSale, CreditAuth: a card whose number (the digits before '=' or '^' of
//     Block1/CardData/TrackData) ends in 0002 is declined (RspCode "05", DECLINE); any other card
//     is approved (RspCode "00", APPROVAL, an AuthCode, AuthAmt = Amt). A request without a card
//     number or a positive Amt answers GatewayRspCode 1, "Format Error".
//   - CreditAddToBatch: takes the GatewayTxnId of an approved auth that is neither batched nor
//     reversed (GatewayRspCode 0) and batches it; an approved sale is already captured.
//   - CreditReversal: takes the GatewayTxnId of an approved sale or auth not yet reversed.
//   - NTRSCreateToken: gives the card of Block1/CardData a token, NTRSTokenId "TK…", status ACTIVE.
//   - NTRSDeleteToken: deletes an ACTIVE token (status DELETED).
// An id or token the stand-in did not give, or one it cannot batch, reverse or delete, answers
// GatewayRspCode 3 with the reason in GatewayRspMsg.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.Servers
{
    /// <summary>
    /// The Heartland gateway stand-in; its settings and rules are in the file's top comment.
    /// </summary>
    public static class HeartlandServer
    {
        #region Settings

        public const int Port = 5087;
        public const string Path = "/PosGateway";
        public const string UserName = "kiosk";
        public const string Password = "kiosk-secret";
        public const int LicenseId = 101;
        public const int SiteId = 102;
        public const int DeviceId = 103;
        public const string DeclinedCardEnding = "0002";

        #endregion Settings

        #region State

        /// <summary>
        /// An approved sale or auth as the stand-in keeps it.
        /// </summary>
        private class Approval
        {
            public bool Auth;
            public bool Batched;
            public bool Reversed;
        }

        private static readonly XNamespace soap = "http://schemas.xmlsoap.org/soap/envelope/";
        private static readonly XNamespace pos = "http://Hps.Exchange.PosGateway";
        private static readonly object sync = new object();
        private static readonly Dictionary<long, Approval> approvals = new Dictionary<long, Approval>();
        private static readonly Dictionary<string, bool> tokens = new Dictionary<string, bool>();
        private static long nextId = 1000000;
        private static readonly Regex cardNumber = new Regex(@"(\d{12,19})(?=[=^])");

        #endregion State

        /// <summary>
        /// Builds the stand-in on 127.0.0.1:port; the caller starts and stops it. Approvals and
        /// tokens are kept for the life of the process.
        /// </summary>
        public static WebApplication Create(int port = Port)
        {
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();

            app.MapPost(Path, (Delegate)DoTransaction);
            return app;
        }

        #region Routes

        private static IResult DoTransaction(HttpContext context)
        {
            XElement request;
            try
            {
                string body = new System.IO.StreamReader(context.Request.Body).ReadToEndAsync().Result;
                request = XDocument.Parse(body).Descendants(pos + "PosRequest").Single();
            }
            catch (Exception)
            {
                return Results.Content("<soap:Envelope xmlns:soap=\"" + soap + "\"><soap:Body><soap:Fault><faultcode>soap:Client</faultcode><faultstring>no PosRequest</faultstring></soap:Fault></soap:Body></soap:Envelope>", "text/xml; charset=utf-8", Encoding.UTF8, 500);
            }

            XElement header = request.Element(pos + "Header");
            XElement transaction = request.Element(pos + "Transaction")?.Elements().FirstOrDefault();
            string name = transaction?.Name.LocalName ?? "?";
            long id = Interlocked.Increment(ref nextId);
            if ((string)header?.Element(pos + "UserName") != UserName || (string)header?.Element(pos + "Password") != Password
                || (int?)header?.Element(pos + "LicenseId") != LicenseId || (int?)header?.Element(pos + "SiteId") != SiteId
                || (int?)header?.Element(pos + "DeviceId") != DeviceId)
            {
                return Answer(name, id, -2, "Authentication Error", null);
            }

            lock (sync)
            {
                switch (name)
                {
                    case "CreditSale":
                    case "CreditAuth":
                        return Charge(transaction, name, id);
                    case "CreditAddToBatch":
                    case "CreditReversal":
                        return Capture(transaction, name, id);
                    case "NTRSCreateToken":
                        string card = CardNumber(transaction);
                        if (card == null)
                        {
                            return Answer(name, id, 1, "Format Error", null);
                        }

                        string token = "TK" + id;
                        tokens[token] = true;
                        return Answer(name, id, 0, "Success", Token(token, "ACTIVE"));
                    case "NTRSDeleteToken":
                        string deleted = (string)transaction.Element(pos + "NTRSTokenId");
                        if (deleted == null || !tokens.TryGetValue(deleted, out bool active) || !active)
                        {
                            return Answer(name, id, 3, "Unknown or deleted token", null);
                        }

                        tokens[deleted] = false;
                        return Answer(name, id, 0, "Success", Token(deleted, "DELETED"));
                    default:
                        return Answer(name, id, 1, "Format Error: unknown transaction " + name, null);
                }
            }
        }

        #endregion Routes

        #region Helpers

        /// <summary>
        /// A sale or an auth, approved or declined by the card number.
        /// </summary>
        private static IResult Charge(XElement transaction, string name, long id)
        {
            string card = CardNumber(transaction);
            decimal amount = (decimal?)transaction.Element(pos + "Block1")?.Element(pos + "Amt") ?? 0;
            if (card == null || amount <= 0)
            {
                return Answer(name, id, 1, "Format Error", null);
            }

            if (card.EndsWith(DeclinedCardEnding))
            {
                return Answer(name + " " + card, id, 0, "Success", new[] { new XElement(pos + "RspCode", "05"), new XElement(pos + "RspText", "DECLINE") });
            }

            approvals[id] = new Approval { Auth = name == "CreditAuth" };
            return Answer(name + " " + card + " " + amount, id, 0, "Success", new[]
            {
                new XElement(pos + "RspCode", "00"),
                new XElement(pos + "RspText", "APPROVAL"),
                new XElement(pos + "AuthCode", "A" + (id % 100000).ToString("D5")),
                new XElement(pos + "AuthAmt", amount)
            });
        }

        /// <summary>
        /// Adds an open auth to the batch or reverses an approval, by its GatewayTxnId.
        /// </summary>
        private static IResult Capture(XElement transaction, string name, long id)
        {
            long original = (long?)transaction.Element(pos + "GatewayTxnId") ?? 0;
            string what = name + " " + original;
            if (!approvals.TryGetValue(original, out Approval approval))
            {
                return Answer(what, id, 3, "Unknown GatewayTxnId " + original, null);
            }

            if (approval.Reversed)
            {
                return Answer(what, id, 3, "Transaction " + original + " is reversed", null);
            }

            if (name == "CreditReversal")
            {
                approval.Reversed = true;
                return Answer(what, id, 0, "Success", null);
            }

            if (!approval.Auth || approval.Batched)
            {
                return Answer(what, id, 3, "Transaction " + original + " is not an open auth", null);
            }

            approval.Batched = true;
            return Answer(what, id, 0, "Success", null);
        }

        /// <summary>
        /// The card number of Block1/CardData/TrackData, or null.
        /// </summary>
        private static string CardNumber(XElement transaction)
        {
            string track = (string)transaction.Element(pos + "Block1")?.Element(pos + "CardData")?.Element(pos + "TrackData");
            Match match = cardNumber.Match(track ?? string.Empty);
            return match.Success ? match.Groups[1].Value : null;
        }

        private static XElement[] Token(string token, string status)
        {
            return new[] { new XElement(pos + "NTRSTokenId", token), new XElement(pos + "NTRSTokenStatus", status) };
        }

        /// <summary>
        /// The SOAP response: the header, and under Transaction the element named as the request's
        /// with the given children; an error (a code other than 0) has none.
        /// </summary>
        private static IResult Answer(string what, long id, int code, string message, XElement[] item)
        {
            string name = what.Split(' ')[0];
            var response = new XElement(pos + "PosResponse",
                new XElement(pos + "Header",
                    new XElement(pos + "GatewayTxnId", id),
                    new XElement(pos + "GatewayRspCode", code),
                    new XElement(pos + "GatewayRspMsg", message),
                    new XElement(pos + "RspDT", DateTime.Now)),
                new XElement(pos + "Transaction", item == null && code != 0 ? null : new XElement(pos + name, item)));
            var envelope = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "soap", soap), new XElement(soap + "Body", response));
            Console.WriteLine("heartland " + what + " -> " + code + " " + message);
            return Results.Content(envelope.ToString(SaveOptions.DisableFormatting), "text/xml; charset=utf-8", Encoding.UTF8, 200);
        }

        #endregion Helpers
    }
}
