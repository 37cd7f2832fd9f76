namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class CardHolderDataDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string cardHolderFirstNameField;
        
        private string cardHolderLastNameField;
        
        private string cardHolderAddrField;
        
        private string cardHolderCityField;
        
        private string cardHolderStateField;
        
        private string cardHolderZipField;
        
        private string cardHolderCountryCodeField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CardHolderFirstName {
            get {
                return this.cardHolderFirstNameField;
            }
            set {
                this.cardHolderFirstNameField = value;
                this.RaisePropertyChanged("CardHolderFirstName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string CardHolderLastName {
            get {
                return this.cardHolderLastNameField;
            }
            set {
                this.cardHolderLastNameField = value;
                this.RaisePropertyChanged("CardHolderLastName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string CardHolderAddr {
            get {
                return this.cardHolderAddrField;
            }
            set {
                this.cardHolderAddrField = value;
                this.RaisePropertyChanged("CardHolderAddr");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string CardHolderCity {
            get {
                return this.cardHolderCityField;
            }
            set {
                this.cardHolderCityField = value;
                this.RaisePropertyChanged("CardHolderCity");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string CardHolderState {
            get {
                return this.cardHolderStateField;
            }
            set {
                this.cardHolderStateField = value;
                this.RaisePropertyChanged("CardHolderState");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string CardHolderZip {
            get {
                return this.cardHolderZipField;
            }
            set {
                this.cardHolderZipField = value;
                this.RaisePropertyChanged("CardHolderZip");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string CardHolderCountryCode {
            get {
                return this.cardHolderCountryCodeField;
            }
            set {
                this.cardHolderCountryCodeField = value;
                this.RaisePropertyChanged("CardHolderCountryCode");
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
