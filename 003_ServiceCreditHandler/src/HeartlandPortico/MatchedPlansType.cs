namespace Service.CreditHandler.HeartlandPortico;

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml;
using System.Xml.Serialization;

[Serializable]
[System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
public class MatchedPlansType : object, System.ComponentModel.INotifyPropertyChanged {
    
    private string planNameField;
    
    private string planTypeField;
    
    private int nbrOfInstallmentsField;
    
    private string installmentFrequencyField;
    
    private TermsConditionsType[] termsConditionsField;
    
    private CostInfoType costInfoField;
    
    private string planIdField;
    
    public MatchedPlansType() {
        this.nbrOfInstallmentsField = -1;
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=0)]
    public string PlanName {
        get {
            return this.planNameField;
        }
        set {
            this.planNameField = value;
            this.RaisePropertyChanged("PlanName");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=1)]
    public string PlanType {
        get {
            return this.planTypeField;
        }
        set {
            this.planTypeField = value;
            this.RaisePropertyChanged("PlanType");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=2)]
    [System.ComponentModel.DefaultValueAttribute(-1)]
    public int NbrOfInstallments {
        get {
            return this.nbrOfInstallmentsField;
        }
        set {
            this.nbrOfInstallmentsField = value;
            this.RaisePropertyChanged("NbrOfInstallments");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=3)]
    public string InstallmentFrequency {
        get {
            return this.installmentFrequencyField;
        }
        set {
            this.installmentFrequencyField = value;
            this.RaisePropertyChanged("InstallmentFrequency");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("TermsConditions", Order=4)]
    public TermsConditionsType[] TermsConditions {
        get {
            return this.termsConditionsField;
        }
        set {
            this.termsConditionsField = value;
            this.RaisePropertyChanged("TermsConditions");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=5)]
    public CostInfoType CostInfo {
        get {
            return this.costInfoField;
        }
        set {
            this.costInfoField = value;
            this.RaisePropertyChanged("CostInfo");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=6)]
    public string PlanId {
        get {
            return this.planIdField;
        }
        set {
            this.planIdField = value;
            this.RaisePropertyChanged("PlanId");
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
