namespace Service.CreditHandler.HeartlandPortico;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
public class AuthRspStatusType : object, System.ComponentModel.INotifyPropertyChanged {
    
    private string rspCodeField;
    
    private string rspTextField;
    
    private string authCodeField;
    
    private string aVSRsltCodeField;
    
    private string cVVRsltCodeField;
    
    private string cPCIndField;
    
    private string refNbrField;
    
    private decimal availableBalanceField;
    
    private bool availableBalanceFieldSpecified;
    
    private decimal authAmtField;
    
    private bool authAmtFieldSpecified;
    
    private resultCodeActionType aVSResultCodeActionField;
    
    private bool aVSResultCodeActionFieldSpecified;
    
    private resultCodeActionType cVVResultCodeActionField;
    
    private bool cVVResultCodeActionFieldSpecified;
    
    private string cardTypeField;
    
    private string aVSRsltTextField;
    
    private string cVVRsltTextField;
    
    private string txnDescriptorField;
    
    private string recurringDataCodeField;
    
    private string eMVIssuerRespField;
    
    private string cAVVResultCodeField;
    
    private string tokenPANLast4Field;
    
    private DebitMacRspType debitMacField;
    
    private System.DateTime hostRspDTField;
    
    private bool hostRspDTFieldSpecified;
    
    private string cardBrandTxnIdField;
    
    private IPSelectedTermsRspType ipSelectedTermsRspField;
    
    private IPTermsRspDataType ipTermsField;
    
    private string paymentFacilitatorTxnIdField;
    
    private string paymentFacilitatorTxnNbrField;
    
    private CurrConversionDataType currencyConversionField;
    
    private string accountReferenceField;
    
    private string bnplIdField;
    
    private string redirectUrlField;
    
    private string hostIssRspCodeField;
    
    private string agreementIdField;
    
    private string accountFundingSourceField;
    
    private string extendedAuthRspField;
    
    private decimal dischargedAmtInfoField;
    
    private bool dischargedAmtInfoFieldSpecified;

    [System.Xml.Serialization.XmlElementAttribute(Order=0)]
    public string RspCode {
        get {
            return this.rspCodeField;
        }
        set {
            this.rspCodeField = value;
            this.RaisePropertyChanged("RspCode");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=1)]
    public string RspText {
        get {
            return this.rspTextField;
        }
        set {
            this.rspTextField = value;
            this.RaisePropertyChanged("RspText");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=2)]
    public string AuthCode {
        get {
            return this.authCodeField;
        }
        set {
            this.authCodeField = value;
            this.RaisePropertyChanged("AuthCode");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=3)]
    public string AVSRsltCode {
        get {
            return this.aVSRsltCodeField;
        }
        set {
            this.aVSRsltCodeField = value;
            this.RaisePropertyChanged("AVSRsltCode");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=4)]
    public string CVVRsltCode {
        get {
            return this.cVVRsltCodeField;
        }
        set {
            this.cVVRsltCodeField = value;
            this.RaisePropertyChanged("CVVRsltCode");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=5)]
    public string CPCInd {
        get {
            return this.cPCIndField;
        }
        set {
            this.cPCIndField = value;
            this.RaisePropertyChanged("CPCInd");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=6)]
    public string RefNbr {
        get {
            return this.refNbrField;
        }
        set {
            this.refNbrField = value;
            this.RaisePropertyChanged("RefNbr");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=7)]
    public decimal AvailableBalance {
        get {
            return this.availableBalanceField;
        }
        set {
            this.availableBalanceField = value;
            this.RaisePropertyChanged("AvailableBalance");
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool AvailableBalanceSpecified {
        get {
            return this.availableBalanceFieldSpecified;
        }
        set {
            this.availableBalanceFieldSpecified = value;
            this.RaisePropertyChanged("AvailableBalanceSpecified");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=8)]
    public decimal AuthAmt {
        get {
            return this.authAmtField;
        }
        set {
            this.authAmtField = value;
            this.RaisePropertyChanged("AuthAmt");
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool AuthAmtSpecified {
        get {
            return this.authAmtFieldSpecified;
        }
        set {
            this.authAmtFieldSpecified = value;
            this.RaisePropertyChanged("AuthAmtSpecified");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=9)]
    public resultCodeActionType AVSResultCodeAction {
        get {
            return this.aVSResultCodeActionField;
        }
        set {
            this.aVSResultCodeActionField = value;
            this.RaisePropertyChanged("AVSResultCodeAction");
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool AVSResultCodeActionSpecified {
        get {
            return this.aVSResultCodeActionFieldSpecified;
        }
        set {
            this.aVSResultCodeActionFieldSpecified = value;
            this.RaisePropertyChanged("AVSResultCodeActionSpecified");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=10)]
    public resultCodeActionType CVVResultCodeAction {
        get {
            return this.cVVResultCodeActionField;
        }
        set {
            this.cVVResultCodeActionField = value;
            this.RaisePropertyChanged("CVVResultCodeAction");
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool CVVResultCodeActionSpecified {
        get {
            return this.cVVResultCodeActionFieldSpecified;
        }
        set {
            this.cVVResultCodeActionFieldSpecified = value;
            this.RaisePropertyChanged("CVVResultCodeActionSpecified");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=11)]
    public string CardType {
        get {
            return this.cardTypeField;
        }
        set {
            this.cardTypeField = value;
            this.RaisePropertyChanged("CardType");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=12)]
    public string AVSRsltText {
        get {
            return this.aVSRsltTextField;
        }
        set {
            this.aVSRsltTextField = value;
            this.RaisePropertyChanged("AVSRsltText");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=13)]
    public string CVVRsltText {
        get {
            return this.cVVRsltTextField;
        }
        set {
            this.cVVRsltTextField = value;
            this.RaisePropertyChanged("CVVRsltText");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=14)]
    public string TxnDescriptor {
        get {
            return this.txnDescriptorField;
        }
        set {
            this.txnDescriptorField = value;
            this.RaisePropertyChanged("TxnDescriptor");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=15)]
    public string RecurringDataCode {
        get {
            return this.recurringDataCodeField;
        }
        set {
            this.recurringDataCodeField = value;
            this.RaisePropertyChanged("RecurringDataCode");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=16)]
    public string EMVIssuerResp {
        get {
            return this.eMVIssuerRespField;
        }
        set {
            this.eMVIssuerRespField = value;
            this.RaisePropertyChanged("EMVIssuerResp");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=17)]
    public string CAVVResultCode {
        get {
            return this.cAVVResultCodeField;
        }
        set {
            this.cAVVResultCodeField = value;
            this.RaisePropertyChanged("CAVVResultCode");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=18)]
    public string TokenPANLast4 {
        get {
            return this.tokenPANLast4Field;
        }
        set {
            this.tokenPANLast4Field = value;
            this.RaisePropertyChanged("TokenPANLast4");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=19)]
    public DebitMacRspType DebitMac {
        get {
            return this.debitMacField;
        }
        set {
            this.debitMacField = value;
            this.RaisePropertyChanged("DebitMac");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=20)]
    public System.DateTime HostRspDT {
        get {
            return this.hostRspDTField;
        }
        set {
            this.hostRspDTField = value;
            this.RaisePropertyChanged("HostRspDT");
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool HostRspDTSpecified {
        get {
            return this.hostRspDTFieldSpecified;
        }
        set {
            this.hostRspDTFieldSpecified = value;
            this.RaisePropertyChanged("HostRspDTSpecified");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=21)]
    public string CardBrandTxnId {
        get {
            return this.cardBrandTxnIdField;
        }
        set {
            this.cardBrandTxnIdField = value;
            this.RaisePropertyChanged("CardBrandTxnId");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=22)]
    public IPSelectedTermsRspType IpSelectedTermsRsp {
        get {
            return this.ipSelectedTermsRspField;
        }
        set {
            this.ipSelectedTermsRspField = value;
            this.RaisePropertyChanged("IpSelectedTermsRsp");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=23)]
    public IPTermsRspDataType IpTerms {
        get {
            return this.ipTermsField;
        }
        set {
            this.ipTermsField = value;
            this.RaisePropertyChanged("IpTerms");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=24)]
    public string PaymentFacilitatorTxnId {
        get {
            return this.paymentFacilitatorTxnIdField;
        }
        set {
            this.paymentFacilitatorTxnIdField = value;
            this.RaisePropertyChanged("PaymentFacilitatorTxnId");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=25)]
    public string PaymentFacilitatorTxnNbr {
        get {
            return this.paymentFacilitatorTxnNbrField;
        }
        set {
            this.paymentFacilitatorTxnNbrField = value;
            this.RaisePropertyChanged("PaymentFacilitatorTxnNbr");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=26)]
    public CurrConversionDataType CurrencyConversion {
        get {
            return this.currencyConversionField;
        }
        set {
            this.currencyConversionField = value;
            this.RaisePropertyChanged("CurrencyConversion");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=27)]
    public string AccountReference {
        get {
            return this.accountReferenceField;
        }
        set {
            this.accountReferenceField = value;
            this.RaisePropertyChanged("AccountReference");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=28)]
    public string BnplId {
        get {
            return this.bnplIdField;
        }
        set {
            this.bnplIdField = value;
            this.RaisePropertyChanged("BnplId");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=29)]
    public string RedirectUrl {
        get {
            return this.redirectUrlField;
        }
        set {
            this.redirectUrlField = value;
            this.RaisePropertyChanged("RedirectUrl");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=30)]
    public string HostIssRspCode {
        get {
            return this.hostIssRspCodeField;
        }
        set {
            this.hostIssRspCodeField = value;
            this.RaisePropertyChanged("HostIssRspCode");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=31)]
    public string AgreementId {
        get {
            return this.agreementIdField;
        }
        set {
            this.agreementIdField = value;
            this.RaisePropertyChanged("AgreementId");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=32)]
    public string AccountFundingSource {
        get {
            return this.accountFundingSourceField;
        }
        set {
            this.accountFundingSourceField = value;
            this.RaisePropertyChanged("AccountFundingSource");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=33)]
    public string ExtendedAuthRsp {
        get {
            return this.extendedAuthRspField;
        }
        set {
            this.extendedAuthRspField = value;
            this.RaisePropertyChanged("ExtendedAuthRsp");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=34)]
    public decimal DischargedAmtInfo {
        get {
            return this.dischargedAmtInfoField;
        }
        set {
            this.dischargedAmtInfoField = value;
            this.RaisePropertyChanged("DischargedAmtInfo");
        }
    }
    
    [System.Xml.Serialization.XmlIgnoreAttribute()]
    public bool DischargedAmtInfoSpecified {
        get {
            return this.dischargedAmtInfoFieldSpecified;
        }
        set {
            this.dischargedAmtInfoFieldSpecified = value;
            this.RaisePropertyChanged("DischargedAmtInfoSpecified");
        }
    }

    public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

    protected void RaisePropertyChanged(string propertyName)
    {
        System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
        if ((propertyChanged != null))
        {
            propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
        }
    }
}
