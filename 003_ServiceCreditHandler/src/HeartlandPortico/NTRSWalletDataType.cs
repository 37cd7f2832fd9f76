namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class NTRSWalletDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private long walletScoreField;
        
        private bool walletScoreFieldSpecified;
        
        private long walletAccountLengthField;
        
        private bool walletAccountLengthFieldSpecified;
        
        private long walletTransactionsField;
        
        private bool walletTransactionsFieldSpecified;
        
        private bool walletNameMatchesCardholderNameField;
        
        private bool walletNameMatchesCardholderNameFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long WalletScore {
            get {
                return this.walletScoreField;
            }
            set {
                this.walletScoreField = value;
                this.RaisePropertyChanged("WalletScore");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WalletScoreSpecified {
            get {
                return this.walletScoreFieldSpecified;
            }
            set {
                this.walletScoreFieldSpecified = value;
                this.RaisePropertyChanged("WalletScoreSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long WalletAccountLength {
            get {
                return this.walletAccountLengthField;
            }
            set {
                this.walletAccountLengthField = value;
                this.RaisePropertyChanged("WalletAccountLength");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WalletAccountLengthSpecified {
            get {
                return this.walletAccountLengthFieldSpecified;
            }
            set {
                this.walletAccountLengthFieldSpecified = value;
                this.RaisePropertyChanged("WalletAccountLengthSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public long WalletTransactions {
            get {
                return this.walletTransactionsField;
            }
            set {
                this.walletTransactionsField = value;
                this.RaisePropertyChanged("WalletTransactions");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WalletTransactionsSpecified {
            get {
                return this.walletTransactionsFieldSpecified;
            }
            set {
                this.walletTransactionsFieldSpecified = value;
                this.RaisePropertyChanged("WalletTransactionsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public bool WalletNameMatchesCardholderName {
            get {
                return this.walletNameMatchesCardholderNameField;
            }
            set {
                this.walletNameMatchesCardholderNameField = value;
                this.RaisePropertyChanged("WalletNameMatchesCardholderName");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool WalletNameMatchesCardholderNameSpecified {
            get {
                return this.walletNameMatchesCardholderNameFieldSpecified;
            }
            set {
                this.walletNameMatchesCardholderNameFieldSpecified = value;
                this.RaisePropertyChanged("WalletNameMatchesCardholderNameSpecified");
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
