/*
 * Holds one string, written as the value attribute of its XML element.
 */
using System;
using System.Xml.Serialization;

namespace Service.CreditHandler.Volante
{
    public class attributeValue
    {
        [XmlAttribute()]
        public String value { get; set; }

        public attributeValue()
        {
        }
    }
}
