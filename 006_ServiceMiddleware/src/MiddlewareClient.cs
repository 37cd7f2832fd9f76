/*
 * Wraps the middleware HTTP API used by a terminal. Each public call follows the same path: it
 * builds a request through GetClientRequest, usually adds the x-api-key header from GetApiKey,
 * blocks on the send, records the exchange through the repository's UpsertMiddleware, and turns
 * the reply into a DTO, a list or a bool. All calls share the lazily created HttpClient (unless
 * the caller passes one) and the public Errors list, which holds per-operation ServerError entries
 * that pause an operation for SendingThreadsPauseDuration minutes after a 500 reply. Counts that
 * reach MiddlewareErrorCountToReboot raise RebootTerminal, 401 replies usually raise Unauthorized,
 * and a heartbeat timeout runs two connectivity tests. Exceptions raised inside the request block
 * are logged, and the caller gets null, an empty list or false instead.
 */
using DataModel.Repositories;
using Newtonsoft.Json;
using NLog;
using Service.Middleware.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography.X509Certificates;
using System.Text;
using System.Threading.Tasks;

namespace Service.Middleware
{
    /// <summary>
    /// One instance per base uri and API key. The Errors list, the errorMessage scratch dictionary
    /// and the lazily built client field belong to the instance. The ServicePointManager settings
    /// changed by GetClientRequest and DebugIgnoreSslCert apply to the whole process, so a second
    /// instance inherits them.
    /// </summary>
    public class MiddlewareClient
    {
        /// <summary>
        /// Static NLog logger named "middlewareLog", shared by every instance. Request bodies of
        /// the POST methods go to it at Debug level, server failures at Error, caught exceptions at
        /// Warn, and connectivity test results at Info or Error.
        /// </summary>
        private static readonly Logger middlewareLogger = LogManager.GetLogger("middlewareLog");
        /// <summary>
        /// Raised with EventArgs.Empty when a reply has status 401, by every method except
        /// GetPromotions, Ping and PostProvision, which have no 401 branch. Handlers run
        /// synchronously inside the try block, so an exception thrown by a handler is caught and
        /// logged as a warning, and the method returns its default.
        /// </summary>
        public event EventHandler Unauthorized;
        /// <summary>
        /// Raised only through Reboot, just before a paused operation whose error count equals
        /// MiddlewareErrorCountToReboot sends its next request. That check sits outside each
        /// method's try block, so an exception thrown by a handler reaches the method's caller
        /// instead of being logged.
        /// </summary>
        public event EventHandler RebootTerminal;
        private int thresholdErrorCountForReboot;
        private string uri;
        private string apiKey;
        /// <summary>
        /// Scratch dictionary handed to NetworkTester.Ping by TeamViewerTest and EquApiTest; each
        /// test then looks for an entry keyed by its own base address. Heartbeat clears it after
        /// both tests have run, so entries from one timeout are not seen by the next.
        /// </summary>
        private Dictionary<string, string> errorMessage = new Dictionary<string, string>();
        /// <summary>
        /// Shared HttpClient built on the first GetClientRequest call with gzip and deflate
        /// decompression. Methods fall back to it when the caller passes a null httpClient.
        /// GetPromotions and TeamViewerTest read it directly, so GetClientRequest must have run on
        /// this instance before they touch it.
        /// </summary>
        HttpClient client;
        /// <summary>
        /// Receives one DataModel.Middleware record per completed exchange through
        /// UpsertMiddleware. Most methods write it before looking at the status code, so 401 and
        /// 500 replies are recorded too. PostProvision never writes one, and a call that throws
        /// before the record is built leaves no record.
        /// </summary>
        IEquipmentRepository repository;

        public string GET_ADVERTISEMENTS = "GetAdvertisements";
        public string GET_DISPLAYOGRAMS = "GetDisplayograms";
        public string GET_HEARTBEAT = "Heartbeat";
        public string GET_FILE = "GetFile";
        public string GET_PING = "Ping";
        public string GET_NETWORK_USAGE = "GetNetworkUsage";
        public string GET_PRODUCTS = "GetProducts";
        public string GET_PLANOGRAMS = "GetPlanograms";
        public string GET_PRODUCT_IMAGE = "GetProductImage";
        public string GET_PRODUCT_IMAGES = "GetProductImages";
        public string GET_PROMOTIONS = "GetPromotions";
        public string GET_WEATHER = "GetWeather";
        public string POST_SALES = "PostSales";
        public string POST_RELOADS = "PostReloads";
        public string POST_CASH_COLLECTION = "PostCashCollection";
        public string POST_PROVISION = "PostProvision";
        public string POST_METADATA = "MetadataUpdate";
        public string POST_MESSAGES = "PostMessages";
        public string POST_EVENTS = "PostEvents";

        public int ThresholdErrorCountForReboot { get; set; }
        /// <summary>
        /// Pause state shared by all methods, keyed by operation names such as "GET_PRODUCTS" or
        /// "POST_SALES". A method adds an entry with count 1 only when none with its name exists.
        /// Later 500 replies raise the count and restart the clock, and a 2xx reply or a reboot
        /// removes the entry. Heartbeat also stores a "HEARTBEAT_TIMEOUT" entry here whose start
        /// time is a future deadline.
        /// </summary>
        public List<ServerError> Errors { get; set; }
        /// <summary>
        /// Pause length in minutes, counted from an entry's ServerErrorStartTime. The gate compares
        /// with a strict less-than against now. With the default 0, a paused operation goes ahead
        /// on the next call made any time after the failure.
        /// </summary>
        public int SendingThreadsPauseDuration { get; set; }
        /// <summary>
        /// Count at which a paused operation raises RebootTerminal. It is compared with == and
        /// counts start at 1, so the default 0 never triggers a reboot. Example: with 3, the third
        /// 500 reply sets the count to 3, and the first call after that pause expires raises the
        /// event.
        /// </summary>
        public int MiddlewareErrorCountToReboot { get; set; }
        /// <summary>
        /// Hours added to the current time to form the HEARTBEAT_TIMEOUT deadline on the first
        /// heartbeat timeout. With 0 or a negative value no such entry is created. The timeout is
        /// still logged and both connectivity tests still run.
        /// </summary>
        public int MiddlewareTimeoutReboot { get; set; }



        /// <summary>
        /// Stores the base uri with a trailing slash so GetClientRequest can append action paths by
        /// plain concatenation, and starts with an empty Errors list. A null uri throws
        /// NullReferenceException at the EndsWith call. A null or empty apiKey is accepted here,
        /// and GetApiKey later reports it as missing.
        /// </summary>
        public MiddlewareClient(string uri, string apiKey, IEquipmentRepository repository)
        {
            this.repository = repository;
            this.uri = uri;

            // Example: "svc/base" becomes "svc/base/", so the action "api/ping/E1" is joined as
            // "svc/base/api/ping/E1". A uri that already ends with "/" is kept unchanged, so it
            // never gains a double slash.
            if (!uri.EndsWith("/"))
            {
                this.uri += "/";
            }
            this.apiKey = apiKey;
            this.Errors = new List<ServerError>();
        }

        /// <summary>
        /// The Conditional attribute makes the compiler drop calls to this method from any caller
        /// built without the DEBUG symbol. In such builds the callback below is never installed.
        /// </summary>
        [Conditional("DEBUG")]
        public void DebugIgnoreSslCert()
        {
            // Adds a process-wide ServerCertificateValidationCallback that returns true for every
            // certificate and every chain error. It affects all connections that consult
            // ServicePointManager, not just this instance, and each call adds one more handler to
            // the delegate.
            ServicePointManager.ServerCertificateValidationCallback += (se, cert, chain, sslerror) =>
            {
                return true;
            };
        }

        /// <summary>
        /// Constructs an http request for calling an api action
        /// </summary>
        /// <param name="method">Get, Post, etc.</param>
        /// <param name="action">the action to be performed </param>
        public HttpRequestMessage GetClientRequest(HttpMethod method, string action, Dictionary<string, string> queryString = null)
        {
            // The shared client is created once, on the first request built by this instance, and
            // reused afterwards. The three ServicePointManager settings below are applied only at
            // that moment, not on later calls.
            if (client == null)
            {
                // Restricts new connections in the process to TLS 1.2. The assignment replaces any
                // protocol set configured earlier rather than adding to it.
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                // DNS results are refreshed after 60000 ms, one minute, so a changed server
                // address is picked up without restarting the process.
                ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
                // Automatic gzip and deflate decompression means content reads return plain text
                // even when the server compresses its reply. Nothing in this class sets Timeout,
                // so the client keeps the default that HttpClient assigns.
                client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate });
            }

            Uri actionUri;
            // Every request carries api-version=3.1. Pairs supplied by the caller are appended
            // after it.
            var basequeryString = new Dictionary<string, string>() { { "api-version", "3.1" } };
            if (queryString != null)
            {
                // Concat followed by ToDictionary throws ArgumentException if a caller passes a
                // key that is already present, such as "api-version". Each calling method catches
                // that and returns its default without sending.
                basequeryString = basequeryString.Concat(queryString).ToDictionary(kvp => kvp.Key, kvp => kvp.Value);
            }
            // The action is joined to the slash-terminated base by string concatenation. A null
            // equipment name therefore adds nothing: "api/Promotions/" + null stays
            // "api/Promotions/". The query part comes from the ToQueryString extension. A base uri
            // that is not absolute makes the Uri constructor throw, and the callers catch it.
            actionUri = new Uri(uri + action + basequeryString.ToQueryString());

            var requestMessage = new HttpRequestMessage(method, actionUri);

            // Gives pooled connections to this host a one-minute lease, so they are closed and
            // reopened periodically. Without the lease, a long-lived connection would keep using
            // the old address even after the DNS refresh above.
            ServicePointManager.FindServicePoint(actionUri).ConnectionLeaseTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;

            // The returned request has no headers or content yet. Callers add x-api-key, an
            // optional body and any extra headers, then send it themselves.
            return requestMessage;
        }

        // Returns if there is key avaiable to use
        public bool GetApiKey(out string apiKey)
        {
            // Returns false and sets the out value to an empty string when the constructor got a
            // null or empty key. Every method that checks this then sends nothing and returns its
            // default without logging anything.
            bool output = false;
            apiKey = string.Empty;
            if (!String.IsNullOrEmpty(this.apiKey))
            {
                apiKey = this.apiKey;
                output = true;
            }
            return output;
        }
        /// <summary>
        /// Gets all products from the middleware api
        /// </summary>
        public List<ProductDTO> GetProducts(HttpClient httpClient, string equipmentName = null)
        {
            // Stays null when the call is paused, skipped for lack of a key, answered with a
            // non-2xx status, or interrupted by an exception. Otherwise it holds the deserialized
            // list.
            List<ProductDTO> output = null;
            // Pause gate repeated by every operation: the call goes ahead only if there is no
            // GET_PRODUCTS entry or its start time plus SendingThreadsPauseDuration minutes lies
            // in the past. Example: with a pause of 5 and the last 500 at 10:00, a call at 10:04
            // returns null without any request, while one at 10:06 proceeds.
            var productPullServerError = Errors.Where(x => x.ServerErrorName == "GET_PRODUCTS").FirstOrDefault();
            if ((productPullServerError == null) || (productPullServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                // When the pause has expired and the count equals MiddlewareErrorCountToReboot,
                // the entry is dropped and RebootTerminal is raised. The request is then still
                // sent in this same call. The null-conditional makes the test false when there is
                // no entry.
                if (!string.IsNullOrEmpty(productPullServerError?.ServerErrorName) && productPullServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(productPullServerError);
                    Reboot();
                    // The log line reads the name from the removed entry, which the local variable
                    // still references after Remove.
                    middlewareLogger.Debug("Pause @" + productPullServerError.ServerErrorName + " has been cleared resuming PRODUCT PULL");
                }
                try
                {
                    // A null or empty equipmentName selects the unfiltered "api/products" route.
                    // Any other value is appended as a path segment, for example
                    // "api/products/E1".
                    string action = string.IsNullOrEmpty(equipmentName) ? "api/products" : "api/products/" + equipmentName;
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Get, action);
                    if (GetApiKey(out string apiKey))
                    {
                        request.Headers.Add("x-api-key", apiKey);
                        // A client passed by the caller is used as given. The shared client, with
                        // its decompression handler, is used only when null is passed.
                        if (httpClient == null)
                        {
                            httpClient = client;
                        }
                        // ResponseContentRead makes the task complete only after the whole body is
                        // buffered. That is why the body can be read once for the logged length
                        // and again for deserialization.
                        Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                        // The timestamp is taken after SendAsync has handed back its task.
                        // Duration therefore measures the blocking wait for the reply, not any
                        // time spent before the task was returned.
                        var reqeust = DateTime.Now;
                        // Blocks the calling thread. A connection failure or the client timing out
                        // surfaces here as an AggregateException wrapping the real error, and the
                        // general catch below logs it.
                        responseTask.Wait();
                        var response = responseTask.Result;
                        var response_ = DateTime.Now;
                        // ReferenceId is the local time down to milliseconds in a 17-digit,
                        // year-first form, so two calls in the same millisecond get the same id.
                        // The Response field appends the body length, so a 1200-character body
                        // gives "... + Length:1200".
                        var newMiddlewareLog1 = new DataModel.Middleware
                        {
                            ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            Type = "GetProduct",
                            Request = request.ToString(),
                            Response = string.Format("{0} + Length:{1}", response.ToString(), response.Content.ReadAsStringAsync().Result.Length),
                            Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                        };
                        // The exchange is recorded before the status is examined, so failed
                        // replies are kept too. An exception from the repository skips all status
                        // handling and goes to the catch.
                        repository.UpsertMiddleware(newMiddlewareLog1);
                        if (response.IsSuccessStatusCode)
                        {
                            // Clears the pause after a 2xx reply. If no entry existed, Remove
                            // finds nothing and the list is unchanged.
                            Errors.Remove(productPullServerError);
                            Task<string> contentTask = response.Content.ReadAsStringAsync();
                            contentTask.Wait();
                            // A body of "null" deserializes to null, so a 2xx reply does not
                            // guarantee a non-null list. Malformed JSON throws and is logged as a
                            // warning.
                            output = JsonConvert.DeserializeObject<List<ProductDTO>>(contentTask.Result);
                        }
                        else
                        {
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                // A 401 reply only raises Unauthorized. It creates no pause entry,
                                // so the next call tries again at once.
                                Unauthorized?.Invoke(this, EventArgs.Empty);
                            }
                            else if (response.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                // Looked up again instead of reusing productPullServerError. If
                                // the reboot branch removed the entry earlier in this call, none
                                // is found and a new entry starts at count 1.
                                var serverError = Errors.Where(x => x.ServerErrorName == "GET_PRODUCTS").FirstOrDefault();

                                if (serverError != null)
                                {
                                    // Each further 500 raises the count by one and restarts the
                                    // pause from now. A server that keeps failing is therefore
                                    // tried once per pause window until the count reaches the
                                    // reboot threshold.
                                    serverError.ServerErrorCount++;
                                    serverError.ServerErrorStartTime = DateTime.Now;
                                }
                                else
                                {
                                    // The first 500 in a run starts a pause with count 1. Only
                                    // this first failure is written to the Error log; later ones
                                    // in the same run only raise the count.
                                    Errors.Add(new ServerError
                                    {
                                        ServerErrorName = "GET_PRODUCTS",
                                        ServerErrorStartTime = System.DateTime.Now,
                                        ServerErrorCount = 1
                                    });
                                    middlewareLogger.Debug(string.Format("Pausing product pull until{0}", DateTime.Now));
                                    middlewareLogger.Error(string.Format("GetProducts Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                            else
                            {
                                // Other non-success codes, such as 404 or 503, are logged and
                                // leave the result null. They neither pause the operation nor
                                // count toward a reboot.
                                middlewareLogger.Error(string.Format("GetProducts Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    // Anything thrown inside the try is logged as a warning and the method returns
                    // its default: AggregateException from the blocked tasks, deserialization
                    // errors, header format errors and exceptions from event handlers.
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }

        /// <summary>
        /// Raises RebootTerminal synchronously. The calling method continues with its own request
        /// once the handlers return.
        /// </summary>
        private void Reboot()
        {
            RebootTerminal?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Gets all planograms from the middleware api
        /// </summary>
        public List<PlanogramSlotDTO> GetPlanograms(HttpClient httpClient, string equipmentName = null)
        {
            // Starts as an empty list rather than null, so a paused, skipped or failed call
            // returns an empty list. Only a 2xx reply whose body is "null" yields null.
            var output = new List<PlanogramSlotDTO>();

            // Uses its own GET_PLANOGRAMS entry, so a pause of product pulls does not hold back
            // planogram pulls, and the reverse.
            var planoPullServerError = Errors.Where(x => x.ServerErrorName == "GET_PLANOGRAMS").FirstOrDefault();
            if ((planoPullServerError == null) || (planoPullServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(planoPullServerError?.ServerErrorName) && planoPullServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(planoPullServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + planoPullServerError.ServerErrorName + " has been cleared resuming PLANOGRAMS PULL");
                }
                try
                {
                    // A null or empty equipmentName sends nothing and returns the empty list.
                    // GetProducts, by contrast, falls back to an unfiltered route.
                    if (!String.IsNullOrEmpty(equipmentName))
                    {
                        HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "api/planogram/" + equipmentName);
                        if (GetApiKey(out string apiKey))
                        {
                            request.Headers.Add("x-api-key", apiKey);
                            if (httpClient == null)
                            {
                                httpClient = client;
                            }
                            Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                            var reqeust = DateTime.Now;
                            responseTask.Wait();
                            var response = responseTask.Result;
                            var response_ = DateTime.Now;
                            // Unlike GetProducts, the recorded Response holds only the response's
                            // ToString, without the body length.
                            var newMiddlewareLog1 = new DataModel.Middleware
                            {
                                ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                                Type = "GetPlanograms",
                                Request = request.ToString(),
                                Response = response.ToString(),
                                Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                            };
                            repository.UpsertMiddleware(newMiddlewareLog1);


                            if (response.IsSuccessStatusCode)
                            {
                                // The body is read before the pause entry is cleared. If the read
                                // fails, the exception goes to the catch and any entry stays in
                                // Errors.
                                Task<string> contentTask = response.Content.ReadAsStringAsync();
                                contentTask.Wait();
                                Errors.Remove(planoPullServerError);
                                output = JsonConvert.DeserializeObject<List<PlanogramSlotDTO>>(contentTask.Result);
                            }
                            else
                            {
                                if (response.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    Unauthorized?.Invoke(this, EventArgs.Empty);
                                }
                                else if (response.StatusCode == HttpStatusCode.InternalServerError)
                                {
                                    var serverError = Errors.Where(x => x.ServerErrorName == "GET_PLANOGRAMS").FirstOrDefault();

                                    if (serverError != null)
                                    {
                                        serverError.ServerErrorCount++;
                                        serverError.ServerErrorStartTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        Errors.Add(new ServerError
                                        {
                                            ServerErrorName = "GET_PLANOGRAMS",
                                            ServerErrorStartTime = System.DateTime.Now,
                                            ServerErrorCount = 1
                                        });
                                        middlewareLogger.Debug(string.Format("Pausing PLANOGRAMS pull until{0}", DateTime.Now));
                                        middlewareLogger.Error(string.Format("GetPlanograms Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                    }
                                }
                                else
                                {
                                    middlewareLogger.Error(string.Format("GetPlanograms Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }
        /// <summary>
        /// Fetches one image record for a single product. The pause gate, reboot check and status
        /// handling follow GetProducts, under the GET_PRODUCT_IMAGE entry.
        /// </summary>
        public ProductImageDTO GetProductImage(HttpClient httpClient, string equipmentName, string productCode, string imageType)
        {
            // Null unless a 2xx reply with a non-"null" JSON object arrives.
            ProductImageDTO output = null;

            var productImagePullServerError = Errors.Where(x => x.ServerErrorName == "GET_PRODUCT_IMAGE").FirstOrDefault();
            if ((productImagePullServerError == null) || (productImagePullServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(productImagePullServerError?.ServerErrorName) && productImagePullServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(productImagePullServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + productImagePullServerError.ServerErrorName + " has been cleared resuming PRODUCT IMAGE PULL");
                }
                try
                {
                    // productCode and imageType travel as query parameters after api-version. A
                    // null value is added to the dictionary and passed to ToQueryString as it is.
                    var qs = new Dictionary<string, string>();
                    qs.Add("productCode", productCode);
                    qs.Add("imageType", imageType);

                    // equipmentName is not checked here. A null name produces the path
                    // "api/productimage/" with nothing after the slash.
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "api/productimage/" + equipmentName, qs);
                    if (GetApiKey(out string apiKey))
                    {
                        request.Headers.Add("x-api-key", apiKey);
                        if (httpClient == null)
                        {
                            httpClient = client;
                        }
                        Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                        var reqeust = DateTime.Now;
                        responseTask.Wait();

                        var response = responseTask.Result;
                        var response_ = DateTime.Now;
                        var newMiddlewareLog1 = new DataModel.Middleware
                        {
                            ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            Type = "GetProductImage",
                            Request = request.ToString(),
                            Response = response.ToString(),
                            Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                        };
                        repository.UpsertMiddleware(newMiddlewareLog1);

                        // Only a 2xx reply reaches deserialization. A 401 raises Unauthorized, a
                        // 500 pauses GET_PRODUCT_IMAGE, and every other code is just logged.
                        if (response.IsSuccessStatusCode)
                        {
                            Task<string> contentTask = response.Content.ReadAsStringAsync();
                            contentTask.Wait();
                            Errors.Remove(productImagePullServerError);
                            output = JsonConvert.DeserializeObject<ProductImageDTO>(contentTask.Result);

                        }
                        else
                        {
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                Unauthorized?.Invoke(this, EventArgs.Empty);
                            }
                            else if (response.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                var serverError = Errors.Where(x => x.ServerErrorName == "GET_PRODUCT_IMAGE").FirstOrDefault();

                                if (serverError != null)
                                {
                                    serverError.ServerErrorCount++;
                                    serverError.ServerErrorStartTime = DateTime.Now;
                                }
                                else
                                {
                                    Errors.Add(new ServerError
                                    {
                                        ServerErrorName = "GET_PRODUCT_IMAGE",
                                        ServerErrorStartTime = System.DateTime.Now,
                                        ServerErrorCount = 1
                                    });
                                    middlewareLogger.Debug(string.Format("Pausing PRODUCT IMAGE pull until{0}", DateTime.Now));
                                    middlewareLogger.Error(string.Format("GetProductImage Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                            else
                            {
                                middlewareLogger.Error(string.Format("GetProductImage Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }
            return output;
        }
        /// <summary>
        /// Returns every image record for an equipment name. GET_PRODUCT_IMAGES is a separate pause
        /// entry from GET_PRODUCT_IMAGE, so failures of the bulk call do not pause single-image
        /// calls.
        /// </summary>
        public List<ProductImageDTO> GetProductImages(HttpClient httpClient, string equipmentName = null)
        {

            // An empty list is returned when the call is paused, has no key, fails or throws. A
            // "null" body replaces it with null.
            var output = new List<ProductImageDTO>();

            var productImagePullServerError = Errors.Where(x => x.ServerErrorName == "GET_PRODUCT_IMAGES").FirstOrDefault();
            if ((productImagePullServerError == null) || (productImagePullServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(productImagePullServerError?.ServerErrorName) && productImagePullServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(productImagePullServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + productImagePullServerError.ServerErrorName + " has been cleared resuming PRODUCT IMAGES PULL");
                }
                try
                {
                    // The route casing "api/productImages/" differs from the single-image route
                    // and is sent exactly as written. A null equipmentName leaves only the
                    // trailing slash.
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "api/productImages/" + equipmentName);
                    if (GetApiKey(out string apiKey))
                    {
                        request.Headers.Add("x-api-key", apiKey);

                        if (httpClient == null)
                        {
                            httpClient = client;
                        }
                        Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                        
                        var reqeust = DateTime.Now;
                        responseTask.Wait();
                        var response = responseTask.Result;
                        var response_ = DateTime.Now;
                        var newMiddlewareLog1 = new DataModel.Middleware
                        {
                            ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            Type = "GetProductImages",
                            Request = request.ToString(),
                            Response = response.ToString(),
                            Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                        };
                        repository.UpsertMiddleware(newMiddlewareLog1);
                        if (response.IsSuccessStatusCode)
                        {
                            Task<string> contentTask = response.Content.ReadAsStringAsync();
                            contentTask.Wait();
                            Errors.Remove(productImagePullServerError);
                            output = JsonConvert.DeserializeObject<List<ProductImageDTO>>(contentTask.Result);

                        }
                        else
                        {
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                Unauthorized?.Invoke(this, EventArgs.Empty);
                            }
                            else if (response.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                var serverError = Errors.Where(x => x.ServerErrorName == "GET_PRODUCT_IMAGES").FirstOrDefault();

                                if (serverError != null)
                                {
                                    serverError.ServerErrorCount++;
                                    serverError.ServerErrorStartTime = DateTime.Now;
                                }
                                else
                                {
                                    Errors.Add(new ServerError
                                    {
                                        ServerErrorName = "GET_PRODUCT_IMAGES",
                                        ServerErrorStartTime = System.DateTime.Now,
                                        ServerErrorCount = 1
                                    });
                                    middlewareLogger.Debug(string.Format("Pausing GetProductImages pull until{0}", DateTime.Now));
                                    middlewareLogger.Error(string.Format("GetProductImages Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                            else
                            {
                                middlewareLogger.Error(string.Format("GetProductImages Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }

        /// <summary>
        /// Gets all Promotions from the middleware api
        /// </summary>
        public List<PromotionDTO> GetPromotions(string equipmentName = null)
        {
            // Takes no HttpClient parameter and always sends through the shared client. Returns
            // null when the call is paused, skipped, failed or interrupted.
            List<PromotionDTO> output = null;

            var promotionPullServerError = Errors.Where(x => x.ServerErrorName == "GET_PROMOTIONS").FirstOrDefault();
            if ((promotionPullServerError == null) || (promotionPullServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(promotionPullServerError?.ServerErrorName) && promotionPullServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(promotionPullServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + promotionPullServerError.ServerErrorName + " has been cleared resuming PROMOTIONS PULL");
                }
                try
                {
                    // GetClientRequest creates the shared client on first use. The send below
                    // relies on this call having run first, because client is read directly.
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "api/Promotions/" + equipmentName);
                    if (GetApiKey(out string apiKey))
                    {
                        request.Headers.Add("x-api-key", apiKey);
                        // Sent through the shared client regardless of any client the caller uses
                        // for other methods.
                        Task<HttpResponseMessage> responseTask = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                        var reqeust = DateTime.Now;
                        responseTask.Wait();
                        var response = responseTask.Result;
                        var response_ = DateTime.Now;
               
                        var newMiddlewareLog1 = new DataModel.Middleware
                        {
                            ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            Type = "GetPromotions",
                            Request = request.ToString(),
                            Response = response.ToString(),
                            Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                        };
                        repository.UpsertMiddleware(newMiddlewareLog1);
                        if (response.IsSuccessStatusCode)
                        {
                            Task<string> contentTask = response.Content.ReadAsStringAsync();
                            contentTask.Wait();
                            Errors.Remove(promotionPullServerError);
                            output = JsonConvert.DeserializeObject<List<PromotionDTO>>(contentTask.Result);
                        }
                        else
                        {
                            // No 401 branch here. An Unauthorized reply is only logged by the else
                            // below and does not raise Unauthorized.
                            if (response.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                var serverError = Errors.Where(x => x.ServerErrorName == "GET_PROMOTIONS").FirstOrDefault();

                                if (serverError != null)
                                {
                                    serverError.ServerErrorCount++;
                                    serverError.ServerErrorStartTime = DateTime.Now;
                                }
                                else
                                {
                                    Errors.Add(new ServerError
                                    {
                                        ServerErrorName = "GET_PROMOTIONS",
                                        ServerErrorStartTime = System.DateTime.Now,
                                        ServerErrorCount = 1
                                    });
                                    middlewareLogger.Debug(string.Format("Pausing PROMOTIONS pull until{0}", DateTime.Now));
                                    middlewareLogger.Error(string.Format("GetPromotions Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                            else
                            {
                                middlewareLogger.Error(string.Format("GetPromotions Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }

        /// <summary>
        /// tests connectivity with the middleware api
        /// </summary>
        public bool Ping(HttpClient httpClient, string equipmentName)
        {

            // Uses the GET_PING entry for its pause gate. A paused ping returns false, which looks
            // the same to the caller as a failed one.
            var PingServerError = Errors.Where(x => x.ServerErrorName == "GET_PING").FirstOrDefault();
            if ((PingServerError == null) || (PingServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(PingServerError?.ServerErrorName) && PingServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(PingServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + PingServerError.ServerErrorName + " has been cleared resuming PING");

                }
                try
                {
                    // Ping neither calls GetApiKey nor sends an x-api-key header, so it is sent
                    // even when no key is configured.
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "api/ping/" + equipmentName);
                    if (httpClient == null)
                    {
                        httpClient = client;
                    }
                    Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                    var reqeust = DateTime.Now;
                    responseTask.Wait();
                    var response = responseTask.Result;
                    var response_ = DateTime.Now;
                    var newMiddlewareLog1 = new DataModel.Middleware
                    {
                        ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                        Type = "Ping",
                        Request = request.ToString(),
                        Response = response.ToString(),
                        Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                    };
                    repository.UpsertMiddleware(newMiddlewareLog1);
                    // Any non-2xx status throws HttpRequestException here. The catch logs it as a
                    // warning and the method returns false.
                    response.EnsureSuccessStatusCode();
                    Task<string> contentTask = response.Content.ReadAsStringAsync();
                    contentTask.Wait();

                    // True only when the body equals "PONG", ignoring case under the current
                    // culture. "pong" passes, while a JSON-quoted "PONG" or one with surrounding
                    // whitespace does not.
                    if (string.Equals(contentTask.Result, "PONG", StringComparison.CurrentCultureIgnoreCase) == true)
                    {
                        // Returns without touching Errors, so a GET_PING entry left from earlier
                        // stays in the list after a successful ping.
                        return true;
                    }
                    else
                    {
                        if (response.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            var serverError = Errors.Where(x => x.ServerErrorName == "GET_PING").FirstOrDefault();
                            if (serverError != null)
                            {
                                // In this method the count is raised without resetting
                                // ServerErrorStartTime, unlike the matching branch in the other
                                // operations.
                                Errors.Where(x => x.ServerErrorName == "GET_PING").FirstOrDefault().ServerErrorCount += 1;
                            }
                            else {

                                Errors.Add(new ServerError
                                {
                                    ServerErrorName = "GET_PING",
                                    ServerErrorStartTime = System.DateTime.Now,
                                    ServerErrorCount = 1
                                });

                                middlewareLogger.Debug(string.Format("Pausing PING pull until{0}", DateTime.Now));
                                middlewareLogger.Error(string.Format("Ping Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                            }

                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }
            // Every path other than a PONG reply ends here with false: paused, thrown, non-2xx or
            // an unexpected body.
            return false;
        }

        /// <summary>
        /// posts sales to the middleware api
        /// </summary>
        public bool PostSales(HttpClient httpClient, string equipmentName, List<SaleDTO> sales)
        {
            // Stays false unless the server replies with a 2xx status and the body "true".
            bool output = false;

            var postSaleServerError = Errors.Where(x => x.ServerErrorName == "POST_SALES").FirstOrDefault();
            if ((postSaleServerError == null) || (postSaleServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(postSaleServerError?.ServerErrorName) && postSaleServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(postSaleServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + postSaleServerError.ServerErrorName + " has been cleared resuming POSTING SALES");
                }
                try
                {

                    // A null or empty equipmentName returns false without sending, recording or
                    // logging anything.
                    if (!String.IsNullOrEmpty(equipmentName))
                    {
                        HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "api/sales/" + equipmentName);
                        if (GetApiKey(out string apiKey))
                        {
                            request.Headers.Add("x-api-key", apiKey);

                            //Add request body
                            var json = JsonConvert.SerializeObject(sales);
                            // The list is sent as UTF-8 JSON. A null list serializes to "null" and
                            // is still sent.
                            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                            // The full JSON body goes to the Debug log before the send, so it is
                            // logged even when the request later fails.
                            middlewareLogger.Debug("PostSales - request jsonString:" + json);
                            if (httpClient == null)
                            {
                                httpClient = client;
                            }
                            Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                            var reqeust = DateTime.Now;
                            responseTask.Wait();
                            var response = responseTask.Result;
                            var response_ = DateTime.Now;
                            // ReferenceId comes from the first sale's TransactionId. An empty or
                            // null list throws here after the request has already been sent, so
                            // nothing is recorded, the exception is logged as a warning, and false
                            // is returned.
                            var newMiddlewareLog2 = new DataModel.Middleware
                            {
                                ReferenceId = sales[0].TransactionId,
                                Type = "PostSales",
                                Request = request.ToString() + json,
                                Response = response.ToString(),
                                Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                            };
                            repository.UpsertMiddleware(newMiddlewareLog2);
                            
                            if (response.IsSuccessStatusCode)
                            {
                                // The pause entry is cleared on any 2xx reply, even when the body
                                // is not "true" and the method goes on to return false.
                                Errors.Remove(postSaleServerError);
                                Task<string> contentTask = response.Content.ReadAsStringAsync();
                                contentTask.Wait();
                                // Example: "true" or "TRUE" gives true, while a JSON-quoted "true"
                                // or "true" followed by a newline gives false.
                                if (string.Equals(contentTask.Result, "true", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    output = true;
                                }
                            }
                            else
                            {
                                if (response.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    Unauthorized?.Invoke(this, EventArgs.Empty);
                                }
                                else if (response.StatusCode == HttpStatusCode.InternalServerError)
                                {
                                    var serverError = Errors.Where(x => x.ServerErrorName == "POST_SALES").FirstOrDefault();

                                    if (serverError != null)
                                    {
                                        serverError.ServerErrorCount++;
                                        serverError.ServerErrorStartTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        Errors.Add(new ServerError
                                        {
                                            ServerErrorName = "POST_SALES",
                                            ServerErrorStartTime = System.DateTime.Now,
                                            ServerErrorCount = 1
                                        });
                                        middlewareLogger.Debug(string.Format("Pausing POSTING SALES until{0}", DateTime.Now));
                                        middlewareLogger.Error(string.Format("PostSales Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                    }
                                }
                                else
                                {
                                    middlewareLogger.Error(string.Format("PostSales Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }




            return output;
        }

        /// <summary>
        /// posts reloads to the middleware api
        /// </summary>
        public bool PostReloads(HttpClient httpClient, string equipmentName, List<ReloadDTO> reloads)
        {
            // Same flow as PostSales, under the POST_RELOADS entry and the api/reloads route.
            // Returns true only for a 2xx reply whose body is "true".
            bool output = false;

            var postReloadServerError = Errors.Where(x => x.ServerErrorName == "POST_RELOADS").FirstOrDefault();
            if ((postReloadServerError == null) || (postReloadServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(postReloadServerError?.ServerErrorName) && postReloadServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(postReloadServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + postReloadServerError.ServerErrorName + " has been cleared resuming POSTING RELOADS");
                }
                try
                {

                    // A missing equipmentName returns false before any request is built.
                    if (!String.IsNullOrEmpty(equipmentName))
                    {
                        HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "api/reloads/" + equipmentName);
                        if (GetApiKey(out string apiKey))
                        {
                            request.Headers.Add("x-api-key", apiKey);

                            //Add request body
                            var json = JsonConvert.SerializeObject(reloads);
                            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                            middlewareLogger.Debug("PostReloads - request jsonString:" + json);
                            if (httpClient == null)
                            {
                                httpClient = client;
                            }
                            Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                            var reqeust = DateTime.Now;
                            responseTask.Wait();
                            var response = responseTask.Result;
                            var response_ = DateTime.Now;
                            // ReferenceId is the first reload's TransactionId, so an empty or null
                            // list throws after sending and the method returns false.
                            var newMiddlewareLog2 = new DataModel.Middleware
                            {
                                ReferenceId = reloads[0].TransactionId,
                                Type = "PostReloads",
                                Request = request.ToString() + json,
                                Response = response.ToString(),
                                Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                            };
                            repository.UpsertMiddleware(newMiddlewareLog2);
                            
                            if (response.IsSuccessStatusCode)
                            {
                                Task<string> contentTask = response.Content.ReadAsStringAsync();
                                contentTask.Wait();
                                // The body is read first and the entry is cleared next, so a
                                // failed read leaves the pause entry in place.
                                Errors.Remove(postReloadServerError);
                                if (string.Equals(contentTask.Result, "true", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    output = true;
                                }
                            }
                            else
                            {
                                if (response.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    Unauthorized?.Invoke(this, EventArgs.Empty);
                                }
                                else if (response.StatusCode == HttpStatusCode.InternalServerError)
                                {
                                    var serverError = Errors.Where(x => x.ServerErrorName == "POST_RELOADS").FirstOrDefault();

                                    if (serverError != null)
                                    {
                                        serverError.ServerErrorCount++;
                                        serverError.ServerErrorStartTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        Errors.Add(new ServerError
                                        {
                                            ServerErrorName = "POST_RELOADS",
                                            ServerErrorStartTime = System.DateTime.Now,
                                            ServerErrorCount = 1
                                        });
                                        middlewareLogger.Debug(string.Format("Pausing POSTING RELOADS until{0}", DateTime.Now));
                                        middlewareLogger.Error(string.Format("PostReloads Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                    }
                                }
                                else
                                {
                                    middlewareLogger.Error(string.Format("PostReloads Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }
        /// <summary>
        /// Posts a single CollectionDTO rather than a list, to the api/cash route under the
        /// POST_CASH_COLLECTION entry. Success needs a 2xx reply with the body "true".
        /// </summary>
        public bool PostCashCollection(HttpClient httpClient, string equipmentName, CollectionDTO collections)
        {

            bool output = false;

            var postCashServerError = Errors.Where(x => x.ServerErrorName == "POST_CASH_COLLECTION").FirstOrDefault();
            if ((postCashServerError == null) || (postCashServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(postCashServerError?.ServerErrorName) && postCashServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(postCashServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + postCashServerError.ServerErrorName + " has been cleared resuming POSTING CASH COLLECTION");

                }
                try
                {
                    if (!String.IsNullOrEmpty(equipmentName))
                    {
                        HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "api/cash/" + equipmentName);
                        if (GetApiKey(out string apiKey))
                        {
                            request.Headers.Add("x-api-key", apiKey);

                            //Add request body
                            var json = JsonConvert.SerializeObject(collections);
                            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                            middlewareLogger.Debug("PostCashCollection - request jsonString:" + json);
                            if (httpClient == null)
                            {
                                httpClient = client;
                            }
                            Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                            var reqeust = DateTime.Now;
                            responseTask.Wait();
                            var response = responseTask.Result;
                            var response_ = DateTime.Now;
                            // ReferenceId is the collection's TransactionId. A null collections
                            // argument serializes to "null", is sent, and then throws here, so
                            // false is returned and nothing is recorded.
                            var newMiddlewareLog3 = new DataModel.Middleware
                            {
                                ReferenceId = collections.TransactionId,
                                Type = "PostCashCollection",
                                Request = request.ToString() + json,
                                Response = response.ToString(),
                                Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                            };
                            repository.UpsertMiddleware(newMiddlewareLog3);
                            if (response.IsSuccessStatusCode)
                            {
                                Task<string> contentTask = response.Content.ReadAsStringAsync();
                                contentTask.Wait();
                                Errors.Remove(postCashServerError);
                                if (string.Equals(contentTask.Result, "true", StringComparison.CurrentCultureIgnoreCase))
                                {
                                    output = true;
                                }
                            }
                            else
                            {
                                if (response.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    Unauthorized?.Invoke(this, EventArgs.Empty);
                                }
                                else if (response.StatusCode == HttpStatusCode.InternalServerError)
                                {
                                    var serverError = Errors.Where(x => x.ServerErrorName == "POST_CASH_COLLECTION").FirstOrDefault();

                                    if (serverError != null)
                                    {
                                        serverError.ServerErrorCount++;
                                        serverError.ServerErrorStartTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        Errors.Add(new ServerError
                                        {
                                            ServerErrorName = "POST_CASH_COLLECTION",
                                            ServerErrorStartTime = System.DateTime.Now,
                                            ServerErrorCount = 1
                                        });
                                        middlewareLogger.Debug(string.Format("Pausing POSTING CASH COLLECTION until{0}", DateTime.Now));
                                        middlewareLogger.Error(string.Format("PostCashCollection Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                    }
                                }
                                else
                                {
                                    middlewareLogger.Error(string.Format("PostCashCollection Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }
        /// <summary>
        /// Sends the periodic heartbeat and returns the server's reply text through
        /// responseCommand; the result is true only on a 2xx reply. Unlike the other methods,
        /// failures of the blocked tasks go to a dedicated AggregateException handler. That handler
        /// tracks a HEARTBEAT_TIMEOUT deadline and runs both connectivity tests.
        /// </summary>
        public bool Heartbeat(HttpClient httpClient, string equipmentName, out string responseCommand, string subComponentIpAddress = "")
        {
            bool output = false;
            // responseCommand is empty on every path except a 2xx reply, where it holds the raw
            // body, which may itself be empty.
            responseCommand = string.Empty;

            var getHeartbeatServerError = Errors.Where(x => x.ServerErrorName == "GET_HEARTBEAT").FirstOrDefault();
            if ((getHeartbeatServerError == null) || (getHeartbeatServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(getHeartbeatServerError?.ServerErrorName) && getHeartbeatServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(getHeartbeatServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + getHeartbeatServerError.ServerErrorName + " has been cleared resuming GETTING HEARTBEAT");
                }
                try
                {
                    if (!String.IsNullOrEmpty(equipmentName))
                    {
                        HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "api/Heartbeat/" + equipmentName);
                        if (GetApiKey(out string apiKey))
                        {
                            request.Headers.Add("x-api-key", apiKey);
                            // The subcomponentIpAddress header is sent only for a non-empty value.
                            // The default "" leaves it out.
                            if (!String.IsNullOrEmpty(subComponentIpAddress))
                            {
                                request.Headers.Add("subcomponentIpAddress", subComponentIpAddress);
                            }
                            if (httpClient == null)
                            {
                                httpClient = client;
                            }
                            Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                            var reqeust = DateTime.Now;
                            responseTask.Wait();
                            var response = responseTask.Result;
                            var response_ = DateTime.Now;
                            var newMiddlewareLog4 = new DataModel.Middleware
                            {
                                ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                                Type = "Heartbeat",
                                Request = request.ToString(),
                                Response = response.ToString(),
                                Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                            };
                            repository.UpsertMiddleware(newMiddlewareLog4);

                            if (response.IsSuccessStatusCode)
                            {
                                Task<string> contentTask = response.Content.ReadAsStringAsync();
                                contentTask.Wait();
                                // Clears the GET_HEARTBEAT pause but leaves any HEARTBEAT_TIMEOUT
                                // entry untouched, so a successful heartbeat does not reset the
                                // timeout deadline.
                                Errors.Remove(getHeartbeatServerError);
                                responseCommand = contentTask.Result;
                                output = true;
                            }
                            else
                            {
                                // Codes other than 401 and 500 have no branch here. They return
                                // false with no log line, unlike the other methods, which log
                                // them.
                                if (response.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    Unauthorized?.Invoke(this, EventArgs.Empty);
                                }
                                else if (response.StatusCode == HttpStatusCode.InternalServerError)
                                {
                                    var serverError = Errors.Where(x => x.ServerErrorName == "GET_HEARTBEAT").FirstOrDefault();

                                    if (serverError != null)
                                    {
                                        serverError.ServerErrorCount++;
                                        serverError.ServerErrorStartTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        Errors.Add(new ServerError
                                        {
                                            ServerErrorName = "GET_HEARTBEAT",
                                            ServerErrorStartTime = System.DateTime.Now,
                                            ServerErrorCount = 1
                                        });
                                        middlewareLogger.Debug(string.Format("Pausing GETTING HEARTBEAT until{0}", DateTime.Now));
                                        middlewareLogger.Error(string.Format("Heartbeat Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                    }
                                }
                            }
                        }
                    }
                }
                catch (AggregateException)
                {
                    // Reached when the blocked send or body read fails, for example on the
                    // client's timeout or a refused connection, because Wait and Result wrap the
                    // failure in an AggregateException. Any other exception type goes to the
                    // general catch below.
                    var heartbeatTimeoutServerError = Errors.Where(x => x.ServerErrorName == "HEARTBEAT_TIMEOUT").FirstOrDefault();

                    // The first branch runs while there is no entry or its deadline is still
                    // ahead. Example: with MiddlewareTimeoutReboot 2, a first timeout at 08:00
                    // stores a 10:00 deadline. Timeouts at 08:30 and 09:45 raise the count to 2
                    // and 3, and one at 10:05 takes the else branch.
                    if (heartbeatTimeoutServerError == null || heartbeatTimeoutServerError.ServerErrorStartTime >= DateTime.Now)
                    {
                        if (heartbeatTimeoutServerError != null)
                        {
                            // Further timeouts before the deadline only raise the count. The
                            // deadline stored in ServerErrorStartTime is not moved.
                            heartbeatTimeoutServerError.ServerErrorCount++;
                        }
                        else if (MiddlewareTimeoutReboot > 0)
                        {
                            // Created only when MiddlewareTimeoutReboot is positive.
                            // ServerErrorStartTime here holds a future deadline rather than a
                            // start time, and the GET_HEARTBEAT gate above does not read this
                            // entry.
                            Errors.Add(new ServerError
                            {
                                ServerErrorName = "HEARTBEAT_TIMEOUT",
                                ServerErrorStartTime = DateTime.Now.AddHours(MiddlewareTimeoutReboot),
                                ServerErrorCount = 1
                            });
                        }

                        // The restart time printed is recomputed from the current time on every
                        // timeout, not read from the stored deadline.
                        middlewareLogger.Info(string.Format("Request Timeout, will restart at: {0} if connection remains unsuccessful", DateTime.Now.AddHours(MiddlewareTimeoutReboot)));
                        middlewareLogger.Error("Heartbeat Error: Server responded with Timeout for " + equipmentName);
                        // Both connectivity tests run on every heartbeat timeout, in this order,
                        // and both write to errorMessage. Clearing it afterwards keeps one
                        // timeout's results out of the next.
                        TeamViewerTest();
                        EquApiTest();
                        errorMessage.Clear(); 
                    }
                    else
                    {
                        // Past the deadline only the log line and the two tests remain. The entry
                        // keeps its count and deadline.
                        middlewareLogger.Error("Heartbeat Error: Server responded with Timeout for " + equipmentName);
                        TeamViewerTest();
                        EquApiTest();
                        errorMessage.Clear();
                    }
                    
                }
                catch (Exception exception)
                {
                    // Non-aggregate exceptions, such as a repository failure or a header format
                    // error, are logged as warnings and the method returns false.
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }
            return output;
        }
        /// <summary>
        /// Overload for callers that need only the success flag. The server's reply text is read
        /// and then discarded.
        /// </summary>
        public bool Heartbeat(HttpClient httpClient, string equipmentName, string subComponentIpAddress)
        {
            string responseCommand;
            return Heartbeat(httpClient, equipmentName, out responseCommand, subComponentIpAddress);
        }
        /// <summary>
        /// Registers equipment by posting provisionRequest to the api/Provision route and returns
        /// the server's ProvisionResponseDTO, or null. It sends no x-api-key header, writes no
        /// repository record and raises no Unauthorized event, so it does not depend on a key being
        /// configured.
        /// </summary>
        public ProvisionResponseDTO PostProvision(HttpClient httpClient, ProvisionRequestDTO provisionRequest)
        {
            ProvisionResponseDTO output = null;

            var postProvisionServerError = Errors.Where(x => x.ServerErrorName == "POST_PROVISION").FirstOrDefault();
            if ((postProvisionServerError == null) || (postProvisionServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(postProvisionServerError?.ServerErrorName) && postProvisionServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(postProvisionServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + postProvisionServerError.ServerErrorName + " has been cleared resuming POSTING PROVISION");
                }
                try
                {
                    // No equipment name appears in the path; the device is identified only by the
                    // JSON body.
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "api/Provision");
                    //Add request body
                    var json = JsonConvert.SerializeObject(provisionRequest);
                    request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                    middlewareLogger.Debug("PostProvision - request jsonString:" + json);
                    if (httpClient == null)
                    {
                        httpClient = client;
                    }
                    Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                    responseTask.Wait();
                    HttpResponseMessage httpResponse = responseTask.Result;

                    // No 401 branch: an Unauthorized reply reaches the final else and is logged
                    // with its status and the request's tag.
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        Task<string> contentTask = httpResponse.Content.ReadAsStringAsync();
                        contentTask.Wait();
                        Errors.Remove(postProvisionServerError);
                        var contentJson = contentTask.Result;
                        // An empty 2xx body leaves output null instead of passing an empty string
                        // to the deserializer.
                        if (!string.IsNullOrEmpty(contentJson))
                        {
                            output = JsonConvert.DeserializeObject<ProvisionResponseDTO>(contentJson);
                        }
                    }
                    else
                    {
                        if (httpResponse.StatusCode == HttpStatusCode.InternalServerError)
                        {
                            var serverError = Errors.Where(x => x.ServerErrorName == "POST_PROVISION").FirstOrDefault();

                            if (serverError != null)
                            {
                                serverError.ServerErrorCount++;
                                serverError.ServerErrorStartTime = DateTime.Now;
                            }
                            else
                            {
                                Errors.Add(new ServerError
                                {
                                    ServerErrorName = "POST_PROVISION",
                                    ServerErrorStartTime = System.DateTime.Now,
                                    ServerErrorCount = 1
                                });
                                middlewareLogger.Debug(string.Format("Pausing POSTTING PROVISION until{0}", DateTime.Now));
                                // provisionRequest.tag identifies the device in the log. A null
                                // provisionRequest is still sent as "null" and would throw only
                                // here, inside the try.
                                middlewareLogger.Error(string.Format("PostProvision Error: Server responded with ({0}){1} for {2}", httpResponse.StatusCode, httpResponse.ReasonPhrase, provisionRequest.tag));
                            }
                        }
                        else
                        {
                            middlewareLogger.Error(string.Format("PostProvision Error: Server responded with ({0}){1} for {2}", httpResponse.StatusCode, httpResponse.ReasonPhrase, provisionRequest.tag));
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }

        /// <summary>
        /// Posts equipment metadata to the api/MetadataUpdate route. Success is any 2xx status, the
        /// body is never read, and equipment.ID becomes the recorded ReferenceId.
        /// </summary>
        public bool MetadataUpdate(HttpClient httpClient, string equipmentName, MetadataDTO equipment)
        {
            bool output = false;

            var postMetadataUpdateServerError = Errors.Where(x => x.ServerErrorName == "POST_METADATA").FirstOrDefault();
            if ((postMetadataUpdateServerError == null) || (postMetadataUpdateServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(postMetadataUpdateServerError?.ServerErrorName) && postMetadataUpdateServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(postMetadataUpdateServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + postMetadataUpdateServerError.ServerErrorName + " has been cleared resuming METADATA UPDATE");
                }
                try
                {
                    if (!String.IsNullOrEmpty(equipmentName))
                    {
                        HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "api/MetadataUpdate/" + equipmentName);
                        if (GetApiKey(out string apiKey))
                        {
                            request.Headers.Add("x-api-key", apiKey);

                            //Add request body
                            var json = JsonConvert.SerializeObject(equipment);
                            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                            middlewareLogger.Debug("MetadataUpdate - request jsonString:" + json);
                            if (httpClient == null)
                            {
                                httpClient = client;
                            }
                            Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                            
                            var reqeust = DateTime.Now;
                            responseTask.Wait();
                            var response = responseTask.Result;
                            var response_ = DateTime.Now;
                            // A null equipment is sent as "null" and then throws on equipment.ID
                            // after the send, so false is returned and nothing is recorded.
                            var newMiddlewareLog3 = new DataModel.Middleware
                            {
                                ReferenceId = equipment.ID,
                                Type = "MetadataUpdate",
                                Request = request.ToString() + json,
                                Response = response.ToString(),
                                Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                            };
                            repository.UpsertMiddleware(newMiddlewareLog3);

                            if (response.IsSuccessStatusCode)
                            {
                                // Any 2xx status counts as success. Unlike PostSales, the reply
                                // body is not checked.
                                output = true;
                                Errors.Remove(postMetadataUpdateServerError);
                            }
                            else
                            {
                                if (response.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    Unauthorized?.Invoke(this, EventArgs.Empty);
                                }
                                else if (response.StatusCode == HttpStatusCode.InternalServerError)
                                {
                                    var serverError = Errors.Where(x => x.ServerErrorName == "POST_METADATA").FirstOrDefault();

                                    if (serverError != null)
                                    {
                                        serverError.ServerErrorCount++;
                                        serverError.ServerErrorStartTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        Errors.Add(new ServerError
                                        {
                                            ServerErrorName = "POST_METADATA",
                                            ServerErrorStartTime = System.DateTime.Now,
                                            ServerErrorCount = 1
                                        });
                                        middlewareLogger.Debug(string.Format("Pausing METADATA UPDATE until{0}", DateTime.Now));
                                        middlewareLogger.Error(string.Format("MetadataUpdate Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                    }
                                }
                                else
                                {
                                    middlewareLogger.Error(string.Format("MetadataUpdate Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }

        /// <summary>
        /// Fetches a WeatherDTO for the equipment under the GET_WEATHER entry. An empty 2xx body
        /// returns null without calling the deserializer.
        /// </summary>
        public WeatherDTO GetWeather(HttpClient httpClient, string equipmentName)
        {
            WeatherDTO output = null;

            var getWeatherServerError = Errors.Where(x => x.ServerErrorName == "GET_WEATHER").FirstOrDefault();
            if ((getWeatherServerError == null) || (getWeatherServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(getWeatherServerError?.ServerErrorName) && getWeatherServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(getWeatherServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + getWeatherServerError.ServerErrorName + " has been cleared resuming GETTING_WEATHER");
                }
                try
                {
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "api/weather/" + equipmentName);
                    if (GetApiKey(out string apiKey))
                    {
                        request.Headers.Add("x-api-key", apiKey);
                        if (httpClient == null)
                        {
                            httpClient = client;
                        }
                        Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                        var reqeust = DateTime.Now;
                        responseTask.Wait();
                        HttpResponseMessage httpResponse = responseTask.Result;
                        // In this method response is the completion timestamp, and the reply
                        // object is httpResponse.
                        var response = DateTime.Now;
                        DataModel.Middleware newMiddlewareLog5 = new DataModel.Middleware
                        {
                            ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            Type = "GetWeather",
                            Request = request.ToString(),
                            Response = httpResponse.ToString(),
                            Duration = Convert.ToInt32((response - reqeust).TotalMilliseconds)
                        };
                        repository.UpsertMiddleware(newMiddlewareLog5);

                        if (httpResponse.IsSuccessStatusCode)
                        {
                            Task<string> contentTask = httpResponse.Content.ReadAsStringAsync();
                            contentTask.Wait();
                            Errors.Remove(getWeatherServerError);
                            var contentJson = contentTask.Result;
                            // A 2xx reply with an empty body clears the pause but still returns
                            // null.
                            if (!String.IsNullOrEmpty(contentJson))
                            {
                                output = JsonConvert.DeserializeObject<WeatherDTO>(contentJson);
                            }
                        }
                        else
                        {
                            if (httpResponse.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                Unauthorized?.Invoke(this, EventArgs.Empty);
                            }
                            else if (httpResponse.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                var serverError = Errors.Where(x => x.ServerErrorName == "GET_WEATHER").FirstOrDefault();

                                if (serverError != null)
                                {
                                    serverError.ServerErrorCount++;
                                    serverError.ServerErrorStartTime = DateTime.Now;
                                }
                                else
                                {
                                    Errors.Add(new ServerError
                                    {
                                        ServerErrorName = "GET_WEATHER",
                                        ServerErrorStartTime = System.DateTime.Now,
                                        ServerErrorCount = 1
                                    });
                                    middlewareLogger.Debug(string.Format("Pausing GET_WEATHER until{0}", DateTime.Now));
                                    middlewareLogger.Error(string.Format("GetWeather Error: Server responded with ({0}){1} for {2}", httpResponse.StatusCode, httpResponse.ReasonPhrase, equipmentName));
                                }
                            }
                            else
                            {
                                middlewareLogger.Error(string.Format("GetWeather Error: Server responded with ({0}){1} for {2}", httpResponse.StatusCode, httpResponse.ReasonPhrase, equipmentName));
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }

        /// <summary>
        /// Posts a list of MessageDTO to the api/messages route. Any 2xx status is success and the
        /// body is ignored.
        /// </summary>
        public bool PostMessages(HttpClient httpClient, string equipmentName, List<MessageDTO> alerts)
        {
            bool output = false;

            var postMessagesServerError = Errors.Where(x => x.ServerErrorName == "POST_MESSAGES").FirstOrDefault();
            if ((postMessagesServerError == null) || (postMessagesServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(postMessagesServerError?.ServerErrorName) && postMessagesServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(postMessagesServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + postMessagesServerError.ServerErrorName + " has been cleared resuming POST_MESSAGES");
                }


                try
                {
                    // A null or empty equipmentName returns false before anything is built or
                    // sent.
                    if (!String.IsNullOrEmpty(equipmentName))
                    {
                        HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "api/messages/" + equipmentName);
                        if (GetApiKey(out string apiKey))
                        {
                            request.Headers.Add("x-api-key", apiKey);

                            //Add request body
                            var json = JsonConvert.SerializeObject(alerts);
                            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                            middlewareLogger.Debug("PostMessages - request jsonString:" + json);
                            if (httpClient == null)
                            {
                                httpClient = client;
                            }
                            Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                            var reqeust = DateTime.Now;
                            responseTask.Wait();
                            var response = responseTask.Result;
                            var response_ = DateTime.Now;
                            
                            // ReferenceId is the first message's Recipient, or the millisecond
                            // timestamp when Recipient is null. An empty or null list still throws
                            // after sending and returns false.
                            var newMiddlewareLog2 = new DataModel.Middleware
                            {
                                ReferenceId = alerts[0].Recipient ?? DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                                Type = "PostMessages",
                                Request = request.ToString() + json,
                                Response = response.ToString(),
                                Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                            };
                            repository.UpsertMiddleware(newMiddlewareLog2);

                            if (response.IsSuccessStatusCode)
                            {
                                output = true;
                                Errors.Remove(postMessagesServerError);
                            }
                            else
                            {
                                if (response.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    Unauthorized?.Invoke(this, EventArgs.Empty);
                                }
                                else if (response.StatusCode == HttpStatusCode.InternalServerError)
                                {
                                    var serverError = Errors.Where(x => x.ServerErrorName == "POST_MESSAGES").FirstOrDefault();

                                    if (serverError != null)
                                    {
                                        serverError.ServerErrorCount++;
                                        serverError.ServerErrorStartTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        Errors.Add(new ServerError
                                        {
                                            ServerErrorName = "POST_MESSAGES",
                                            ServerErrorStartTime = System.DateTime.Now,
                                            ServerErrorCount = 1
                                        });
                                        middlewareLogger.Debug(string.Format("Pausing POST_MESSAGES until{0}", DateTime.Now));
                                        middlewareLogger.Error(string.Format("PostMessages Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                    }
                                }
                                else
                                {
                                    middlewareLogger.Error(string.Format("PostMessages Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }
            return output;
        }
        /// <summary>
        /// Posts a list of EventDTO to the api/events route under the POST_EVENTS entry. Any 2xx
        /// status returns true.
        /// </summary>
        public bool PostEvents(HttpClient httpClient, string equipmentName, List<EventDTO> events)
        {
            bool output = false;

            var postEventsServerError = Errors.Where(x => x.ServerErrorName == "POST_EVENTS").FirstOrDefault();

            if ((postEventsServerError == null) || (postEventsServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(postEventsServerError?.ServerErrorName) && postEventsServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(postEventsServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + postEventsServerError.ServerErrorName + " has been cleared, resuming POST_EVENTS");
                }

                try
                {
                    if (!String.IsNullOrEmpty(equipmentName))
                    {
                        HttpRequestMessage request = GetClientRequest(HttpMethod.Post, "api/events/" + equipmentName);

                        if (GetApiKey(out string apiKey))
                        {
                            request.Headers.Add("x-api-key", apiKey);

                            //Add request body
                            var json = JsonConvert.SerializeObject(events);
                            request.Content = new StringContent(json, Encoding.UTF8, "application/json");
                            middlewareLogger.Debug("PostEvents - request jsonString:" + json);

                            if (httpClient == null)
                            {
                                httpClient = client;
                            }

                            Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);

                            var reqeust = DateTime.Now;
                            responseTask.Wait();
                            var response = responseTask.Result;
                            var response_ = DateTime.Now;
                            // ReferenceId is the first event's EventTimeOffset rendered as text.
                            // The list needs at least one item, otherwise the call throws after
                            // sending and returns false.
                            var newMiddlewareLog2 = new DataModel.Middleware
                            {
                                ReferenceId = events[0].EventTimeOffset.ToString(),
                                Type = "PostEvents",
                                Request = request.ToString() + json,
                                Response = response.ToString(),
                                Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                            };
                            repository.UpsertMiddleware(newMiddlewareLog2);

                            if (response.IsSuccessStatusCode)
                            {
                                output = true;
                                Errors.Remove(postEventsServerError);
                            }
                            else
                            {
                                if (response.StatusCode == HttpStatusCode.Unauthorized)
                                {
                                    Unauthorized?.Invoke(this, EventArgs.Empty);
                                }
                                else if (response.StatusCode == HttpStatusCode.InternalServerError)
                                {
                                    var serverError = Errors.Where(x => x.ServerErrorName == "POST_EVENTS").FirstOrDefault();

                                    if (serverError != null)
                                    {
                                        serverError.ServerErrorCount++;
                                        serverError.ServerErrorStartTime = DateTime.Now;
                                    }
                                    else
                                    {
                                        Errors.Add(new ServerError
                                        {
                                            ServerErrorName = "POST_EVENTS",
                                            ServerErrorStartTime = System.DateTime.Now,
                                            ServerErrorCount = 1
                                        });
                                        middlewareLogger.Debug(string.Format("Pausing POST_EVENTS until{0}", DateTime.Now));
                                        middlewareLogger.Error(string.Format("PostEvents Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                    }
                                }
                                else
                                {
                                    middlewareLogger.Error(string.Format("PostEvents Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }
            return output;
        }
        /// <summary>
        /// Fetches the advertisement list for the equipment. Returns null when paused, skipped,
        /// failed, interrupted, or when the body is "null".
        /// </summary>
        public List<AdvertisementDTO> GetAdvertisements(HttpClient httpClient, string equipmentName)
        {
            List<AdvertisementDTO> output = null;

            var getAdvertisementsServerError = Errors.Where(x => x.ServerErrorName == "GET_ADVERTISEMENTS").FirstOrDefault();
            if ((getAdvertisementsServerError == null) || (getAdvertisementsServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(getAdvertisementsServerError?.ServerErrorName) && getAdvertisementsServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(getAdvertisementsServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + getAdvertisementsServerError.ServerErrorName + " has been cleared, resuming GET_ADVERTISEMENTS");
                }
                try
                {
                    // No check on equipmentName here. A null name sends "api/advertisements/" with
                    // nothing after the slash.
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "api/advertisements/" + equipmentName);
                    if (GetApiKey(out string apiKey))
                    {
                        request.Headers.Add("x-api-key", apiKey);
                        if (httpClient == null)
                        {
                            httpClient = client;
                        }

                        Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                        var reqeust = DateTime.Now;
                        responseTask.Wait();
                        HttpResponseMessage response = responseTask.Result;
                        var response_ = DateTime.Now;
                        var newMiddlewareLog1 = new DataModel.Middleware
                        {
                            ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            Type = "GetAdvertisements",
                            Request = request.ToString(),
                            Response = response.ToString(),
                            Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                        };
                        repository.UpsertMiddleware(newMiddlewareLog1);
                        if (response.IsSuccessStatusCode)
                        {
                            Task<string> contentTask = response.Content.ReadAsStringAsync();
                            contentTask.Wait();
                            Errors.Remove(getAdvertisementsServerError);

                            output = JsonConvert.DeserializeObject<List<AdvertisementDTO>>(contentTask.Result);
                        }
                        else
                        {
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                Unauthorized?.Invoke(this, EventArgs.Empty);
                            }
                            else if (response.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                var serverError = Errors.Where(x => x.ServerErrorName == "GET_ADVERTISEMENTS").FirstOrDefault();

                                if (serverError != null)
                                {
                                    serverError.ServerErrorCount++;
                                    serverError.ServerErrorStartTime = DateTime.Now;
                                }
                                else
                                {
                                    Errors.Add(new ServerError
                                    {
                                        ServerErrorName = "GET_ADVERTISEMENTS",
                                        ServerErrorStartTime = System.DateTime.Now,
                                        ServerErrorCount = 1
                                    });
                                    middlewareLogger.Debug(string.Format("Pausing GET_ADVERTISEMENTS until{0}", System.DateTime.Now));
                                    middlewareLogger.Error(string.Format("GetAdvertisements Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                            else
                            {
                                middlewareLogger.Error(string.Format("GetAdvertisements Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }
        /// <summary>
        /// Fetches one data file record for the equipment, identified by dataFileId sent as the
        /// dataFileGuid query parameter. Pausing and status handling use the GET_FILE entry.
        /// </summary>
        public DataFileDTO GetFile(HttpClient httpClient, string equipmentName, string dataFileId)
        {
            DataFileDTO output = null;

            var getFileServerError = Errors.Where(x => x.ServerErrorName == "GET_FILE").FirstOrDefault();
            if ((getFileServerError == null) || (getFileServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(getFileServerError?.ServerErrorName) && getFileServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(getFileServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + getFileServerError.ServerErrorName + " has been cleared, resuming GET_FILE");
                }
                try
                {
                    // The dataFileGuid pair is added after api-version. Because it is a different
                    // key, the merge in GetClientRequest never collides.
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "api/DataFile/" + equipmentName, new Dictionary<string, string>
                    {
                        { "dataFileGuid", dataFileId }
                    });
                    if (GetApiKey(out string apiKey))
                    {
                        request.Headers.Add("x-api-key", apiKey);
                        if (httpClient == null)
                        {
                            httpClient = client;
                        }

                        Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                        var reqeust = DateTime.Now;
                        responseTask.Wait();
                        HttpResponseMessage response = responseTask.Result;
                        var response_ = DateTime.Now;
                        var newMiddlewareLog1 = new DataModel.Middleware
                        {
                            ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            Type = "GetFile",
                            Request = request.ToString(),
                            Response = response.ToString(),
                            Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                        };
                        repository.UpsertMiddleware(newMiddlewareLog1);

                        if (response.IsSuccessStatusCode)
                        {
                            Task<string> contentTask = response.Content.ReadAsStringAsync();
                            contentTask.Wait();
                            Errors.Remove(getFileServerError);
                            output = JsonConvert.DeserializeObject<DataFileDTO>(contentTask.Result);
                        }
                        else
                        {
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                Unauthorized?.Invoke(this, EventArgs.Empty);
                            }
                            else if (response.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                var serverError = Errors.Where(x => x.ServerErrorName == "GET_FILE").FirstOrDefault();

                                if (serverError != null)
                                {
                                    serverError.ServerErrorCount++;
                                    serverError.ServerErrorStartTime = DateTime.Now;
                                }
                                else
                                {
                                    Errors.Add(new ServerError
                                    {
                                        ServerErrorName = "GET_FILE",
                                        ServerErrorStartTime = System.DateTime.Now,
                                        ServerErrorCount = 1
                                    });
                                    middlewareLogger.Debug(string.Format("Pausing GET_FILE until{0}", DateTime.Now));
                                    middlewareLogger.Error(string.Format("GetFile Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                            else
                            {
                                middlewareLogger.Error(string.Format("GetFile Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }

        /// <summary>
        /// Fetches usage statistics for the equipment under the GET_NETWORK_USAGE entry, with the
        /// same flow as GetAdvertisements. Returns null on any path without a 2xx reply.
        /// </summary>
        public List<Model.StatsDTO> GetNetworkUsage(HttpClient httpClient, string equipmentName)
        {

            List<Model.StatsDTO> output = null;

            var getNetworkUsageServerError = Errors.Where(x => x.ServerErrorName == "GET_NETWORK_USAGE").FirstOrDefault();
            if ((getNetworkUsageServerError == null) || (getNetworkUsageServerError.ServerErrorStartTime.AddMinutes(SendingThreadsPauseDuration) < DateTime.Now))
            {
                if (!string.IsNullOrEmpty(getNetworkUsageServerError?.ServerErrorName) && getNetworkUsageServerError.ServerErrorCount == MiddlewareErrorCountToReboot)
                {
                    Errors.Remove(getNetworkUsageServerError);
                    Reboot();
                    middlewareLogger.Debug("Pause @" + getNetworkUsageServerError.ServerErrorName + " has been cleared, resuming GET_NETWORK_USAGE");
                }
                try
                {
                    HttpRequestMessage request = GetClientRequest(HttpMethod.Get, "api/networkusage/" + equipmentName);
                    if (GetApiKey(out string apiKey))
                    {
                        request.Headers.Add("x-api-key", apiKey);
                        if (httpClient == null)
                        {
                            httpClient = client;
                        }

                        Task<HttpResponseMessage> responseTask = httpClient.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                        var reqeust = DateTime.Now;
                        responseTask.Wait();
                        HttpResponseMessage response = responseTask.Result;
                        var response_ = DateTime.Now;
                        var newMiddlewareLog1 = new DataModel.Middleware
                        {
                            ReferenceId = DateTime.Now.ToString("yyyyMMddHHmmssfff"),
                            Type = "GetNetworkUsage",
                            Request = request.ToString(),
                            Response = response.ToString(),
                            Duration = Convert.ToInt32((response_ - reqeust).TotalMilliseconds)
                        };
                        repository.UpsertMiddleware(newMiddlewareLog1);

                        if (response.IsSuccessStatusCode)
                        {
                            Task<string> contentTask = response.Content.ReadAsStringAsync();
                            contentTask.Wait();
                            Errors.Remove(getNetworkUsageServerError);
                            // A 2xx reply whose body is "null" also yields null, after the pause
                            // entry has been cleared.
                            output = JsonConvert.DeserializeObject<List<Model.StatsDTO>>(contentTask.Result);
                        }
                        else
                        {
                            if (response.StatusCode == HttpStatusCode.Unauthorized)
                            {
                                Unauthorized?.Invoke(this, EventArgs.Empty);
                            }
                            else if (response.StatusCode == HttpStatusCode.InternalServerError)
                            {
                                var serverError = Errors.Where(x => x.ServerErrorName == "GET_NETWORK_USAGE").FirstOrDefault();

                                if (serverError != null)
                                {
                                    serverError.ServerErrorCount++;
                                    serverError.ServerErrorStartTime = DateTime.Now;
                                }
                                else
                                {
                                    Errors.Add(new ServerError
                                    {
                                        ServerErrorName = "GET_NETWORK_USAGE",
                                        ServerErrorStartTime = System.DateTime.Now,
                                        ServerErrorCount = 1
                                    });
                                    middlewareLogger.Debug(string.Format("Pausing GET_NETWORK_USAGE until{0}", DateTime.Now));
                                    middlewareLogger.Error(string.Format("GetNetworkUsage Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                                }
                            }
                            else
                            {
                                middlewareLogger.Error(string.Format("GetNetworkUsage Error: Server responded with ({0}){1} for {2}", response.StatusCode, response.ReasonPhrase, equipmentName));
                            }
                        }
                    }
                }
                catch (Exception exception)
                {
                    middlewareLogger.Warn(exception, "An unhandled exception has occurred");
                }
            }

            return output;
        }

        /// <summary>
        /// Connectivity check run after a heartbeat timeout. When NetworkTester.Ping reports
        /// success, the logged outcome depends only on whether the shared client's Timeout exceeds
        /// 180 seconds, not on anything the ping measured. When it reports failure, a line is
        /// logged only if errorMessage holds an entry keyed by the tested base address.
        /// </summary>
        private void TeamViewerTest()
        {
            if (NetworkTester.Ping("https://webapi.teamviewer.com/", "api/v1/ping", new Dictionary<string, string> { { "", "" } }, errorMessage))
            {

                // Reads the shared client directly. On this path it exists, because Heartbeat
                // built its request through GetClientRequest before the timeout occurred.
                if (client.Timeout > TimeSpan.FromSeconds(180))
                {

                    middlewareLogger.Error("Team Viewer Test: Connection Unsuccessful");

                }
                else
                {

                    middlewareLogger.Info("Team Viewer Test: Connection Successful");

                }
            }
            else
            {
                // Iterates a snapshot copy of the dictionary. Dictionary keys are unique, so at
                // most one error line is written per call.
                foreach (var message in errorMessage.ToList())
                {
                    if (message.Key == "https://webapi.teamviewer.com/")
                    {
                        middlewareLogger.Error("Team Viewer Test: Connection Unsuccessful");
                    }
                }
            }
        }

        /// <summary>
        /// Second connectivity check, against the equipment API ping route with api-version 3.1.
        /// Both outcomes are logged at Info level, and a failure is logged only when errorMessage
        /// has an entry keyed by that base address.
        /// </summary>
        private void EquApiTest()
        {
            if (NetworkTester.Ping("https://equipment-api.example/", "api/Ping", new Dictionary<string, string> { { "api-version", "3.1" } }, errorMessage))
            {
                middlewareLogger.Info("Equpment Api Test: Connection Successful");
            }
            else
            {
                // When the ping fails without leaving an entry for this address, nothing at all is
                // logged for this test.
                foreach (var message in errorMessage.ToList())
                {
                    if (message.Key == "https://equipment-api.example/")
                    {
                        middlewareLogger.Info("Equpment Api Test: Connection Unsuccessful");
                    }
                }
            }
        }
    }
}
