/*
 * Identifies a table transaction and the customer to attach to it, all written as XML attributes.
 */
using System;
using System.Xml.Serialization;

namespace Service.CreditHandler.Volante
{
    public class tableTransaction
    {
        [XmlAttribute()]
        public String id { get; set; }
        [XmlAttribute()]
        public String transId { get; set; }
        [XmlAttribute()]
        public String customerId { get; set; }

        public tableTransaction()
        {
        }
    }
}
