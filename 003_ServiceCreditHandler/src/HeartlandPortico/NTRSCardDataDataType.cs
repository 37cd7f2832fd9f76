namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class NTRSCardDataDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private long cardScoreField;
        
        private bool cardScoreFieldSpecified;
        
        private long cardUsageLengthField;
        
        private bool cardUsageLengthFieldSpecified;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long CardScore {
            get {
                return this.cardScoreField;
            }
            set {
                this.cardScoreField = value;
                this.RaisePropertyChanged("CardScore");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CardScoreSpecified {
            get {
                return this.cardScoreFieldSpecified;
            }
            set {
                this.cardScoreFieldSpecified = value;
                this.RaisePropertyChanged("CardScoreSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long CardUsageLength {
            get {
                return this.cardUsageLengthField;
            }
            set {
                this.cardUsageLengthField = value;
                this.RaisePropertyChanged("CardUsageLength");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool CardUsageLengthSpecified {
            get {
                return this.cardUsageLengthFieldSpecified;
            }
            set {
                this.cardUsageLengthFieldSpecified = value;
                this.RaisePropertyChanged("CardUsageLengthSpecified");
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
