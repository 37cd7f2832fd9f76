namespace Service.CreditHandler.HeartlandPortico
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class PosResponseHeaderType : object, System.ComponentModel.INotifyPropertyChanged
    {

        private long gatewayTxnIdField;

        private int gatewayRspCodeField;

        private string gatewayRspMsgField;

        private System.DateTime rspDTField;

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
        public int GatewayRspCode
        {
            get
            {
                return this.gatewayRspCodeField;
            }
            set
            {
                this.gatewayRspCodeField = value;
                this.RaisePropertyChanged("GatewayRspCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
        public string GatewayRspMsg
        {
            get
            {
                return this.gatewayRspMsgField;
            }
            set
            {
                this.gatewayRspMsgField = value;
                this.RaisePropertyChanged("GatewayRspMsg");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public System.DateTime RspDT
        {
            get
            {
                return this.rspDTField;
            }
            set
            {
                this.rspDTField = value;
                this.RaisePropertyChanged("RspDT");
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
