namespace Service.CreditHandler.HeartlandPortico
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://Hps.Exchange.PosGateway")]
    public partial class CreditIncrementalAuthReqBlock1Type : object, System.ComponentModel.INotifyPropertyChanged
    {

        private long gatewayTxnIdField;

        private decimal amtField;

        private ExtraChargesDataType lodgingDataField;

        private ExtraChargeDetailAmtInfoDataType extraChargeDetailAmtInfoField;

        private AdditionalTxnFieldsType additionalTxnFieldsField;

        private CardOnFileDataType cardOnFileDataField;

        private string x_global_transaction_idField;

        private CurrConversionDataType currencyConversionField;

        private accountReferenceReqType accountReferenceReqField;

        private bool accountReferenceReqFieldSpecified;

        public CreditIncrementalAuthReqBlock1Type()
        {
            this.gatewayTxnIdField = ((long)(-1));
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        [System.ComponentModel.DefaultValueAttribute(typeof(long), "-1")]
        public long GatewayTxnId
        {
            get
            {
                return this.gatewayTxnIdField;
            }
            set
            {
                this.gatewayTxnIdField = value;
                this.RaisePropertyChanged("GatewayTxnId");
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
        public ExtraChargesDataType LodgingData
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
        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public ExtraChargeDetailAmtInfoDataType ExtraChargeDetailAmtInfo
        {
            get
            {
                return this.extraChargeDetailAmtInfoField;
            }
            set
            {
                this.extraChargeDetailAmtInfoField = value;
                this.RaisePropertyChanged("ExtraChargeDetailAmtInfo");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 4)]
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
        [System.Xml.Serialization.XmlElementAttribute(Order = 5)]
        public CardOnFileDataType CardOnFileData
        {
            get
            {
                return this.cardOnFileDataField;
            }
            set
            {
                this.cardOnFileDataField = value;
                this.RaisePropertyChanged("CardOnFileData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 6)]
        public string x_global_transaction_id
        {
            get
            {
                return this.x_global_transaction_idField;
            }
            set
            {
                this.x_global_transaction_idField = value;
                this.RaisePropertyChanged("x_global_transaction_id");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 7)]
        public CurrConversionDataType CurrencyConversion
        {
            get
            {
                return this.currencyConversionField;
            }
            set
            {
                this.currencyConversionField = value;
                this.RaisePropertyChanged("CurrencyConversion");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 8)]
        public accountReferenceReqType AccountReferenceReq
        {
            get
            {
                return this.accountReferenceReqField;
            }
            set
            {
                this.accountReferenceReqField = value;
                this.RaisePropertyChanged("AccountReferenceReq");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AccountReferenceReqSpecified
        {
            get
            {
                return this.accountReferenceReqFieldSpecified;
            }
            set
            {
                this.accountReferenceReqFieldSpecified = value;
                this.RaisePropertyChanged("AccountReferenceReqSpecified");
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
