namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class NTRSUserDataDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private long userAccountScoreField;
        
        private bool userAccountScoreFieldSpecified;
        
        private long userAccountUsageLengthField;
        
        private bool userAccountUsageLengthFieldSpecified;
        
        private long userTokensField;
        
        private bool userTokensFieldSpecified;
        
        private long userWalletsField;
        
        private bool userWalletsFieldSpecified;
        
        private string userCountryField;
        
        private bool newlyAddedField;
        
        private bool newlyAddedFieldSpecified;
        
        private long daysOnFileField;
        
        private bool daysOnFileFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long UserAccountScore {
            get {
                return this.userAccountScoreField;
            }
            set {
                this.userAccountScoreField = value;
                this.RaisePropertyChanged("UserAccountScore");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UserAccountScoreSpecified {
            get {
                return this.userAccountScoreFieldSpecified;
            }
            set {
                this.userAccountScoreFieldSpecified = value;
                this.RaisePropertyChanged("UserAccountScoreSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long UserAccountUsageLength {
            get {
                return this.userAccountUsageLengthField;
            }
            set {
                this.userAccountUsageLengthField = value;
                this.RaisePropertyChanged("UserAccountUsageLength");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UserAccountUsageLengthSpecified {
            get {
                return this.userAccountUsageLengthFieldSpecified;
            }
            set {
                this.userAccountUsageLengthFieldSpecified = value;
                this.RaisePropertyChanged("UserAccountUsageLengthSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public long UserTokens {
            get {
                return this.userTokensField;
            }
            set {
                this.userTokensField = value;
                this.RaisePropertyChanged("UserTokens");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UserTokensSpecified {
            get {
                return this.userTokensFieldSpecified;
            }
            set {
                this.userTokensFieldSpecified = value;
                this.RaisePropertyChanged("UserTokensSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public long UserWallets {
            get {
                return this.userWalletsField;
            }
            set {
                this.userWalletsField = value;
                this.RaisePropertyChanged("UserWallets");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool UserWalletsSpecified {
            get {
                return this.userWalletsFieldSpecified;
            }
            set {
                this.userWalletsFieldSpecified = value;
                this.RaisePropertyChanged("UserWalletsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public string UserCountry {
            get {
                return this.userCountryField;
            }
            set {
                this.userCountryField = value;
                this.RaisePropertyChanged("UserCountry");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public bool NewlyAdded {
            get {
                return this.newlyAddedField;
            }
            set {
                this.newlyAddedField = value;
                this.RaisePropertyChanged("NewlyAdded");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NewlyAddedSpecified {
            get {
                return this.newlyAddedFieldSpecified;
            }
            set {
                this.newlyAddedFieldSpecified = value;
                this.RaisePropertyChanged("NewlyAddedSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public long DaysOnFile {
            get {
                return this.daysOnFileField;
            }
            set {
                this.daysOnFileField = value;
                this.RaisePropertyChanged("DaysOnFile");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DaysOnFileSpecified {
            get {
                return this.daysOnFileFieldSpecified;
            }
            set {
                this.daysOnFileFieldSpecified = value;
                this.RaisePropertyChanged("DaysOnFileSpecified");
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
