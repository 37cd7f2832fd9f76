/*
 * Extension helper that turns a string dictionary into a URL query string.
 */
using NLog;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace Service.Middleware
{
    public static class MiddlewareServceExtension
    {
        // Lightweight helper: only builds the query string from key/value pairs
        public static string ToQueryString(this Dictionary<string, string> nvc)
        {
            var sb = new StringBuilder();
            bool first = true;
            foreach (var kvp in nvc)
            {
                // The first pair gets "?" and later pairs "&", so an empty dictionary yields ""
                // and {a:"1 2", b:"x"} yields "?a=1%202&b=x".
                if (!first) sb.Append("&");
                else sb.Append("?");
                // Keys and values are percent-escaped separately, so a literal "=" or "&" inside
                // them cannot split a pair.
                sb.AppendFormat("{0}={1}", Uri.EscapeDataString(kvp.Key), Uri.EscapeDataString(kvp.Value));
                first = false;
            }
            return sb.ToString();
        }

        /// <summary>
        /// NLog logger named after this class.
        /// </summary>
        static Logger logger = LogManager.GetCurrentClassLogger();
    }
}
