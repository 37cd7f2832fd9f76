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
public class DebitMacRspType : object, System.ComponentModel.INotifyPropertyChanged {
    
    private string transactionCodeField;
    
    private string transmissionNumberField;
    
    private string bankResponseCodeField;
    
    private string macKeyField;
    
    private string pinKeyField;
    
    private string fieldKeyField;
    
    private string traceNumberField;
    
    private string messageAuthenticationCodeField;

    [System.Xml.Serialization.XmlElementAttribute(Order=0)]
    public string TransactionCode {
        get {
            return this.transactionCodeField;
        }
        set {
            this.transactionCodeField = value;
            this.RaisePropertyChanged("TransactionCode");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=1)]
    public string TransmissionNumber {
        get {
            return this.transmissionNumberField;
        }
        set {
            this.transmissionNumberField = value;
            this.RaisePropertyChanged("TransmissionNumber");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=2)]
    public string BankResponseCode {
        get {
            return this.bankResponseCodeField;
        }
        set {
            this.bankResponseCodeField = value;
            this.RaisePropertyChanged("BankResponseCode");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=3)]
    public string MacKey {
        get {
            return this.macKeyField;
        }
        set {
            this.macKeyField = value;
            this.RaisePropertyChanged("MacKey");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=4)]
    public string PinKey {
        get {
            return this.pinKeyField;
        }
        set {
            this.pinKeyField = value;
            this.RaisePropertyChanged("PinKey");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=5)]
    public string FieldKey {
        get {
            return this.fieldKeyField;
        }
        set {
            this.fieldKeyField = value;
            this.RaisePropertyChanged("FieldKey");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=6)]
    public string TraceNumber {
        get {
            return this.traceNumberField;
        }
        set {
            this.traceNumberField = value;
            this.RaisePropertyChanged("TraceNumber");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=7)]
    public string MessageAuthenticationCode {
        get {
            return this.messageAuthenticationCodeField;
        }
        set {
            this.messageAuthenticationCodeField = value;
            this.RaisePropertyChanged("MessageAuthenticationCode");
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
