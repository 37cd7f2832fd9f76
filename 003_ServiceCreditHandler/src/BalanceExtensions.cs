using System.Collections.Generic;
using DataModel;
using Newtonsoft.Json;

namespace Service.CreditHandler
{
    public static class BalanceExtensions
    {
        /// <summary>
        /// The local balance as account info: its account id, amount and attributes (stored as
        /// JSON of a Dictionary&lt;string, string&gt;).
        /// </summary>
        public static AccountInfo ToAccountInfo(this Balance balance)
        {
            return new AccountInfo
            {
                AccountId = balance.AccountId,
                Balance = balance.Amount,
                Attributes = string.IsNullOrEmpty(balance.Attributes)
                    ? new Dictionary<string, string>()
                    : JsonConvert.DeserializeObject<Dictionary<string, string>>(balance.Attributes)
            };
        }
    }
}
