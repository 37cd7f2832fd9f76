namespace Service.CreditHandler.HeartlandPortico
{
    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace="http://Hps.Exchange.PosGateway", IsNullable=false)]
    public class PosRequest : object, System.ComponentModel.INotifyPropertyChanged
    {

        private PosRequestHeaderType headerField;

        private PosRequestTransactionType transactionField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public PosRequestHeaderType Header
        {
            get
            {
                return this.headerField;
            }
            set
            {
                this.headerField = value;
                this.RaisePropertyChanged("Header");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public PosRequestTransactionType Transaction
        {
            get
            {
                return this.transactionField;
            }
            set
            {
                this.transactionField = value;
                this.RaisePropertyChanged("Transaction");
            }
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;

        protected void RaisePropertyChanged(string propertyName)
        {
            System.ComponentModel.PropertyChangedEventHandler propertyChanged = this.PropertyChanged;
            if ((propertyChanged != null))
            {
                propertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(propertyName));
            }
        }
    }
}
