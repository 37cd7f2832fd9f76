namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class NTRSRiskDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private NTRSWalletDataType nTRSWalletDataField;
        
        private NTRSCardDataDataType nTRSCardDataField;
        
        private NTRSDeviceDataDataType nTRSDeviceDataField;
        
        private NTRSUserDataDataType nTRSUserDataField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public NTRSWalletDataType NTRSWalletData {
            get {
                return this.nTRSWalletDataField;
            }
            set {
                this.nTRSWalletDataField = value;
                this.RaisePropertyChanged("NTRSWalletData");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public NTRSCardDataDataType NTRSCardData {
            get {
                return this.nTRSCardDataField;
            }
            set {
                this.nTRSCardDataField = value;
                this.RaisePropertyChanged("NTRSCardData");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public NTRSDeviceDataDataType NTRSDeviceData {
            get {
                return this.nTRSDeviceDataField;
            }
            set {
                this.nTRSDeviceDataField = value;
                this.RaisePropertyChanged("NTRSDeviceData");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public NTRSUserDataDataType NTRSUserData {
            get {
                return this.nTRSUserDataField;
            }
            set {
                this.nTRSUserDataField = value;
                this.RaisePropertyChanged("NTRSUserData");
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
