/*
 * Root element of each Volante request: call identity attributes plus a parameters element. The
 * constructor fills fixed version, key, client and locale values, so the calls in VolanteHeartland
 * set only apiName, apiCategory and parameters.
 */
using System;
using System.Xml.Serialization;

namespace Service.CreditHandler.Volante
{
    public class request
    {
        [XmlAttribute()]
        public String apiVersion { get; set; }

        [XmlAttribute()]
        public String apiKey { get; set; }

        [XmlAttribute()]
        public String clientId { get; set; }

        [XmlAttribute()]
        public String apiName { get; set; }

        [XmlAttribute()]
        public String apiCategory { get; set; }

        [XmlAttribute()]
        public String locale { get; set; }

        [XmlAttribute()]
        public String requestTimestamp { get; set; }

        public requestParameters parameters { get; set; }

        public request()
        {
            apiVersion = "1.00";
            apiKey = "NOT_USED";
            clientId = "POS";
            locale = "en-US";
            // Stamped once, when the object is built, as Unix time in whole seconds in string
            // form.
            requestTimestamp = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
        }
    }
}
