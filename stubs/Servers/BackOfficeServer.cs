// Stand-in for the back office (the REST/JSON API that 006_ServiceMiddleware/src/MiddlewareClient.cs
// calls), for tests and trials. It listens on http://127.0.0.1:5082; point the kiosk at it with
// Middleware.Uri = http://127.0.0.1:5082/ and Middleware.ApiKey = kiosk-api-key (or an empty key,
// which makes the kiosk provision itself and receive that key). Setting Name is the equipment
// name in the paths; any name is served the same catalogue.
//
// The catalogue (products, planogram, promotions, advertisements, data files, product images,
// weather, the equipment name and the API key) is read from backoffice-catalogue.json beside the
// program, or from the path given to Create. What the kiosk posts (sales, reloads, cash
// collections, messages, events, metadata, provisioning requests) is kept in memory, with the
// heartbeats and the commands handed out, and shown by GET /stub/received.
//
// Every /api request needs the query parameter api-version (the kiosk sends 3.1), else 400, and
// every one except POST api/Provision and GET api/ping/{name} needs header x-api-key equal to the
// catalogue's Equipment.ApiKey, else 401. Sales, reloads and cash collections are answered with
// the bare text true (the kiosk resends anything else), and so are messages, events and metadata.
//
// Control endpoints (no key):
//   POST /stub/command/{command}[?name=N]  queues HardReboot, SoftReboot, DataSync, ResetTerminal,
//                                          CleanDatabase (or any other word, to test an unknown
//                                          command); the next heartbeat (of N, or of any equipment
//                                          when no name is given; a terminal's heartbeat, which
//                                          carries subcomponentIpAddress, only when named) answers
//                                          {"Command":"..."} once.
//   POST /stub/fail/{count}[?path=P]       the next count /api requests (whose path starts with
//                                          P, e.g. api/sales, when given) answer 500; 0 clears.
//   POST /stub/provision/hold|release      hold: provisioning answers the activation code only,
//                                          with no apiKey or name; release (the default): with both.
//   GET /stub/received[/{kind}]            what the kiosk sent; DELETE /stub/received clears it.
//   GET /stub/catalogue, PUT /stub/catalogue/{section}  shows the catalogue, replaces a section
//                                          (Products, Planogram, Promotions, ...) with the body.
//   GET /stub/state                        key, name, queued commands, failures, provisioning mode.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Text.Encodings.Web;
using System.Text.Json;
using System.Text.Json.Nodes;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Microsoft.AspNetCore.Builder;
using Microsoft.AspNetCore.Hosting;
using Microsoft.AspNetCore.Http;
using Microsoft.Extensions.Logging;

namespace Stubs.Servers
{
    /// <summary>
    /// The back-office stand-in; its settings and rules are in the file's top comment. Each
    /// WebApplication that Create builds has its own catalogue copy and its own state.
    /// </summary>
    public static class BackOfficeServer
    {
        #region Settings

        public const int Port = 5082;
        public const string CatalogueFile = "backoffice-catalogue.json";
        public const string DefaultApiKey = "kiosk-api-key";
        public const string DefaultName = "kiosk1";
        public const string ApiKeyHeader = "x-api-key";
        public const string SubcomponentHeader = "subcomponentIpAddress";

        /// <summary>
        /// The commands the kiosk's heartbeat handling knows.
        /// </summary>
        public static readonly string[] Commands = { "HardReboot", "SoftReboot", "DataSync", "ResetTerminal", "CleanDatabase" };

        /// <summary>
        /// The kinds of things kept from what the kiosk sends, as GET /stub/received names them.
        /// </summary>
        public static readonly string[] Kinds = { "provisions", "heartbeats", "commands", "sales", "reloads", "collections", "messages", "events", "metadata" };

        private static readonly JsonNodeOptions nodeOptions = new JsonNodeOptions { PropertyNameCaseInsensitive = true };
        private static readonly JsonSerializerOptions plain = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping };
        private static readonly JsonSerializerOptions indented = new JsonSerializerOptions { Encoder = JavaScriptEncoder.UnsafeRelaxedJsonEscaping, WriteIndented = true };

        #endregion Settings

        #region State

        /// <summary>
        /// One server's catalogue and what it has received; every member is used under the lock.
        /// </summary>
        private class State
        {
            public readonly object Sync = new object();
            public JsonObject Catalogue;
            public readonly Dictionary<string, List<JsonNode>> Received = Kinds.ToDictionary(x => x, x => new List<JsonNode>(), StringComparer.OrdinalIgnoreCase);
            public readonly List<(string Command, string Name)> PendingCommands = new List<(string, string)>();
            public int FailCount;
            public string FailPath;
            public bool ProvisionHeld;

            public string ApiKey => (string)Catalogue["Equipment"]?["ApiKey"] ?? DefaultApiKey;
            public string Name => (string)Catalogue["Equipment"]?["Name"] ?? DefaultName;
        }

        #endregion State

        /// <summary>
        /// Builds the stand-in on 127.0.0.1:port with the catalogue at cataloguePath (by default
        /// backoffice-catalogue.json beside the program); the caller starts and stops it.
        /// </summary>
        public static WebApplication Create(int port = Port, string cataloguePath = null)
        {
            var state = new State { Catalogue = LoadCatalogue(cataloguePath ?? Path.Combine(AppContext.BaseDirectory, CatalogueFile)) };

            var builder = WebApplication.CreateBuilder(new WebApplicationOptions { ContentRootPath = AppContext.BaseDirectory });
            builder.Logging.SetMinimumLevel(LogLevel.Warning);
            builder.WebHost.UseUrls("http://127.0.0.1:" + port);
            var app = builder.Build();

            app.Use((context, next) => Gate(state, context, next));

            // The kiosk's API.
            app.MapPost("/api/Provision", (Func<HttpContext, Task<IResult>>)(c => Provision(state, c)));
            app.MapGet("/api/Heartbeat/{name}", (HttpContext c, string name) => Heartbeat(state, c, name));
            app.MapGet("/api/products/{name?}", (string name) => Section(state, "products " + name, "Products", "[]"));
            app.MapGet("/api/planogram/{name}", (string name) => Section(state, "planogram " + name, "Planogram", "[]"));
            app.MapGet("/api/Promotions/{name?}", (string name) => Section(state, "promotions " + name, "Promotions", "[]"));
            app.MapGet("/api/advertisements/{name}", (string name) => Section(state, "advertisements " + name, "Advertisements", "[]"));
            app.MapGet("/api/weather/{name}", (string name) => Section(state, "weather " + name, "Weather", ""));
            app.MapGet("/api/DataFile/{name}", (HttpContext c, string name) => DataFile(state, c, name));
            app.MapGet("/api/productImages/{name?}", (string name) => ProductImages(state, name));
            app.MapGet("/api/productimage/{name}", (HttpContext c, string name) => ProductImage(state, c, name));
            app.MapGet("/api/ping/{name?}", (string name) => Log("ping " + name, Results.Text("PONG", "text/plain")));
            app.MapGet("/api/networkusage/{name}", (string name) => Log("networkusage " + name, Results.Content("[]", "application/json")));
            app.MapPost("/api/sales/{name}", (HttpContext c, string name) => Receive(state, c, name, "sales", true));
            app.MapPost("/api/reloads/{name}", (HttpContext c, string name) => Receive(state, c, name, "reloads", true));
            app.MapPost("/api/cash/{name}", (HttpContext c, string name) => Receive(state, c, name, "collections", false));
            app.MapPost("/api/messages/{name}", (HttpContext c, string name) => Receive(state, c, name, "messages", true));
            app.MapPost("/api/events/{name}", (HttpContext c, string name) => Receive(state, c, name, "events", true));
            app.MapPost("/api/MetadataUpdate/{name}", (HttpContext c, string name) => Receive(state, c, name, "metadata", false));

            // The controls for a person or a test.
            app.MapPost("/stub/command/{command}", (HttpContext c, string command) => QueueCommand(state, c, command));
            app.MapPost("/stub/fail/{count:int}", (HttpContext c, int count) => Fail(state, c, count));
            app.MapPost("/stub/provision/{mode}", (string mode) => ProvisionMode(state, mode));
            app.MapGet("/stub/received", () => ShowReceived(state, null));
            app.MapGet("/stub/received/{kind}", (string kind) => ShowReceived(state, kind));
            app.MapDelete("/stub/received", () => ClearReceived(state));
            app.MapGet("/stub/catalogue", () => ShowCatalogue(state));
            app.MapPut("/stub/catalogue/{section}", (HttpContext c, string section) => ReplaceSection(state, c, section));
            app.MapGet("/stub/state", () => ShowState(state));
            return app;
        }

        #region Gate

        /// <summary>
        /// Runs before every /api route: an injected failure (500), then the api-version query
        /// parameter (400), then the API key (401), except for provisioning and ping.
        /// </summary>
        private static Task Gate(State state, HttpContext context, Func<Task> next)
        {
            string path = context.Request.Path.Value ?? "";
            if (!path.StartsWith("/api/", StringComparison.OrdinalIgnoreCase))
            {
                return next();
            }

            string what = context.Request.Method + " " + path;
            int failuresLeft = -1;
            lock (state.Sync)
            {
                if (state.FailCount > 0 && (state.FailPath == null || path.TrimStart('/').StartsWith(state.FailPath, StringComparison.OrdinalIgnoreCase)))
                {
                    failuresLeft = --state.FailCount;
                }
            }

            if (failuresLeft >= 0)
            {
                return Write(context, what + " (injected failure, " + failuresLeft + " left)", Results.Json(Error("injected failure"), statusCode: 500));
            }

            if (string.IsNullOrEmpty(context.Request.Query["api-version"]))
            {
                return Write(context, what, Results.Json(Error("the query parameter api-version is required"), statusCode: 400));
            }

            bool keyless = path.Equals("/api/Provision", StringComparison.OrdinalIgnoreCase) || path.StartsWith("/api/ping", StringComparison.OrdinalIgnoreCase);
            string key = context.Request.Headers[ApiKeyHeader].ToString();
            string expected;
            lock (state.Sync)
            {
                expected = state.ApiKey;
            }

            if (!keyless && key != expected)
            {
                return Write(context, what + " (key '" + key + "')", Results.Json(Error("missing or wrong " + ApiKeyHeader), statusCode: 401));
            }

            return next();
        }

        private static async Task Write(HttpContext context, string what, IResult result)
        {
            Log(what, result);
            await result.ExecuteAsync(context);
        }

        #endregion Gate

        #region Routes

        /// <summary>
        /// POST api/Provision {"equipmentTypeId":1,"teamViewerId":"0","tag":"MAC"}: answers
        /// {"activationCode","apiKey","name"}; while provisioning is held, apiKey and name are null.
        /// The activation code is the first six hex digits of the tag's SHA-256, so a kiosk always
        /// gets the same one.
        /// </summary>
        private static async Task<IResult> Provision(State state, HttpContext context)
        {
            JsonNode body = await ReadJson(context);
            if (body is not JsonObject request)
            {
                return Log("provision", Results.Json(Error("a JSON object is required"), statusCode: 400));
            }

            string tag = request["tag"]?.ToString() ?? "";
            string code = Convert.ToHexString(SHA256.HashData(Encoding.UTF8.GetBytes(tag))).Substring(0, 6);
            var reply = new JsonObject();
            bool held;
            lock (state.Sync)
            {
                held = state.ProvisionHeld;
                reply["activationCode"] = code;
                reply["apiKey"] = state.ProvisionHeld ? null : state.ApiKey;
                reply["name"] = state.ProvisionHeld ? null : state.Name;
                Keep(state, "provisions", null, new JsonObject { ["request"] = request, ["reply"] = reply.DeepClone() });
            }

            return Log("provision tag=" + tag + " code=" + code + (held ? " (held)" : ""), Results.Content(reply.ToJsonString(plain), "application/json"));
        }

        /// <summary>
        /// GET api/Heartbeat/{name}: an empty 200, or {"Command":"..."} when one is queued for it.
        /// </summary>
        private static IResult Heartbeat(State state, HttpContext context, string name)
        {
            string subcomponent = context.Request.Headers[SubcomponentHeader].ToString();
            string command = null;
            lock (state.Sync)
            {
                int index = state.PendingCommands.FindIndex(x => x.Name == null ? subcomponent.Length == 0 : string.Equals(x.Name, name, StringComparison.OrdinalIgnoreCase));
                if (index >= 0)
                {
                    command = state.PendingCommands[index].Command;
                    state.PendingCommands.RemoveAt(index);
                    Keep(state, "commands", name, new JsonObject { ["Command"] = command });
                }

                var list = state.Received["heartbeats"];
                var entry = list.OfType<JsonObject>().FirstOrDefault(x => (string)x["equipment"] == name && (string)x["subcomponentIpAddress"] == (subcomponent.Length == 0 ? null : subcomponent));
                if (entry == null)
                {
                    entry = new JsonObject { ["equipment"] = name, ["subcomponentIpAddress"] = subcomponent.Length == 0 ? null : subcomponent, ["count"] = 0, ["first"] = Now() };
                    list.Add(entry);
                }

                entry["count"] = (int)entry["count"] + 1;
                entry["last"] = Now();
            }

            if (command == null)
            {
                return Log("heartbeat " + name + (subcomponent.Length == 0 ? "" : " subcomponent " + subcomponent), Results.Content("", "application/json"));
            }

            return Log("heartbeat " + name + " command " + command, Results.Content(new JsonObject { ["Command"] = command }.ToJsonString(plain), "application/json"));
        }

        /// <summary>
        /// Answers a catalogue section as it stands in the file; fallback when it is absent or null.
        /// </summary>
        private static IResult Section(State state, string what, string section, string fallback)
        {
            string json;
            lock (state.Sync)
            {
                json = state.Catalogue[section]?.ToJsonString(plain) ?? fallback;
            }

            return Log(what, Results.Content(json, "application/json"));
        }

        /// <summary>
        /// GET api/DataFile/{name}?dataFileGuid=G: the DataFiles entry whose DataFileGuid is G, or 404.
        /// </summary>
        private static IResult DataFile(State state, HttpContext context, string name)
        {
            string wanted = context.Request.Query["dataFileGuid"].ToString();
            if (!Guid.TryParse(wanted, out Guid guid))
            {
                return Log("datafile " + name + " " + wanted, Results.Json(Error("dataFileGuid must be a GUID"), statusCode: 400));
            }

            lock (state.Sync)
            {
                var file = Items(state, "DataFiles").FirstOrDefault(x => Guid.TryParse((string)x["DataFileGuid"], out Guid g) && g == guid);
                return file == null
                    ? Log("datafile " + name + " " + guid, Results.Json(Error("no such data file"), statusCode: 404))
                    : Log("datafile " + name + " " + guid, Results.Content(file.ToJsonString(plain), "application/json"));
            }
        }

        /// <summary>
        /// GET api/productImages/{name}: the ProductImages entries without their Data.
        /// </summary>
        private static IResult ProductImages(State state, string name)
        {
            var list = new JsonArray();
            lock (state.Sync)
            {
                foreach (var image in Items(state, "ProductImages"))
                {
                    var copy = (JsonObject)image.DeepClone();
                    copy.Remove("Data");
                    list.Add(copy);
                }
            }

            return Log("productimages " + name, Results.Content(list.ToJsonString(plain), "application/json"));
        }

        /// <summary>
        /// GET api/productimage/{name}?productCode=C&amp;imageType=T: one ProductImages entry with its
        /// Data, or 404.
        /// </summary>
        private static IResult ProductImage(State state, HttpContext context, string name)
        {
            string code = context.Request.Query["productCode"].ToString();
            string type = context.Request.Query["imageType"].ToString();
            lock (state.Sync)
            {
                var image = Items(state, "ProductImages").FirstOrDefault(x => string.Equals((string)x["ProductCode"], code, StringComparison.OrdinalIgnoreCase) && string.Equals((string)x["ImageType"], type, StringComparison.OrdinalIgnoreCase));
                return image == null
                    ? Log("productimage " + name + " " + code + " " + type, Results.Json(Error("no such product image"), statusCode: 404))
                    : Log("productimage " + name + " " + code + " " + type, Results.Content(image.ToJsonString(plain), "application/json"));
            }
        }

        /// <summary>
        /// Keeps a posted body (each element of an array, or the one object) and answers the bare
        /// text true; a body of the wrong shape answers 400.
        /// </summary>
        private static async Task<IResult> Receive(State state, HttpContext context, string name, string kind, bool array)
        {
            JsonNode body = await ReadJson(context);
            List<JsonNode> items;
            if (array && body is JsonArray list && list.All(x => x is JsonObject))
            {
                items = list.Select(x => x.DeepClone()).ToList();
            }
            else if (!array && body is JsonObject)
            {
                items = new List<JsonNode> { body };
            }
            else
            {
                return Log(kind + " " + name, Results.Json(Error(array ? "a JSON array of objects is required" : "a JSON object is required"), statusCode: 400));
            }

            lock (state.Sync)
            {
                foreach (var item in items)
                {
                    Keep(state, kind, name, item);
                }
            }

            return Log(kind + " " + name + " (" + items.Count + ")", Results.Content("true", "application/json"));
        }

        #endregion Routes

        #region Controls

        private static IResult QueueCommand(State state, HttpContext context, string command)
        {
            if (!Regex.IsMatch(command, "^[A-Za-z]+$"))
            {
                return Log("stub command " + command, Results.Json(Error("a command is a word, e.g. " + string.Join(", ", Commands)), statusCode: 400));
            }

            string name = context.Request.Query["name"].ToString();
            lock (state.Sync)
            {
                state.PendingCommands.Add((command, name.Length == 0 ? null : name));
                return Log("stub command " + command + (name.Length == 0 ? "" : " for " + name), Results.Json(new Dictionary<string, object>
                {
                    { "queued", command },
                    { "name", name.Length == 0 ? null : name },
                    { "known", Commands.Contains(command) },
                    { "pending", PendingCommands(state) }
                }));
            }
        }

        private static IResult Fail(State state, HttpContext context, int count)
        {
            string path = context.Request.Query["path"].ToString().TrimStart('/');
            lock (state.Sync)
            {
                state.FailCount = Math.Max(0, count);
                state.FailPath = path.Length == 0 ? null : path;
                return Log("stub fail " + state.FailCount + " " + state.FailPath, Results.Json(new Dictionary<string, object> { { "fail", state.FailCount }, { "path", state.FailPath } }));
            }
        }

        private static IResult ProvisionMode(State state, string mode)
        {
            bool? held = mode.ToLowerInvariant() switch { "hold" => true, "release" => false, _ => null };
            if (held == null)
            {
                return Log("stub provision " + mode, Results.Json(Error("hold or release"), statusCode: 404));
            }

            lock (state.Sync)
            {
                state.ProvisionHeld = held.Value;
            }

            return Log("stub provision " + mode, Results.Json(new Dictionary<string, object> { { "held", held.Value } }));
        }

        private static IResult ShowReceived(State state, string kind)
        {
            lock (state.Sync)
            {
                if (kind == null)
                {
                    var all = new JsonObject();
                    foreach (var k in Kinds)
                    {
                        all[k] = new JsonArray(state.Received[k].Select(x => x.DeepClone()).ToArray());
                    }

                    return Results.Content(all.ToJsonString(indented), "application/json");
                }

                if (!state.Received.TryGetValue(kind, out var list))
                {
                    return Results.Json(Error("kinds: " + string.Join(", ", Kinds)), statusCode: 404);
                }

                return Results.Content(new JsonArray(list.Select(x => x.DeepClone()).ToArray()).ToJsonString(indented), "application/json");
            }
        }

        private static IResult ClearReceived(State state)
        {
            lock (state.Sync)
            {
                foreach (var list in state.Received.Values)
                {
                    list.Clear();
                }
            }

            return Log("stub received cleared", Results.NoContent());
        }

        private static IResult ShowCatalogue(State state)
        {
            lock (state.Sync)
            {
                return Results.Content(state.Catalogue.ToJsonString(indented), "application/json");
            }
        }

        private static async Task<IResult> ReplaceSection(State state, HttpContext context, string section)
        {
            string text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            JsonNode body;
            try
            {
                body = JsonNode.Parse(text, nodeOptions);
            }
            catch (JsonException exception)
            {
                return Log("stub catalogue " + section, Results.Json(Error(exception.Message), statusCode: 400));
            }

            lock (state.Sync)
            {
                // The section keeps the file's spelling when it exists.
                string key = state.Catalogue.Select(x => x.Key).FirstOrDefault(x => string.Equals(x, section, StringComparison.OrdinalIgnoreCase)) ?? section;
                state.Catalogue[key] = body;
            }

            return Log("stub catalogue " + section + " replaced", Results.NoContent());
        }

        private static IResult ShowState(State state)
        {
            lock (state.Sync)
            {
                return Results.Json(new Dictionary<string, object>
                {
                    { "apiKey", state.ApiKey },
                    { "name", state.Name },
                    { "pendingCommands", PendingCommands(state) },
                    { "failCount", state.FailCount },
                    { "failPath", state.FailPath },
                    { "provisionHeld", state.ProvisionHeld },
                    { "received", Kinds.ToDictionary(x => x, x => state.Received[x].Count) }
                });
            }
        }

        #endregion Controls

        #region Helpers

        /// <summary>
        /// Reads the catalogue; its property names are matched without regard to case.
        /// </summary>
        private static JsonObject LoadCatalogue(string path)
        {
            if (!File.Exists(path))
            {
                throw new FileNotFoundException("The back-office catalogue is missing: " + path, path);
            }

            return JsonNode.Parse(File.ReadAllText(path), nodeOptions) as JsonObject ?? throw new InvalidDataException("The back-office catalogue is not a JSON object: " + path);
        }

        /// <summary>
        /// The objects of an array section of the catalogue.
        /// </summary>
        private static IEnumerable<JsonObject> Items(State state, string section)
        {
            return (state.Catalogue[section] as JsonArray ?? new JsonArray()).OfType<JsonObject>();
        }

        /// <summary>
        /// Adds one received item, stamped with the equipment name and the time; caller holds the lock.
        /// </summary>
        private static void Keep(State state, string kind, string name, JsonNode item)
        {
            state.Received[kind].Add(new JsonObject { ["equipment"] = name, ["received"] = Now(), ["body"] = item });
        }

        private static List<Dictionary<string, string>> PendingCommands(State state)
        {
            return state.PendingCommands.Select(x => new Dictionary<string, string> { { "command", x.Command }, { "name", x.Name } }).ToList();
        }

        private static async Task<JsonNode> ReadJson(HttpContext context)
        {
            string text = await new StreamReader(context.Request.Body).ReadToEndAsync();
            try
            {
                return string.IsNullOrWhiteSpace(text) ? null : JsonNode.Parse(text);
            }
            catch (JsonException)
            {
                return null;
            }
        }

        private static Dictionary<string, object> Error(string message)
        {
            return new Dictionary<string, object> { { "error", message } };
        }

        private static string Now()
        {
            return DateTimeOffset.Now.ToString("o");
        }

        private static IResult Log(string what, IResult result)
        {
            Console.WriteLine("backoffice " + what + " -> " + ((result as IStatusCodeHttpResult)?.StatusCode ?? 200));
            return result;
        }

        #endregion Helpers
    }
}
