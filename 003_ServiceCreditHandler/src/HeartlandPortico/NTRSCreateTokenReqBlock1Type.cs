namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class NTRSCreateTokenReqBlock1Type : object, System.ComponentModel.INotifyPropertyChanged {
        
        private CardDataType cardDataField;
        
        private string consumerIdField;
        
        private NTRSDeviceDataType nTRSDeviceDataField;
        
        private NTRSRiskDataType nTRSRiskDataField;
        
        private CardHolderDataDataType cardHolderDataField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public CardDataType CardData {
            get {
                return this.cardDataField;
            }
            set {
                this.cardDataField = value;
                this.RaisePropertyChanged("CardData");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string ConsumerId {
            get {
                return this.consumerIdField;
            }
            set {
                this.consumerIdField = value;
                this.RaisePropertyChanged("ConsumerId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public NTRSDeviceDataType NTRSDeviceData {
            get {
                return this.nTRSDeviceDataField;
            }
            set {
                this.nTRSDeviceDataField = value;
                this.RaisePropertyChanged("NTRSDeviceData");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public NTRSRiskDataType NTRSRiskData {
            get {
                return this.nTRSRiskDataField;
            }
            set {
                this.nTRSRiskDataField = value;
                this.RaisePropertyChanged("NTRSRiskData");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public CardHolderDataDataType CardHolderData {
            get {
                return this.cardHolderDataField;
            }
            set {
                this.cardHolderDataField = value;
                this.RaisePropertyChanged("CardHolderData");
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
