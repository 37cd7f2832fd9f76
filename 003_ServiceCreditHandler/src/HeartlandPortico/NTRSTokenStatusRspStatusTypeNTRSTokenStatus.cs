namespace Service.CreditHandler.HeartlandPortico
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    public enum NTRSTokenStatusRspStatusTypeNTRSTokenStatus
    {
        /// <remarks/>
        ACTIVE,

        /// <remarks/>
        DELETED,
    }
}
