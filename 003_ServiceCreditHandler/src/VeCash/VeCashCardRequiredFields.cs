using System.Collections.Generic;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Service.CreditHandler.VeCash
{
    /// <summary>
    /// Answer of GET /Equipment/{Name}/RequiredFields: the account fields the kiosk asks for. It
    /// is stored as it came, every field kept.
    /// </summary>
    public class VeCashCardRequiredFields
    {
        [JsonExtensionData]
        public IDictionary<string, JToken> Fields { get; set; } = new Dictionary<string, JToken>();
    }
}
