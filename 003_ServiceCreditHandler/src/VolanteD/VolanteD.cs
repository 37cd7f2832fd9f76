/*
 * Defines the XML shapes for requests to the Volante endpoint. A request root carries its settings
 * as XML attributes and holds one parameters element. Each call fills in only the child values it
 * needs, and the nested types supply the table, seat and transaction parts.
 */
using System;
using System.Xml.Serialization;

namespace Service.CreditHandler.VolanteD
{
    public class request
    {
        [XmlAttribute]
        public string apiVersion { get; set; }

        [XmlAttribute]
        public string apiKey { get; set; }

        [XmlAttribute]
        public string clientId { get; set; }

        [XmlAttribute]
        public string apiName { get; set; }

        [XmlAttribute]
        public string apiCategory { get; set; }

        [XmlAttribute]
        public string locale { get; set; }

        [XmlAttribute]
        public string requestTimestamp { get; set; }

        public requestParameters parameters { get; set; }

        /// <summary>
        /// Sets fixed attributes on every new request. requestTimestamp is taken, as Unix seconds,
        /// when the object is built rather than when it is sent.
        /// </summary>
        public request()
        {
            apiVersion = "1.00";
            apiKey = "NOT_USED";
            clientId = "POS";
            locale = "en-US";
            requestTimestamp = new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds().ToString();
        }
    }

    /// <summary>
    /// One parameter shape serves every call. Each call in Volante sets only the members it uses
    /// and leaves the rest null.
    /// </summary>
    public class requestParameters
    {
        public attributeValue user { get; set; }

        public attributeValue password { get; set; }

        public attributeId session { get; set; }

        public attributeValue customerId { get; set; }

        public attributeValue tableTransId { get; set; }

        public attributeValue transId { get; set; }

        public attributeValue amount { get; set; }

        /// <summary>
        /// Plain strings rather than value elements. Volante.StoredValueSale always sets closeTable
        /// to empty, and sets allowOverdraft to empty or null depending on the overdraft setting.
        /// </summary>
        public string allowOverdraft { get; set; }

        public string closeTable { get; set; }

        public attributeValue scanStr { get; set; }


        public createTableTransaction createTableTransaction { get; set; }

        public tableTrans tableTrans { get; set; }

        public tableTransaction tableTransaction { get; set; }
    }

    /// <summary>
    /// Carries id, transId and customerId as attributes of one element; only the setCustomerId call
    /// fills it.
    /// </summary>
    public class tableTransaction
    {
        [XmlAttribute]
        public string id { get; set; }

        [XmlAttribute]
        public string transId { get; set; }

        [XmlAttribute]
        public string customerId { get; set; }
    }

    public class tableTrans
    {
        [XmlAttribute]
        public string tableTransId { get; set; }

        public tableSeat seat { get; set; }
    }


    /// <summary>
    /// Seat number defaults to "1", and Volante.AddItemToTrans never changes it, so each added item
    /// goes to seat 1.
    /// </summary>
    public class tableSeat
    {
        [XmlAttribute]
        public string seatNumber { get; set; }

        public seatItem item { get; set; }

        public tableSeat()
        {
            seatNumber = "1";
        }
    }

}
