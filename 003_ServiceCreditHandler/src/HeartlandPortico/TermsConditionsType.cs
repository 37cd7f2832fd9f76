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
public class TermsConditionsType : object, System.ComponentModel.INotifyPropertyChanged {
    
    private string urlField;
    
    private string versionField;
    
    private string textField;
    
    private string languageCodeField;

    [System.Xml.Serialization.XmlElementAttribute(Order=0)]
    public string Url {
        get {
            return this.urlField;
        }
        set {
            this.urlField = value;
            this.RaisePropertyChanged("Url");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=1)]
    public string Version {
        get {
            return this.versionField;
        }
        set {
            this.versionField = value;
            this.RaisePropertyChanged("Version");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=2)]
    public string Text {
        get {
            return this.textField;
        }
        set {
            this.textField = value;
            this.RaisePropertyChanged("Text");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=3)]
    public string LanguageCode {
        get {
            return this.languageCodeField;
        }
        set {
            this.languageCodeField = value;
            this.RaisePropertyChanged("LanguageCode");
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
