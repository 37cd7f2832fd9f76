// Stand-in for the Volante stored-value account system (its XML-over-HTTP API), for tests and
// trials: the six calls that 003_ServiceCreditHandler/src/Volante.cs makes for a sale (login,
// CRM.getCustomerSummary, POSTransaction.createTableTransaction, POSTransaction.addItemToTrans,
// POSTransaction.setCustomerId, CRM.processAccountPayment). It listens on
// http://127.0.0.1:5083; every call is a POST of a <request apiName=... apiCategory=...> document
// to / (the body is read as XML whatever its content type). Point the kiosk at it with
// CreditHandler.Volante.Url = http://127.0.0.1:5083/, .Username = kiosk, .Password =
// kiosk-secret, .MenuItemId = 9001, .TerminalId = 1, .Prefix = VL.
//
// Every call needs the header Authorization: Basic base64(kiosk:kiosk-secret), else HTTP 401.
// Answers are <response ...><error code="0" .../><data>...</data></response>; a refused call
// answers HTTP 200 with a non-zero error code:
//   1 login with another user or password;   2 unknown or missing session;
//   3 no customer for the scanned card;      4 unknown table transaction (or a closed one);
//   5 unknown menu item or terminal;         6 unknown customer;
//   7 the payment is over the customer's balance (unless <allowOverdraft/> is sent);
//   8 the payment differs from the table's total, or is not above zero;
//   9 unknown apiName.
// A card is found by its number; a number sent as track text, "%number?", is found too. The
// customers it starts with (card: customer id, balance):
//   VL0000000001: 1001, 25.00;  VL0000000002: 1002, 5.00.
// A payment charges the customer the amount, closes the table (with <closeTable/>) and answers
// accountPayment/transId ("T" and a number). Control endpoint (no authorization):
//   GET /stub/accounts   the customers: card, customerId, balance.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using System.Text.Json.Nodes;
using System.Threading;
using System.Xml.Linq;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.Servers
{
    /// <summary>
    /// The Volante stand-in; its settings and rules are in the file's top comment. Each
    /// WebApplication that Create builds has its own customers and tables.
    /// </summary>
    public static class VolanteServer
    {
        #region Settings

        public const int Port = 5083;
        public const string Username = "kiosk";
        public const string Password = "kiosk-secret";
        public const string MenuItemId = "9001";
        public const string TerminalId = "1";
        public const string Prefix = "VL";

        #endregion Settings

        #region State

        /// <summary>
        /// A customer account.
        /// </summary>
        private class Customer
        {
            public string Card;
            public string Id;
            public decimal Balance;
        }

        /// <summary>
        /// An open (or closed) table transaction.
        /// </summary>
        private class Table
        {
            public string Id;
            public string CustomerId;
            public decimal Total;
            public bool Closed;
        }

        /// <summary>
        /// The state of one stand-in.
        /// </summary>
        private class State
        {
            public readonly object Sync = new object();
            public readonly List<Customer> Customers = new List<Customer>
            {
                new Customer { Card = "VL0000000001", Id = "1001", Balance = 25.00m },
                new Customer { Card = "VL0000000002", Id = "1002", Balance = 5.00m }
            };
            public readonly HashSet<string> Sessions = new HashSet<string>();
            public readonly Dictionary<string, Table> Tables = new Dictionary<string, Table>();
            public int NextId = 5000;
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

            app.MapPost("/", (HttpContext context) => Handle(state, context));
            app.MapGet("/stub/accounts", () =>
            {
                lock (state.Sync)
                {
                    var list = new JsonArray();
                    state.Customers.ForEach(x => list.Add(new JsonObject { ["card"] = x.Card, ["customerId"] = x.Id, ["balance"] = x.Balance }));
                    return Results.Content(list.ToJsonString(), "application/json");
                }
            });
            return app;
        }

        #region Routes

        private static IResult Handle(State state, HttpContext context)
        {
            string expected = "Basic " + Convert.ToBase64String(Encoding.ASCII.GetBytes(Username + ":" + Password));
            if (context.Request.Headers.Authorization.ToString() != expected)
            {
                return Log("(unauthorized)", Results.StatusCode(401));
            }

            XElement request;
            try
            {
                string body = new System.IO.StreamReader(context.Request.Body).ReadToEndAsync().Result;
                request = XDocument.Parse(body).Root;
            }
            catch (Exception)
            {
                return Log("(unreadable)", Results.StatusCode(400));
            }

            string apiName = (string)request.Attribute("apiName");
            XElement parameters = request.Element("parameters") ?? new XElement("parameters");
            lock (state.Sync)
            {
                if (apiName != "login" && !state.Sessions.Contains(Value(parameters, "session", "id") ?? string.Empty))
                {
                    return Answer(request, "2", "Invalid session");
                }

                switch (apiName)
                {
                    case "login":
                        return Login(state, request, parameters);
                    case "CRM.getCustomerSummary":
                        return CustomerSummary(state, request, parameters);
                    case "POSTransaction.createTableTransaction":
                        return CreateTable(state, request, parameters);
                    case "POSTransaction.addItemToTrans":
                        return AddItem(state, request, parameters);
                    case "POSTransaction.setCustomerId":
                        return SetCustomer(state, request, parameters);
                    case "CRM.processAccountPayment":
                        return AccountPayment(state, request, parameters);
                    default:
                        return Answer(request, "9", "Unknown apiName " + apiName);
                }
            }
        }

        private static IResult Login(State state, XElement request, XElement parameters)
        {
            if (Value(parameters, "user") != Username || Value(parameters, "password") != Password)
            {
                return Answer(request, "1", "Invalid user or password");
            }

            string session = "S" + Interlocked.Increment(ref state.NextId);
            state.Sessions.Add(session);
            return Answer(request, "0", null, new XElement("session", new XAttribute("id", session)));
        }

        private static IResult CustomerSummary(State state, XElement request, XElement parameters)
        {
            string scan = Value(parameters, "scanStr") ?? string.Empty;
            if (scan.StartsWith("%") && scan.EndsWith("?"))
            {
                scan = scan.Substring(1, scan.Length - 2);
            }

            Customer customer = state.Customers.FirstOrDefault(x => x.Card == scan);
            if (customer == null)
            {
                return Answer(request, "3", "Customer not found");
            }

            return Answer(request, "0", null,
                new XElement("customerId", new XAttribute("value", customer.Id)),
                new XElement("customerCardCode", new XAttribute("value", customer.Card)),
                new XElement("aggregateBal", new XAttribute("value", Amount(customer.Balance))));
        }

        private static IResult CreateTable(State state, XElement request, XElement parameters)
        {
            if ((string)parameters.Element("createTableTransaction")?.Attribute("registerToTerm") != TerminalId)
            {
                return Answer(request, "5", "Unknown terminal");
            }

            var table = new Table { Id = (Interlocked.Increment(ref state.NextId)).ToString() };
            state.Tables[table.Id] = table;
            return Answer(request, "0", null, new XElement("tableTransaction", new XAttribute("id", table.Id)));
        }

        private static IResult AddItem(State state, XElement request, XElement parameters)
        {
            XElement tableTrans = parameters.Element("tableTrans");
            XElement item = tableTrans?.Element("seat")?.Element("item");
            if (!OpenTable(state, (string)tableTrans?.Attribute("tableTransId"), out Table table))
            {
                return Answer(request, "4", "Unknown table transaction");
            }

            if ((string)item?.Attribute("menuItemId") != MenuItemId || !TryAmount((string)item.Attribute("priceOverride"), out decimal price))
            {
                return Answer(request, "5", "Unknown menu item");
            }

            table.Total += price;
            return Answer(request, "0", null);
        }

        private static IResult SetCustomer(State state, XElement request, XElement parameters)
        {
            XElement tableTransaction = parameters.Element("tableTransaction");
            if (!OpenTable(state, (string)tableTransaction?.Attribute("id"), out Table table))
            {
                return Answer(request, "4", "Unknown table transaction");
            }

            string customerId = (string)tableTransaction.Attribute("customerId");
            if (!state.Customers.Any(x => x.Id == customerId))
            {
                return Answer(request, "6", "Unknown customer");
            }

            table.CustomerId = customerId;
            return Answer(request, "0", null);
        }

        private static IResult AccountPayment(State state, XElement request, XElement parameters)
        {
            if (!OpenTable(state, Value(parameters, "tableTransId"), out Table table))
            {
                return Answer(request, "4", "Unknown table transaction");
            }

            Customer customer = state.Customers.FirstOrDefault(x => x.Id == Value(parameters, "customerId") && x.Id == table.CustomerId);
            if (customer == null)
            {
                return Answer(request, "6", "Unknown customer");
            }

            if (!TryAmount(Value(parameters, "amount"), out decimal amount) || amount <= 0 || amount != table.Total)
            {
                return Answer(request, "8", "Payment amount does not match the table total " + Amount(table.Total));
            }

            if (amount > customer.Balance && parameters.Element("allowOverdraft") == null)
            {
                return Answer(request, "7", "Insufficient funds: balance " + Amount(customer.Balance));
            }

            customer.Balance -= amount;
            table.Closed = parameters.Element("closeTable") != null;
            string transId = "T" + Interlocked.Increment(ref state.NextId);
            return Answer(request, "0", null, new XElement("accountPayment",
                new XElement("tableTransId", new XAttribute("value", table.Id)),
                new XElement("transId", new XAttribute("value", transId)),
                new XElement("paidAmountTotal", new XAttribute("value", Amount(amount))),
                new XElement("closeTransStatus", new XAttribute("value", table.Closed ? "closed" : "open"))));
        }

        #endregion Routes

        #region Helpers

        /// <summary>
        /// The attribute (value by default) of a parameter element, or null.
        /// </summary>
        private static string Value(XElement parameters, string name, string attribute = "value")
        {
            return (string)parameters.Element(name)?.Attribute(attribute);
        }

        private static bool OpenTable(State state, string id, out Table table)
        {
            return state.Tables.TryGetValue(id ?? string.Empty, out table) && !table.Closed;
        }

        private static bool TryAmount(string text, out decimal amount)
        {
            return decimal.TryParse(text, NumberStyles.Number, CultureInfo.InvariantCulture, out amount);
        }

        private static string Amount(decimal amount)
        {
            return amount.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The response document for a request: error code "0" with the data, or the error.
        /// </summary>
        private static IResult Answer(XElement request, string code, string error, params XElement[] data)
        {
            var response = new XElement("response",
                new XAttribute("apiVersion", (string)request.Attribute("apiVersion") ?? "1.00"),
                new XAttribute("apiName", (string)request.Attribute("apiName") ?? string.Empty),
                new XAttribute("apiCategory", (string)request.Attribute("apiCategory") ?? string.Empty),
                new XAttribute("requestTimestamp", (string)request.Attribute("requestTimestamp") ?? string.Empty),
                new XElement("error",
                    new XAttribute("code", code),
                    new XAttribute("localizedDescription", error ?? string.Empty),
                    new XAttribute("defaultDescription", error ?? string.Empty),
                    error ?? string.Empty),
                new XElement("data", data));
            return Log((string)request.Attribute("apiName") + " -> " + code, Results.Content(response.ToString(SaveOptions.DisableFormatting), "application/xml", Encoding.UTF8));
        }

        private static IResult Log(string what, IResult result)
        {
            Console.WriteLine("volante " + what);
            return result;
        }

        #endregion Helpers
    }
}
