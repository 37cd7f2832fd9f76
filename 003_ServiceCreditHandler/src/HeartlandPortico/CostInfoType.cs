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
public class CostInfoType : object, System.ComponentModel.INotifyPropertyChanged {
    
    private decimal annualPercentageRateField;
    
    private FeeInfoType[] feeInfoField;
    
    private int totalPlanCostField;
    
    private int totalFeesField;
    
    private int totalUpfrontFeesField;
    
    private int totalRecurringFeesField;
    
    private FirstInstallmentType firstInstallmentField;
    
    private LastInstallmentType lastInstallmentField;
    
    private string currencyField;
    
    public CostInfoType() {
        this.annualPercentageRateField = decimal.MinusOne;
        this.totalPlanCostField = -1;
        this.totalFeesField = -1;
        this.totalUpfrontFeesField = -1;
        this.totalRecurringFeesField = -1;
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=0)]
    [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "-1")]
    public decimal AnnualPercentageRate {
        get {
            return this.annualPercentageRateField;
        }
        set {
            this.annualPercentageRateField = value;
            this.RaisePropertyChanged("AnnualPercentageRate");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute("FeeInfo", Order=1)]
    public FeeInfoType[] FeeInfo {
        get {
            return this.feeInfoField;
        }
        set {
            this.feeInfoField = value;
            this.RaisePropertyChanged("FeeInfo");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=2)]
    [System.ComponentModel.DefaultValueAttribute(-1)]
    public int TotalPlanCost {
        get {
            return this.totalPlanCostField;
        }
        set {
            this.totalPlanCostField = value;
            this.RaisePropertyChanged("TotalPlanCost");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=3)]
    [System.ComponentModel.DefaultValueAttribute(-1)]
    public int TotalFees {
        get {
            return this.totalFeesField;
        }
        set {
            this.totalFeesField = value;
            this.RaisePropertyChanged("TotalFees");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=4)]
    [System.ComponentModel.DefaultValueAttribute(-1)]
    public int TotalUpfrontFees {
        get {
            return this.totalUpfrontFeesField;
        }
        set {
            this.totalUpfrontFeesField = value;
            this.RaisePropertyChanged("TotalUpfrontFees");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=5)]
    [System.ComponentModel.DefaultValueAttribute(-1)]
    public int TotalRecurringFees {
        get {
            return this.totalRecurringFeesField;
        }
        set {
            this.totalRecurringFeesField = value;
            this.RaisePropertyChanged("TotalRecurringFees");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=6)]
    public FirstInstallmentType FirstInstallment {
        get {
            return this.firstInstallmentField;
        }
        set {
            this.firstInstallmentField = value;
            this.RaisePropertyChanged("FirstInstallment");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=7)]
    public LastInstallmentType LastInstallment {
        get {
            return this.lastInstallmentField;
        }
        set {
            this.lastInstallmentField = value;
            this.RaisePropertyChanged("LastInstallment");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=8)]
    public string Currency {
        get {
            return this.currencyField;
        }
        set {
            this.currencyField = value;
            this.RaisePropertyChanged("Currency");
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
