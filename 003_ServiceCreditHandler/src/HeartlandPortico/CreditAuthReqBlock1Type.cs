namespace Service.CreditHandler.HeartlandPortico
{
    using System.CodeDom.Compiler;
    using System.ComponentModel;
    using System.Diagnostics;
    using System.Xml.Serialization;


    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class CreditAuthReqBlock1Type : object, System.ComponentModel.INotifyPropertyChanged {
        
        private long gatewayTxnIdField;
        
        private bool gatewayTxnIdFieldSpecified;
        
        private string x_global_transaction_idField;
        
        private CardDataType cardDataField;
        
        private string paymentMethodKeyField;
        
        private PaymentMethodKeyData paymentMethodKeyDataField;
        
        private decimal amtField;
        
        private amountIndicatorType amountIndicatorField;
        
        private bool amountIndicatorFieldSpecified;
        
        private decimal gratuityAmtInfoField;
        
        private bool gratuityAmtInfoFieldSpecified;
        
        private string pinBlockField;
        
        private booleanType cPCReqField;
        
        private bool cPCReqFieldSpecified;

        private CardHolderDataType cardHolderDataField;
        
        private DirectMktDataType directMktDataField;
        
        private booleanType allowDupField;
        
        private bool allowDupFieldSpecified;
        
        private LodgingDataType lodgingDataField;
        
        private AutoSubstantiationType autoSubstantiationField;
        
        private booleanType allowPartialAuthField;
        
        private bool allowPartialAuthFieldSpecified;
        
        private eCommerceType ecommerceField;
        
        private bool ecommerceFieldSpecified;
        
        private AdditionalTxnFieldsType additionalTxnFieldsField;
        
        private origTxnRefDataType origTxnRefDataField;
        
        private decimal convenienceAmtInfoField;
        
        private bool convenienceAmtInfoFieldSpecified;
        
        private decimal shippingAmtInfoField;
        
        private bool shippingAmtInfoFieldSpecified;
        
        private string txnDescriptorField;
        
        private decimal surchargeAmtInfoField;
        
        private bool surchargeAmtInfoFieldSpecified;
        
        private EMVDataType eMVDataField;
        
        private SecureECommerceType secureECommerceField;
        
        private TagDataType tagDataField;
        
        private CPCDataType cPCDataField;
        
        private CardOnFileDataType cardOnFileDataField;
        
        private CurrConversionDataType currencyConversionField;
        
        private booleanType billPayField;
        
        private bool billPayFieldSpecified;

        private Secure3DType secure3DField;
        
        private WalletDataType walletDataField;
        
        private SubMerchantDataType subMerchantDataField;
        
        private IPSelectedTermsReqType iPSelectedTermsField;
        
        private accountReferenceReqType accountReferenceReqField;
        
        private bool accountReferenceReqFieldSpecified;
        
        private ServiceLocationType serviceLocationField;
        
        private booleanType eUSingleTapField;
        
        private bool eUSingleTapFieldSpecified;
        
        private SCAExemptionDataType sCAExemptionDataField;
        
        private booleanType extendedAuthIndField;
        
        private bool extendedAuthIndFieldSpecified;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long GatewayTxnId {
            get {
                return this.gatewayTxnIdField;
            }
            set {
                this.gatewayTxnIdField = value;
                this.RaisePropertyChanged("GatewayTxnId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GatewayTxnIdSpecified {
            get {
                return this.gatewayTxnIdFieldSpecified;
            }
            set {
                this.gatewayTxnIdFieldSpecified = value;
                this.RaisePropertyChanged("GatewayTxnIdSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string x_global_transaction_id {
            get {
                return this.x_global_transaction_idField;
            }
            set {
                this.x_global_transaction_idField = value;
                this.RaisePropertyChanged("x_global_transaction_id");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public CardDataType CardData {
            get {
                return this.cardDataField;
            }
            set {
                this.cardDataField = value;
                this.RaisePropertyChanged("CardData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string PaymentMethodKey {
            get {
                return this.paymentMethodKeyField;
            }
            set {
                this.paymentMethodKeyField = value;
                this.RaisePropertyChanged("PaymentMethodKey");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public PaymentMethodKeyData PaymentMethodKeyData {
            get {
                return this.paymentMethodKeyDataField;
            }
            set {
                this.paymentMethodKeyDataField = value;
                this.RaisePropertyChanged("PaymentMethodKeyData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public decimal Amt {
            get {
                return this.amtField;
            }
            set {
                this.amtField = value;
                this.RaisePropertyChanged("Amt");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public amountIndicatorType AmountIndicator {
            get {
                return this.amountIndicatorField;
            }
            set {
                this.amountIndicatorField = value;
                this.RaisePropertyChanged("AmountIndicator");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AmountIndicatorSpecified {
            get {
                return this.amountIndicatorFieldSpecified;
            }
            set {
                this.amountIndicatorFieldSpecified = value;
                this.RaisePropertyChanged("AmountIndicatorSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public decimal GratuityAmtInfo {
            get {
                return this.gratuityAmtInfoField;
            }
            set {
                this.gratuityAmtInfoField = value;
                this.RaisePropertyChanged("GratuityAmtInfo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GratuityAmtInfoSpecified {
            get {
                return this.gratuityAmtInfoFieldSpecified;
            }
            set {
                this.gratuityAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged("GratuityAmtInfoSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string PinBlock {
            get {
                return this.pinBlockField;
            }
            set {
                this.pinBlockField = value;
                this.RaisePropertyChanged("PinBlock");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public booleanType CPCReq {
            get {
                return this.cPCReqField;
            }
            set {
                this.cPCReqField = value;
                this.RaisePropertyChanged("CPCReq");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CPCReqSpecified {
            get {
                return this.cPCReqFieldSpecified;
            }
            set {
                this.cPCReqFieldSpecified = value;
                this.RaisePropertyChanged("CPCReqSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public CardHolderDataType CardHolderData {
            get {
                return this.cardHolderDataField;
            }
            set {
                this.cardHolderDataField = value;
                this.RaisePropertyChanged("CardHolderData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public DirectMktDataType DirectMktData {
            get {
                return this.directMktDataField;
            }
            set {
                this.directMktDataField = value;
                this.RaisePropertyChanged("DirectMktData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public booleanType AllowDup {
            get {
                return this.allowDupField;
            }
            set {
                this.allowDupField = value;
                this.RaisePropertyChanged("AllowDup");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowDupSpecified {
            get {
                return this.allowDupFieldSpecified;
            }
            set {
                this.allowDupFieldSpecified = value;
                this.RaisePropertyChanged("AllowDupSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public LodgingDataType LodgingData {
            get {
                return this.lodgingDataField;
            }
            set {
                this.lodgingDataField = value;
                this.RaisePropertyChanged("LodgingData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public AutoSubstantiationType AutoSubstantiation {
            get {
                return this.autoSubstantiationField;
            }
            set {
                this.autoSubstantiationField = value;
                this.RaisePropertyChanged("AutoSubstantiation");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public booleanType AllowPartialAuth {
            get {
                return this.allowPartialAuthField;
            }
            set {
                this.allowPartialAuthField = value;
                this.RaisePropertyChanged("AllowPartialAuth");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowPartialAuthSpecified {
            get {
                return this.allowPartialAuthFieldSpecified;
            }
            set {
                this.allowPartialAuthFieldSpecified = value;
                this.RaisePropertyChanged("AllowPartialAuthSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public eCommerceType Ecommerce {
            get {
                return this.ecommerceField;
            }
            set {
                this.ecommerceField = value;
                this.RaisePropertyChanged("Ecommerce");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EcommerceSpecified {
            get {
                return this.ecommerceFieldSpecified;
            }
            set {
                this.ecommerceFieldSpecified = value;
                this.RaisePropertyChanged("EcommerceSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public AdditionalTxnFieldsType AdditionalTxnFields {
            get {
                return this.additionalTxnFieldsField;
            }
            set {
                this.additionalTxnFieldsField = value;
                this.RaisePropertyChanged("AdditionalTxnFields");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public origTxnRefDataType OrigTxnRefData {
            get {
                return this.origTxnRefDataField;
            }
            set {
                this.origTxnRefDataField = value;
                this.RaisePropertyChanged("OrigTxnRefData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public decimal ConvenienceAmtInfo {
            get {
                return this.convenienceAmtInfoField;
            }
            set {
                this.convenienceAmtInfoField = value;
                this.RaisePropertyChanged("ConvenienceAmtInfo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConvenienceAmtInfoSpecified {
            get {
                return this.convenienceAmtInfoFieldSpecified;
            }
            set {
                this.convenienceAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged("ConvenienceAmtInfoSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public decimal ShippingAmtInfo {
            get {
                return this.shippingAmtInfoField;
            }
            set {
                this.shippingAmtInfoField = value;
                this.RaisePropertyChanged("ShippingAmtInfo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShippingAmtInfoSpecified {
            get {
                return this.shippingAmtInfoFieldSpecified;
            }
            set {
                this.shippingAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged("ShippingAmtInfoSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string TxnDescriptor {
            get {
                return this.txnDescriptorField;
            }
            set {
                this.txnDescriptorField = value;
                this.RaisePropertyChanged("TxnDescriptor");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public decimal SurchargeAmtInfo {
            get {
                return this.surchargeAmtInfoField;
            }
            set {
                this.surchargeAmtInfoField = value;
                this.RaisePropertyChanged("SurchargeAmtInfo");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SurchargeAmtInfoSpecified {
            get {
                return this.surchargeAmtInfoFieldSpecified;
            }
            set {
                this.surchargeAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged("SurchargeAmtInfoSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public EMVDataType EMVData {
            get {
                return this.eMVDataField;
            }
            set {
                this.eMVDataField = value;
                this.RaisePropertyChanged("EMVData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public SecureECommerceType SecureECommerce {
            get {
                return this.secureECommerceField;
            }
            set {
                this.secureECommerceField = value;
                this.RaisePropertyChanged("SecureECommerce");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public TagDataType TagData {
            get {
                return this.tagDataField;
            }
            set {
                this.tagDataField = value;
                this.RaisePropertyChanged("TagData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public CPCDataType CPCData {
            get {
                return this.cPCDataField;
            }
            set {
                this.cPCDataField = value;
                this.RaisePropertyChanged("CPCData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public CardOnFileDataType CardOnFileData {
            get {
                return this.cardOnFileDataField;
            }
            set {
                this.cardOnFileDataField = value;
                this.RaisePropertyChanged("CardOnFileData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public CurrConversionDataType CurrencyConversion {
            get {
                return this.currencyConversionField;
            }
            set {
                this.currencyConversionField = value;
                this.RaisePropertyChanged("CurrencyConversion");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public booleanType BillPay {
            get {
                return this.billPayField;
            }
            set {
                this.billPayField = value;
                this.RaisePropertyChanged("BillPay");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BillPaySpecified {
            get {
                return this.billPayFieldSpecified;
            }
            set {
                this.billPayFieldSpecified = value;
                this.RaisePropertyChanged("BillPaySpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public Secure3DType Secure3D {
            get {
                return this.secure3DField;
            }
            set {
                this.secure3DField = value;
                this.RaisePropertyChanged("Secure3D");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public WalletDataType WalletData {
            get {
                return this.walletDataField;
            }
            set {
                this.walletDataField = value;
                this.RaisePropertyChanged("WalletData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public SubMerchantDataType SubMerchantData {
            get {
                return this.subMerchantDataField;
            }
            set {
                this.subMerchantDataField = value;
                this.RaisePropertyChanged("SubMerchantData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=33)]
        public IPSelectedTermsReqType IPSelectedTerms {
            get {
                return this.iPSelectedTermsField;
            }
            set {
                this.iPSelectedTermsField = value;
                this.RaisePropertyChanged("IPSelectedTerms");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public accountReferenceReqType AccountReferenceReq {
            get {
                return this.accountReferenceReqField;
            }
            set {
                this.accountReferenceReqField = value;
                this.RaisePropertyChanged("AccountReferenceReq");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccountReferenceReqSpecified {
            get {
                return this.accountReferenceReqFieldSpecified;
            }
            set {
                this.accountReferenceReqFieldSpecified = value;
                this.RaisePropertyChanged("AccountReferenceReqSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public ServiceLocationType ServiceLocation {
            get {
                return this.serviceLocationField;
            }
            set {
                this.serviceLocationField = value;
                this.RaisePropertyChanged("ServiceLocation");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public booleanType EUSingleTap {
            get {
                return this.eUSingleTapField;
            }
            set {
                this.eUSingleTapField = value;
                this.RaisePropertyChanged("EUSingleTap");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EUSingleTapSpecified {
            get {
                return this.eUSingleTapFieldSpecified;
            }
            set {
                this.eUSingleTapFieldSpecified = value;
                this.RaisePropertyChanged("EUSingleTapSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=37)]
        public SCAExemptionDataType SCAExemptionData {
            get {
                return this.sCAExemptionDataField;
            }
            set {
                this.sCAExemptionDataField = value;
                this.RaisePropertyChanged("SCAExemptionData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=38)]
        public booleanType ExtendedAuthInd {
            get {
                return this.extendedAuthIndField;
            }
            set {
                this.extendedAuthIndField = value;
                this.RaisePropertyChanged("ExtendedAuthInd");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExtendedAuthIndSpecified {
            get {
                return this.extendedAuthIndFieldSpecified;
            }
            set {
                this.extendedAuthIndFieldSpecified = value;
                this.RaisePropertyChanged("ExtendedAuthIndSpecified");
            }
        }
        
        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
        
        protected void RaisePropertyChanged(string propertyName) {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null)) {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
