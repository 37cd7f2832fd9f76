/*
 * Maps Volante XML requests and responses onto classes for XmlSerializer. The class names are
 * lower-case, so the default root element names match the XML. Properties marked XmlAttribute
 * become attributes, and the rest become child elements named after the property. Many values are
 * wrapped in attributeValue or attributeId, so each one appears as an element that carries a
 * single value or id attribute.
 */
using System.Xml.Serialization;

namespace Service.CreditHandler.VolanteD
{
    /// <summary>
    /// Written as one element with three string attributes. priceOverride is a string, so its
    /// numeric format is left to whoever sets it.
    /// </summary>
    public class seatItem
    {
        [XmlAttribute]
        public string menuItemId { get; set; }
        [XmlAttribute]
        public string priceOverride { get; set; }
        [XmlAttribute]
        public string note { get; set; }
    }

    public class createTableTransaction
    {
        [XmlAttribute]
        public string tableType { get; set; }
        [XmlAttribute]
        public string tempTable { get; set; }
        [XmlAttribute]
        public string registerToTerm { get; set; }
        [XmlAttribute]
        public string tableName { get; set; }
        

        /// <summary>
        /// XmlSerializer needs this parameterless constructor and also runs it during
        /// deserialization, so tableType and tempTable keep these values unless the XML supplies
        /// others. registerToTerm and tableName stay null, and null attributes are left out of the
        /// serialized element.
        /// </summary>
        public createTableTransaction() 
        {
            this.tableType = "6";
            this.tempTable = "true";
        }
    }

    /// <summary>
    /// Appears as an element whose only content is a value attribute, for example customerId
    /// carrying the id as its value. The value is always a string.
    /// </summary>
    public class attributeValue
    {
        [XmlAttribute]
        public string value { get; set; }
    }
    public class attributeId
    {
        [XmlAttribute]
        public string id { get; set; }
    }

    /// <summary>
    /// The top-level reply. Its header fields are attributes, while error and data are optional
    /// child elements that stay null when they are absent, so each needs a null check before use.
    /// </summary>
    public class response
    {
        [XmlAttribute]
        public string apiVersion { get; set; }
        [XmlAttribute]
        public string apiName { get; set; }
        [XmlAttribute]
        public string apiCategory { get; set; }
        [XmlAttribute]
        public string requestTimestamp { get; set; }
        [XmlAttribute]
        public string sessionId { get; set; }

        public responseError error { get; set; }
        public responseData data { get; set; }
    }

    public class responseError
    {
        [XmlAttribute]
        public string code { get; set; }
        [XmlAttribute]
        public string localizedDescription { get; set; }
        [XmlAttribute]
        public string defaultDescription { get; set; }

        /// <summary>
        /// Holds the element's inner text, alongside the three attributes.
        /// </summary>
        [XmlText]
        public string text { get; set; }

        /// <summary>
        /// Joins the code, both descriptions and the text, separated by spaces, and a null part
        /// becomes an empty string. For example, code E1 with only the localized description Bad
        /// yields Volante Response Error (E1) Bad followed by two trailing spaces.
        /// </summary>
        public override string ToString()
        {
            return "Volante Response Error ("
                + this.code
                + ") "
                + this.localizedDescription
                + " "
                + this.defaultDescription
                + " "
                + this.text;
        }
    }

    /// <summary>
    /// Every property is optional. An element missing from the reply leaves its wrapper null, so
    /// reading something like customerId.value needs a check on the wrapper first.
    /// </summary>
    public class responseData
    {        
        public accountPayment accountPayment { get; set; }
        public attributeId session { get; set; }
        public attributeId tableTransaction { get; set; }
        public attributeValue statusCode { get; set; }
        public attributeValue statusDesc { get; set; }

	    public attributeValue customerId { get; set; }
        public attributeValue customerCode { get; set; }
        public attributeValue customerCardCode { get; set; }
        public attributeValue alias { get; set; }
        public attributeValue password { get; set; }
        public attributeValue firstName { get; set; }
        public attributeValue middleName { get; set; }
        public attributeValue lastName { get; set; }
        public attributeValue sex { get; set; }
        public attributeValue address1 { get; set; }
        public attributeValue address2 { get; set; }
        public attributeValue city { get; set; }
        public attributeValue prov { get; set; }
        public attributeValue zipCode { get; set; }
        public attributeValue country { get; set; }
        public attributeValue dateOfBirth { get; set; }
        public attributeValue homePhone { get; set; }
        public attributeValue businessPhone { get; set; }
        public attributeValue cellPhone { get; set; }
        public attributeValue fax { get; set; }
        public attributeValue email { get; set; }
        public attributeValue creditCardInformation { get; set; }
        public attributeValue notes { get; set; }
        public attributeValue dateCreated { get; set; }
        public attributeValue startDate { get; set; }
        public attributeValue lastModified { get; set; }
        public attributeValue customerLevel { get; set; }
        public attributeValue custValue1 { get; set; }
        public attributeValue custValue2 { get; set; }
        public attributeValue custValue3 { get; set; }
        public attributeValue custValue4 { get; set; }
        public attributeValue custValue5 { get; set; }
        public attributeValue custValue6 { get; set; }
        public attributeValue custValue7 { get; set; }
        public attributeValue custValue8 { get; set; }
        public attributeValue custValue9 { get; set; }
        public attributeValue custValue10 { get; set; }
        public attributeValue customerStatus { get; set; }
        public attributeValue customerType1Id { get; set; }
        public attributeValue customerType2Id { get; set; }
        public attributeValue customerType3Id { get; set; }
        public attributeValue customerType4Id { get; set; }
        public attributeValue customerType1Name { get; set; }
        public attributeValue customerType2Name { get; set; }
        public attributeValue customerType3Name { get; set; }
        public attributeValue customerType4Name { get; set; }
        /// <summary>
        /// Balances arrive as strings inside the value attribute and must be parsed before any
        /// arithmetic.
        /// </summary>
        public attributeValue aggregateBal { get; set; }
        public attributeValue customerType1Bal { get; set; }
        public attributeValue customerType2Bal { get; set; }
        public attributeValue customerType3Bal { get; set; }
        public attributeValue customerType4Bal { get; set; }
        public attributeValue customerType1Status { get; set; }
        public attributeValue customerType2Status { get; set; }
        public attributeValue customerType3Status { get; set; }
        public attributeValue customerType4Status { get; set; }
        public attributeValue mealPlanName { get; set; }
        public attributeValue mealPlanDesc { get; set; }
        public attributeValue mealPlanBal { get; set; }
    }

    /// <summary>
    /// Appears under data as an accountPayment element, and its amount and status values also
    /// arrive as strings.
    /// </summary>
    public class accountPayment
    {
        public attributeValue tableTransId { get; set; }
        public attributeValue transId { get; set; }
        public attributeValue paidAmountTotal { get; set; }
        public attributeValue closeTransStatus { get; set; }
    }
}
