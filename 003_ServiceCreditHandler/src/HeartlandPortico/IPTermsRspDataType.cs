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
public class IPTermsRspDataType : object, System.ComponentModel.INotifyPropertyChanged {
    
    private ProgramType programField;
    
    private string termOptionsField;
    
    private MatchedPlansType[] vISEligiblePlansField;

    [System.Xml.Serialization.XmlElementAttribute(Order=0)]
    public ProgramType Program {
        get {
            return this.programField;
        }
        set {
            this.programField = value;
            this.RaisePropertyChanged("Program");
        }
    }
    
    [System.Xml.Serialization.XmlElementAttribute(Order=1)]
    public string TermOptions {
        get {
            return this.termOptionsField;
        }
        set {
            this.termOptionsField = value;
            this.RaisePropertyChanged("TermOptions");
        }
    }
    
    [System.Xml.Serialization.XmlArrayAttribute(Order=2)]
    [System.Xml.Serialization.XmlArrayItemAttribute("EligiblePlans", IsNullable=false)]
    public MatchedPlansType[] VISEligiblePlans {
        get {
            return this.vISEligiblePlansField;
        }
        set {
            this.vISEligiblePlansField = value;
            this.RaisePropertyChanged("VISEligiblePlans");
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
