namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;
    
    
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class NTRSGetTokenCryptogramReqBlock1Type : object, System.ComponentModel.INotifyPropertyChanged {
        
        private long nTRSTokenField;
        
        private decimal amtField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long NTRSToken {
            get {
                return this.nTRSTokenField;
            }
            set {
                this.nTRSTokenField = value;
                this.RaisePropertyChanged("NTRSToken");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public decimal Amt {
            get {
                return this.amtField;
            }
            set {
                this.amtField = value;
                this.RaisePropertyChanged("Amt");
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
