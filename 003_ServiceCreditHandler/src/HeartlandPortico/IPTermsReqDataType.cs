namespace Service.CreditHandler.HeartlandPortico
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://Hps.Exchange.PosGateway")]
    public partial class IPTermsReqDataType : object, System.ComponentModel.INotifyPropertyChanged
    {

        private ProgramType programField;

        private VISPlanOptionsType vISPlanOptionsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public ProgramType Program
        {
            get
            {
                return this.programField;
            }
            set
            {
                this.programField = value;
                this.RaisePropertyChanged("Program");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public VISPlanOptionsType VISPlanOptions
        {
            get
            {
                return this.vISPlanOptionsField;
            }
            set
            {
                this.vISPlanOptionsField = value;
                this.RaisePropertyChanged("VISPlanOptions");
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
