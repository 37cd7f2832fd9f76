namespace Service.CreditHandler.HeartlandPortico
{
    /// <summary>
    /// Nothing sets or reads a value of it; XmlSerializer takes no enum without members, so
    /// it has only the empty value.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public enum taxTypeType
    {
        /// <remarks/>
        [System.Xml.Serialization.XmlEnumAttribute("")]
        Item,
    }
}
