namespace Service.CreditHandler.HeartlandPortico
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://Hps.Exchange.PosGateway")]
    public partial class CreditCaptureReqBlock1Type : object, System.ComponentModel.INotifyPropertyChanged
    {

        private long gatewayTxnIdField;

        private decimal amtField;

        private booleanType fullyCapturedField;

        private bool fullyCapturedFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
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
        public booleanType FullyCaptured
        {
            get
            {
                return this.fullyCapturedField;
            }
            set
            {
                this.fullyCapturedField = value;
                this.RaisePropertyChanged("FullyCaptured");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool FullyCapturedSpecified
        {
            get
            {
                return this.fullyCapturedFieldSpecified;
            }
            set
            {
                this.fullyCapturedFieldSpecified = value;
                this.RaisePropertyChanged("FullyCapturedSpecified");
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
