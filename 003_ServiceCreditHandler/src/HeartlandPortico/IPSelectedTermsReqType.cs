namespace Service.CreditHandler.HeartlandPortico {
    using System.Xml.Serialization;

    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    public class IPSelectedTermsReqType : object, System.ComponentModel.INotifyPropertyChanged {
        
        private programType programField;
        
        private bool programFieldSpecified;
        
        private sipOptionsType sIPOptionsField;
        
        private bool sIPOptionsFieldSpecified;
        
        private installmentPlanType installmentPlanField;
        
        private bool installmentPlanFieldSpecified;
        
        private int gracePeriodField;
        
        private bool gracePeriodFieldSpecified;
        
        private int nbrInstallmentsField;
        
        private bool nbrInstallmentsFieldSpecified;
        
        private string planIdField;
        
        private string termsConditionVersionField;
        
        private string termsConditionLanguageField;
        
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public programType Program {
            get {
                return this.programField;
            }
            set {
                this.programField = value;
                this.RaisePropertyChanged("Program");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ProgramSpecified {
            get {
                return this.programFieldSpecified;
            }
            set {
                this.programFieldSpecified = value;
                this.RaisePropertyChanged("ProgramSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public sipOptionsType SIPOptions {
            get {
                return this.sIPOptionsField;
            }
            set {
                this.sIPOptionsField = value;
                this.RaisePropertyChanged("SIPOptions");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool SIPOptionsSpecified {
            get {
                return this.sIPOptionsFieldSpecified;
            }
            set {
                this.sIPOptionsFieldSpecified = value;
                this.RaisePropertyChanged("SIPOptionsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public installmentPlanType InstallmentPlan {
            get {
                return this.installmentPlanField;
            }
            set {
                this.installmentPlanField = value;
                this.RaisePropertyChanged("InstallmentPlan");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool InstallmentPlanSpecified {
            get {
                return this.installmentPlanFieldSpecified;
            }
            set {
                this.installmentPlanFieldSpecified = value;
                this.RaisePropertyChanged("InstallmentPlanSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int GracePeriod {
            get {
                return this.gracePeriodField;
            }
            set {
                this.gracePeriodField = value;
                this.RaisePropertyChanged("GracePeriod");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool GracePeriodSpecified {
            get {
                return this.gracePeriodFieldSpecified;
            }
            set {
                this.gracePeriodFieldSpecified = value;
                this.RaisePropertyChanged("GracePeriodSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int NbrInstallments {
            get {
                return this.nbrInstallmentsField;
            }
            set {
                this.nbrInstallmentsField = value;
                this.RaisePropertyChanged("NbrInstallments");
            }
        }
        
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool NbrInstallmentsSpecified {
            get {
                return this.nbrInstallmentsFieldSpecified;
            }
            set {
                this.nbrInstallmentsFieldSpecified = value;
                this.RaisePropertyChanged("NbrInstallmentsSpecified");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string PlanId {
            get {
                return this.planIdField;
            }
            set {
                this.planIdField = value;
                this.RaisePropertyChanged("PlanId");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public string TermsConditionVersion {
            get {
                return this.termsConditionVersionField;
            }
            set {
                this.termsConditionVersionField = value;
                this.RaisePropertyChanged("TermsConditionVersion");
            }
        }
        
        [System.Xml.Serialization.XmlElementAttribute(Order=7)]
        public string TermsConditionLanguage {
            get {
                return this.termsConditionLanguageField;
            }
            set {
                this.termsConditionLanguageField = value;
                this.RaisePropertyChanged("TermsConditionLanguage");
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
