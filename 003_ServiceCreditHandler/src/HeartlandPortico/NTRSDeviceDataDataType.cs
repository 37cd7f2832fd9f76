namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class NTRSDeviceDataDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private long nTRSDeviceScoreField;
        
        private bool nTRSDeviceScoreFieldSpecified;
        
        private long nTRSDeviceUseLengthField;
        
        private bool nTRSDeviceUseLengthFieldSpecified;
        
        private long tokensOnDeviceField;
        
        private bool tokensOnDeviceFieldSpecified;
        
        private string nTRSDeviceCountryField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long NTRSDeviceScore {
            get {
                return this.nTRSDeviceScoreField;
            }
            set {
                this.nTRSDeviceScoreField = value;
                this.RaisePropertyChanged("NTRSDeviceScore");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NTRSDeviceScoreSpecified {
            get {
                return this.nTRSDeviceScoreFieldSpecified;
            }
            set {
                this.nTRSDeviceScoreFieldSpecified = value;
                this.RaisePropertyChanged("NTRSDeviceScoreSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long NTRSDeviceUseLength {
            get {
                return this.nTRSDeviceUseLengthField;
            }
            set {
                this.nTRSDeviceUseLengthField = value;
                this.RaisePropertyChanged("NTRSDeviceUseLength");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NTRSDeviceUseLengthSpecified {
            get {
                return this.nTRSDeviceUseLengthFieldSpecified;
            }
            set {
                this.nTRSDeviceUseLengthFieldSpecified = value;
                this.RaisePropertyChanged("NTRSDeviceUseLengthSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public long TokensOnDevice {
            get {
                return this.tokensOnDeviceField;
            }
            set {
                this.tokensOnDeviceField = value;
                this.RaisePropertyChanged("TokensOnDevice");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TokensOnDeviceSpecified {
            get {
                return this.tokensOnDeviceFieldSpecified;
            }
            set {
                this.tokensOnDeviceFieldSpecified = value;
                this.RaisePropertyChanged("TokensOnDeviceSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string NTRSDeviceCountry {
            get {
                return this.nTRSDeviceCountryField;
            }
            set {
                this.nTRSDeviceCountryField = value;
                this.RaisePropertyChanged("NTRSDeviceCountry");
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
