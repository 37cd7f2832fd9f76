namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class CPCDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string cardHolderPONbrField;
        
        private taxTypeType taxTypeField;
        
        private bool taxTypeFieldSpecified;
        
        private decimal taxAmtField;
        
        private bool taxAmtFieldSpecified;
        
        private SalesTaxDetailsType salesTaxDetailsField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CardHolderPONbr {
            get {
                return this.cardHolderPONbrField;
            }
            set {
                this.cardHolderPONbrField = value;
                this.RaisePropertyChanged("CardHolderPONbr");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public taxTypeType TaxType {
            get {
                return this.taxTypeField;
            }
            set {
                this.taxTypeField = value;
                this.RaisePropertyChanged("TaxType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxTypeSpecified {
            get {
                return this.taxTypeFieldSpecified;
            }
            set {
                this.taxTypeFieldSpecified = value;
                this.RaisePropertyChanged("TaxTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal TaxAmt {
            get {
                return this.taxAmtField;
            }
            set {
                this.taxAmtField = value;
                this.RaisePropertyChanged("TaxAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxAmtSpecified {
            get {
                return this.taxAmtFieldSpecified;
            }
            set {
                this.taxAmtFieldSpecified = value;
                this.RaisePropertyChanged("TaxAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public SalesTaxDetailsType SalesTaxDetails {
            get {
                return this.salesTaxDetailsField;
            }
            set {
                this.salesTaxDetailsField = value;
                this.RaisePropertyChanged("SalesTaxDetails");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class SalesTaxDetailsType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private decimal gSTAmtField;
        
        private bool gSTAmtFieldSpecified;
        
        private decimal hSTAmtField;
        
        private bool hSTAmtFieldSpecified;
        
        private decimal pSTAmtField;
        
        private bool pSTAmtFieldSpecified;
        
        private decimal qSTAmtField;
        
        private bool qSTAmtFieldSpecified;
        
        private decimal localTaxRateField;
        
        private bool localTaxRateFieldSpecified;
        
        private string buyerRecipientNameField;
        
        private string pSTTaxRegistrationField;
        
        private string merchantVATRegistrationField;
        
        private string customerVATRegistrationField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public decimal GSTAmt {
            get {
                return this.gSTAmtField;
            }
            set {
                this.gSTAmtField = value;
                this.RaisePropertyChanged("GSTAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GSTAmtSpecified {
            get {
                return this.gSTAmtFieldSpecified;
            }
            set {
                this.gSTAmtFieldSpecified = value;
                this.RaisePropertyChanged("GSTAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal HSTAmt {
            get {
                return this.hSTAmtField;
            }
            set {
                this.hSTAmtField = value;
                this.RaisePropertyChanged("HSTAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool HSTAmtSpecified {
            get {
                return this.hSTAmtFieldSpecified;
            }
            set {
                this.hSTAmtFieldSpecified = value;
                this.RaisePropertyChanged("HSTAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal PSTAmt {
            get {
                return this.pSTAmtField;
            }
            set {
                this.pSTAmtField = value;
                this.RaisePropertyChanged("PSTAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PSTAmtSpecified {
            get {
                return this.pSTAmtFieldSpecified;
            }
            set {
                this.pSTAmtFieldSpecified = value;
                this.RaisePropertyChanged("PSTAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public decimal QSTAmt {
            get {
                return this.qSTAmtField;
            }
            set {
                this.qSTAmtField = value;
                this.RaisePropertyChanged("QSTAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QSTAmtSpecified {
            get {
                return this.qSTAmtFieldSpecified;
            }
            set {
                this.qSTAmtFieldSpecified = value;
                this.RaisePropertyChanged("QSTAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public decimal LocalTaxRate {
            get {
                return this.localTaxRateField;
            }
            set {
                this.localTaxRateField = value;
                this.RaisePropertyChanged("LocalTaxRate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LocalTaxRateSpecified {
            get {
                return this.localTaxRateFieldSpecified;
            }
            set {
                this.localTaxRateFieldSpecified = value;
                this.RaisePropertyChanged("LocalTaxRateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string BuyerRecipientName {
            get {
                return this.buyerRecipientNameField;
            }
            set {
                this.buyerRecipientNameField = value;
                this.RaisePropertyChanged("BuyerRecipientName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string PSTTaxRegistration {
            get {
                return this.pSTTaxRegistrationField;
            }
            set {
                this.pSTTaxRegistrationField = value;
                this.RaisePropertyChanged("PSTTaxRegistration");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string MerchantVATRegistration {
            get {
                return this.merchantVATRegistrationField;
            }
            set {
                this.merchantVATRegistrationField = value;
                this.RaisePropertyChanged("MerchantVATRegistration");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string CustomerVATRegistration {
            get {
                return this.customerVATRegistrationField;
            }
            set {
                this.customerVATRegistrationField = value;
                this.RaisePropertyChanged("CustomerVATRegistration");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class LodgingDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private prestigiousPropertyType prestigiousPropertyLimitField;
        
        private bool prestigiousPropertyLimitFieldSpecified;
        
        private booleanType noShowField;
        
        private advancedDepositTypeType advancedDepositTypeField;
        
        private bool advancedDepositTypeFieldSpecified;
        
        private LodgingDataEditType lodgingDataEditField;
        
        private booleanType preferredCustomerField;
        
        public LodgingDataType() {
            this.noShowField = booleanType.N;
            this.preferredCustomerField = booleanType.N;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public prestigiousPropertyType PrestigiousPropertyLimit {
            get {
                return this.prestigiousPropertyLimitField;
            }
            set {
                this.prestigiousPropertyLimitField = value;
                this.RaisePropertyChanged("PrestigiousPropertyLimit");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PrestigiousPropertyLimitSpecified {
            get {
                return this.prestigiousPropertyLimitFieldSpecified;
            }
            set {
                this.prestigiousPropertyLimitFieldSpecified = value;
                this.RaisePropertyChanged("PrestigiousPropertyLimitSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        [System.ComponentModel.DefaultValueAttribute(booleanType.N)]
        public booleanType NoShow {
            get {
                return this.noShowField;
            }
            set {
                this.noShowField = value;
                this.RaisePropertyChanged("NoShow");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public advancedDepositTypeType AdvancedDepositType {
            get {
                return this.advancedDepositTypeField;
            }
            set {
                this.advancedDepositTypeField = value;
                this.RaisePropertyChanged("AdvancedDepositType");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AdvancedDepositTypeSpecified {
            get {
                return this.advancedDepositTypeFieldSpecified;
            }
            set {
                this.advancedDepositTypeFieldSpecified = value;
                this.RaisePropertyChanged("AdvancedDepositTypeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public LodgingDataEditType LodgingDataEdit {
            get {
                return this.lodgingDataEditField;
            }
            set {
                this.lodgingDataEditField = value;
                this.RaisePropertyChanged("LodgingDataEdit");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        [System.ComponentModel.DefaultValueAttribute(booleanType.N)]
        public booleanType PreferredCustomer {
            get {
                return this.preferredCustomerField;
            }
            set {
                this.preferredCustomerField = value;
                this.RaisePropertyChanged("PreferredCustomer");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class LodgingDataEditType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string folioNumberField;
        
        private int durationField;
        
        private System.DateTime checkInDateField;
        
        private bool checkInDateFieldSpecified;
        
        private System.DateTime checkOutDateField;
        
        private bool checkOutDateFieldSpecified;
        
        private decimal rateField;
        
        private bool rateFieldSpecified;
        
        private decimal roomTaxField;
        
        private bool roomTaxFieldSpecified;
        
        private ExtraChargesDataType extraChargesField;
        
        private decimal extraChargeAmtInfoField;
        
        private bool extraChargeAmtInfoFieldSpecified;
        
        private ExtraChargeDetailAmtInfoDataType extraChargeDetailAmtInfoField;
        
        public LodgingDataEditType() {
            this.durationField = 1;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string FolioNumber {
            get {
                return this.folioNumberField;
            }
            set {
                this.folioNumberField = value;
                this.RaisePropertyChanged("FolioNumber");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        [System.ComponentModel.DefaultValueAttribute(1)]
        public int Duration {
            get {
                return this.durationField;
            }
            set {
                this.durationField = value;
                this.RaisePropertyChanged("Duration");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=2)]
        public System.DateTime CheckInDate {
            get {
                return this.checkInDateField;
            }
            set {
                this.checkInDateField = value;
                this.RaisePropertyChanged("CheckInDate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CheckInDateSpecified {
            get {
                return this.checkInDateFieldSpecified;
            }
            set {
                this.checkInDateFieldSpecified = value;
                this.RaisePropertyChanged("CheckInDateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(DataType="date", Order=3)]
        public System.DateTime CheckOutDate {
            get {
                return this.checkOutDateField;
            }
            set {
                this.checkOutDateField = value;
                this.RaisePropertyChanged("CheckOutDate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CheckOutDateSpecified {
            get {
                return this.checkOutDateFieldSpecified;
            }
            set {
                this.checkOutDateFieldSpecified = value;
                this.RaisePropertyChanged("CheckOutDateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public decimal Rate {
            get {
                return this.rateField;
            }
            set {
                this.rateField = value;
                this.RaisePropertyChanged("Rate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RateSpecified {
            get {
                return this.rateFieldSpecified;
            }
            set {
                this.rateFieldSpecified = value;
                this.RaisePropertyChanged("RateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public decimal RoomTax {
            get {
                return this.roomTaxField;
            }
            set {
                this.roomTaxField = value;
                this.RaisePropertyChanged("RoomTax");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RoomTaxSpecified {
            get {
                return this.roomTaxFieldSpecified;
            }
            set {
                this.roomTaxFieldSpecified = value;
                this.RaisePropertyChanged("RoomTaxSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public ExtraChargesDataType ExtraCharges {
            get {
                return this.extraChargesField;
            }
            set {
                this.extraChargesField = value;
                this.RaisePropertyChanged("ExtraCharges");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public decimal ExtraChargeAmtInfo {
            get {
                return this.extraChargeAmtInfoField;
            }
            set {
                this.extraChargeAmtInfoField = value;
                this.RaisePropertyChanged("ExtraChargeAmtInfo");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ExtraChargeAmtInfoSpecified {
            get {
                return this.extraChargeAmtInfoFieldSpecified;
            }
            set {
                this.extraChargeAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged("ExtraChargeAmtInfoSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public ExtraChargeDetailAmtInfoDataType ExtraChargeDetailAmtInfo {
            get {
                return this.extraChargeDetailAmtInfoField;
            }
            set {
                this.extraChargeDetailAmtInfoField = value;
                this.RaisePropertyChanged("ExtraChargeDetailAmtInfo");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class ExtraChargesDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private booleanType restaurantField;
        
        private booleanType giftShopField;
        
        private booleanType miniBarField;
        
        private booleanType telephoneField;
        
        private booleanType otherField;
        
        private booleanType laundryField;
        
        public ExtraChargesDataType() {
            this.restaurantField = booleanType.N;
            this.giftShopField = booleanType.N;
            this.miniBarField = booleanType.N;
            this.telephoneField = booleanType.N;
            this.otherField = booleanType.N;
            this.laundryField = booleanType.N;
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        [System.ComponentModel.DefaultValueAttribute(booleanType.N)]
        public booleanType Restaurant {
            get {
                return this.restaurantField;
            }
            set {
                this.restaurantField = value;
                this.RaisePropertyChanged("Restaurant");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        [System.ComponentModel.DefaultValueAttribute(booleanType.N)]
        public booleanType GiftShop {
            get {
                return this.giftShopField;
            }
            set {
                this.giftShopField = value;
                this.RaisePropertyChanged("GiftShop");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        [System.ComponentModel.DefaultValueAttribute(booleanType.N)]
        public booleanType MiniBar {
            get {
                return this.miniBarField;
            }
            set {
                this.miniBarField = value;
                this.RaisePropertyChanged("MiniBar");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        [System.ComponentModel.DefaultValueAttribute(booleanType.N)]
        public booleanType Telephone {
            get {
                return this.telephoneField;
            }
            set {
                this.telephoneField = value;
                this.RaisePropertyChanged("Telephone");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        [System.ComponentModel.DefaultValueAttribute(booleanType.N)]
        public booleanType Other {
            get {
                return this.otherField;
            }
            set {
                this.otherField = value;
                this.RaisePropertyChanged("Other");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        [System.ComponentModel.DefaultValueAttribute(booleanType.N)]
        public booleanType Laundry {
            get {
                return this.laundryField;
            }
            set {
                this.laundryField = value;
                this.RaisePropertyChanged("Laundry");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class ExtraChargeDetailAmtInfoDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private decimal restaurantChargesField;
        
        private bool restaurantChargesFieldSpecified;
        
        private decimal giftShopChargesField;
        
        private bool giftShopChargesFieldSpecified;
        
        private decimal minibarChargesField;
        
        private bool minibarChargesFieldSpecified;
        
        private decimal telephoneChargesField;
        
        private bool telephoneChargesFieldSpecified;
        
        private decimal otherChargesField;
        
        private bool otherChargesFieldSpecified;
        
        private decimal laundryChargesField;
        
        private bool laundryChargesFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public decimal RestaurantCharges {
            get {
                return this.restaurantChargesField;
            }
            set {
                this.restaurantChargesField = value;
                this.RaisePropertyChanged("RestaurantCharges");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool RestaurantChargesSpecified {
            get {
                return this.restaurantChargesFieldSpecified;
            }
            set {
                this.restaurantChargesFieldSpecified = value;
                this.RaisePropertyChanged("RestaurantChargesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal GiftShopCharges {
            get {
                return this.giftShopChargesField;
            }
            set {
                this.giftShopChargesField = value;
                this.RaisePropertyChanged("GiftShopCharges");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GiftShopChargesSpecified {
            get {
                return this.giftShopChargesFieldSpecified;
            }
            set {
                this.giftShopChargesFieldSpecified = value;
                this.RaisePropertyChanged("GiftShopChargesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal MinibarCharges {
            get {
                return this.minibarChargesField;
            }
            set {
                this.minibarChargesField = value;
                this.RaisePropertyChanged("MinibarCharges");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MinibarChargesSpecified {
            get {
                return this.minibarChargesFieldSpecified;
            }
            set {
                this.minibarChargesFieldSpecified = value;
                this.RaisePropertyChanged("MinibarChargesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public decimal TelephoneCharges {
            get {
                return this.telephoneChargesField;
            }
            set {
                this.telephoneChargesField = value;
                this.RaisePropertyChanged("TelephoneCharges");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TelephoneChargesSpecified {
            get {
                return this.telephoneChargesFieldSpecified;
            }
            set {
                this.telephoneChargesFieldSpecified = value;
                this.RaisePropertyChanged("TelephoneChargesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public decimal OtherCharges {
            get {
                return this.otherChargesField;
            }
            set {
                this.otherChargesField = value;
                this.RaisePropertyChanged("OtherCharges");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OtherChargesSpecified {
            get {
                return this.otherChargesFieldSpecified;
            }
            set {
                this.otherChargesFieldSpecified = value;
                this.RaisePropertyChanged("OtherChargesSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public decimal LaundryCharges {
            get {
                return this.laundryChargesField;
            }
            set {
                this.laundryChargesField = value;
                this.RaisePropertyChanged("LaundryCharges");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool LaundryChargesSpecified {
            get {
                return this.laundryChargesFieldSpecified;
            }
            set {
                this.laundryChargesFieldSpecified = value;
                this.RaisePropertyChanged("LaundryChargesSpecified");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class CredentialDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string displayNameField;
        
        private string impersonatedDisplayNameField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string DisplayName {
            get {
                return this.displayNameField;
            }
            set {
                this.displayNameField = value;
                this.RaisePropertyChanged("DisplayName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ImpersonatedDisplayName {
            get {
                return this.impersonatedDisplayNameField;
            }
            set {
                this.impersonatedDisplayNameField = value;
                this.RaisePropertyChanged("ImpersonatedDisplayName");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class AttachmentInfoType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string aITypeField;
        
        private string aIFormatField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string AIType {
            get {
                return this.aITypeField;
            }
            set {
                this.aITypeField = value;
                this.RaisePropertyChanged("AIType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string AIFormat {
            get {
                return this.aIFormatField;
            }
            set {
                this.aIFormatField = value;
                this.RaisePropertyChanged("AIFormat");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class GiftDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private currencyType giftCurrencyField;
        
        private bool giftCurrencyFieldSpecified;
        
        private string giftMaskedAliasField;
        
        private decimal taxAmtInfoField;
        
        private bool taxAmtInfoFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public currencyType GiftCurrency {
            get {
                return this.giftCurrencyField;
            }
            set {
                this.giftCurrencyField = value;
                this.RaisePropertyChanged("GiftCurrency");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GiftCurrencySpecified {
            get {
                return this.giftCurrencyFieldSpecified;
            }
            set {
                this.giftCurrencyFieldSpecified = value;
                this.RaisePropertyChanged("GiftCurrencySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string GiftMaskedAlias {
            get {
                return this.giftMaskedAliasField;
            }
            set {
                this.giftMaskedAliasField = value;
                this.RaisePropertyChanged("GiftMaskedAlias");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal TaxAmtInfo {
            get {
                return this.taxAmtInfoField;
            }
            set {
                this.taxAmtInfoField = value;
                this.RaisePropertyChanged("TaxAmtInfo");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxAmtInfoSpecified {
            get {
                return this.taxAmtInfoFieldSpecified;
            }
            set {
                this.taxAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged("TaxAmtInfoSpecified");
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
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class RecurringDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string scheduleIDField;
        
        private booleanType oneTimeField;
        
        private bool oneTimeFieldSpecified;
        
        private string recurringDataCodeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ScheduleID {
            get {
                return this.scheduleIDField;
            }
            set {
                this.scheduleIDField = value;
                this.RaisePropertyChanged("ScheduleID");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public booleanType OneTime {
            get {
                return this.oneTimeField;
            }
            set {
                this.oneTimeField = value;
                this.RaisePropertyChanged("OneTime");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OneTimeSpecified {
            get {
                return this.oneTimeFieldSpecified;
            }
            set {
                this.oneTimeFieldSpecified = value;
                this.RaisePropertyChanged("OneTimeSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string RecurringDataCode {
            get {
                return this.recurringDataCodeField;
            }
            set {
                this.recurringDataCodeField = value;
                this.RaisePropertyChanged("RecurringDataCode");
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
