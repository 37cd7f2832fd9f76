namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class NTRSDeviceDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private string nTRSDeviceTypeField;
        
        private string nTRSDevicePlatformField;
        
        private string osVersionField;
        
        private string nTRSDeviceLanguageField;
        
        private string nTRSDeviceLocaleField;
        
        private string nTRSDeviceNameField;
        
        private string nTRSDeviceLocationField;
        
        private string nTRSDeviceLocationExtendedField;
        
        private string nTRSDevicePhoneNumberField;
        
        private string nTRSDeviceIpField;
        
        private string brandField;
        
        private string manufacturerField;
        
        private string modelField;
        
        private string networkTypeField;
        
        private string imeiNumberField;
        
        private string nTRSDeviceTimeZoneField;
        
        private string walletAccountEmailField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string NTRSDeviceType {
            get {
                return this.nTRSDeviceTypeField;
            }
            set {
                this.nTRSDeviceTypeField = value;
                this.RaisePropertyChanged("NTRSDeviceType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string NTRSDevicePlatform {
            get {
                return this.nTRSDevicePlatformField;
            }
            set {
                this.nTRSDevicePlatformField = value;
                this.RaisePropertyChanged("NTRSDevicePlatform");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string OsVersion {
            get {
                return this.osVersionField;
            }
            set {
                this.osVersionField = value;
                this.RaisePropertyChanged("OsVersion");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string NTRSDeviceLanguage {
            get {
                return this.nTRSDeviceLanguageField;
            }
            set {
                this.nTRSDeviceLanguageField = value;
                this.RaisePropertyChanged("NTRSDeviceLanguage");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string NTRSDeviceLocale {
            get {
                return this.nTRSDeviceLocaleField;
            }
            set {
                this.nTRSDeviceLocaleField = value;
                this.RaisePropertyChanged("NTRSDeviceLocale");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string NTRSDeviceName {
            get {
                return this.nTRSDeviceNameField;
            }
            set {
                this.nTRSDeviceNameField = value;
                this.RaisePropertyChanged("NTRSDeviceName");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string NTRSDeviceLocation {
            get {
                return this.nTRSDeviceLocationField;
            }
            set {
                this.nTRSDeviceLocationField = value;
                this.RaisePropertyChanged("NTRSDeviceLocation");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string NTRSDeviceLocationExtended {
            get {
                return this.nTRSDeviceLocationExtendedField;
            }
            set {
                this.nTRSDeviceLocationExtendedField = value;
                this.RaisePropertyChanged("NTRSDeviceLocationExtended");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=8)]
        public string NTRSDevicePhoneNumber {
            get {
                return this.nTRSDevicePhoneNumberField;
            }
            set {
                this.nTRSDevicePhoneNumberField = value;
                this.RaisePropertyChanged("NTRSDevicePhoneNumber");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=9)]
        public string NTRSDeviceIp {
            get {
                return this.nTRSDeviceIpField;
            }
            set {
                this.nTRSDeviceIpField = value;
                this.RaisePropertyChanged("NTRSDeviceIp");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=10)]
        public string Brand {
            get {
                return this.brandField;
            }
            set {
                this.brandField = value;
                this.RaisePropertyChanged("Brand");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=11)]
        public string Manufacturer {
            get {
                return this.manufacturerField;
            }
            set {
                this.manufacturerField = value;
                this.RaisePropertyChanged("Manufacturer");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=12)]
        public string Model {
            get {
                return this.modelField;
            }
            set {
                this.modelField = value;
                this.RaisePropertyChanged("Model");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=13)]
        public string NetworkType {
            get {
                return this.networkTypeField;
            }
            set {
                this.networkTypeField = value;
                this.RaisePropertyChanged("NetworkType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=14)]
        public string ImeiNumber {
            get {
                return this.imeiNumberField;
            }
            set {
                this.imeiNumberField = value;
                this.RaisePropertyChanged("ImeiNumber");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=15)]
        public string NTRSDeviceTimeZone {
            get {
                return this.nTRSDeviceTimeZoneField;
            }
            set {
                this.nTRSDeviceTimeZoneField = value;
                this.RaisePropertyChanged("NTRSDeviceTimeZone");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=16)]
        public string WalletAccountEmail {
            get {
                return this.walletAccountEmailField;
            }
            set {
                this.walletAccountEmailField = value;
                this.RaisePropertyChanged("WalletAccountEmail");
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
