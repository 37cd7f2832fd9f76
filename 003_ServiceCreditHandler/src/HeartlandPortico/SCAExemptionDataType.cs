namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class SCAExemptionDataType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private SCAExemptionTypeType sCAExemptionTypeField;
        
        private string sCAVisaMerchantIdField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public SCAExemptionTypeType SCAExemptionType {
            get {
                return this.sCAExemptionTypeField;
            }
            set {
                this.sCAExemptionTypeField = value;
                this.RaisePropertyChanged("SCAExemptionType");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string SCAVisaMerchantId {
            get {
                return this.sCAVisaMerchantIdField;
            }
            set {
                this.sCAVisaMerchantIdField = value;
                this.RaisePropertyChanged("SCAVisaMerchantId");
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
