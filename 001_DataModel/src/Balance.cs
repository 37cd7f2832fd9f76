using System;

namespace DataModel
{
    /// <summary>
    /// The last known stored-value balance of an account, keyed by the hash of its card or
    /// barcode, so offline payments can be checked against it.
    /// </summary>
    public class Balance
    {
        public string Hash { get; set; }
        public string AccountId { get; set; }
        public decimal Amount { get; set; }
        /// <summary>
        /// JSON of a Dictionary&lt;string, string&gt; with the account's attributes.
        /// </summary>
        public string Attributes { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
