namespace Service.CreditHandler.HeartlandPortico
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://Hps.Exchange.PosGateway")]
    public partial class PosCreditCPCEditReqType : object, System.ComponentModel.INotifyPropertyChanged
    {

        private long gatewayTxnIdField;

        private CPCDataType cPCDataField;

        private string x_global_transaction_idField;

        private CorporateDataType corporateDataField;

        public PosCreditCPCEditReqType()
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

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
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
        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public CorporateDataType CorporateData
        {
            get
            {
                return this.corporateDataField;
            }
            set
            {
                this.corporateDataField = value;
                this.RaisePropertyChanged("CorporateData");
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
