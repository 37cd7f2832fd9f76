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
public class FeeInfoType : object, System.ComponentModel.INotifyPropertyChanged {
    
    private string typeField;
    
    private decimal ratePercentageField;
    
    private int flatFeeField;
    
    public FeeInfoType() {
        this.ratePercentageField = decimal.MinusOne;
        this.flatFeeField = -1;
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=0)]
    public string Type {
        get {
            return this.typeField;
        }
        set {
            this.typeField = value;
            this.RaisePropertyChanged("Type");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=1)]
    [System.ComponentModel.DefaultValueAttribute(typeof(decimal), "-1")]
    public decimal RatePercentage {
        get {
            return this.ratePercentageField;
        }
        set {
            this.ratePercentageField = value;
            this.RaisePropertyChanged("RatePercentage");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=2)]
    [System.ComponentModel.DefaultValueAttribute(-1)]
    public int FlatFee {
        get {
            return this.flatFeeField;
        }
        set {
            this.flatFeeField = value;
            this.RaisePropertyChanged("FlatFee");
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
