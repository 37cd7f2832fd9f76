namespace Service.CreditHandler.HeartlandPortico
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://Hps.Exchange.PosGateway")]
    public partial class CreditOfflineAuthReqBlock1Type : object, System.ComponentModel.INotifyPropertyChanged
    {

        private CardDataType cardDataField;

        private decimal amtField;

        private decimal gratuityAmtInfoField;

        private bool gratuityAmtInfoFieldSpecified;

        private booleanType cPCReqField;

        private bool cPCReqFieldSpecified;

        private string offlineAuthCodeField;

        private CardHolderDataType cardHolderDataField;

        private DirectMktDataType directMktDataField;

        private booleanType allowDupField;

        private bool allowDupFieldSpecified;

        private LodgingDataType lodgingDataField;

        private AutoSubstantiationType autoSubstantiationField;

        private AdditionalTxnFieldsType additionalTxnFieldsField;

        private eCommerceType ecommerceField;

        private bool ecommerceFieldSpecified;

        private decimal convenienceAmtInfoField;

        private bool convenienceAmtInfoFieldSpecified;

        private decimal shippingAmtInfoField;

        private bool shippingAmtInfoFieldSpecified;

        private decimal surchargeAmtInfoField;

        private bool surchargeAmtInfoFieldSpecified;

        private string eMVTagDataField;

        private TagDataType tagDataField;

        private CPCDataType cPCDataField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public CardDataType CardData
        {
            get
            {
                return this.cardDataField;
            }
            set
            {
                this.cardDataField = value;
                this.RaisePropertyChanged("CardData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public decimal Amt
        {
            get
            {
                return this.amtField;
            }
            set
            {
                this.amtField = value;
                this.RaisePropertyChanged("Amt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
        public decimal GratuityAmtInfo
        {
            get
            {
                return this.gratuityAmtInfoField;
            }
            set
            {
                this.gratuityAmtInfoField = value;
                this.RaisePropertyChanged("GratuityAmtInfo");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GratuityAmtInfoSpecified
        {
            get
            {
                return this.gratuityAmtInfoFieldSpecified;
            }
            set
            {
                this.gratuityAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged("GratuityAmtInfoSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public booleanType CPCReq
        {
            get
            {
                return this.cPCReqField;
            }
            set
            {
                this.cPCReqField = value;
                this.RaisePropertyChanged("CPCReq");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CPCReqSpecified
        {
            get
            {
                return this.cPCReqFieldSpecified;
            }
            set
            {
                this.cPCReqFieldSpecified = value;
                this.RaisePropertyChanged("CPCReqSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 4)]
        public string OfflineAuthCode
        {
            get
            {
                return this.offlineAuthCodeField;
            }
            set
            {
                this.offlineAuthCodeField = value;
                this.RaisePropertyChanged("OfflineAuthCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 5)]
        public CardHolderDataType CardHolderData
        {
            get
            {
                return this.cardHolderDataField;
            }
            set
            {
                this.cardHolderDataField = value;
                this.RaisePropertyChanged("CardHolderData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 6)]
        public DirectMktDataType DirectMktData
        {
            get
            {
                return this.directMktDataField;
            }
            set
            {
                this.directMktDataField = value;
                this.RaisePropertyChanged("DirectMktData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 7)]
        public booleanType AllowDup
        {
            get
            {
                return this.allowDupField;
            }
            set
            {
                this.allowDupField = value;
                this.RaisePropertyChanged("AllowDup");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AllowDupSpecified
        {
            get
            {
                return this.allowDupFieldSpecified;
            }
            set
            {
                this.allowDupFieldSpecified = value;
                this.RaisePropertyChanged("AllowDupSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 8)]
        public LodgingDataType LodgingData
        {
            get
            {
                return this.lodgingDataField;
            }
            set
            {
                this.lodgingDataField = value;
                this.RaisePropertyChanged("LodgingData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 9)]
        public AutoSubstantiationType AutoSubstantiation
        {
            get
            {
                return this.autoSubstantiationField;
            }
            set
            {
                this.autoSubstantiationField = value;
                this.RaisePropertyChanged("AutoSubstantiation");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 10)]
        public AdditionalTxnFieldsType AdditionalTxnFields
        {
            get
            {
                return this.additionalTxnFieldsField;
            }
            set
            {
                this.additionalTxnFieldsField = value;
                this.RaisePropertyChanged("AdditionalTxnFields");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 11)]
        public eCommerceType Ecommerce
        {
            get
            {
                return this.ecommerceField;
            }
            set
            {
                this.ecommerceField = value;
                this.RaisePropertyChanged("Ecommerce");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EcommerceSpecified
        {
            get
            {
                return this.ecommerceFieldSpecified;
            }
            set
            {
                this.ecommerceFieldSpecified = value;
                this.RaisePropertyChanged("EcommerceSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 12)]
        public decimal ConvenienceAmtInfo
        {
            get
            {
                return this.convenienceAmtInfoField;
            }
            set
            {
                this.convenienceAmtInfoField = value;
                this.RaisePropertyChanged("ConvenienceAmtInfo");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ConvenienceAmtInfoSpecified
        {
            get
            {
                return this.convenienceAmtInfoFieldSpecified;
            }
            set
            {
                this.convenienceAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged("ConvenienceAmtInfoSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 13)]
        public decimal ShippingAmtInfo
        {
            get
            {
                return this.shippingAmtInfoField;
            }
            set
            {
                this.shippingAmtInfoField = value;
                this.RaisePropertyChanged("ShippingAmtInfo");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ShippingAmtInfoSpecified
        {
            get
            {
                return this.shippingAmtInfoFieldSpecified;
            }
            set
            {
                this.shippingAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged("ShippingAmtInfoSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 14)]
        public decimal SurchargeAmtInfo
        {
            get
            {
                return this.surchargeAmtInfoField;
            }
            set
            {
                this.surchargeAmtInfoField = value;
                this.RaisePropertyChanged("SurchargeAmtInfo");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SurchargeAmtInfoSpecified
        {
            get
            {
                return this.surchargeAmtInfoFieldSpecified;
            }
            set
            {
                this.surchargeAmtInfoFieldSpecified = value;
                this.RaisePropertyChanged("SurchargeAmtInfoSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 15)]
        public string EMVTagData
        {
            get
            {
                return this.eMVTagDataField;
            }
            set
            {
                this.eMVTagDataField = value;
                this.RaisePropertyChanged("EMVTagData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 16)]
        public TagDataType TagData
        {
            get
            {
                return this.tagDataField;
            }
            set
            {
                this.tagDataField = value;
                this.RaisePropertyChanged("TagData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 17)]
        public CPCDataType CPCData
        {
            get
            {
                return this.cPCDataField;
            }
            set
            {
                this.cPCDataField = value;
                this.RaisePropertyChanged("CPCData");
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
}
