/*
 * Checks whether an HTTP endpoint is reachable by sending a blocking GET through one lazily
 * created, process-wide HttpClient. Ping builds its request with GetClientRequest, which creates
 * the shared client on first use, then counts a 200 or 403 reply as reachable and records any
 * exception message in the caller's dictionary under the base URL.
 */
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Threading.Tasks;

namespace Service.Middleware
{
    public static class NetworkTester
    {
        private static HttpClient client;

        public static bool Ping(string url, string endUrl, Dictionary<string, string> queryString, Dictionary<string, string> errorMessage)
        {
            bool pingResult = false;
            try
            {
                // Must run before SendAsync, because on the first call this is what initializes
                // client.
                var request = GetClientRequest(HttpMethod.Get, url, endUrl, queryString);
                Task<HttpResponseMessage> task = client.SendAsync(request, HttpCompletionOption.ResponseContentRead);
                // Blocks the caller, and a failed send surfaces as an AggregateException, so the
                // real cause sits in InnerException.
                task.Wait();
                var result = task.Result;
                // A 403 still proves the server answered; any other status returns false without
                // adding an error entry.
                if (result.StatusCode == HttpStatusCode.OK || result.StatusCode == HttpStatusCode.Forbidden)
                    pingResult = true;
            }
            catch(Exception ex)
            {
                if(ex.InnerException?.Message != null)
                    errorMessage[url] = ex.InnerException.Message;
                else 
                    errorMessage[url] = "An error occured";
            }
            return pingResult;
        }

        public static HttpRequestMessage GetClientRequest(HttpMethod method, string uri, string action, Dictionary<string, string> queryString)
        {
            string query = string.Empty;
            if(queryString != null)
            {
                query = queryString.ToQueryString();
            }

            if (client == null)
            {
                ServicePointManager.SecurityProtocol = SecurityProtocolType.Tls12;
                ServicePointManager.DnsRefreshTimeout = (int)TimeSpan.FromMinutes(1).TotalMilliseconds;
                client = new HttpClient(new HttpClientHandler { AutomaticDecompression = DecompressionMethods.GZip | DecompressionMethods.Deflate });
            }
            
            // The parts are joined with no separator, so uri must end exactly where action begins.
            var uris = new Uri(uri + action + query);

            HttpRequestMessage request = new HttpRequestMessage(method, uris);

            ServicePointManager.FindServicePoint(uris).ConnectionLeaseTimeout = (int)TimeSpan.FromSeconds(20).TotalMilliseconds;

            return request;
        }
    }
}
