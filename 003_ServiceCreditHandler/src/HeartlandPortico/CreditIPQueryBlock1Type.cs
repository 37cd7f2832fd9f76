namespace Service.CreditHandler.HeartlandPortico
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://Hps.Exchange.PosGateway")]
    public partial class CreditIPQueryBlock1Type : object, System.ComponentModel.INotifyPropertyChanged
    {

        private CardDataType cardDataField;

        private decimal amtField;

        private booleanType cPCReqField;

        private bool cPCReqFieldSpecified;

        private CardHolderDataType cardHolderDataField;

        private string paymentMethodKeyField;

        private eCommerceType ecommerceField;

        private bool ecommerceFieldSpecified;

        private EMVDataType eMVDataField;

        private TagDataType tagDataField;

        private IPTermsReqDataType iPTermsField;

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
        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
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
        [System.Xml.Serialization.XmlElementAttribute(Order = 4)]
        public string PaymentMethodKey
        {
            get
            {
                return this.paymentMethodKeyField;
            }
            set
            {
                this.paymentMethodKeyField = value;
                this.RaisePropertyChanged("PaymentMethodKey");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 5)]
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
        [System.Xml.Serialization.XmlElementAttribute(Order = 6)]
        public EMVDataType EMVData
        {
            get
            {
                return this.eMVDataField;
            }
            set
            {
                this.eMVDataField = value;
                this.RaisePropertyChanged("EMVData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 7)]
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
        [System.Xml.Serialization.XmlElementAttribute(Order = 8)]
        public IPTermsReqDataType IPTerms
        {
            get
            {
                return this.iPTermsField;
            }
            set
            {
                this.iPTermsField = value;
                this.RaisePropertyChanged("IPTerms");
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
