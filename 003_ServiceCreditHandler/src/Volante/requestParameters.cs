/*
 * Holds the parameters for the Volante calls. Each caller fills only the members its call needs
 * and leaves the rest null.
 */
using System;
using System.Xml.Serialization;

namespace Service.CreditHandler.Volante
{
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
        /// These two are plain strings rather than attribute wrappers, so a caller signals them by
        /// giving an empty string or null.
        /// </summary>
        public String allowOverdraft { get; set; }
        public String closeTable { get; set; }
        public attributeValue scanStr { get; set; }
        public createTableTransaction createTableTransaction { get; set; }
        public tableTrans tableTrans { get; set; }
        public tableTransaction tableTransaction { get; set; }

        public requestParameters()
        {
        }
    }
}
