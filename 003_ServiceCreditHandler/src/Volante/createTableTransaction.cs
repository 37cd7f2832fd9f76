/*
 * Holds the parameters for opening a table transaction, with each property written as an XML
 * attribute. A new instance starts with table type "6" and tempTable "true", so callers set only
 * the terminal and table name.
 */
using System;
using System.Xml.Serialization;

namespace Service.CreditHandler.Volante
{
    public class createTableTransaction
    {
        [XmlAttribute()]
        public String tableType { get; set; }
        [XmlAttribute()]
        public String tempTable { get; set; }
        [XmlAttribute()]
        public String registerToTerm { get; set; }
        [XmlAttribute()]
        public String tableName { get; set; }

        public createTableTransaction()
        {
            tableType = "6";
            tempTable = "true";
        }
    }
}
