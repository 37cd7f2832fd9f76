namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class VisaType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string summaryCommodityCodeField;
        
        private decimal discountAmtField;
        
        private bool discountAmtFieldSpecified;
        
        private decimal freightAmtField;
        
        private bool freightAmtFieldSpecified;
        
        private decimal dutyAmtField;
        
        private bool dutyAmtFieldSpecified;
        
        private string destinationPostalZipCodeField;
        
        private string shipFromPostalZipCodeField;
        
        private string destinationCountryCodeField;
        
        private string invoiceRefNbrField;
        
        private System.DateTime orderDateField;
        
        private bool orderDateFieldSpecified;
        
        private decimal vATTaxAmtFreightField;
        
        private bool vATTaxAmtFreightFieldSpecified;
        
        private decimal vATTaxRateFreightField;
        
        private bool vATTaxRateFreightFieldSpecified;
        
        private int discountTreatmentField;
        
        private bool discountTreatmentFieldSpecified;
        
        private int taxTreatmentField;
        
        private bool taxTreatmentFieldSpecified;
        
        private string destinationStateProvinceCodeField;
        
        private VisaLineItemsType[] lineItemsField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string SummaryCommodityCode {
            get {
                return this.summaryCommodityCodeField;
            }
            set {
                this.summaryCommodityCodeField = value;
                this.RaisePropertyChanged("SummaryCommodityCode");
            }
        }

        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal DiscountAmt {
            get {
                return this.discountAmtField;
            }
            set {
                this.discountAmtField = value;
                this.RaisePropertyChanged("DiscountAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiscountAmtSpecified {
            get {
                return this.discountAmtFieldSpecified;
            }
            set {
                this.discountAmtFieldSpecified = value;
                this.RaisePropertyChanged("DiscountAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public decimal FreightAmt {
            get {
                return this.freightAmtField;
            }
            set {
                this.freightAmtField = value;
                this.RaisePropertyChanged("FreightAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FreightAmtSpecified {
            get {
                return this.freightAmtFieldSpecified;
            }
            set {
                this.freightAmtFieldSpecified = value;
                this.RaisePropertyChanged("FreightAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public decimal DutyAmt {
            get {
                return this.dutyAmtField;
            }
            set {
                this.dutyAmtField = value;
                this.RaisePropertyChanged("DutyAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DutyAmtSpecified {
            get {
                return this.dutyAmtFieldSpecified;
            }
            set {
                this.dutyAmtFieldSpecified = value;
                this.RaisePropertyChanged("DutyAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string DestinationPostalZipCode {
            get {
                return this.destinationPostalZipCodeField;
            }
            set {
                this.destinationPostalZipCodeField = value;
                this.RaisePropertyChanged("DestinationPostalZipCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string ShipFromPostalZipCode {
            get {
                return this.shipFromPostalZipCodeField;
            }
            set {
                this.shipFromPostalZipCodeField = value;
                this.RaisePropertyChanged("ShipFromPostalZipCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string DestinationCountryCode {
            get {
                return this.destinationCountryCodeField;
            }
            set {
                this.destinationCountryCodeField = value;
                this.RaisePropertyChanged("DestinationCountryCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string InvoiceRefNbr {
            get {
                return this.invoiceRefNbrField;
            }
            set {
                this.invoiceRefNbrField = value;
                this.RaisePropertyChanged("InvoiceRefNbr");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public System.DateTime OrderDate {
            get {
                return this.orderDateField;
            }
            set {
                this.orderDateField = value;
                this.RaisePropertyChanged("OrderDate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OrderDateSpecified {
            get {
                return this.orderDateFieldSpecified;
            }
            set {
                this.orderDateFieldSpecified = value;
                this.RaisePropertyChanged("OrderDateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public decimal VATTaxAmtFreight {
            get {
                return this.vATTaxAmtFreightField;
            }
            set {
                this.vATTaxAmtFreightField = value;
                this.RaisePropertyChanged("VATTaxAmtFreight");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VATTaxAmtFreightSpecified {
            get {
                return this.vATTaxAmtFreightFieldSpecified;
            }
            set {
                this.vATTaxAmtFreightFieldSpecified = value;
                this.RaisePropertyChanged("VATTaxAmtFreightSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public decimal VATTaxRateFreight {
            get {
                return this.vATTaxRateFreightField;
            }
            set {
                this.vATTaxRateFreightField = value;
                this.RaisePropertyChanged("VATTaxRateFreight");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VATTaxRateFreightSpecified {
            get {
                return this.vATTaxRateFreightFieldSpecified;
            }
            set {
                this.vATTaxRateFreightFieldSpecified = value;
                this.RaisePropertyChanged("VATTaxRateFreightSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public int DiscountTreatment {
            get {
                return this.discountTreatmentField;
            }
            set {
                this.discountTreatmentField = value;
                this.RaisePropertyChanged("DiscountTreatment");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiscountTreatmentSpecified {
            get {
                return this.discountTreatmentFieldSpecified;
            }
            set {
                this.discountTreatmentFieldSpecified = value;
                this.RaisePropertyChanged("DiscountTreatmentSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public int TaxTreatment {
            get {
                return this.taxTreatmentField;
            }
            set {
                this.taxTreatmentField = value;
                this.RaisePropertyChanged("TaxTreatment");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TaxTreatmentSpecified {
            get {
                return this.taxTreatmentFieldSpecified;
            }
            set {
                this.taxTreatmentFieldSpecified = value;
                this.RaisePropertyChanged("TaxTreatmentSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string DestinationStateProvinceCode {
            get {
                return this.destinationStateProvinceCodeField;
            }
            set {
                this.destinationStateProvinceCodeField = value;
                this.RaisePropertyChanged("DestinationStateProvinceCode");
            }
        }
        
        [System.Xml.Serialization.XmlArrayAttribute(Order=14)]
        [System.Xml.Serialization.XmlArrayItemAttribute("LineItemDetail", IsNullable=false)]
        public VisaLineItemsType[] LineItems {
            get {
                return this.lineItemsField;
            }
            set {
                this.lineItemsField = value;
                this.RaisePropertyChanged("LineItems");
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
    public class VisaLineItemsType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string itemCommodityCodeField;
        
        private string itemDescriptionField;
        
        private string productCodeField;
        
        private decimal quantityField;
        
        private bool quantityFieldSpecified;
        
        private string unitOfMeasureField;
        
        private decimal unitCostField;
        
        private bool unitCostFieldSpecified;
        
        private decimal vATTaxAmtField;
        
        private bool vATTaxAmtFieldSpecified;
        
        private decimal vATTaxRateField;
        
        private bool vATTaxRateFieldSpecified;
        
        private decimal discountAmtField;
        
        private bool discountAmtFieldSpecified;
        
        private decimal itemTotalAmtField;
        
        private bool itemTotalAmtFieldSpecified;
        
        private int itemTaxTreatmentField;
        
        private bool itemTaxTreatmentFieldSpecified;
        
        private int itemDiscountRateField;
        
        private bool itemDiscountRateFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string ItemCommodityCode {
            get {
                return this.itemCommodityCodeField;
            }
            set {
                this.itemCommodityCodeField = value;
                this.RaisePropertyChanged("ItemCommodityCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ItemDescription {
            get {
                return this.itemDescriptionField;
            }
            set {
                this.itemDescriptionField = value;
                this.RaisePropertyChanged("ItemDescription");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string ProductCode {
            get {
                return this.productCodeField;
            }
            set {
                this.productCodeField = value;
                this.RaisePropertyChanged("ProductCode");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public decimal Quantity {
            get {
                return this.quantityField;
            }
            set {
                this.quantityField = value;
                this.RaisePropertyChanged("Quantity");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool QuantitySpecified {
            get {
                return this.quantityFieldSpecified;
            }
            set {
                this.quantityFieldSpecified = value;
                this.RaisePropertyChanged("QuantitySpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string UnitOfMeasure {
            get {
                return this.unitOfMeasureField;
            }
            set {
                this.unitOfMeasureField = value;
                this.RaisePropertyChanged("UnitOfMeasure");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public decimal UnitCost {
            get {
                return this.unitCostField;
            }
            set {
                this.unitCostField = value;
                this.RaisePropertyChanged("UnitCost");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UnitCostSpecified {
            get {
                return this.unitCostFieldSpecified;
            }
            set {
                this.unitCostFieldSpecified = value;
                this.RaisePropertyChanged("UnitCostSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public decimal VATTaxAmt {
            get {
                return this.vATTaxAmtField;
            }
            set {
                this.vATTaxAmtField = value;
                this.RaisePropertyChanged("VATTaxAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VATTaxAmtSpecified {
            get {
                return this.vATTaxAmtFieldSpecified;
            }
            set {
                this.vATTaxAmtFieldSpecified = value;
                this.RaisePropertyChanged("VATTaxAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public decimal VATTaxRate {
            get {
                return this.vATTaxRateField;
            }
            set {
                this.vATTaxRateField = value;
                this.RaisePropertyChanged("VATTaxRate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool VATTaxRateSpecified {
            get {
                return this.vATTaxRateFieldSpecified;
            }
            set {
                this.vATTaxRateFieldSpecified = value;
                this.RaisePropertyChanged("VATTaxRateSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public decimal DiscountAmt {
            get {
                return this.discountAmtField;
            }
            set {
                this.discountAmtField = value;
                this.RaisePropertyChanged("DiscountAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DiscountAmtSpecified {
            get {
                return this.discountAmtFieldSpecified;
            }
            set {
                this.discountAmtFieldSpecified = value;
                this.RaisePropertyChanged("DiscountAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public decimal ItemTotalAmt {
            get {
                return this.itemTotalAmtField;
            }
            set {
                this.itemTotalAmtField = value;
                this.RaisePropertyChanged("ItemTotalAmt");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemTotalAmtSpecified {
            get {
                return this.itemTotalAmtFieldSpecified;
            }
            set {
                this.itemTotalAmtFieldSpecified = value;
                this.RaisePropertyChanged("ItemTotalAmtSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public int ItemTaxTreatment {
            get {
                return this.itemTaxTreatmentField;
            }
            set {
                this.itemTaxTreatmentField = value;
                this.RaisePropertyChanged("ItemTaxTreatment");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemTaxTreatmentSpecified {
            get {
                return this.itemTaxTreatmentFieldSpecified;
            }
            set {
                this.itemTaxTreatmentFieldSpecified = value;
                this.RaisePropertyChanged("ItemTaxTreatmentSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public int ItemDiscountRate {
            get {
                return this.itemDiscountRateField;
            }
            set {
                this.itemDiscountRateField = value;
                this.RaisePropertyChanged("ItemDiscountRate");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ItemDiscountRateSpecified {
            get {
                return this.itemDiscountRateFieldSpecified;
            }
            set {
                this.itemDiscountRateFieldSpecified = value;
                this.RaisePropertyChanged("ItemDiscountRateSpecified");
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
