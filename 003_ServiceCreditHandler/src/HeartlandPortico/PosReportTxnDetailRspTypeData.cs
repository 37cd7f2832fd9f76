#pragma warning disable 1591

namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    public class PosReportTxnDetailRspTypeData : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string txnStatusField;
        
        private string cardTypeField;
        
        private string maskedCardNbrField;
        
        private string cardPresentField;
        
        private string readerPresentField;
        
        private string cardSwipedField;
        
        private string debitCreditIndField;
        
        private string saleReturnIndField;
        
        private string cVVReqField;
        
        private string cVVRsltCodeField;
        
        private decimal amtField;
        
        private decimal authAmtField;
        
        private decimal gratuityAmtInfoField;
        
        private decimal cashbackAmtInfoField;
        
        private string cardHolderLastNameField;
        
        private string cardHolderFirstNameField;
        
        private string cardHolderAddrField;
        
        private string cardHolderCityField;
        
        private string cardHolderStateField;
        
        private string cardHolderZipField;
        
        private string cardHolderPhoneField;
        
        private string cardHolderEmailField;
        
        private string aVSRsltCodeField;
        
        private string cPCReqField;
        
        private string cPCIndField;
        
        private string rspCodeField;
        
        private string rspTextField;
        
        private string authCodeField;
        
        private string reqACIField;
        
        private string rspACIField;
        
        private string mktSpecDataIdField;
        
        private string txnCodeField;
        
        private string acctDataSrcField;
        
        private string authSrcCodeField;
        
        private string issTxnIdField;
        
        private string issValidationCodeField;
        
        private string cardHolderIdCodeField;
        
        private string networkIdCodeField;
        
        private string refNbrField;
        
        private int txnSeqNbrField;
        
        private string amountIndicatorField;
        
        private string directMktInvoiceNbrField;
        
        private int directMktShipMonthField;
        
        private int directMktShipDayField;
        
        private string cPCCardHolderPONbrField;
        
        private string cPCTaxTypeField;
        
        private decimal cPCTaxAmtField;
        
        private SalesTaxDetailsType salesTaxDetailsField;
        
        private decimal settlementAmtField;
        
        private booleanType allowPartialAuthField;
        
        private AutoSubstantiationReportType autoSubstantiationField;
        
        private AdditionalTxnFieldsType additionalTxnFieldsField;
        
        private AttachmentRspDataType attachmentField;
        
        private string aVSRsltTextField;
        
        private string cVVRsltTextField;

        private eCommerceType ecommerceField;

        private bool ecommerceFieldSpecified;

        private string tokenizationMsgField;

        private string cryptoTypeInField;

        private string cryptoTypeOutField;

        private string clerkIDField;

        private CredentialDataType credentialDataField;

        private LodgingDataForReportType lodgingDataField;
        
        private decimal convenienceAmtInfoField;

        private bool convenienceAmtInfoFieldSpecified;

        private decimal shippingAmtInfoField;

        private bool shippingAmtInfoFieldSpecified;

        private string txnDescriptorField;
        
        private CheckDataInfoType checkDataInfoField;
        
        private AttachmentInfoType[] attachmentInfoField;

        private GiftDataType giftDataField;

        private string paymentMethodKeyField;

        private RecurringDataType recurringDataField;
        
        private decimal surchargeAmtInfoField;

        private bool surchargeAmtInfoFieldSpecified;

        private CashDataType cashDataField;

        private decimal returnAmtInfoField;
        
        private bool returnAmtInfoFieldSpecified;

        private decimal reversalAmtInfoField;
        
        private bool reversalAmtInfoFieldSpecified;

        private decimal incrementalAuthAmtInfoField;
        
        private bool incrementalAuthAmtInfoFieldSpecified;

        private string allowDupField;

        private string systemAuditTraceNumberField;
        
        private System.DateTime lodgingCheckInDateField;
        
        private bool lodgingCheckInDateFieldSpecified;
        
        private System.DateTime lodgingCheckOutDateField;
        
        private bool lodgingCheckOutDateFieldSpecified;

        private string processorRefNumField;

        private string reversalIndicatorField;

        private string tokenRequestedField;

        private string tokenGeneratedField;

        private string eMVChipConditionField;

        private string eMVTagDataField;

        private string eMVIssuerRespField;

        private string typeOfPaymentDataField;

        private string paymentDataField;

        private string eCommerceIndicatorField;

        private string cAVVResultCodeField;

        private string tokenPANLast4Field;

        private string companyField;

        private string customerFirstnameField;

        private string customerLastnameField;
        
        private debtRepaymentType debtRepaymentIndicatorField;
        
        private bool debtRepaymentIndicatorFieldSpecified;
        
        private AltPaymentDataType altPaymentDataField;

        private MultiFulfillmentDataType multiFulfillmentDataField;

        private string paymentDataSourceField;

        private TagDataType tagDataField;

        private string xIDField;

        private CardOnFileDataType cardOnFileDataField;

        private string cardBrandTxnIdField;

        private PaymentFacilitatorDataType paymentFacilitatorDataField;

        private Secure3DType secure3DField;

        private WalletDataType walletDataField;

        private string processedTxnMccField;

        private ServiceLocationType serviceLocationField;

        private string accountReferenceField;

        private string accountFundingSourceField;

        private string extendedAuthRspField;
        
        private TYPointsDataType tYPointsField;
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string TxnStatus {
            get {
                return this.txnStatusField;
            }
            set {
                this.txnStatusField = value;
                this.RaisePropertyChanged(nameof(TxnStatus));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string CardType {
            get {
                return this.cardTypeField;
            }
            set {
                this.cardTypeField = value;
                this.RaisePropertyChanged(nameof(CardType));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string MaskedCardNbr {
            get {
                return this.maskedCardNbrField;
            }
            set {
                this.maskedCardNbrField = value;
                this.RaisePropertyChanged(nameof(MaskedCardNbr));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string CardPresent {
            get {
                return this.cardPresentField;
            }
            set {
                this.cardPresentField = value;
                this.RaisePropertyChanged(nameof(CardPresent));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string ReaderPresent {
            get {
                return this.readerPresentField;
            }
            set {
                this.readerPresentField = value;
                this.RaisePropertyChanged(nameof(ReaderPresent));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string CardSwiped {
            get {
                return this.cardSwipedField;
            }
            set {
                this.cardSwipedField = value;
                this.RaisePropertyChanged(nameof(CardSwiped));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string DebitCreditInd {
            get {
                return this.debitCreditIndField;
            }
            set {
                this.debitCreditIndField = value;
                this.RaisePropertyChanged(nameof(DebitCreditInd));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string SaleReturnInd {
            get {
                return this.saleReturnIndField;
            }
            set {
                this.saleReturnIndField = value;
                this.RaisePropertyChanged(nameof(SaleReturnInd));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string CVVReq {
            get {
                return this.cVVReqField;
            }
            set {
                this.cVVReqField = value;
                this.RaisePropertyChanged(nameof(CVVReq));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string CVVRsltCode {
            get {
                return this.cVVRsltCodeField;
            }
            set {
                this.cVVRsltCodeField = value;
                this.RaisePropertyChanged(nameof(CVVRsltCode));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public decimal Amt {
            get {
                return this.amtField;
            }
            set {
                this.amtField = value;
                this.RaisePropertyChanged(nameof(Amt));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public decimal AuthAmt {
            get {
                return this.authAmtField;
            }
            set {
                this.authAmtField = value;
                this.RaisePropertyChanged(nameof(AuthAmt));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public decimal GratuityAmtInfo {
            get {
                return this.gratuityAmtInfoField;
            }
            set {
                this.gratuityAmtInfoField = value;
                this.RaisePropertyChanged(nameof(GratuityAmtInfo));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public decimal CashbackAmtInfo {
            get {
                return this.cashbackAmtInfoField;
            }
            set {
                this.cashbackAmtInfoField = value;
                this.RaisePropertyChanged(nameof(CashbackAmtInfo));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string CardHolderLastName {
            get {
                return this.cardHolderLastNameField;
            }
            set {
                this.cardHolderLastNameField = value;
                this.RaisePropertyChanged(nameof(CardHolderLastName));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string CardHolderFirstName {
            get {
                return this.cardHolderFirstNameField;
            }
            set {
                this.cardHolderFirstNameField = value;
                this.RaisePropertyChanged(nameof(CardHolderFirstName));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string CardHolderAddr {
            get {
                return this.cardHolderAddrField;
            }
            set {
                this.cardHolderAddrField = value;
                this.RaisePropertyChanged(nameof(CardHolderAddr));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=17)]
        public string CardHolderCity {
            get {
                return this.cardHolderCityField;
            }
            set {
                this.cardHolderCityField = value;
                this.RaisePropertyChanged(nameof(CardHolderCity));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=18)]
        public string CardHolderState {
            get {
                return this.cardHolderStateField;
            }
            set {
                this.cardHolderStateField = value;
                this.RaisePropertyChanged(nameof(CardHolderState));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=19)]
        public string CardHolderZip {
            get {
                return this.cardHolderZipField;
            }
            set {
                this.cardHolderZipField = value;
                this.RaisePropertyChanged(nameof(CardHolderZip));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=20)]
        public string CardHolderPhone {
            get {
                return this.cardHolderPhoneField;
            }
            set {
                this.cardHolderPhoneField = value;
                this.RaisePropertyChanged(nameof(CardHolderPhone));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=21)]
        public string CardHolderEmail {
            get {
                return this.cardHolderEmailField;
            }
            set {
                this.cardHolderEmailField = value;
                this.RaisePropertyChanged(nameof(CardHolderEmail));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=22)]
        public string AVSRsltCode {
            get {
                return this.aVSRsltCodeField;
            }
            set {
                this.aVSRsltCodeField = value;
                this.RaisePropertyChanged(nameof(AVSRsltCode));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=23)]
        public string CPCReq {
            get {
                return this.cPCReqField;
            }
            set {
                this.cPCReqField = value;
                this.RaisePropertyChanged(nameof(CPCReq));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=24)]
        public string CPCInd {
            get {
                return this.cPCIndField;
            }
            set {
                this.cPCIndField = value;
                this.RaisePropertyChanged(nameof(CPCInd));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=25)]
        public string RspCode {
            get {
                return this.rspCodeField;
            }
            set {
                this.rspCodeField = value;
                this.RaisePropertyChanged(nameof(RspCode));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=26)]
        public string RspText {
            get {
                return this.rspTextField;
            }
            set {
                this.rspTextField = value;
                this.RaisePropertyChanged(nameof(RspText));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=27)]
        public string AuthCode {
            get {
                return this.authCodeField;
            }
            set {
                this.authCodeField = value;
                this.RaisePropertyChanged(nameof(AuthCode));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=28)]
        public string ReqACI {
            get {
                return this.reqACIField;
            }
            set {
                this.reqACIField = value;
                this.RaisePropertyChanged(nameof(ReqACI));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=29)]
        public string RspACI {
            get {
                return this.rspACIField;
            }
            set {
                this.rspACIField = value;
                this.RaisePropertyChanged(nameof(RspACI));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=30)]
        public string MktSpecDataId {
            get {
                return this.mktSpecDataIdField;
            }
            set {
                this.mktSpecDataIdField = value;
                this.RaisePropertyChanged(nameof(MktSpecDataId));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=31)]
        public string TxnCode {
            get {
                return this.txnCodeField;
            }
            set {
                this.txnCodeField = value;
                this.RaisePropertyChanged(nameof(TxnCode));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=32)]
        public string AcctDataSrc {
            get {
                return this.acctDataSrcField;
            }
            set {
                this.acctDataSrcField = value;
                this.RaisePropertyChanged(nameof(AcctDataSrc));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=33)]
        public string AuthSrcCode {
            get {
                return this.authSrcCodeField;
            }
            set {
                this.authSrcCodeField = value;
                this.RaisePropertyChanged(nameof(AuthSrcCode));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=34)]
        public string IssTxnId {
            get {
                return this.issTxnIdField;
            }
            set {
                this.issTxnIdField = value;
                this.RaisePropertyChanged(nameof(IssTxnId));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=35)]
        public string IssValidationCode {
            get {
                return this.issValidationCodeField;
            }
            set {
                this.issValidationCodeField = value;
                this.RaisePropertyChanged(nameof(IssValidationCode));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=36)]
        public string CardHolderIdCode {
            get {
                return this.cardHolderIdCodeField;
            }
            set {
                this.cardHolderIdCodeField = value;
                this.RaisePropertyChanged(nameof(CardHolderIdCode));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=37)]
        public string NetworkIdCode {
            get {
                return this.networkIdCodeField;
            }
            set {
                this.networkIdCodeField = value;
                this.RaisePropertyChanged(nameof(NetworkIdCode));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=38)]
        public string RefNbr {
            get {
                return this.refNbrField;
            }
            set {
                this.refNbrField = value;
                this.RaisePropertyChanged(nameof(RefNbr));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=39)]
        public int TxnSeqNbr {
            get {
                return this.txnSeqNbrField;
            }
            set {
                this.txnSeqNbrField = value;
                this.RaisePropertyChanged(nameof(TxnSeqNbr));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=40)]
        public string AmountIndicator {
            get {
                return this.amountIndicatorField;
            }
            set {
                this.amountIndicatorField = value;
                this.RaisePropertyChanged(nameof(AmountIndicator));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=41)]
        public string DirectMktInvoiceNbr {
            get {
                return this.directMktInvoiceNbrField;
            }
            set {
                this.directMktInvoiceNbrField = value;
                this.RaisePropertyChanged(nameof(DirectMktInvoiceNbr));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=42)]
        public int DirectMktShipMonth {
            get {
                return this.directMktShipMonthField;
            }
            set {
                this.directMktShipMonthField = value;
                this.RaisePropertyChanged(nameof(DirectMktShipMonth));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=43)]
        public int DirectMktShipDay {
            get {
                return this.directMktShipDayField;
            }
            set {
                this.directMktShipDayField = value;
                this.RaisePropertyChanged(nameof(DirectMktShipDay));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=44)]
        public string CPCCardHolderPONbr {
            get {
                return this.cPCCardHolderPONbrField;
            }
            set {
                this.cPCCardHolderPONbrField = value;
                this.RaisePropertyChanged(nameof(CPCCardHolderPONbr));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=45)]
        public string CPCTaxType {
            get {
                return this.cPCTaxTypeField;
            }
            set {
                this.cPCTaxTypeField = value;
                this.RaisePropertyChanged(nameof(CPCTaxType));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=46)]
        public decimal CPCTaxAmt {
            get {
                return this.cPCTaxAmtField;
            }
            set {
                this.cPCTaxAmtField = value;
                this.RaisePropertyChanged(nameof(CPCTaxAmt));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=47)]
        public SalesTaxDetailsType SalesTaxDetails {
            get {
                return this.salesTaxDetailsField;
            }
            set {
                this.salesTaxDetailsField = value;
                this.RaisePropertyChanged(nameof(SalesTaxDetails));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=48)]
        public decimal SettlementAmt {
            get {
                return this.settlementAmtField;
            }
            set {
                this.settlementAmtField = value;
                this.RaisePropertyChanged(nameof(SettlementAmt));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=49)]
        public booleanType AllowPartialAuth {
            get {
                return this.allowPartialAuthField;
            }
            set {
                this.allowPartialAuthField = value;
                this.RaisePropertyChanged(nameof(AllowPartialAuth));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=50)]
        public AutoSubstantiationReportType AutoSubstantiation {
            get {
                return this.autoSubstantiationField;
            }
            set {
                this.autoSubstantiationField = value;
                this.RaisePropertyChanged(nameof(AutoSubstantiation));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=51)]
        public AdditionalTxnFieldsType AdditionalTxnFields {
            get {
                return this.additionalTxnFieldsField;
            }
            set {
                this.additionalTxnFieldsField = value;
                this.RaisePropertyChanged(nameof(AdditionalTxnFields));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=52)]
        public AttachmentRspDataType Attachment {
            get {
                return this.attachmentField;
            }
            set {
                this.attachmentField = value;
                this.RaisePropertyChanged(nameof(Attachment));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=53)]
        public string AVSRsltText {
            get {
                return this.aVSRsltTextField;
            }
            set {
                this.aVSRsltTextField = value;
                this.RaisePropertyChanged(nameof(AVSRsltText));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=54)]
        public string CVVRsltText {
            get {
                return this.cVVRsltTextField;
            }
            set {
                this.cVVRsltTextField = value;
                this.RaisePropertyChanged(nameof(CVVRsltText));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=55)]
        public eCommerceType Ecommerce {
            get {
                return this.ecommerceField;
            }
            set {
                this.ecommerceField = value;
                this.RaisePropertyChanged(nameof(Ecommerce));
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
                this.RaisePropertyChanged(nameof(EcommerceSpecified));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=56)]
        public string TokenizationMsg {
            get {
                return this.tokenizationMsgField;
            }
            set {
                this.tokenizationMsgField = value;
                this.RaisePropertyChanged(nameof(TokenizationMsg));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=57)]
        public string CryptoTypeIn {
            get {
                return this.cryptoTypeInField;
            }
            set {
                this.cryptoTypeInField = value;
                this.RaisePropertyChanged(nameof(CryptoTypeIn));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=58)]
        public string CryptoTypeOut {
            get {
                return this.cryptoTypeOutField;
            }
            set {
                this.cryptoTypeOutField = value;
                this.RaisePropertyChanged(nameof(CryptoTypeOut));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=59)]
        public string ClerkID {
            get {
                return this.clerkIDField;
            }
            set {
                this.clerkIDField = value;
                this.RaisePropertyChanged(nameof(ClerkID));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=60)]
        public CredentialDataType CredentialData {
            get {
                return this.credentialDataField;
            }
            set {
                this.credentialDataField = value;
                this.RaisePropertyChanged(nameof(CredentialData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=61)]
        public LodgingDataForReportType LodgingData {
            get {
                return this.lodgingDataField;
            }
            set {
                this.lodgingDataField = value;
                this.RaisePropertyChanged(nameof(LodgingData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=62)]
        public decimal ConvenienceAmtInfo {
            get {
                return this.convenienceAmtInfoField;
            }
            set {
                this.convenienceAmtInfoField = value;
                this.RaisePropertyChanged(nameof(ConvenienceAmtInfo));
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
                this.RaisePropertyChanged(nameof(ConvenienceAmtInfoSpecified));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=63)]
        public decimal ShippingAmtInfo {
            get {
                return this.shippingAmtInfoField;
            }
            set {
                this.shippingAmtInfoField = value;
                this.RaisePropertyChanged(nameof(ShippingAmtInfo));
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
                this.RaisePropertyChanged(nameof(ShippingAmtInfoSpecified));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=64)]
        public string TxnDescriptor {
            get {
                return this.txnDescriptorField;
            }
            set {
                this.txnDescriptorField = value;
                this.RaisePropertyChanged(nameof(TxnDescriptor));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=65)]
        public CheckDataInfoType CheckDataInfo {
            get {
                return this.checkDataInfoField;
            }
            set {
                this.checkDataInfoField = value;
                this.RaisePropertyChanged(nameof(CheckDataInfo));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("AttachmentInfo", Order=66)]
        public AttachmentInfoType[] AttachmentInfo {
            get {
                return this.attachmentInfoField;
            }
            set {
                this.attachmentInfoField = value;
                this.RaisePropertyChanged(nameof(AttachmentInfo));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=67)]
        public GiftDataType GiftData {
            get {
                return this.giftDataField;
            }
            set {
                this.giftDataField = value;
                this.RaisePropertyChanged(nameof(GiftData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=68)]
        public string PaymentMethodKey {
            get {
                return this.paymentMethodKeyField;
            }
            set {
                this.paymentMethodKeyField = value;
                this.RaisePropertyChanged(nameof(PaymentMethodKey));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=69)]
        public RecurringDataType RecurringData {
            get {
                return this.recurringDataField;
            }
            set {
                this.recurringDataField = value;
                this.RaisePropertyChanged(nameof(RecurringData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=70)]
        public decimal SurchargeAmtInfo {
            get {
                return this.surchargeAmtInfoField;
            }
            set {
                this.surchargeAmtInfoField = value;
                this.RaisePropertyChanged(nameof(SurchargeAmtInfo));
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
                this.RaisePropertyChanged(nameof(SurchargeAmtInfoSpecified));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=71)]
        public CashDataType CashData {
            get {
                return this.cashDataField;
            }
            set {
                this.cashDataField = value;
                this.RaisePropertyChanged(nameof(CashData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=72)]
        public decimal ReturnAmtInfo {
            get {
                return this.returnAmtInfoField;
            }
            set {
                this.returnAmtInfoField = value;
                this.RaisePropertyChanged(nameof(ReturnAmtInfo));
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReturnAmtInfoSpecified {
            get {
                return this.returnAmtInfoFieldSpecified;
            }
            set {
                this.returnAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged(nameof(ReturnAmtInfoSpecified));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=73)]
        public decimal ReversalAmtInfo {
            get {
                return this.reversalAmtInfoField;
            }
            set {
                this.reversalAmtInfoField = value;
                this.RaisePropertyChanged(nameof(ReversalAmtInfo));
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReversalAmtInfoSpecified {
            get {
                return this.reversalAmtInfoFieldSpecified;
            }
            set {
                this.reversalAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged(nameof(ReversalAmtInfoSpecified));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=74)]
        public decimal IncrementalAuthAmtInfo {
            get {
                return this.incrementalAuthAmtInfoField;
            }
            set {
                this.incrementalAuthAmtInfoField = value;
                this.RaisePropertyChanged(nameof(IncrementalAuthAmtInfo));
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool IncrementalAuthAmtInfoSpecified {
            get {
                return this.incrementalAuthAmtInfoFieldSpecified;
            }
            set {
                this.incrementalAuthAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged(nameof(IncrementalAuthAmtInfoSpecified));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=75)]
        public string AllowDup {
            get {
                return this.allowDupField;
            }
            set {
                this.allowDupField = value;
                this.RaisePropertyChanged(nameof(AllowDup));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=76)]
        public string SystemAuditTraceNumber {
            get {
                return this.systemAuditTraceNumberField;
            }
            set {
                this.systemAuditTraceNumberField = value;
                this.RaisePropertyChanged(nameof(SystemAuditTraceNumber));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=77)]
        public System.DateTime LodgingCheckInDate {
            get {
                return this.lodgingCheckInDateField;
            }
            set {
                this.lodgingCheckInDateField = value;
                this.RaisePropertyChanged(nameof(LodgingCheckInDate));
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LodgingCheckInDateSpecified {
            get {
                return this.lodgingCheckInDateFieldSpecified;
            }
            set {
                this.lodgingCheckInDateFieldSpecified = value;
                this.RaisePropertyChanged(nameof(LodgingCheckInDateSpecified));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=78)]
        public System.DateTime LodgingCheckOutDate {
            get {
                return this.lodgingCheckOutDateField;
            }
            set {
                this.lodgingCheckOutDateField = value;
                this.RaisePropertyChanged(nameof(LodgingCheckOutDate));
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LodgingCheckOutDateSpecified {
            get {
                return this.lodgingCheckOutDateFieldSpecified;
            }
            set {
                this.lodgingCheckOutDateFieldSpecified = value;
                this.RaisePropertyChanged(nameof(LodgingCheckOutDateSpecified));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=79)]
        public string ProcessorRefNum {
            get {
                return this.processorRefNumField;
            }
            set {
                this.processorRefNumField = value;
                this.RaisePropertyChanged(nameof(ProcessorRefNum));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=80)]
        public string ReversalIndicator {
            get {
                return this.reversalIndicatorField;
            }
            set {
                this.reversalIndicatorField = value;
                this.RaisePropertyChanged(nameof(ReversalIndicator));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=81)]
        public string TokenRequested {
            get {
                return this.tokenRequestedField;
            }
            set {
                this.tokenRequestedField = value;
                this.RaisePropertyChanged(nameof(TokenRequested));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=82)]
        public string TokenGenerated {
            get {
                return this.tokenGeneratedField;
            }
            set {
                this.tokenGeneratedField = value;
                this.RaisePropertyChanged(nameof(TokenGenerated));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=83)]
        public string EMVChipCondition {
            get {
                return this.eMVChipConditionField;
            }
            set {
                this.eMVChipConditionField = value;
                this.RaisePropertyChanged(nameof(EMVChipCondition));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=84)]
        public string EMVTagData {
            get {
                return this.eMVTagDataField;
            }
            set {
                this.eMVTagDataField = value;
                this.RaisePropertyChanged(nameof(EMVTagData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=85)]
        public string EMVIssuerResp {
            get {
                return this.eMVIssuerRespField;
            }
            set {
                this.eMVIssuerRespField = value;
                this.RaisePropertyChanged(nameof(EMVIssuerResp));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=86)]
        public string TypeOfPaymentData {
            get {
                return this.typeOfPaymentDataField;
            }
            set {
                this.typeOfPaymentDataField = value;
                this.RaisePropertyChanged(nameof(TypeOfPaymentData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=87)]
        public string PaymentData {
            get {
                return this.paymentDataField;
            }
            set {
                this.paymentDataField = value;
                this.RaisePropertyChanged(nameof(PaymentData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=88)]
        public string ECommerceIndicator {
            get {
                return this.eCommerceIndicatorField;
            }
            set {
                this.eCommerceIndicatorField = value;
                this.RaisePropertyChanged(nameof(ECommerceIndicator));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=89)]
        public string CAVVResultCode {
            get {
                return this.cAVVResultCodeField;
            }
            set {
                this.cAVVResultCodeField = value;
                this.RaisePropertyChanged(nameof(CAVVResultCode));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=90)]
        public string TokenPANLast4 {
            get {
                return this.tokenPANLast4Field;
            }
            set {
                this.tokenPANLast4Field = value;
                this.RaisePropertyChanged(nameof(TokenPANLast4));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=91)]
        public string Company {
            get {
                return this.companyField;
            }
            set {
                this.companyField = value;
                this.RaisePropertyChanged(nameof(Company));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=92)]
        public string CustomerFirstname {
            get {
                return this.customerFirstnameField;
            }
            set {
                this.customerFirstnameField = value;
                this.RaisePropertyChanged(nameof(CustomerFirstname));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=93)]
        public string CustomerLastname {
            get {
                return this.customerLastnameField;
            }
            set {
                this.customerLastnameField = value;
                this.RaisePropertyChanged(nameof(CustomerLastname));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=94)]
        public debtRepaymentType DebtRepaymentIndicator {
            get {
                return this.debtRepaymentIndicatorField;
            }
            set {
                this.debtRepaymentIndicatorField = value;
                this.RaisePropertyChanged(nameof(DebtRepaymentIndicator));
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DebtRepaymentIndicatorSpecified {
            get {
                return this.debtRepaymentIndicatorFieldSpecified;
            }
            set {
                this.debtRepaymentIndicatorFieldSpecified = value;
                this.RaisePropertyChanged(nameof(DebtRepaymentIndicatorSpecified));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=95)]
        public AltPaymentDataType AltPaymentData {
            get {
                return this.altPaymentDataField;
            }
            set {
                this.altPaymentDataField = value;
                this.RaisePropertyChanged(nameof(AltPaymentData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=96)]
        public MultiFulfillmentDataType MultiFulfillmentData {
            get {
                return this.multiFulfillmentDataField;
            }
            set {
                this.multiFulfillmentDataField = value;
                this.RaisePropertyChanged(nameof(MultiFulfillmentData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=97)]
        public string PaymentDataSource {
            get {
                return this.paymentDataSourceField;
            }
            set {
                this.paymentDataSourceField = value;
                this.RaisePropertyChanged(nameof(PaymentDataSource));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=98)]
        public TagDataType TagData {
            get {
                return this.tagDataField;
            }
            set {
                this.tagDataField = value;
                this.RaisePropertyChanged(nameof(TagData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=99)]
        public string XID {
            get {
                return this.xIDField;
            }
            set {
                this.xIDField = value;
                this.RaisePropertyChanged(nameof(XID));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=100)]
        public CardOnFileDataType CardOnFileData {
            get {
                return this.cardOnFileDataField;
            }
            set {
                this.cardOnFileDataField = value;
                this.RaisePropertyChanged(nameof(CardOnFileData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=101)]
        public string CardBrandTxnId {
            get {
                return this.cardBrandTxnIdField;
            }
            set {
                this.cardBrandTxnIdField = value;
                this.RaisePropertyChanged(nameof(CardBrandTxnId));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=102)]
        public PaymentFacilitatorDataType PaymentFacilitatorData {
            get {
                return this.paymentFacilitatorDataField;
            }
            set {
                this.paymentFacilitatorDataField = value;
                this.RaisePropertyChanged(nameof(PaymentFacilitatorData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=103)]
        public Secure3DType Secure3D {
            get {
                return this.secure3DField;
            }
            set {
                this.secure3DField = value;
                this.RaisePropertyChanged(nameof(Secure3D));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=104)]
        public WalletDataType WalletData {
            get {
                return this.walletDataField;
            }
            set {
                this.walletDataField = value;
                this.RaisePropertyChanged(nameof(WalletData));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=105)]
        public string ProcessedTxnMcc {
            get {
                return this.processedTxnMccField;
            }
            set {
                this.processedTxnMccField = value;
                this.RaisePropertyChanged(nameof(ProcessedTxnMcc));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=106)]
        public ServiceLocationType ServiceLocation {
            get {
                return this.serviceLocationField;
            }
            set {
                this.serviceLocationField = value;
                this.RaisePropertyChanged(nameof(ServiceLocation));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=107)]
        public string AccountReference {
            get {
                return this.accountReferenceField;
            }
            set {
                this.accountReferenceField = value;
                this.RaisePropertyChanged(nameof(AccountReference));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=108)]
        public string AccountFundingSource {
            get {
                return this.accountFundingSourceField;
            }
            set {
                this.accountFundingSourceField = value;
                this.RaisePropertyChanged(nameof(AccountFundingSource));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=109)]
        public string ExtendedAuthRsp {
            get {
                return this.extendedAuthRspField;
            }
            set {
                this.extendedAuthRspField = value;
                this.RaisePropertyChanged(nameof(ExtendedAuthRsp));
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=110)]
        public TYPointsDataType TYPoints {
            get {
                return this.tYPointsField;
            }
            set {
                this.tYPointsField = value;
                this.RaisePropertyChanged(nameof(TYPoints));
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
