namespace Service.CreditHandler.HeartlandPortico
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway", IncludeInSchema=false)]
    public enum ItemChoiceType
    {
        /// <remarks/>
        CreditAddToBatch,

        /// <remarks/>
        CreditAuth,

        /// <remarks/>
        CreditReversal,

        /// <remarks/>
        CreditSale,

        /// <remarks/>
        NTRSCreateToken,

        /// <remarks/>
        NTRSDeleteToken,
    }
}
