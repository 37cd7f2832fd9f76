using System;
using System.Collections.Generic;
using System.IO;
using System.Xml.Serialization;
using Service.CreditHandler.EPortConnect;

namespace Service.CreditHandler
{
    /// <summary>
    /// Helpers of the ePort Connect calls: the transaction id, amounts in minor units, the
    /// answers as XML and the attribute strings.
    /// </summary>
    public static class USATExtensions
    {
        /// <summary>
        /// The transaction's ePort Connect transaction id: its TransactionId when that is a
        /// number (as after a retry under a new id), otherwise a new id from the clock in
        /// milliseconds, kept as the TransactionId so that retries and the saved sale carry it.
        /// </summary>
        public static long GetUSATTransactionID(this TransactionData transaction)
        {
            long tranId;
            if (!long.TryParse(transaction.TransactionId, out tranId) || tranId <= 0)
            {
                tranId = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                transaction.TransactionId = tranId.ToString();
            }

            return tranId;
        }

        /// <summary>
        /// An amount in minor units (cents) as currency, for example 125 gives 1.25.
        /// </summary>
        public static decimal ToCurrency(this long amount)
        {
            return amount / 100M;
        }

        /// <summary>
        /// The answer as XML, for the transaction's stored result.
        /// </summary>
        public static string ToXml(this EC2Response response)
        {
            using (var writer = new StringWriter())
            {
                new XmlSerializer(response.GetType()).Serialize(writer, response);
                return writer.ToString();
            }
        }

        /// <summary>
        /// An attribute string, name=value pairs separated by '&amp;' or line breaks (for example
        /// "adjustedBalanceAmount=1250&amp;offline=false"), as a dictionary; null or empty gives an
        /// empty one.
        /// </summary>
        public static Dictionary<string, string> USATAttributesToDictionary(this string attributes)
        {
            var toReturn = new Dictionary<string, string>();
            foreach (string pair in (attributes ?? string.Empty).Split(new[] { '&', '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries))
            {
                int equals = pair.IndexOf('=');
                if (equals > 0)
                {
                    toReturn[pair.Substring(0, equals).Trim()] = pair.Substring(equals + 1).Trim();
                }
            }

            return toReturn;
        }
    }
}
