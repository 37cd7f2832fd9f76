using System;
using System.CodeDom.Compiler;
using System.ComponentModel;
using System.Diagnostics;
using System.Xml.Serialization;
using System.ServiceModel;

namespace Service.CreditHandler.HeartlandPortico {
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class NTRSGetTokenCryptogramRspStatusType : System.ComponentModel.INotifyPropertyChanged {
        
        private string nTRSTokenField;
        
        private string nTRSCryptogramField;
        
        private NTRSGetTokenCryptogramRspStatusTypeNTRSCryptogramType nTRSCryptogramTypeField;
        
        private string nTRSECIField;
        
        private int nTRSTokenExpirationDateField;
        
        private long cardBrandTxnIdField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string NTRSToken {
            get {
                return this.nTRSTokenField;
            }
            set {
                this.nTRSTokenField = value;
                this.RaisePropertyChanged("NTRSToken");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string NTRSCryptogram {
            get {
                return this.nTRSCryptogramField;
            }
            set {
                this.nTRSCryptogramField = value;
                this.RaisePropertyChanged("NTRSCryptogram");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public NTRSGetTokenCryptogramRspStatusTypeNTRSCryptogramType NTRSCryptogramType {
            get {
                return this.nTRSCryptogramTypeField;
            }
            set {
                this.nTRSCryptogramTypeField = value;
                this.RaisePropertyChanged("NTRSCryptogramType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string NTRSECI {
            get {
                return this.nTRSECIField;
            }
            set {
                this.nTRSECIField = value;
                this.RaisePropertyChanged("NTRSECI");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int NTRSTokenExpirationDate {
            get {
                return this.nTRSTokenExpirationDateField;
            }
            set {
                this.nTRSTokenExpirationDateField = value;
                this.RaisePropertyChanged("NTRSTokenExpirationDate");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public long CardBrandTxnId {
            get {
                return this.cardBrandTxnIdField;
            }
            set {
                this.cardBrandTxnIdField = value;
                this.RaisePropertyChanged("CardBrandTxnId");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class NTRSPanDataRspType : System.ComponentModel.INotifyPropertyChanged {
        
        private string nTRSPanReferenceIdField;
        
        private long nTRSPanField;
        
        private int nTRSPanExpDateField;
        
        private int nTRSPanCvvField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string NTRSPanReferenceId {
            get {
                return this.nTRSPanReferenceIdField;
            }
            set {
                this.nTRSPanReferenceIdField = value;
                this.RaisePropertyChanged("NTRSPanReferenceId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long NTRSPan {
            get {
                return this.nTRSPanField;
            }
            set {
                this.nTRSPanField = value;
                this.RaisePropertyChanged("NTRSPan");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int NTRSPanExpDate {
            get {
                return this.nTRSPanExpDateField;
            }
            set {
                this.nTRSPanExpDateField = value;
                this.RaisePropertyChanged("NTRSPanExpDate");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public int NTRSPanCvv {
            get {
                return this.nTRSPanCvvField;
            }
            set {
                this.nTRSPanCvvField = value;
                this.RaisePropertyChanged("NTRSPanCvv");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class NTRSTokenMetadataRspType : System.ComponentModel.INotifyPropertyChanged {
        
        private long nTRSTokenSuffixField;
        
        private long nTRSTokenExpDateField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public long NTRSTokenSuffix {
            get {
                return this.nTRSTokenSuffixField;
            }
            set {
                this.nTRSTokenSuffixField = value;
                this.RaisePropertyChanged("NTRSTokenSuffix");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long NTRSTokenExpDate {
            get {
                return this.nTRSTokenExpDateField;
            }
            set {
                this.nTRSTokenExpDateField = value;
                this.RaisePropertyChanged("NTRSTokenExpDate");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class NTRSTokenMetadataRspStatusType : System.ComponentModel.INotifyPropertyChanged {
        
        private string nTRSTokenIdField;
        
        private long cardBrandTxnIdField;
        
        private string accountReferenceField;
        
        private CardMetadataRspType cardMetadataField;
        
        private NTRSTokenMetadataRspType nTRSTokenMetadataField;
        
        private NTRSPanDataRspType nTRSPanDataField;
        
        private NTRSCardDataRspType nTRSCardDataField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string NTRSTokenId {
            get {
                return this.nTRSTokenIdField;
            }
            set {
                this.nTRSTokenIdField = value;
                this.RaisePropertyChanged("NTRSTokenId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public long CardBrandTxnId {
            get {
                return this.cardBrandTxnIdField;
            }
            set {
                this.cardBrandTxnIdField = value;
                this.RaisePropertyChanged("CardBrandTxnId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string AccountReference {
            get {
                return this.accountReferenceField;
            }
            set {
                this.accountReferenceField = value;
                this.RaisePropertyChanged("AccountReference");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public CardMetadataRspType CardMetadata {
            get {
                return this.cardMetadataField;
            }
            set {
                this.cardMetadataField = value;
                this.RaisePropertyChanged("CardMetadata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public NTRSTokenMetadataRspType NTRSTokenMetadata {
            get {
                return this.nTRSTokenMetadataField;
            }
            set {
                this.nTRSTokenMetadataField = value;
                this.RaisePropertyChanged("NTRSTokenMetadata");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public NTRSPanDataRspType NTRSPanData {
            get {
                return this.nTRSPanDataField;
            }
            set {
                this.nTRSPanDataField = value;
                this.RaisePropertyChanged("NTRSPanData");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public NTRSCardDataRspType NTRSCardData {
            get {
                return this.nTRSCardDataField;
            }
            set {
                this.nTRSCardDataField = value;
                this.RaisePropertyChanged("NTRSCardData");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class NTRSTokenStatusRspStatusType : System.ComponentModel.INotifyPropertyChanged {
        
        private string nTRSTokenIdField;
        
        private NTRSTokenStatusRspStatusTypeNTRSTokenStatus nTRSTokenStatusField;
        
        private System.DateTime nTRSTokenLastModifiedField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string NTRSTokenId {
            get {
                return this.nTRSTokenIdField;
            }
            set {
                this.nTRSTokenIdField = value;
                this.RaisePropertyChanged("NTRSTokenId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public NTRSTokenStatusRspStatusTypeNTRSTokenStatus NTRSTokenStatus {
            get {
                return this.nTRSTokenStatusField;
            }
            set {
                this.nTRSTokenStatusField = value;
                this.RaisePropertyChanged("NTRSTokenStatus");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public System.DateTime NTRSTokenLastModified {
            get {
                return this.nTRSTokenLastModifiedField;
            }
            set {
                this.nTRSTokenLastModifiedField = value;
                this.RaisePropertyChanged("NTRSTokenLastModified");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class PDLCardTypeRspType : System.ComponentModel.INotifyPropertyChanged {
        
        private string cardTypeField;
        
        private string table40VersionField;
        
        private booleanType table40FlagField;
        
        private bool table40FlagFieldSpecified;
        
        private string table50VersionField;
        
        private booleanType table50FlagField;
        
        private bool table50FlagFieldSpecified;
        
        private string table60VersionField;
        
        private booleanType table60FlagField;
        
        private bool table60FlagFieldSpecified;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string CardType {
            get {
                return this.cardTypeField;
            }
            set {
                this.cardTypeField = value;
                this.RaisePropertyChanged("CardType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Table40Version {
            get {
                return this.table40VersionField;
            }
            set {
                this.table40VersionField = value;
                this.RaisePropertyChanged("Table40Version");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public booleanType Table40Flag {
            get {
                return this.table40FlagField;
            }
            set {
                this.table40FlagField = value;
                this.RaisePropertyChanged("Table40Flag");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Table40FlagSpecified {
            get {
                return this.table40FlagFieldSpecified;
            }
            set {
                this.table40FlagFieldSpecified = value;
                this.RaisePropertyChanged("Table40FlagSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string Table50Version {
            get {
                return this.table50VersionField;
            }
            set {
                this.table50VersionField = value;
                this.RaisePropertyChanged("Table50Version");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public booleanType Table50Flag {
            get {
                return this.table50FlagField;
            }
            set {
                this.table50FlagField = value;
                this.RaisePropertyChanged("Table50Flag");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Table50FlagSpecified {
            get {
                return this.table50FlagFieldSpecified;
            }
            set {
                this.table50FlagFieldSpecified = value;
                this.RaisePropertyChanged("Table50FlagSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string Table60Version {
            get {
                return this.table60VersionField;
            }
            set {
                this.table60VersionField = value;
                this.RaisePropertyChanged("Table60Version");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public booleanType Table60Flag {
            get {
                return this.table60FlagField;
            }
            set {
                this.table60FlagField = value;
                this.RaisePropertyChanged("Table60Flag");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Table60FlagSpecified {
            get {
                return this.table60FlagFieldSpecified;
            }
            set {
                this.table60FlagFieldSpecified = value;
                this.RaisePropertyChanged("Table60FlagSpecified");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class PDLTable10RspType : System.ComponentModel.INotifyPropertyChanged {
        
        private booleanType eMVEnabledField;
        
        private string table30VersionField;
        
        private booleanType table30FlagField;
        
        private bool table30FlagFieldSpecified;
        
        private PDLCardTypeRspType[] cardTypesField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public booleanType EMVEnabled {
            get {
                return this.eMVEnabledField;
            }
            set {
                this.eMVEnabledField = value;
                this.RaisePropertyChanged("EMVEnabled");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string Table30Version {
            get {
                return this.table30VersionField;
            }
            set {
                this.table30VersionField = value;
                this.RaisePropertyChanged("Table30Version");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public booleanType Table30Flag {
            get {
                return this.table30FlagField;
            }
            set {
                this.table30FlagField = value;
                this.RaisePropertyChanged("Table30Flag");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool Table30FlagSpecified {
            get {
                return this.table30FlagFieldSpecified;
            }
            set {
                this.table30FlagFieldSpecified = value;
                this.RaisePropertyChanged("Table30FlagSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("CardTypes", Order=3)]
        public PDLCardTypeRspType[] CardTypes {
            get {
                return this.cardTypesField;
            }
            set {
                this.cardTypesField = value;
                this.RaisePropertyChanged("CardTypes");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class PDLTableDataRspType : System.ComponentModel.INotifyPropertyChanged {
        
        private object itemField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Table10", typeof(PDLTable10RspType), Order=0)]
        [System.Xml.Serialization.XmlElementAttribute("TableBlock", typeof(string), Order=0)]
        public object Item {
            get {
                return this.itemField;
            }
            set {
                this.itemField = value;
                this.RaisePropertyChanged("Item");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class PDLResponseType : System.ComponentModel.INotifyPropertyChanged {
        
        private string versionField;
        
        private int blockSequenceField;
        
        private string tableIDField;
        
        private string cardTypeField;
        
        private booleanType endOfTableFlagField;
        
        private bool endOfTableFlagFieldSpecified;
        
        private string confirmationFlagField;
        
        private PDLTableDataRspType tableDataField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string Version {
            get {
                return this.versionField;
            }
            set {
                this.versionField = value;
                this.RaisePropertyChanged("Version");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public int BlockSequence {
            get {
                return this.blockSequenceField;
            }
            set {
                this.blockSequenceField = value;
                this.RaisePropertyChanged("BlockSequence");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string TableID {
            get {
                return this.tableIDField;
            }
            set {
                this.tableIDField = value;
                this.RaisePropertyChanged("TableID");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string CardType {
            get {
                return this.cardTypeField;
            }
            set {
                this.cardTypeField = value;
                this.RaisePropertyChanged("CardType");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public booleanType EndOfTableFlag {
            get {
                return this.endOfTableFlagField;
            }
            set {
                this.endOfTableFlagField = value;
                this.RaisePropertyChanged("EndOfTableFlag");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool EndOfTableFlagSpecified {
            get {
                return this.endOfTableFlagFieldSpecified;
            }
            set {
                this.endOfTableFlagFieldSpecified = value;
                this.RaisePropertyChanged("EndOfTableFlagSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public string ConfirmationFlag {
            get {
                return this.confirmationFlagField;
            }
            set {
                this.confirmationFlagField = value;
                this.RaisePropertyChanged("ConfirmationFlag");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=6)]
        public PDLTableDataRspType TableData {
            get {
                return this.tableDataField;
            }
            set {
                this.tableDataField = value;
                this.RaisePropertyChanged("TableData");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class PosParameterDownloadRspType : System.ComponentModel.INotifyPropertyChanged {
        
        private string rspCodeField;
        
        private string rspTextField;
        
        private string pDLBlockRspField;
        
        private PDLResponseType pDLResponseField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public string RspCode {
            get {
                return this.rspCodeField;
            }
            set {
                this.rspCodeField = value;
                this.RaisePropertyChanged("RspCode");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public string RspText {
            get {
                return this.rspTextField;
            }
            set {
                this.rspTextField = value;
                this.RaisePropertyChanged("RspText");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public string PDLBlockRsp {
            get {
                return this.pDLBlockRspField;
            }
            set {
                this.pDLBlockRspField = value;
                this.RaisePropertyChanged("PDLBlockRsp");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public PDLResponseType PDLResponse {
            get {
                return this.pDLResponseField;
            }
            set {
                this.pDLResponseField = value;
                this.RaisePropertyChanged("PDLResponse");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class PosReportActivityRspType : System.ComponentModel.INotifyPropertyChanged {
        
        private PosReportActivityRspTypeHeader headerField;
        
        private PosReportActivityRspTypeDetails[] detailsField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public PosReportActivityRspTypeHeader Header {
            get {
                return this.headerField;
            }
            set {
                this.headerField = value;
                this.RaisePropertyChanged("Header");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute("Details", Order=1)]
        public PosReportActivityRspTypeDetails[] Details {
            get {
                return this.detailsField;
            }
            set {
                this.detailsField = value;
                this.RaisePropertyChanged("Details");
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
    
    /// <remarks/>
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://Hps.Exchange.PosGateway")]
    [DesignerCategory("code")]
    [DebuggerStepThrough]
    [GeneratedCode("System.Xml", "4.8.9032.0")]
    [Serializable()]
    public class PosReportActivityRspTypeHeader : System.ComponentModel.INotifyPropertyChanged {
        
        private System.DateTime rptStartUtcDTField;
        
        private System.DateTime rptEndUtcDTField;
        
        private int siteIdField;
        
        private string merchNameField;
        
        private int deviceIdField;
        
        private bool deviceIdFieldSpecified;
        
        private int txnCntField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=0)]
        public System.DateTime RptStartUtcDT {
            get {
                return this.rptStartUtcDTField;
            }
            set {
                this.rptStartUtcDTField = value;
                this.RaisePropertyChanged("RptStartUtcDT");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=1)]
        public System.DateTime RptEndUtcDT {
            get {
                return this.rptEndUtcDTField;
            }
            set {
                this.rptEndUtcDTField = value;
                this.RaisePropertyChanged("RptEndUtcDT");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=2)]
        public int SiteId {
            get {
                return this.siteIdField;
            }
            set {
                this.siteIdField = value;
                this.RaisePropertyChanged("SiteId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=3)]
        public string MerchName {
            get {
                return this.merchNameField;
            }
            set {
                this.merchNameField = value;
                this.RaisePropertyChanged("MerchName");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=4)]
        public int DeviceId {
            get {
                return this.deviceIdField;
            }
            set {
                this.deviceIdField = value;
                this.RaisePropertyChanged("DeviceId");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DeviceIdSpecified {
            get {
                return this.deviceIdFieldSpecified;
            }
            set {
                this.deviceIdFieldSpecified = value;
                this.RaisePropertyChanged("DeviceIdSpecified");
            }
        }
        
        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order=5)]
        public int TxnCnt {
            get {
                return this.txnCntField;
            }
            set {
                this.txnCntField = value;
                this.RaisePropertyChanged("TxnCnt");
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
