// Stand-in for the USAT ePort Connect service, for tests and trials: the five SOAP 1.2 operations
// of 003_ServiceCreditHandler/src/EPortConnect/ec2PortTypeClient.cs (processUpdates,
// getCardInfoPlain, chargePlain, replenishCash, batch) at https://127.0.0.1:5086/ec2. It reads the
// MTOM requests the client sends (multipart/related, the envelope in the application/xop+xml root
// part) and plain application/soap+xml ones, and answers in plain SOAP 1.2. Its certificate is the
// self-signed one that stubs/Servers/usat-cert.sh makes into stubs/Servers/bin/usat-cert/ and adds
// to this machine's trust store (run it first, as root).
//
// Terminal: username "kiosk", password "kiosk-secret", serial number "KIOSK0001"; any other triple
// answers returnCode 0, "Authentication failure".
// Cards, as Create starts them (a card's number is the first run of 12 to 19 digits in the card
// data, a track 2 or a token; amounts are in cents):
//   6396210000000001: card id 7001, consumer id 9001, balance 2500
//   6396210000000002: card id 7002, consumer id 9002, balance 150
// Rules, checked in this order (returnCode 0 is a failure with the message given):
//   - processUpdates: returnCode 5, "OK", no new password;
//   - a card that is not kept: 0, "Card not found"; replenishCash finds the card by
//     replenishCardId and needs its replenishConsumerId;
//   - getCardInfoPlain: returnCode 1 with cardId, consumerId and balanceAmount;
//   - chargePlain and replenishCash: an amount of 0 or less: 0, "Invalid amount"; the same tranId
//     with the same request answers the first answer again; a tranId used by another request
//     answers 0 with actionCode 1 and an unused newTranId to retry under;
//   - chargePlain: a balance below the amount: 0, "Insufficient funds. Please replenish your MORE
//     card"; otherwise the balance goes down by the amount: returnCode 2 with cardId and
//     attributes "adjustedBalanceAmount=<balance>";
//   - replenishCash: the balance goes up by the amount: returnCode 2 with cardId and
//     replenishBalanceAmount;
//   - batch: a tranId that a charge used: returnCode 1, "OK"; otherwise 0, "Unknown transaction".
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Runtime.CompilerServices;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.AspNetCore.WebUtilities;
using Microsoft.Extensions.Logging;
using Microsoft.Net.Http.Headers;

namespace Stubs.Servers
{
    /// <summary>
    /// The USAT ePort Connect stand-in; its settings and rules are in the file's top comment.
    /// </summary>
    public static class UsatServer
    {
        #region Settings

        public const int Port = 5086;
        public const string Path = "/ec2";
        public const string Username = "kiosk";
        public const string Password = "kiosk-secret";
        public const string SerialNumber = "KIOSK0001";

        /// <summary>
        /// The namespace of the client's operations and types.
        /// </summary>
        private static readonly XNamespace ns = "urn:kiosk:eportconnect:ec2";
        private static readonly XNamespace soap = "http://www.w3.org/2003/05/soap-envelope";

        #endregion Settings

        #region State

        /// <summary>
        /// A card account as the stand-in keeps it.
        /// </summary>
        private class Card
        {
            public string Number;
            public long CardId;
            public long ConsumerId;
            public long Balance;
        }

        private static readonly object sync = new object();
        private static readonly List<Card> cards = new List<Card>();
        private static readonly Dictionary<long, (string Request, XElement Answer)> tranIds = new Dictionary<long, (string, XElement)>();
        private static readonly Regex cardNumber = new Regex(@"\d{12,19}");

        #endregion State

        /// <summary>
        /// Builds the stand-in on https://127.0.0.1:port with the cards of the top comment; the
        /// caller starts and stops it. The certificate comes from certificateFolder, by default
        /// stubs/Servers/bin/usat-cert/ as usat-cert.sh makes it.
        /// </summary>
        public static WebApplication Create(int port = Port, string certificateFolder = null)
        {
            certificateFolder = certificateFolder ?? DefaultCertificateFolder();
            string certificate = System.IO.Path.Combine(certificateFolder, "usat.crt");
            string key = System.IO.Path.Combine(certificateFolder, "usat.key");
            if (!File.Exists(certificate) || !File.Exists(key))
            {
                throw new InvalidOperationException("No certificate in " + certificateFolder + ": run stubs/Servers/usat-cert.sh (as root) first");
            }

            lock (sync)
            {
                cards.Clear();
                cards.Add(new Card { Number = "6396210000000001", CardId = 7001, ConsumerId = 9001, Balance = 2500 });
                cards.Add(new Card { Number = "6396210000000002", CardId = 7002, ConsumerId = 9002, Balance = 150 });
                tranIds.Clear();
            }

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            var pem = X509Certificate2.CreateFromPemFile(certificate, key);
            builder.WebHost.ConfigureKestrel(options => options.Listen(IPAddress.Loopback, port, listen => listen.UseHttps(pem)));
            var app = builder.Build();

            app.MapPost(Path, (Func<HttpContext, Task<IResult>>)Soap);
            return app;
        }

        #region Routes

        private static async Task<IResult> Soap(HttpContext context)
        {
            XElement operation;
            try
            {
                operation = (await ReadEnvelope(context.Request))?.Element(soap + "Body")?.Elements().FirstOrDefault();
            }
            catch (Exception ex)
            {
                return Fault("Unreadable request: " + ex.Message);
            }

            if (operation == null || operation.Name.Namespace != ns)
            {
                return Fault("No ePort Connect operation in the request");
            }

            lock (sync)
            {
                return Answer(operation);
            }
        }

        #endregion Routes

        #region Operations

        /// <summary>
        /// The answer to an operation by the rules of the top comment, logged.
        /// </summary>
        private static IResult Answer(XElement operation)
        {
            string name = operation.Name.LocalName;
            string value(string x) => operation.Element(ns + x)?.Value ?? string.Empty;
            long number(string x) => long.TryParse(value(x), out long parsed) ? parsed : 0;
            var fields = new List<XElement> { new XElement(ns + "serialNumber", value("serialNumber")) };
            string what = name;
            int code = 0;
            string message;

            Card card = name == "replenishCash" ? cards.FirstOrDefault(x => x.CardId == number("replenishCardId")) : FindCard(value("cardData"));
            long amount = number("amount");
            long tranId = number("tranId");
            if (value("username") != Username || value("password") != Password || value("serialNumber") != SerialNumber)
            {
                message = "Authentication failure";
            }
            else if (name == "processUpdates")
            {
                fields.Add(new XElement(ns + "newPassword", string.Empty));
                code = 5;
                message = "OK";
            }
            else if (name == "batch")
            {
                bool charged = tranIds.TryGetValue(tranId, out var earlier) && earlier.Request.StartsWith("chargePlain");
                code = charged ? 1 : 0;
                message = charged ? "OK" : "Unknown transaction";
            }
            else if (name != "getCardInfoPlain" && name != "chargePlain" && name != "replenishCash")
            {
                return Fault("Unknown operation " + name);
            }
            else if (card == null || (name == "replenishCash" && card.ConsumerId != number("replenishConsumerId")))
            {
                message = "Card not found";
            }
            else if (name == "getCardInfoPlain")
            {
                fields.Add(new XElement(ns + "cardId", card.CardId));
                fields.Add(new XElement(ns + "balanceAmount", card.Balance));
                fields.Add(new XElement(ns + "consumerId", card.ConsumerId));
                fields.Add(new XElement(ns + "attributes", string.Empty));
                what = name + " " + card.Number;
                code = 1;
                message = "OK";
            }
            else
            {
                // chargePlain and replenishCash
                bool charge = name == "chargePlain";
                string request = name + " " + card.Number + " " + amount;
                what = request + " tranId " + tranId;
                var actionCode = new XElement(ns + "actionCode", 0);
                var newTranId = new XElement(ns + "newTranId", 0);
                fields.AddRange(new[] { actionCode, newTranId, new XElement(ns + "cardId", card.CardId) });
                if (amount <= 0)
                {
                    message = "Invalid amount";
                }
                else if (tranIds.TryGetValue(tranId, out var earlier))
                {
                    if (earlier.Request == request)
                    {
                        Console.WriteLine("usat " + what + " (repeated)");
                        return Content(earlier.Answer);
                    }

                    actionCode.Value = "1";
                    newTranId.Value = (tranIds.Keys.Max() + 1).ToString();
                    message = "Transaction id already used";
                }
                else if (charge && card.Balance < amount)
                {
                    message = "Insufficient funds. Please replenish your MORE card";
                }
                else
                {
                    card.Balance += charge ? -amount : amount;
                    fields.Add(charge
                        ? new XElement(ns + "attributes", "adjustedBalanceAmount=" + card.Balance)
                        : new XElement(ns + "replenishBalanceAmount", card.Balance));
                    what += " balance " + card.Balance;
                    code = 2;
                    message = "Approved";
                }
            }

            XElement envelope = Envelope(name, code, message, fields);
            if (code == 2)
            {
                tranIds[tranId] = (name + " " + card.Number + " " + amount, envelope);
            }

            Console.WriteLine("usat " + what + " -> " + code + " " + message);
            return Content(envelope);
        }

        #endregion Operations

        #region Helpers

        /// <summary>
        /// The SOAP envelope of the request: the root part of an MTOM request, or the whole body of
        /// a plain one.
        /// </summary>
        private static async Task<XElement> ReadEnvelope(HttpRequest request)
        {
            var contentType = MediaTypeHeaderValue.Parse(request.ContentType);
            if (contentType.MediaType.Equals("multipart/related", StringComparison.OrdinalIgnoreCase))
            {
                string start = HeaderUtilities.RemoveQuotes(contentType.Parameters.FirstOrDefault(x => x.Name.Equals("start", StringComparison.OrdinalIgnoreCase))?.Value ?? string.Empty).Value;
                var reader = new MultipartReader(HeaderUtilities.RemoveQuotes(contentType.Boundary).Value, request.Body);
                MultipartSection section;
                while ((section = await reader.ReadNextSectionAsync()) != null)
                {
                    if (string.IsNullOrEmpty(start) || section.Headers["Content-ID"] == start)
                    {
                        return (await XDocument.LoadAsync(section.Body, LoadOptions.None, CancellationToken.None)).Root;
                    }
                }

                return null;
            }

            return (await XDocument.LoadAsync(request.Body, LoadOptions.None, CancellationToken.None)).Root;
        }

        /// <summary>
        /// The card whose number is in the card data, or null.
        /// </summary>
        private static Card FindCard(string cardData)
        {
            Match match = cardNumber.Match(cardData ?? string.Empty);
            return match.Success ? cards.FirstOrDefault(x => x.Number == match.Value) : null;
        }

        private static XElement Envelope(string operation, int returnCode, string returnMessage, List<XElement> fields)
        {
            return new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "env", soap),
                new XElement(soap + "Body",
                    new XElement(ns + (operation + "Response"),
                        new XElement(ns + "return",
                            new XElement(ns + "returnCode", returnCode),
                            new XElement(ns + "returnMessage", returnMessage),
                            fields))));
        }

        private static IResult Content(XElement envelope)
        {
            return Results.Content(envelope.ToString(SaveOptions.DisableFormatting), "application/soap+xml; charset=utf-8", Encoding.UTF8);
        }

        private static IResult Fault(string reason)
        {
            var fault = new XElement(soap + "Envelope", new XAttribute(XNamespace.Xmlns + "env", soap),
                new XElement(soap + "Body",
                    new XElement(soap + "Fault",
                        new XElement(soap + "Code", new XElement(soap + "Value", "env:Sender")),
                        new XElement(soap + "Reason", new XElement(soap + "Text", new XAttribute(XNamespace.Xml + "lang", "en"), reason)))));
            Console.WriteLine("usat fault: " + reason);
            return Results.Content(fault.ToString(SaveOptions.DisableFormatting), "application/soap+xml; charset=utf-8", Encoding.UTF8, 500);
        }

        /// <summary>
        /// stubs/Servers/bin/usat-cert/ of the checkout this file was built from.
        /// </summary>
        private static string DefaultCertificateFolder([CallerFilePath] string sourceFile = "")
        {
            return System.IO.Path.Combine(System.IO.Path.GetDirectoryName(sourceFile), "bin", "usat-cert");
        }

        #endregion Helpers
    }
}
