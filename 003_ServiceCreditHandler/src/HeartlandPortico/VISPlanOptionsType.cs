namespace Service.CreditHandler.HeartlandPortico
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = "http://Hps.Exchange.PosGateway")]
    public partial class VISPlanOptionsType : object, System.ComponentModel.INotifyPropertyChanged
    {

        private bool returnAllEligiblePlansField;

        private bool returnAllEligiblePlansFieldSpecified;

        private PlanOptionType planTypeField;

        private bool planTypeFieldSpecified;

        private int maxTermMonthsField;

        private bool maxTermMonthsFieldSpecified;

        private int amountThresholdField;

        private bool amountThresholdFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public bool ReturnAllEligiblePlans
        {
            get
            {
                return this.returnAllEligiblePlansField;
            }
            set
            {
                this.returnAllEligiblePlansField = value;
                this.RaisePropertyChanged("ReturnAllEligiblePlans");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReturnAllEligiblePlansSpecified
        {
            get
            {
                return this.returnAllEligiblePlansFieldSpecified;
            }
            set
            {
                this.returnAllEligiblePlansFieldSpecified = value;
                this.RaisePropertyChanged("ReturnAllEligiblePlansSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public PlanOptionType PlanType
        {
            get
            {
                return this.planTypeField;
            }
            set
            {
                this.planTypeField = value;
                this.RaisePropertyChanged("PlanType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool PlanTypeSpecified
        {
            get
            {
                return this.planTypeFieldSpecified;
            }
            set
            {
                this.planTypeFieldSpecified = value;
                this.RaisePropertyChanged("PlanTypeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
        public int MaxTermMonths
        {
            get
            {
                return this.maxTermMonthsField;
            }
            set
            {
                this.maxTermMonthsField = value;
                this.RaisePropertyChanged("MaxTermMonths");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool MaxTermMonthsSpecified
        {
            get
            {
                return this.maxTermMonthsFieldSpecified;
            }
            set
            {
                this.maxTermMonthsFieldSpecified = value;
                this.RaisePropertyChanged("MaxTermMonthsSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public int AmountThreshold
        {
            get
            {
                return this.amountThresholdField;
            }
            set
            {
                this.amountThresholdField = value;
                this.RaisePropertyChanged("AmountThreshold");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool AmountThresholdSpecified
        {
            get
            {
                return this.amountThresholdFieldSpecified;
            }
            set
            {
                this.amountThresholdFieldSpecified = value;
                this.RaisePropertyChanged("AmountThresholdSpecified");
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
