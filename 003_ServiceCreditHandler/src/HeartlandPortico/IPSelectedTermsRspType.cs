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
public class IPSelectedTermsRspType : object, System.ComponentModel.INotifyPropertyChanged {
    
    private string issuerNameField;
    
    private string authorizedTermsField;

    [System.Xml.Serialization.XmlElementAttribute(Order=0)]
    public string IssuerName {
        get {
            return this.issuerNameField;
        }
        set {
            this.issuerNameField = value;
            this.RaisePropertyChanged("IssuerName");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=1)]
    public string AuthorizedTerms {
        get {
            return this.authorizedTermsField;
        }
        set {
            this.authorizedTermsField = value;
            this.RaisePropertyChanged("AuthorizedTerms");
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
