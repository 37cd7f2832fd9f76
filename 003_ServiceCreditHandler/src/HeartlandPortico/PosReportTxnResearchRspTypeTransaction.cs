namespace Service.CreditHandler.HeartlandPortico
{
    using System.Xml.Serialization;

    /// <remarks/>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Xml", "4.8.9032.0")]
    [System.SerializableAttribute()]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.ComponentModel.DesignerCategoryAttribute("code")]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://Hps.Exchange.PosGateway")]
    public class PosReportTxnResearchRspTypeTransaction : object, System.ComponentModel.INotifyPropertyChanged
    {

        private System.DateTime dS_LastAutoCloseField;

        private bool dS_LastAutoCloseFieldSpecified;

        private string dS_BatchSequenceNbrField;

        private string tL_TxnIdField;

        private string tL_PartitionIDField;

        private string tL_SiteIdField;

        private string tL_DeviceIdField;

        private string tL_UserIdField;

        private string tL_ServiceIdField;

        private string tL_GatewayRspCodeField;

        private string tL_GatewayRspMsgField;

        private System.DateTime tL_ReqDcDateTimeField;

        private System.DateTime tL_ReqUtcDateTimeField;

        private System.DateTime tL_RspDcDateTimeField;

        private System.DateTime tL_RspUtcDateTimeField;

        private string tL_SiteTraceField;

        private string tL_OrigTxnIdField;

        private System.DateTime tL_CreateDcDateTimeField;

        private bool tL_CreateDcDateTimeFieldSpecified;

        private System.DateTime tL_UpdateDcDateTimeField;

        private bool tL_UpdateDcDateTimeFieldSpecified;

        private string tL_AppSvrField;

        private string tL_ClientIpField;

        private string tL_ClerkIdField;

        private string tL_DeveloperIdField;

        private string tL_VersionNbrField;

        private string tL_UniqueDeviceIdField;

        private string tL_AppVerField;

        private string tL_ProcSvcIdField;

        private System.DateTime tL_CreateUtcDateTimeField;

        private bool tL_CreateUtcDateTimeFieldSpecified;

        private System.DateTime tL_UpdateUtcDateTimeField;

        private bool tL_UpdateUtcDateTimeFieldSpecified;

        private string tRI_GlobalTxnIdField;

        private string tRI_ClientTxnIdField;

        private string tRI_AuthSiteIdField;

        private string tRI_AuthDeviceIdField;

        private System.DateTime tRI_DbCreateUtcDateTimeField;

        private bool tRI_DbCreateUtcDateTimeFieldSpecified;

        private string tRI_ProcSiteIdField;

        private string tRI_ProcDeviceIdField;

        private string tRI_CrossMidTidIndField;

        private string tRI_GlobalTxnSourceField;

        private string b_BatchIdField;

        private string b_PartitionIDField;

        private string b_BatchStatusField;

        private string b_BatchSeqNbrField;

        private System.DateTime b_BatchOpenDcDateTimeField;

        private bool b_BatchOpenDcDateTimeFieldSpecified;

        private System.DateTime b_BatchOpenUtcDateTimeField;

        private bool b_BatchOpenUtcDateTimeFieldSpecified;

        private System.DateTime b_BatchCloseDcDateTimeField;

        private bool b_BatchCloseDcDateTimeFieldSpecified;

        private System.DateTime b_BatchCloseUtcDateTimeField;

        private bool b_BatchCloseUtcDateTimeFieldSpecified;

        private string b_RetryCountField;

        private System.DateTime b_BatchCloseLastRetryDcDateTimeField;

        private bool b_BatchCloseLastRetryDcDateTimeFieldSpecified;

        private string b_CreditCountField;

        private string b_DebitCountField;

        private string b_DebitAmountField;

        private string b_TransactionCountField;

        private System.DateTime b_BatchCreateUtcDateTimeField;

        private bool b_BatchCreateUtcDateTimeFieldSpecified;

        private System.DateTime b_BatchUpdateUtcDateTimeField;

        private bool b_BatchUpdateUtcDateTimeFieldSpecified;

        private string bSDG_GSAPHostBatchNbrField;

        private string bSDG_GSAPReqCreditPurchCntField;

        private string bSDG_GSAPReqCreditPurchAmtField;

        private string bSDG_GSAPReqCreditReturnCntField;

        private string bSDG_GSAPReqCreditReturnAmtField;

        private string bSDG_GSAPReqDebitPurchCntField;

        private string bSDG_GSAPReqDebitReturnCntField;

        private string bSDG_GSAPReqDebitReturnAmtField;

        private string bSDG_GSAPReqNbrItemsField;

        private string bSDG_GSAPHostCreditPurchCntField;

        private string bSDG_GSAPHostCreditPurchAmtField;

        private string bSDG_GSAPHostCreditReturnCntField;

        private string bSDG_GSAPHostCreditReturnAmtField;

        private string bSDG_GSAPHostDebitPurchCntField;

        private string bSDG_GSAPHostDebitPurchAmtField;

        private string bSDG_GSAPHostDebitReturnCntField;

        private string bSDG_GSAPHostDebitReturnAmtField;

        private string bSDG_GSAPHostNbrItemsField;

        private string bSDG_GSAPForceCloseIndField;

        private string bSDH_GSAPHostRspCodeField;

        private string bSDH_HostOutofBalanceIndField;

        private string bSDH_HostProcessedByField;

        private string tD_TxnIDField;

        private string tD_PartitionIdField;

        private string tD_TxnStatusField;

        private string tD_DebitCreditIndField;

        private string tD_SaleReturnIndField;

        private string tD_CardTypeField;

        private string tD_AllowDupIndField;

        private string tD_MaskedCardNbrField;

        private string tD_ExpMonthField;

        private string tD_ExpYearField;

        private string tD_ReaderPresentIndField;

        private string tD_CardSwipeIndField;

        private string tD_CvvReqIndField;

        private string tD_CvvRsltCodeField;

        private string tD_AmtField;

        private string tD_AuthAmtField;

        private string tD_GratuityAmtField;

        private string tD_CashBackAmtField;

        private string tD_CardHolderLastNameField;

        private string tD_CardHolderFirstNameField;

        private string tD_CardHolderAddrField;

        private string tD_CardHolderCityField;

        private string tD_CardHolderStateField;

        private string tD_CardHolderPhoneField;

        private string tD_CardHolderEmailField;

        private string tD_CardHolderZipField;

        private string tD_AvsRsltCodeField;

        private string tD_CPCReqField;

        private string tD_CPCIndField;

        private string tD_RspCodeField;

        private string tD_RsptextField;

        private string tD_AuthCodeField;

        private string tD_ReqACIField;

        private string tD_RspACIField;

        private string tD_MktSpecificIdField;

        private string tD_TxnCodeField;

        private string tD_AccountDataSrcField;

        private string tD_AuthSrcCodeField;

        private string tD_IssTxnIdField;

        private string tD_CardholderIdCodeField;

        private string tD_RefNbrField;

        private string tD_TxnSeqNbrField;

        private string tD_ShipDateMonthField;

        private string tD_ShipDateDayField;

        private System.DateTime tD_DbUpdateDcDateTimeField;

        private bool tD_DbUpdateDcDateTimeFieldSpecified;

        private System.DateTime tD_DbCreateDcDateTimeField;

        private bool tD_DbCreateDcDateTimeFieldSpecified;

        private string tD_CryptoTypeField;

        private string tD_ECommerceIndField;

        private string tD_FolioNbrField;

        private System.DateTime tD_CheckInDateTimeField;

        private bool tD_CheckInDateTimeFieldSpecified;

        private System.DateTime tD_CheckOutDateTimeField;

        private bool tD_CheckOutDateTimeFieldSpecified;

        private string tD_NoShowIndField;

        private string tD_ExtraChargesField;

        private string tD_RoomRateField;

        private string tD_RoomDurationField;

        private string tD_LocalTxnDateField;

        private string tD_LocalTxnTimeField;

        private string tD_AmexChargeTypeField;

        private string tD_IncrementalAuthAmtField;

        private string tD_AdditionalChargeAmtField;

        private string tD_ReversalIndField;

        private string tD_AllowPartialAuthIndField;

        private string tD_SettlementAmtField;

        private string tD_ReversalAmtField;

        private string tD_CryptoTypeOutField;

        private string tD_DescriptionField;

        private string tD_InvoiceNbrField;

        private string tD_CustomerIdField;

        private string tD_ReturnAmtField;

        private string tD_TokenRequestIndField;

        private string tD_TokenGeneratedIndField;

        private string tD_CryptoTypeInField;

        private string tD_ConvenienceAmtField;

        private string tD_ShippingAmtField;

        private string tD_TxnDescrtiptorField;

        private string tD_OneTimeIndField;

        private string tD_TaxAmtField;

        private string tD_CurrencyField;

        private string tD_SurchargeAmtField;

        private string tD_ScheduleIdField;

        private string tD_RecurringDataCodeField;

        private string tD_ICCChipConditionField;

        private string tD_ICCTagDataField;

        private string tD_OrigRspCodeField;

        private string tD_OrigRspTextField;

        private string tD_EComPaymentTypeField;

        private string tD_EComECIField;

        private string tD_CavvRsltCodeField;

        private string tD_TokenPANLastFourField;

        private string tD_EComPaymentSourceField;

        private System.DateTime tD_DbUpdateUtcDateTimeField;

        private bool tD_DbUpdateUtcDateTimeFieldSpecified;

        private System.DateTime tD_DbCreateUtcDateTimeField;

        private bool tD_DbCreateUtcDateTimeFieldSpecified;

        private string tDA_TxnNbrField;

        private string tDA_ReqProcCodeField;

        private string tDA_RspProcCodeField;

        private string tDA_ActionCodeField;

        private string tDA_AcqRefDataField;

        private string tDA_HostTxnNbrField;

        private string tDA_SysTraceNbrField;

        private string tDA_ReasonCodeField;

        private string tDA_AccountTypeField;

        private string tDA_PosEntryModeField;

        private string tDA_HostBatchNbrField;

        private string tDA_MarketDataField;

        private string tDA_HostAvsRsltCodeField;

        private string tDA_HostCvvRsltCodeField;

        private string tDA_HostCavvRsltCodeField;

        private string tDA_RspVerbiageField;

        private string tDA_CardHolderLangField;

        private string tDI_InteracTxnCodeField;

        private string tDI_IInteracRspCodeField;

        private string tDRQ_ITerminalAttributesUsedField;

        private string tDRQ_ITerminalAttributesField;

        private string tDRQ_ITerminalCapabilitiesField;

        private string tDRQ_IAdditionalPosDataField;

        private string tDRQ_IPosConditionCodeField;

        private string tDRQ_ISAFIndField;

        private System.DateTime tDRQ_ISAFOrigDateTimeField;

        private bool tDRQ_ISAFOrigDateTimeFieldSpecified;

        private string tDRQ_IProcessedByField;

        private string tDRQ_IBillPayIndField;

        private string tDRQ_IFormatField;

        private string tDRQ_IPedSerialNbrField;

        private string tDRQ_IAmountIndField;

        private string tDRQ_IAccountRefReqField;

        private string tDRQCOF_CofIndField;

        private string tDRQCOF_CofBrandTxnIdField;

        private string tDRP_TxnIDField;

        private string tDRP_ReturnedCardBrandTxnIdField;

        private System.DateTime tDRP_DbUpdateUtcDateTimeField;

        private bool tDRP_DbUpdateUtcDateTimeFieldSpecified;

        private System.DateTime tDRP_DbCreateUtcDateTimeField;

        private bool tDRP_DbCreateUtcDateTimeFieldSpecified;

        private string tDRP_ReturnedHostRspCodeField;

        private string tDRP_ReturnedHostRspTextField;

        private string tDRP_ReturnedAcqRefDataField;

        private string tDRP_ReturnedAvsRsltCodeField;

        private string tDRP_ReturnedCvvRsltCodeField;

        private string tDRP_ReturnedSecurityProtocolField;

        private string tDRP_ReturnedCardHolderAuthField;

        private string tDRP_ReturnedUCAFIndField;

        private string tDRP_ReturnedApprovalAmtTypeField;

        private string tDRP_ReturnedDeclineCatCodeField;

        private string tDRP_ReturnedAccountReferenceField;

        private string tDCCRQ_DCCOptOutIndField;

        private string tDCCRQ_DCCCardHolderCurrencyField;

        private string tDCCRQ_DCCCardholderAmtField;

        private string tDCCRQ_DCCRateLookupIdField;

        private string tDCCRQ_DCCExchangeRateField;

        private string tDCCRQ_DCCMarkupFeeField;

        private string tDPFRQ_PayFacAccountSourceField;

        private string tDPFRQ_PayFacCardholderIdentityField;

        private string tDPFRQ_PayFacCPSMeritIndField;

        private string tDPFRQ_PayFacMarketDataIdentifierField;

        private string tDPFRQ_PayFacMotoEcomIndField;

        private System.DateTime tDPFRP_DbCreateUtcDateTimeField;

        private bool tDPFRP_DbCreateUtcDateTimeFieldSpecified;

        private string tDPFRP_PayFacTxnIdField;

        private string tDPFRP_PayFacTxnNbrField;

        private string tDPFRP_PayFacTxnTypeField;

        private string tDPFRP_PayFacTxnStatusField;

        private string tDRS_Secure3DVerField;

        private string tDRS_Secure3DECIField;

        private string tDRS_Secure3DServerTxnIdField;

        private string tDRS_Secure3DEncodeTypeField;

        private string tDRS_Secure3DPaymentSourceField;

        private string tDRS_Secure3DWalletECIField;

        private string tDRS_Secure3DDecryptSourceField;

        private string tDSM_PayFacSubMerchIdField;

        private string tDSM_PayFacSubMerchTermIdField;

        private string tDSM_PayFacSubMerchMccField;

        private string tDIPRQ_IPProgramField;

        private string tDIPRQ_IPNbrInstallmentsField;

        private string tDIPRQ_SIPOptionsReqField;

        private string tDIPRQ_InstallmentPlanField;

        private string tDIPRQ_IPGracePeriodField;

        private string tDIPRP_IPTermsField;

        private string tDIPRP_IPIssuerNameField;

        private string tDIPRP_SIPOptionsRspField;

        private string tDVIS_VISPlanConfIdField;

        private string tDVIS_VISPlanAcquirerField;

        private string tDVIS_VISPlanIdField;

        private string tDVISL_VISPlanFunctionField;

        private string tDVISL_VISRspCodeField;

        private string tDVISL_VISRspTextField;

        private System.DateTime tDVISL_VISCreateUtcDateTimeField;

        private bool tDVISL_VISCreateUtcDateTimeFieldSpecified;

        private System.DateTime tDVISL_VISUpdateUtcDateTimeField;

        private bool tDVISL_VISUpdateUtcDateTimeFieldSpecified;

        private string aD_TxnIdField;

        private string aD_AttachmentTypeField;

        private string bPF_BatchIdField;

        private System.DateTime bPF_CreateUtcDateTimeField;

        private bool bPF_CreateUtcDateTimeFieldSpecified;

        private System.DateTime bPF_UpdateUtcDateTimeField;

        private bool bPF_UpdateUtcDateTimeFieldSpecified;

        private string bPF_StatusField;

        private string bPF_CountField;

        private string bPF_ErrorMsgField;

        private string bPF_MsgField;

        private System.DateTime bPF_ReqUtcDateTimeField;

        private bool bPF_ReqUtcDateTimeFieldSpecified;

        private System.DateTime bPF_RspUtcDateTimeField;

        private bool bPF_RspUtcDateTimeFieldSpecified;

        private string tDC_IdField;

        private string tDC_TxnNbrField;

        private string tDC_AddToBatchTxnNbrField;

        private System.DateTime tDC_CreateUtcDateTimeField;

        private bool tDC_CreateUtcDateTimeFieldSpecified;

        private string tDCPC_TxnNbrField;

        private string tDCPC_PoNbrField;

        private string tDCPC_TaxAmtField;

        private string tDCPC_L3IndField;

        private string tDFP_TxnNbrField;

        private string tDFP_RspCodeField;

        private string tDFP_HashIndField;

        private string tDFP_StatusField;

        private System.DateTime tDFP_UpdateUtcDateTimeField;

        private bool tDFP_UpdateUtcDateTimeFieldSpecified;

        private System.DateTime tDFP_CreateUtcDateTimeField;

        private bool tDFP_CreateUtcDateTimeFieldSpecified;

        private string tDPFF_TxnNbrField;

        private System.DateTime tDPFF_CreateUtcDateTimeField;

        private bool tDPFF_CreateUtcDateTimeFieldSpecified;

        private string tDPFF_AccountNbrField;

        private string tDPFF_RecAccountNbrField;

        private string tDPFF_AmtField;

        private string dataCenterField;

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 0)]
        public System.DateTime DS_LastAutoClose
        {
            get
            {
                return this.dS_LastAutoCloseField;
            }
            set
            {
                this.dS_LastAutoCloseField = value;
                this.RaisePropertyChanged("DS_LastAutoClose");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool DS_LastAutoCloseSpecified
        {
            get
            {
                return this.dS_LastAutoCloseFieldSpecified;
            }
            set
            {
                this.dS_LastAutoCloseFieldSpecified = value;
                this.RaisePropertyChanged("DS_LastAutoCloseSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 1)]
        public string DS_BatchSequenceNbr
        {
            get
            {
                return this.dS_BatchSequenceNbrField;
            }
            set
            {
                this.dS_BatchSequenceNbrField = value;
                this.RaisePropertyChanged("DS_BatchSequenceNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 2)]
        public string TL_TxnId
        {
            get
            {
                return this.tL_TxnIdField;
            }
            set
            {
                this.tL_TxnIdField = value;
                this.RaisePropertyChanged("TL_TxnId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 3)]
        public string TL_PartitionID
        {
            get
            {
                return this.tL_PartitionIDField;
            }
            set
            {
                this.tL_PartitionIDField = value;
                this.RaisePropertyChanged("TL_PartitionID");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 4)]
        public string TL_SiteId
        {
            get
            {
                return this.tL_SiteIdField;
            }
            set
            {
                this.tL_SiteIdField = value;
                this.RaisePropertyChanged("TL_SiteId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 5)]
        public string TL_DeviceId
        {
            get
            {
                return this.tL_DeviceIdField;
            }
            set
            {
                this.tL_DeviceIdField = value;
                this.RaisePropertyChanged("TL_DeviceId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 6)]
        public string TL_UserId
        {
            get
            {
                return this.tL_UserIdField;
            }
            set
            {
                this.tL_UserIdField = value;
                this.RaisePropertyChanged("TL_UserId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 7)]
        public string TL_ServiceId
        {
            get
            {
                return this.tL_ServiceIdField;
            }
            set
            {
                this.tL_ServiceIdField = value;
                this.RaisePropertyChanged("TL_ServiceId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 8)]
        public string TL_GatewayRspCode
        {
            get
            {
                return this.tL_GatewayRspCodeField;
            }
            set
            {
                this.tL_GatewayRspCodeField = value;
                this.RaisePropertyChanged("TL_GatewayRspCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 9)]
        public string TL_GatewayRspMsg
        {
            get
            {
                return this.tL_GatewayRspMsgField;
            }
            set
            {
                this.tL_GatewayRspMsgField = value;
                this.RaisePropertyChanged("TL_GatewayRspMsg");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 10)]
        public System.DateTime TL_ReqDcDateTime
        {
            get
            {
                return this.tL_ReqDcDateTimeField;
            }
            set
            {
                this.tL_ReqDcDateTimeField = value;
                this.RaisePropertyChanged("TL_ReqDcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 11)]
        public System.DateTime TL_ReqUtcDateTime
        {
            get
            {
                return this.tL_ReqUtcDateTimeField;
            }
            set
            {
                this.tL_ReqUtcDateTimeField = value;
                this.RaisePropertyChanged("TL_ReqUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 12)]
        public System.DateTime TL_RspDcDateTime
        {
            get
            {
                return this.tL_RspDcDateTimeField;
            }
            set
            {
                this.tL_RspDcDateTimeField = value;
                this.RaisePropertyChanged("TL_RspDcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 13)]
        public System.DateTime TL_RspUtcDateTime
        {
            get
            {
                return this.tL_RspUtcDateTimeField;
            }
            set
            {
                this.tL_RspUtcDateTimeField = value;
                this.RaisePropertyChanged("TL_RspUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 14)]
        public string TL_SiteTrace
        {
            get
            {
                return this.tL_SiteTraceField;
            }
            set
            {
                this.tL_SiteTraceField = value;
                this.RaisePropertyChanged("TL_SiteTrace");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 15)]
        public string TL_OrigTxnId
        {
            get
            {
                return this.tL_OrigTxnIdField;
            }
            set
            {
                this.tL_OrigTxnIdField = value;
                this.RaisePropertyChanged("TL_OrigTxnId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 16)]
        public System.DateTime TL_CreateDcDateTime
        {
            get
            {
                return this.tL_CreateDcDateTimeField;
            }
            set
            {
                this.tL_CreateDcDateTimeField = value;
                this.RaisePropertyChanged("TL_CreateDcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TL_CreateDcDateTimeSpecified
        {
            get
            {
                return this.tL_CreateDcDateTimeFieldSpecified;
            }
            set
            {
                this.tL_CreateDcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TL_CreateDcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 17)]
        public System.DateTime TL_UpdateDcDateTime
        {
            get
            {
                return this.tL_UpdateDcDateTimeField;
            }
            set
            {
                this.tL_UpdateDcDateTimeField = value;
                this.RaisePropertyChanged("TL_UpdateDcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TL_UpdateDcDateTimeSpecified
        {
            get
            {
                return this.tL_UpdateDcDateTimeFieldSpecified;
            }
            set
            {
                this.tL_UpdateDcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TL_UpdateDcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 18)]
        public string TL_AppSvr
        {
            get
            {
                return this.tL_AppSvrField;
            }
            set
            {
                this.tL_AppSvrField = value;
                this.RaisePropertyChanged("TL_AppSvr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 19)]
        public string TL_ClientIp
        {
            get
            {
                return this.tL_ClientIpField;
            }
            set
            {
                this.tL_ClientIpField = value;
                this.RaisePropertyChanged("TL_ClientIp");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 20)]
        public string TL_ClerkId
        {
            get
            {
                return this.tL_ClerkIdField;
            }
            set
            {
                this.tL_ClerkIdField = value;
                this.RaisePropertyChanged("TL_ClerkId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 21)]
        public string TL_DeveloperId
        {
            get
            {
                return this.tL_DeveloperIdField;
            }
            set
            {
                this.tL_DeveloperIdField = value;
                this.RaisePropertyChanged("TL_DeveloperId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 22)]
        public string TL_VersionNbr
        {
            get
            {
                return this.tL_VersionNbrField;
            }
            set
            {
                this.tL_VersionNbrField = value;
                this.RaisePropertyChanged("TL_VersionNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 23)]
        public string TL_UniqueDeviceId
        {
            get
            {
                return this.tL_UniqueDeviceIdField;
            }
            set
            {
                this.tL_UniqueDeviceIdField = value;
                this.RaisePropertyChanged("TL_UniqueDeviceId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 24)]
        public string TL_AppVer
        {
            get
            {
                return this.tL_AppVerField;
            }
            set
            {
                this.tL_AppVerField = value;
                this.RaisePropertyChanged("TL_AppVer");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 25)]
        public string TL_ProcSvcId
        {
            get
            {
                return this.tL_ProcSvcIdField;
            }
            set
            {
                this.tL_ProcSvcIdField = value;
                this.RaisePropertyChanged("TL_ProcSvcId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 26)]
        public System.DateTime TL_CreateUtcDateTime
        {
            get
            {
                return this.tL_CreateUtcDateTimeField;
            }
            set
            {
                this.tL_CreateUtcDateTimeField = value;
                this.RaisePropertyChanged("TL_CreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TL_CreateUtcDateTimeSpecified
        {
            get
            {
                return this.tL_CreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tL_CreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TL_CreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 27)]
        public System.DateTime TL_UpdateUtcDateTime
        {
            get
            {
                return this.tL_UpdateUtcDateTimeField;
            }
            set
            {
                this.tL_UpdateUtcDateTimeField = value;
                this.RaisePropertyChanged("TL_UpdateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TL_UpdateUtcDateTimeSpecified
        {
            get
            {
                return this.tL_UpdateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tL_UpdateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TL_UpdateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 28)]
        public string TRI_GlobalTxnId
        {
            get
            {
                return this.tRI_GlobalTxnIdField;
            }
            set
            {
                this.tRI_GlobalTxnIdField = value;
                this.RaisePropertyChanged("TRI_GlobalTxnId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 29)]
        public string TRI_ClientTxnId
        {
            get
            {
                return this.tRI_ClientTxnIdField;
            }
            set
            {
                this.tRI_ClientTxnIdField = value;
                this.RaisePropertyChanged("TRI_ClientTxnId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 30)]
        public string TRI_AuthSiteId
        {
            get
            {
                return this.tRI_AuthSiteIdField;
            }
            set
            {
                this.tRI_AuthSiteIdField = value;
                this.RaisePropertyChanged("TRI_AuthSiteId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 31)]
        public string TRI_AuthDeviceId
        {
            get
            {
                return this.tRI_AuthDeviceIdField;
            }
            set
            {
                this.tRI_AuthDeviceIdField = value;
                this.RaisePropertyChanged("TRI_AuthDeviceId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 32)]
        public System.DateTime TRI_DbCreateUtcDateTime
        {
            get
            {
                return this.tRI_DbCreateUtcDateTimeField;
            }
            set
            {
                this.tRI_DbCreateUtcDateTimeField = value;
                this.RaisePropertyChanged("TRI_DbCreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TRI_DbCreateUtcDateTimeSpecified
        {
            get
            {
                return this.tRI_DbCreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tRI_DbCreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TRI_DbCreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 33)]
        public string TRI_ProcSiteId
        {
            get
            {
                return this.tRI_ProcSiteIdField;
            }
            set
            {
                this.tRI_ProcSiteIdField = value;
                this.RaisePropertyChanged("TRI_ProcSiteId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 34)]
        public string TRI_ProcDeviceId
        {
            get
            {
                return this.tRI_ProcDeviceIdField;
            }
            set
            {
                this.tRI_ProcDeviceIdField = value;
                this.RaisePropertyChanged("TRI_ProcDeviceId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 35)]
        public string TRI_CrossMidTidInd
        {
            get
            {
                return this.tRI_CrossMidTidIndField;
            }
            set
            {
                this.tRI_CrossMidTidIndField = value;
                this.RaisePropertyChanged("TRI_CrossMidTidInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 36)]
        public string TRI_GlobalTxnSource
        {
            get
            {
                return this.tRI_GlobalTxnSourceField;
            }
            set
            {
                this.tRI_GlobalTxnSourceField = value;
                this.RaisePropertyChanged("TRI_GlobalTxnSource");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 37)]
        public string B_BatchId
        {
            get
            {
                return this.b_BatchIdField;
            }
            set
            {
                this.b_BatchIdField = value;
                this.RaisePropertyChanged("B_BatchId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 38)]
        public string B_PartitionID
        {
            get
            {
                return this.b_PartitionIDField;
            }
            set
            {
                this.b_PartitionIDField = value;
                this.RaisePropertyChanged("B_PartitionID");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 39)]
        public string B_BatchStatus
        {
            get
            {
                return this.b_BatchStatusField;
            }
            set
            {
                this.b_BatchStatusField = value;
                this.RaisePropertyChanged("B_BatchStatus");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 40)]
        public string B_BatchSeqNbr
        {
            get
            {
                return this.b_BatchSeqNbrField;
            }
            set
            {
                this.b_BatchSeqNbrField = value;
                this.RaisePropertyChanged("B_BatchSeqNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 41)]
        public System.DateTime B_BatchOpenDcDateTime
        {
            get
            {
                return this.b_BatchOpenDcDateTimeField;
            }
            set
            {
                this.b_BatchOpenDcDateTimeField = value;
                this.RaisePropertyChanged("B_BatchOpenDcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool B_BatchOpenDcDateTimeSpecified
        {
            get
            {
                return this.b_BatchOpenDcDateTimeFieldSpecified;
            }
            set
            {
                this.b_BatchOpenDcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("B_BatchOpenDcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 42)]
        public System.DateTime B_BatchOpenUtcDateTime
        {
            get
            {
                return this.b_BatchOpenUtcDateTimeField;
            }
            set
            {
                this.b_BatchOpenUtcDateTimeField = value;
                this.RaisePropertyChanged("B_BatchOpenUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool B_BatchOpenUtcDateTimeSpecified
        {
            get
            {
                return this.b_BatchOpenUtcDateTimeFieldSpecified;
            }
            set
            {
                this.b_BatchOpenUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("B_BatchOpenUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 43)]
        public System.DateTime B_BatchCloseDcDateTime
        {
            get
            {
                return this.b_BatchCloseDcDateTimeField;
            }
            set
            {
                this.b_BatchCloseDcDateTimeField = value;
                this.RaisePropertyChanged("B_BatchCloseDcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool B_BatchCloseDcDateTimeSpecified
        {
            get
            {
                return this.b_BatchCloseDcDateTimeFieldSpecified;
            }
            set
            {
                this.b_BatchCloseDcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("B_BatchCloseDcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 44)]
        public System.DateTime B_BatchCloseUtcDateTime
        {
            get
            {
                return this.b_BatchCloseUtcDateTimeField;
            }
            set
            {
                this.b_BatchCloseUtcDateTimeField = value;
                this.RaisePropertyChanged("B_BatchCloseUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool B_BatchCloseUtcDateTimeSpecified
        {
            get
            {
                return this.b_BatchCloseUtcDateTimeFieldSpecified;
            }
            set
            {
                this.b_BatchCloseUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("B_BatchCloseUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 45)]
        public string B_RetryCount
        {
            get
            {
                return this.b_RetryCountField;
            }
            set
            {
                this.b_RetryCountField = value;
                this.RaisePropertyChanged("B_RetryCount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 46)]
        public System.DateTime B_BatchCloseLastRetryDcDateTime
        {
            get
            {
                return this.b_BatchCloseLastRetryDcDateTimeField;
            }
            set
            {
                this.b_BatchCloseLastRetryDcDateTimeField = value;
                this.RaisePropertyChanged("B_BatchCloseLastRetryDcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool B_BatchCloseLastRetryDcDateTimeSpecified
        {
            get
            {
                return this.b_BatchCloseLastRetryDcDateTimeFieldSpecified;
            }
            set
            {
                this.b_BatchCloseLastRetryDcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("B_BatchCloseLastRetryDcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 47)]
        public string B_CreditCount
        {
            get
            {
                return this.b_CreditCountField;
            }
            set
            {
                this.b_CreditCountField = value;
                this.RaisePropertyChanged("B_CreditCount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 48)]
        public string B_DebitCount
        {
            get
            {
                return this.b_DebitCountField;
            }
            set
            {
                this.b_DebitCountField = value;
                this.RaisePropertyChanged("B_DebitCount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 49)]
        public string B_DebitAmount
        {
            get
            {
                return this.b_DebitAmountField;
            }
            set
            {
                this.b_DebitAmountField = value;
                this.RaisePropertyChanged("B_DebitAmount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 50)]
        public string B_TransactionCount
        {
            get
            {
                return this.b_TransactionCountField;
            }
            set
            {
                this.b_TransactionCountField = value;
                this.RaisePropertyChanged("B_TransactionCount");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 51)]
        public System.DateTime B_BatchCreateUtcDateTime
        {
            get
            {
                return this.b_BatchCreateUtcDateTimeField;
            }
            set
            {
                this.b_BatchCreateUtcDateTimeField = value;
                this.RaisePropertyChanged("B_BatchCreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool B_BatchCreateUtcDateTimeSpecified
        {
            get
            {
                return this.b_BatchCreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.b_BatchCreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("B_BatchCreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 52)]
        public System.DateTime B_BatchUpdateUtcDateTime
        {
            get
            {
                return this.b_BatchUpdateUtcDateTimeField;
            }
            set
            {
                this.b_BatchUpdateUtcDateTimeField = value;
                this.RaisePropertyChanged("B_BatchUpdateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool B_BatchUpdateUtcDateTimeSpecified
        {
            get
            {
                return this.b_BatchUpdateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.b_BatchUpdateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("B_BatchUpdateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 53)]
        public string BSDG_GSAPHostBatchNbr
        {
            get
            {
                return this.bSDG_GSAPHostBatchNbrField;
            }
            set
            {
                this.bSDG_GSAPHostBatchNbrField = value;
                this.RaisePropertyChanged("BSDG_GSAPHostBatchNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 54)]
        public string BSDG_GSAPReqCreditPurchCnt
        {
            get
            {
                return this.bSDG_GSAPReqCreditPurchCntField;
            }
            set
            {
                this.bSDG_GSAPReqCreditPurchCntField = value;
                this.RaisePropertyChanged("BSDG_GSAPReqCreditPurchCnt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 55)]
        public string BSDG_GSAPReqCreditPurchAmt
        {
            get
            {
                return this.bSDG_GSAPReqCreditPurchAmtField;
            }
            set
            {
                this.bSDG_GSAPReqCreditPurchAmtField = value;
                this.RaisePropertyChanged("BSDG_GSAPReqCreditPurchAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 56)]
        public string BSDG_GSAPReqCreditReturnCnt
        {
            get
            {
                return this.bSDG_GSAPReqCreditReturnCntField;
            }
            set
            {
                this.bSDG_GSAPReqCreditReturnCntField = value;
                this.RaisePropertyChanged("BSDG_GSAPReqCreditReturnCnt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 57)]
        public string BSDG_GSAPReqCreditReturnAmt
        {
            get
            {
                return this.bSDG_GSAPReqCreditReturnAmtField;
            }
            set
            {
                this.bSDG_GSAPReqCreditReturnAmtField = value;
                this.RaisePropertyChanged("BSDG_GSAPReqCreditReturnAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 58)]
        public string BSDG_GSAPReqDebitPurchCnt
        {
            get
            {
                return this.bSDG_GSAPReqDebitPurchCntField;
            }
            set
            {
                this.bSDG_GSAPReqDebitPurchCntField = value;
                this.RaisePropertyChanged("BSDG_GSAPReqDebitPurchCnt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 59)]
        public string BSDG_GSAPReqDebitReturnCnt
        {
            get
            {
                return this.bSDG_GSAPReqDebitReturnCntField;
            }
            set
            {
                this.bSDG_GSAPReqDebitReturnCntField = value;
                this.RaisePropertyChanged("BSDG_GSAPReqDebitReturnCnt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 60)]
        public string BSDG_GSAPReqDebitReturnAmt
        {
            get
            {
                return this.bSDG_GSAPReqDebitReturnAmtField;
            }
            set
            {
                this.bSDG_GSAPReqDebitReturnAmtField = value;
                this.RaisePropertyChanged("BSDG_GSAPReqDebitReturnAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 61)]
        public string BSDG_GSAPReqNbrItems
        {
            get
            {
                return this.bSDG_GSAPReqNbrItemsField;
            }
            set
            {
                this.bSDG_GSAPReqNbrItemsField = value;
                this.RaisePropertyChanged("BSDG_GSAPReqNbrItems");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 62)]
        public string BSDG_GSAPHostCreditPurchCnt
        {
            get
            {
                return this.bSDG_GSAPHostCreditPurchCntField;
            }
            set
            {
                this.bSDG_GSAPHostCreditPurchCntField = value;
                this.RaisePropertyChanged("BSDG_GSAPHostCreditPurchCnt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 63)]
        public string BSDG_GSAPHostCreditPurchAmt
        {
            get
            {
                return this.bSDG_GSAPHostCreditPurchAmtField;
            }
            set
            {
                this.bSDG_GSAPHostCreditPurchAmtField = value;
                this.RaisePropertyChanged("BSDG_GSAPHostCreditPurchAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 64)]
        public string BSDG_GSAPHostCreditReturnCnt
        {
            get
            {
                return this.bSDG_GSAPHostCreditReturnCntField;
            }
            set
            {
                this.bSDG_GSAPHostCreditReturnCntField = value;
                this.RaisePropertyChanged("BSDG_GSAPHostCreditReturnCnt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 65)]
        public string BSDG_GSAPHostCreditReturnAmt
        {
            get
            {
                return this.bSDG_GSAPHostCreditReturnAmtField;
            }
            set
            {
                this.bSDG_GSAPHostCreditReturnAmtField = value;
                this.RaisePropertyChanged("BSDG_GSAPHostCreditReturnAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 66)]
        public string BSDG_GSAPHostDebitPurchCnt
        {
            get
            {
                return this.bSDG_GSAPHostDebitPurchCntField;
            }
            set
            {
                this.bSDG_GSAPHostDebitPurchCntField = value;
                this.RaisePropertyChanged("BSDG_GSAPHostDebitPurchCnt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 67)]
        public string BSDG_GSAPHostDebitPurchAmt
        {
            get
            {
                return this.bSDG_GSAPHostDebitPurchAmtField;
            }
            set
            {
                this.bSDG_GSAPHostDebitPurchAmtField = value;
                this.RaisePropertyChanged("BSDG_GSAPHostDebitPurchAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 68)]
        public string BSDG_GSAPHostDebitReturnCnt
        {
            get
            {
                return this.bSDG_GSAPHostDebitReturnCntField;
            }
            set
            {
                this.bSDG_GSAPHostDebitReturnCntField = value;
                this.RaisePropertyChanged("BSDG_GSAPHostDebitReturnCnt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 69)]
        public string BSDG_GSAPHostDebitReturnAmt
        {
            get
            {
                return this.bSDG_GSAPHostDebitReturnAmtField;
            }
            set
            {
                this.bSDG_GSAPHostDebitReturnAmtField = value;
                this.RaisePropertyChanged("BSDG_GSAPHostDebitReturnAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 70)]
        public string BSDG_GSAPHostNbrItems
        {
            get
            {
                return this.bSDG_GSAPHostNbrItemsField;
            }
            set
            {
                this.bSDG_GSAPHostNbrItemsField = value;
                this.RaisePropertyChanged("BSDG_GSAPHostNbrItems");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 71)]
        public string BSDG_GSAPForceCloseInd
        {
            get
            {
                return this.bSDG_GSAPForceCloseIndField;
            }
            set
            {
                this.bSDG_GSAPForceCloseIndField = value;
                this.RaisePropertyChanged("BSDG_GSAPForceCloseInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 72)]
        public string BSDH_GSAPHostRspCode
        {
            get
            {
                return this.bSDH_GSAPHostRspCodeField;
            }
            set
            {
                this.bSDH_GSAPHostRspCodeField = value;
                this.RaisePropertyChanged("BSDH_GSAPHostRspCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 73)]
        public string BSDH_HostOutofBalanceInd
        {
            get
            {
                return this.bSDH_HostOutofBalanceIndField;
            }
            set
            {
                this.bSDH_HostOutofBalanceIndField = value;
                this.RaisePropertyChanged("BSDH_HostOutofBalanceInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 74)]
        public string BSDH_HostProcessedBy
        {
            get
            {
                return this.bSDH_HostProcessedByField;
            }
            set
            {
                this.bSDH_HostProcessedByField = value;
                this.RaisePropertyChanged("BSDH_HostProcessedBy");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 75)]
        public string TD_TxnID
        {
            get
            {
                return this.tD_TxnIDField;
            }
            set
            {
                this.tD_TxnIDField = value;
                this.RaisePropertyChanged("TD_TxnID");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 76)]
        public string TD_PartitionId
        {
            get
            {
                return this.tD_PartitionIdField;
            }
            set
            {
                this.tD_PartitionIdField = value;
                this.RaisePropertyChanged("TD_PartitionId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 77)]
        public string TD_TxnStatus
        {
            get
            {
                return this.tD_TxnStatusField;
            }
            set
            {
                this.tD_TxnStatusField = value;
                this.RaisePropertyChanged("TD_TxnStatus");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 78)]
        public string TD_DebitCreditInd
        {
            get
            {
                return this.tD_DebitCreditIndField;
            }
            set
            {
                this.tD_DebitCreditIndField = value;
                this.RaisePropertyChanged("TD_DebitCreditInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 79)]
        public string TD_SaleReturnInd
        {
            get
            {
                return this.tD_SaleReturnIndField;
            }
            set
            {
                this.tD_SaleReturnIndField = value;
                this.RaisePropertyChanged("TD_SaleReturnInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 80)]
        public string TD_CardType
        {
            get
            {
                return this.tD_CardTypeField;
            }
            set
            {
                this.tD_CardTypeField = value;
                this.RaisePropertyChanged("TD_CardType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 81)]
        public string TD_AllowDupInd
        {
            get
            {
                return this.tD_AllowDupIndField;
            }
            set
            {
                this.tD_AllowDupIndField = value;
                this.RaisePropertyChanged("TD_AllowDupInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 82)]
        public string TD_MaskedCardNbr
        {
            get
            {
                return this.tD_MaskedCardNbrField;
            }
            set
            {
                this.tD_MaskedCardNbrField = value;
                this.RaisePropertyChanged("TD_MaskedCardNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 83)]
        public string TD_ExpMonth
        {
            get
            {
                return this.tD_ExpMonthField;
            }
            set
            {
                this.tD_ExpMonthField = value;
                this.RaisePropertyChanged("TD_ExpMonth");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 84)]
        public string TD_ExpYear
        {
            get
            {
                return this.tD_ExpYearField;
            }
            set
            {
                this.tD_ExpYearField = value;
                this.RaisePropertyChanged("TD_ExpYear");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 85)]
        public string TD_ReaderPresentInd
        {
            get
            {
                return this.tD_ReaderPresentIndField;
            }
            set
            {
                this.tD_ReaderPresentIndField = value;
                this.RaisePropertyChanged("TD_ReaderPresentInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 86)]
        public string TD_CardSwipeInd
        {
            get
            {
                return this.tD_CardSwipeIndField;
            }
            set
            {
                this.tD_CardSwipeIndField = value;
                this.RaisePropertyChanged("TD_CardSwipeInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 87)]
        public string TD_CvvReqInd
        {
            get
            {
                return this.tD_CvvReqIndField;
            }
            set
            {
                this.tD_CvvReqIndField = value;
                this.RaisePropertyChanged("TD_CvvReqInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 88)]
        public string TD_CvvRsltCode
        {
            get
            {
                return this.tD_CvvRsltCodeField;
            }
            set
            {
                this.tD_CvvRsltCodeField = value;
                this.RaisePropertyChanged("TD_CvvRsltCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 89)]
        public string TD_Amt
        {
            get
            {
                return this.tD_AmtField;
            }
            set
            {
                this.tD_AmtField = value;
                this.RaisePropertyChanged("TD_Amt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 90)]
        public string TD_AuthAmt
        {
            get
            {
                return this.tD_AuthAmtField;
            }
            set
            {
                this.tD_AuthAmtField = value;
                this.RaisePropertyChanged("TD_AuthAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 91)]
        public string TD_GratuityAmt
        {
            get
            {
                return this.tD_GratuityAmtField;
            }
            set
            {
                this.tD_GratuityAmtField = value;
                this.RaisePropertyChanged("TD_GratuityAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 92)]
        public string TD_CashBackAmt
        {
            get
            {
                return this.tD_CashBackAmtField;
            }
            set
            {
                this.tD_CashBackAmtField = value;
                this.RaisePropertyChanged("TD_CashBackAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 93)]
        public string TD_CardHolderLastName
        {
            get
            {
                return this.tD_CardHolderLastNameField;
            }
            set
            {
                this.tD_CardHolderLastNameField = value;
                this.RaisePropertyChanged("TD_CardHolderLastName");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 94)]
        public string TD_CardHolderFirstName
        {
            get
            {
                return this.tD_CardHolderFirstNameField;
            }
            set
            {
                this.tD_CardHolderFirstNameField = value;
                this.RaisePropertyChanged("TD_CardHolderFirstName");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 95)]
        public string TD_CardHolderAddr
        {
            get
            {
                return this.tD_CardHolderAddrField;
            }
            set
            {
                this.tD_CardHolderAddrField = value;
                this.RaisePropertyChanged("TD_CardHolderAddr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 96)]
        public string TD_CardHolderCity
        {
            get
            {
                return this.tD_CardHolderCityField;
            }
            set
            {
                this.tD_CardHolderCityField = value;
                this.RaisePropertyChanged("TD_CardHolderCity");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 97)]
        public string TD_CardHolderState
        {
            get
            {
                return this.tD_CardHolderStateField;
            }
            set
            {
                this.tD_CardHolderStateField = value;
                this.RaisePropertyChanged("TD_CardHolderState");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 98)]
        public string TD_CardHolderPhone
        {
            get
            {
                return this.tD_CardHolderPhoneField;
            }
            set
            {
                this.tD_CardHolderPhoneField = value;
                this.RaisePropertyChanged("TD_CardHolderPhone");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 99)]
        public string TD_CardHolderEmail
        {
            get
            {
                return this.tD_CardHolderEmailField;
            }
            set
            {
                this.tD_CardHolderEmailField = value;
                this.RaisePropertyChanged("TD_CardHolderEmail");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 100)]
        public string TD_CardHolderZip
        {
            get
            {
                return this.tD_CardHolderZipField;
            }
            set
            {
                this.tD_CardHolderZipField = value;
                this.RaisePropertyChanged("TD_CardHolderZip");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 101)]
        public string TD_AvsRsltCode
        {
            get
            {
                return this.tD_AvsRsltCodeField;
            }
            set
            {
                this.tD_AvsRsltCodeField = value;
                this.RaisePropertyChanged("TD_AvsRsltCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 102)]
        public string TD_CPCReq
        {
            get
            {
                return this.tD_CPCReqField;
            }
            set
            {
                this.tD_CPCReqField = value;
                this.RaisePropertyChanged("TD_CPCReq");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 103)]
        public string TD_CPCInd
        {
            get
            {
                return this.tD_CPCIndField;
            }
            set
            {
                this.tD_CPCIndField = value;
                this.RaisePropertyChanged("TD_CPCInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 104)]
        public string TD_RspCode
        {
            get
            {
                return this.tD_RspCodeField;
            }
            set
            {
                this.tD_RspCodeField = value;
                this.RaisePropertyChanged("TD_RspCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 105)]
        public string TD_Rsptext
        {
            get
            {
                return this.tD_RsptextField;
            }
            set
            {
                this.tD_RsptextField = value;
                this.RaisePropertyChanged("TD_Rsptext");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 106)]
        public string TD_AuthCode
        {
            get
            {
                return this.tD_AuthCodeField;
            }
            set
            {
                this.tD_AuthCodeField = value;
                this.RaisePropertyChanged("TD_AuthCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 107)]
        public string TD_ReqACI
        {
            get
            {
                return this.tD_ReqACIField;
            }
            set
            {
                this.tD_ReqACIField = value;
                this.RaisePropertyChanged("TD_ReqACI");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 108)]
        public string TD_RspACI
        {
            get
            {
                return this.tD_RspACIField;
            }
            set
            {
                this.tD_RspACIField = value;
                this.RaisePropertyChanged("TD_RspACI");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 109)]
        public string TD_MktSpecificId
        {
            get
            {
                return this.tD_MktSpecificIdField;
            }
            set
            {
                this.tD_MktSpecificIdField = value;
                this.RaisePropertyChanged("TD_MktSpecificId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 110)]
        public string TD_TxnCode
        {
            get
            {
                return this.tD_TxnCodeField;
            }
            set
            {
                this.tD_TxnCodeField = value;
                this.RaisePropertyChanged("TD_TxnCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 111)]
        public string TD_AccountDataSrc
        {
            get
            {
                return this.tD_AccountDataSrcField;
            }
            set
            {
                this.tD_AccountDataSrcField = value;
                this.RaisePropertyChanged("TD_AccountDataSrc");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 112)]
        public string TD_AuthSrcCode
        {
            get
            {
                return this.tD_AuthSrcCodeField;
            }
            set
            {
                this.tD_AuthSrcCodeField = value;
                this.RaisePropertyChanged("TD_AuthSrcCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 113)]
        public string TD_IssTxnId
        {
            get
            {
                return this.tD_IssTxnIdField;
            }
            set
            {
                this.tD_IssTxnIdField = value;
                this.RaisePropertyChanged("TD_IssTxnId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 114)]
        public string TD_CardholderIdCode
        {
            get
            {
                return this.tD_CardholderIdCodeField;
            }
            set
            {
                this.tD_CardholderIdCodeField = value;
                this.RaisePropertyChanged("TD_CardholderIdCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 115)]
        public string TD_RefNbr
        {
            get
            {
                return this.tD_RefNbrField;
            }
            set
            {
                this.tD_RefNbrField = value;
                this.RaisePropertyChanged("TD_RefNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 116)]
        public string TD_TxnSeqNbr
        {
            get
            {
                return this.tD_TxnSeqNbrField;
            }
            set
            {
                this.tD_TxnSeqNbrField = value;
                this.RaisePropertyChanged("TD_TxnSeqNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 117)]
        public string TD_ShipDateMonth
        {
            get
            {
                return this.tD_ShipDateMonthField;
            }
            set
            {
                this.tD_ShipDateMonthField = value;
                this.RaisePropertyChanged("TD_ShipDateMonth");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 118)]
        public string TD_ShipDateDay
        {
            get
            {
                return this.tD_ShipDateDayField;
            }
            set
            {
                this.tD_ShipDateDayField = value;
                this.RaisePropertyChanged("TD_ShipDateDay");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 119)]
        public System.DateTime TD_DbUpdateDcDateTime
        {
            get
            {
                return this.tD_DbUpdateDcDateTimeField;
            }
            set
            {
                this.tD_DbUpdateDcDateTimeField = value;
                this.RaisePropertyChanged("TD_DbUpdateDcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TD_DbUpdateDcDateTimeSpecified
        {
            get
            {
                return this.tD_DbUpdateDcDateTimeFieldSpecified;
            }
            set
            {
                this.tD_DbUpdateDcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TD_DbUpdateDcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 120)]
        public System.DateTime TD_DbCreateDcDateTime
        {
            get
            {
                return this.tD_DbCreateDcDateTimeField;
            }
            set
            {
                this.tD_DbCreateDcDateTimeField = value;
                this.RaisePropertyChanged("TD_DbCreateDcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TD_DbCreateDcDateTimeSpecified
        {
            get
            {
                return this.tD_DbCreateDcDateTimeFieldSpecified;
            }
            set
            {
                this.tD_DbCreateDcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TD_DbCreateDcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 121)]
        public string TD_CryptoType
        {
            get
            {
                return this.tD_CryptoTypeField;
            }
            set
            {
                this.tD_CryptoTypeField = value;
                this.RaisePropertyChanged("TD_CryptoType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 122)]
        public string TD_ECommerceInd
        {
            get
            {
                return this.tD_ECommerceIndField;
            }
            set
            {
                this.tD_ECommerceIndField = value;
                this.RaisePropertyChanged("TD_ECommerceInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 123)]
        public string TD_FolioNbr
        {
            get
            {
                return this.tD_FolioNbrField;
            }
            set
            {
                this.tD_FolioNbrField = value;
                this.RaisePropertyChanged("TD_FolioNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date", Order = 124)]
        public System.DateTime TD_CheckInDateTime
        {
            get
            {
                return this.tD_CheckInDateTimeField;
            }
            set
            {
                this.tD_CheckInDateTimeField = value;
                this.RaisePropertyChanged("TD_CheckInDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TD_CheckInDateTimeSpecified
        {
            get
            {
                return this.tD_CheckInDateTimeFieldSpecified;
            }
            set
            {
                this.tD_CheckInDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TD_CheckInDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(DataType = "date", Order = 125)]
        public System.DateTime TD_CheckOutDateTime
        {
            get
            {
                return this.tD_CheckOutDateTimeField;
            }
            set
            {
                this.tD_CheckOutDateTimeField = value;
                this.RaisePropertyChanged("TD_CheckOutDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TD_CheckOutDateTimeSpecified
        {
            get
            {
                return this.tD_CheckOutDateTimeFieldSpecified;
            }
            set
            {
                this.tD_CheckOutDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TD_CheckOutDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 126)]
        public string TD_NoShowInd
        {
            get
            {
                return this.tD_NoShowIndField;
            }
            set
            {
                this.tD_NoShowIndField = value;
                this.RaisePropertyChanged("TD_NoShowInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 127)]
        public string TD_ExtraCharges
        {
            get
            {
                return this.tD_ExtraChargesField;
            }
            set
            {
                this.tD_ExtraChargesField = value;
                this.RaisePropertyChanged("TD_ExtraCharges");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 128)]
        public string TD_RoomRate
        {
            get
            {
                return this.tD_RoomRateField;
            }
            set
            {
                this.tD_RoomRateField = value;
                this.RaisePropertyChanged("TD_RoomRate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 129)]
        public string TD_RoomDuration
        {
            get
            {
                return this.tD_RoomDurationField;
            }
            set
            {
                this.tD_RoomDurationField = value;
                this.RaisePropertyChanged("TD_RoomDuration");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 130)]
        public string TD_LocalTxnDate
        {
            get
            {
                return this.tD_LocalTxnDateField;
            }
            set
            {
                this.tD_LocalTxnDateField = value;
                this.RaisePropertyChanged("TD_LocalTxnDate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 131)]
        public string TD_LocalTxnTime
        {
            get
            {
                return this.tD_LocalTxnTimeField;
            }
            set
            {
                this.tD_LocalTxnTimeField = value;
                this.RaisePropertyChanged("TD_LocalTxnTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 132)]
        public string TD_AmexChargeType
        {
            get
            {
                return this.tD_AmexChargeTypeField;
            }
            set
            {
                this.tD_AmexChargeTypeField = value;
                this.RaisePropertyChanged("TD_AmexChargeType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 133)]
        public string TD_IncrementalAuthAmt
        {
            get
            {
                return this.tD_IncrementalAuthAmtField;
            }
            set
            {
                this.tD_IncrementalAuthAmtField = value;
                this.RaisePropertyChanged("TD_IncrementalAuthAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 134)]
        public string TD_AdditionalChargeAmt
        {
            get
            {
                return this.tD_AdditionalChargeAmtField;
            }
            set
            {
                this.tD_AdditionalChargeAmtField = value;
                this.RaisePropertyChanged("TD_AdditionalChargeAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 135)]
        public string TD_ReversalInd
        {
            get
            {
                return this.tD_ReversalIndField;
            }
            set
            {
                this.tD_ReversalIndField = value;
                this.RaisePropertyChanged("TD_ReversalInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 136)]
        public string TD_AllowPartialAuthInd
        {
            get
            {
                return this.tD_AllowPartialAuthIndField;
            }
            set
            {
                this.tD_AllowPartialAuthIndField = value;
                this.RaisePropertyChanged("TD_AllowPartialAuthInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 137)]
        public string TD_SettlementAmt
        {
            get
            {
                return this.tD_SettlementAmtField;
            }
            set
            {
                this.tD_SettlementAmtField = value;
                this.RaisePropertyChanged("TD_SettlementAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 138)]
        public string TD_ReversalAmt
        {
            get
            {
                return this.tD_ReversalAmtField;
            }
            set
            {
                this.tD_ReversalAmtField = value;
                this.RaisePropertyChanged("TD_ReversalAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 139)]
        public string TD_CryptoTypeOut
        {
            get
            {
                return this.tD_CryptoTypeOutField;
            }
            set
            {
                this.tD_CryptoTypeOutField = value;
                this.RaisePropertyChanged("TD_CryptoTypeOut");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 140)]
        public string TD_Description
        {
            get
            {
                return this.tD_DescriptionField;
            }
            set
            {
                this.tD_DescriptionField = value;
                this.RaisePropertyChanged("TD_Description");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 141)]
        public string TD_InvoiceNbr
        {
            get
            {
                return this.tD_InvoiceNbrField;
            }
            set
            {
                this.tD_InvoiceNbrField = value;
                this.RaisePropertyChanged("TD_InvoiceNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 142)]
        public string TD_CustomerId
        {
            get
            {
                return this.tD_CustomerIdField;
            }
            set
            {
                this.tD_CustomerIdField = value;
                this.RaisePropertyChanged("TD_CustomerId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 143)]
        public string TD_ReturnAmt
        {
            get
            {
                return this.tD_ReturnAmtField;
            }
            set
            {
                this.tD_ReturnAmtField = value;
                this.RaisePropertyChanged("TD_ReturnAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 144)]
        public string TD_TokenRequestInd
        {
            get
            {
                return this.tD_TokenRequestIndField;
            }
            set
            {
                this.tD_TokenRequestIndField = value;
                this.RaisePropertyChanged("TD_TokenRequestInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 145)]
        public string TD_TokenGeneratedInd
        {
            get
            {
                return this.tD_TokenGeneratedIndField;
            }
            set
            {
                this.tD_TokenGeneratedIndField = value;
                this.RaisePropertyChanged("TD_TokenGeneratedInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 146)]
        public string TD_CryptoTypeIn
        {
            get
            {
                return this.tD_CryptoTypeInField;
            }
            set
            {
                this.tD_CryptoTypeInField = value;
                this.RaisePropertyChanged("TD_CryptoTypeIn");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 147)]
        public string TD_ConvenienceAmt
        {
            get
            {
                return this.tD_ConvenienceAmtField;
            }
            set
            {
                this.tD_ConvenienceAmtField = value;
                this.RaisePropertyChanged("TD_ConvenienceAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 148)]
        public string TD_ShippingAmt
        {
            get
            {
                return this.tD_ShippingAmtField;
            }
            set
            {
                this.tD_ShippingAmtField = value;
                this.RaisePropertyChanged("TD_ShippingAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 149)]
        public string TD_TxnDescrtiptor
        {
            get
            {
                return this.tD_TxnDescrtiptorField;
            }
            set
            {
                this.tD_TxnDescrtiptorField = value;
                this.RaisePropertyChanged("TD_TxnDescrtiptor");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 150)]
        public string TD_OneTimeInd
        {
            get
            {
                return this.tD_OneTimeIndField;
            }
            set
            {
                this.tD_OneTimeIndField = value;
                this.RaisePropertyChanged("TD_OneTimeInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 151)]
        public string TD_TaxAmt
        {
            get
            {
                return this.tD_TaxAmtField;
            }
            set
            {
                this.tD_TaxAmtField = value;
                this.RaisePropertyChanged("TD_TaxAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 152)]
        public string TD_Currency
        {
            get
            {
                return this.tD_CurrencyField;
            }
            set
            {
                this.tD_CurrencyField = value;
                this.RaisePropertyChanged("TD_Currency");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 153)]
        public string TD_SurchargeAmt
        {
            get
            {
                return this.tD_SurchargeAmtField;
            }
            set
            {
                this.tD_SurchargeAmtField = value;
                this.RaisePropertyChanged("TD_SurchargeAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 154)]
        public string TD_ScheduleId
        {
            get
            {
                return this.tD_ScheduleIdField;
            }
            set
            {
                this.tD_ScheduleIdField = value;
                this.RaisePropertyChanged("TD_ScheduleId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 155)]
        public string TD_RecurringDataCode
        {
            get
            {
                return this.tD_RecurringDataCodeField;
            }
            set
            {
                this.tD_RecurringDataCodeField = value;
                this.RaisePropertyChanged("TD_RecurringDataCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 156)]
        public string TD_ICCChipCondition
        {
            get
            {
                return this.tD_ICCChipConditionField;
            }
            set
            {
                this.tD_ICCChipConditionField = value;
                this.RaisePropertyChanged("TD_ICCChipCondition");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 157)]
        public string TD_ICCTagData
        {
            get
            {
                return this.tD_ICCTagDataField;
            }
            set
            {
                this.tD_ICCTagDataField = value;
                this.RaisePropertyChanged("TD_ICCTagData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 158)]
        public string TD_OrigRspCode
        {
            get
            {
                return this.tD_OrigRspCodeField;
            }
            set
            {
                this.tD_OrigRspCodeField = value;
                this.RaisePropertyChanged("TD_OrigRspCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 159)]
        public string TD_OrigRspText
        {
            get
            {
                return this.tD_OrigRspTextField;
            }
            set
            {
                this.tD_OrigRspTextField = value;
                this.RaisePropertyChanged("TD_OrigRspText");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 160)]
        public string TD_EComPaymentType
        {
            get
            {
                return this.tD_EComPaymentTypeField;
            }
            set
            {
                this.tD_EComPaymentTypeField = value;
                this.RaisePropertyChanged("TD_EComPaymentType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 161)]
        public string TD_EComECI
        {
            get
            {
                return this.tD_EComECIField;
            }
            set
            {
                this.tD_EComECIField = value;
                this.RaisePropertyChanged("TD_EComECI");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 162)]
        public string TD_CavvRsltCode
        {
            get
            {
                return this.tD_CavvRsltCodeField;
            }
            set
            {
                this.tD_CavvRsltCodeField = value;
                this.RaisePropertyChanged("TD_CavvRsltCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 163)]
        public string TD_TokenPANLastFour
        {
            get
            {
                return this.tD_TokenPANLastFourField;
            }
            set
            {
                this.tD_TokenPANLastFourField = value;
                this.RaisePropertyChanged("TD_TokenPANLastFour");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 164)]
        public string TD_EComPaymentSource
        {
            get
            {
                return this.tD_EComPaymentSourceField;
            }
            set
            {
                this.tD_EComPaymentSourceField = value;
                this.RaisePropertyChanged("TD_EComPaymentSource");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 165)]
        public System.DateTime TD_DbUpdateUtcDateTime
        {
            get
            {
                return this.tD_DbUpdateUtcDateTimeField;
            }
            set
            {
                this.tD_DbUpdateUtcDateTimeField = value;
                this.RaisePropertyChanged("TD_DbUpdateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TD_DbUpdateUtcDateTimeSpecified
        {
            get
            {
                return this.tD_DbUpdateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tD_DbUpdateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TD_DbUpdateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 166)]
        public System.DateTime TD_DbCreateUtcDateTime
        {
            get
            {
                return this.tD_DbCreateUtcDateTimeField;
            }
            set
            {
                this.tD_DbCreateUtcDateTimeField = value;
                this.RaisePropertyChanged("TD_DbCreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TD_DbCreateUtcDateTimeSpecified
        {
            get
            {
                return this.tD_DbCreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tD_DbCreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TD_DbCreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 167)]
        public string TDA_TxnNbr
        {
            get
            {
                return this.tDA_TxnNbrField;
            }
            set
            {
                this.tDA_TxnNbrField = value;
                this.RaisePropertyChanged("TDA_TxnNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 168)]
        public string TDA_ReqProcCode
        {
            get
            {
                return this.tDA_ReqProcCodeField;
            }
            set
            {
                this.tDA_ReqProcCodeField = value;
                this.RaisePropertyChanged("TDA_ReqProcCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 169)]
        public string TDA_RspProcCode
        {
            get
            {
                return this.tDA_RspProcCodeField;
            }
            set
            {
                this.tDA_RspProcCodeField = value;
                this.RaisePropertyChanged("TDA_RspProcCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 170)]
        public string TDA_ActionCode
        {
            get
            {
                return this.tDA_ActionCodeField;
            }
            set
            {
                this.tDA_ActionCodeField = value;
                this.RaisePropertyChanged("TDA_ActionCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 171)]
        public string TDA_AcqRefData
        {
            get
            {
                return this.tDA_AcqRefDataField;
            }
            set
            {
                this.tDA_AcqRefDataField = value;
                this.RaisePropertyChanged("TDA_AcqRefData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 172)]
        public string TDA_HostTxnNbr
        {
            get
            {
                return this.tDA_HostTxnNbrField;
            }
            set
            {
                this.tDA_HostTxnNbrField = value;
                this.RaisePropertyChanged("TDA_HostTxnNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 173)]
        public string TDA_SysTraceNbr
        {
            get
            {
                return this.tDA_SysTraceNbrField;
            }
            set
            {
                this.tDA_SysTraceNbrField = value;
                this.RaisePropertyChanged("TDA_SysTraceNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 174)]
        public string TDA_ReasonCode
        {
            get
            {
                return this.tDA_ReasonCodeField;
            }
            set
            {
                this.tDA_ReasonCodeField = value;
                this.RaisePropertyChanged("TDA_ReasonCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 175)]
        public string TDA_AccountType
        {
            get
            {
                return this.tDA_AccountTypeField;
            }
            set
            {
                this.tDA_AccountTypeField = value;
                this.RaisePropertyChanged("TDA_AccountType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 176)]
        public string TDA_PosEntryMode
        {
            get
            {
                return this.tDA_PosEntryModeField;
            }
            set
            {
                this.tDA_PosEntryModeField = value;
                this.RaisePropertyChanged("TDA_PosEntryMode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 177)]
        public string TDA_HostBatchNbr
        {
            get
            {
                return this.tDA_HostBatchNbrField;
            }
            set
            {
                this.tDA_HostBatchNbrField = value;
                this.RaisePropertyChanged("TDA_HostBatchNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 178)]
        public string TDA_MarketData
        {
            get
            {
                return this.tDA_MarketDataField;
            }
            set
            {
                this.tDA_MarketDataField = value;
                this.RaisePropertyChanged("TDA_MarketData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 179)]
        public string TDA_HostAvsRsltCode
        {
            get
            {
                return this.tDA_HostAvsRsltCodeField;
            }
            set
            {
                this.tDA_HostAvsRsltCodeField = value;
                this.RaisePropertyChanged("TDA_HostAvsRsltCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 180)]
        public string TDA_HostCvvRsltCode
        {
            get
            {
                return this.tDA_HostCvvRsltCodeField;
            }
            set
            {
                this.tDA_HostCvvRsltCodeField = value;
                this.RaisePropertyChanged("TDA_HostCvvRsltCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 181)]
        public string TDA_HostCavvRsltCode
        {
            get
            {
                return this.tDA_HostCavvRsltCodeField;
            }
            set
            {
                this.tDA_HostCavvRsltCodeField = value;
                this.RaisePropertyChanged("TDA_HostCavvRsltCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 182)]
        public string TDA_RspVerbiage
        {
            get
            {
                return this.tDA_RspVerbiageField;
            }
            set
            {
                this.tDA_RspVerbiageField = value;
                this.RaisePropertyChanged("TDA_RspVerbiage");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 183)]
        public string TDA_CardHolderLang
        {
            get
            {
                return this.tDA_CardHolderLangField;
            }
            set
            {
                this.tDA_CardHolderLangField = value;
                this.RaisePropertyChanged("TDA_CardHolderLang");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 184)]
        public string TDI_InteracTxnCode
        {
            get
            {
                return this.tDI_InteracTxnCodeField;
            }
            set
            {
                this.tDI_InteracTxnCodeField = value;
                this.RaisePropertyChanged("TDI_InteracTxnCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 185)]
        public string TDI_IInteracRspCode
        {
            get
            {
                return this.tDI_IInteracRspCodeField;
            }
            set
            {
                this.tDI_IInteracRspCodeField = value;
                this.RaisePropertyChanged("TDI_IInteracRspCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 186)]
        public string TDRQ_ITerminalAttributesUsed
        {
            get
            {
                return this.tDRQ_ITerminalAttributesUsedField;
            }
            set
            {
                this.tDRQ_ITerminalAttributesUsedField = value;
                this.RaisePropertyChanged("TDRQ_ITerminalAttributesUsed");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 187)]
        public string TDRQ_ITerminalAttributes
        {
            get
            {
                return this.tDRQ_ITerminalAttributesField;
            }
            set
            {
                this.tDRQ_ITerminalAttributesField = value;
                this.RaisePropertyChanged("TDRQ_ITerminalAttributes");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 188)]
        public string TDRQ_ITerminalCapabilities
        {
            get
            {
                return this.tDRQ_ITerminalCapabilitiesField;
            }
            set
            {
                this.tDRQ_ITerminalCapabilitiesField = value;
                this.RaisePropertyChanged("TDRQ_ITerminalCapabilities");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 189)]
        public string TDRQ_IAdditionalPosData
        {
            get
            {
                return this.tDRQ_IAdditionalPosDataField;
            }
            set
            {
                this.tDRQ_IAdditionalPosDataField = value;
                this.RaisePropertyChanged("TDRQ_IAdditionalPosData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 190)]
        public string TDRQ_IPosConditionCode
        {
            get
            {
                return this.tDRQ_IPosConditionCodeField;
            }
            set
            {
                this.tDRQ_IPosConditionCodeField = value;
                this.RaisePropertyChanged("TDRQ_IPosConditionCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 191)]
        public string TDRQ_ISAFInd
        {
            get
            {
                return this.tDRQ_ISAFIndField;
            }
            set
            {
                this.tDRQ_ISAFIndField = value;
                this.RaisePropertyChanged("TDRQ_ISAFInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 192)]
        public System.DateTime TDRQ_ISAFOrigDateTime
        {
            get
            {
                return this.tDRQ_ISAFOrigDateTimeField;
            }
            set
            {
                this.tDRQ_ISAFOrigDateTimeField = value;
                this.RaisePropertyChanged("TDRQ_ISAFOrigDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TDRQ_ISAFOrigDateTimeSpecified
        {
            get
            {
                return this.tDRQ_ISAFOrigDateTimeFieldSpecified;
            }
            set
            {
                this.tDRQ_ISAFOrigDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TDRQ_ISAFOrigDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 193)]
        public string TDRQ_IProcessedBy
        {
            get
            {
                return this.tDRQ_IProcessedByField;
            }
            set
            {
                this.tDRQ_IProcessedByField = value;
                this.RaisePropertyChanged("TDRQ_IProcessedBy");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 194)]
        public string TDRQ_IBillPayInd
        {
            get
            {
                return this.tDRQ_IBillPayIndField;
            }
            set
            {
                this.tDRQ_IBillPayIndField = value;
                this.RaisePropertyChanged("TDRQ_IBillPayInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 195)]
        public string TDRQ_IFormat
        {
            get
            {
                return this.tDRQ_IFormatField;
            }
            set
            {
                this.tDRQ_IFormatField = value;
                this.RaisePropertyChanged("TDRQ_IFormat");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 196)]
        public string TDRQ_IPedSerialNbr
        {
            get
            {
                return this.tDRQ_IPedSerialNbrField;
            }
            set
            {
                this.tDRQ_IPedSerialNbrField = value;
                this.RaisePropertyChanged("TDRQ_IPedSerialNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 197)]
        public string TDRQ_IAmountInd
        {
            get
            {
                return this.tDRQ_IAmountIndField;
            }
            set
            {
                this.tDRQ_IAmountIndField = value;
                this.RaisePropertyChanged("TDRQ_IAmountInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 198)]
        public string TDRQ_IAccountRefReq
        {
            get
            {
                return this.tDRQ_IAccountRefReqField;
            }
            set
            {
                this.tDRQ_IAccountRefReqField = value;
                this.RaisePropertyChanged("TDRQ_IAccountRefReq");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 199)]
        public string TDRQCOF_CofInd
        {
            get
            {
                return this.tDRQCOF_CofIndField;
            }
            set
            {
                this.tDRQCOF_CofIndField = value;
                this.RaisePropertyChanged("TDRQCOF_CofInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 200)]
        public string TDRQCOF_CofBrandTxnId
        {
            get
            {
                return this.tDRQCOF_CofBrandTxnIdField;
            }
            set
            {
                this.tDRQCOF_CofBrandTxnIdField = value;
                this.RaisePropertyChanged("TDRQCOF_CofBrandTxnId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 201)]
        public string TDRP_TxnID
        {
            get
            {
                return this.tDRP_TxnIDField;
            }
            set
            {
                this.tDRP_TxnIDField = value;
                this.RaisePropertyChanged("TDRP_TxnID");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 202)]
        public string TDRP_ReturnedCardBrandTxnId
        {
            get
            {
                return this.tDRP_ReturnedCardBrandTxnIdField;
            }
            set
            {
                this.tDRP_ReturnedCardBrandTxnIdField = value;
                this.RaisePropertyChanged("TDRP_ReturnedCardBrandTxnId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 203)]
        public System.DateTime TDRP_DbUpdateUtcDateTime
        {
            get
            {
                return this.tDRP_DbUpdateUtcDateTimeField;
            }
            set
            {
                this.tDRP_DbUpdateUtcDateTimeField = value;
                this.RaisePropertyChanged("TDRP_DbUpdateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TDRP_DbUpdateUtcDateTimeSpecified
        {
            get
            {
                return this.tDRP_DbUpdateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tDRP_DbUpdateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TDRP_DbUpdateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 204)]
        public System.DateTime TDRP_DbCreateUtcDateTime
        {
            get
            {
                return this.tDRP_DbCreateUtcDateTimeField;
            }
            set
            {
                this.tDRP_DbCreateUtcDateTimeField = value;
                this.RaisePropertyChanged("TDRP_DbCreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TDRP_DbCreateUtcDateTimeSpecified
        {
            get
            {
                return this.tDRP_DbCreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tDRP_DbCreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TDRP_DbCreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 205)]
        public string TDRP_ReturnedHostRspCode
        {
            get
            {
                return this.tDRP_ReturnedHostRspCodeField;
            }
            set
            {
                this.tDRP_ReturnedHostRspCodeField = value;
                this.RaisePropertyChanged("TDRP_ReturnedHostRspCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 206)]
        public string TDRP_ReturnedHostRspText
        {
            get
            {
                return this.tDRP_ReturnedHostRspTextField;
            }
            set
            {
                this.tDRP_ReturnedHostRspTextField = value;
                this.RaisePropertyChanged("TDRP_ReturnedHostRspText");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 207)]
        public string TDRP_ReturnedAcqRefData
        {
            get
            {
                return this.tDRP_ReturnedAcqRefDataField;
            }
            set
            {
                this.tDRP_ReturnedAcqRefDataField = value;
                this.RaisePropertyChanged("TDRP_ReturnedAcqRefData");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 208)]
        public string TDRP_ReturnedAvsRsltCode
        {
            get
            {
                return this.tDRP_ReturnedAvsRsltCodeField;
            }
            set
            {
                this.tDRP_ReturnedAvsRsltCodeField = value;
                this.RaisePropertyChanged("TDRP_ReturnedAvsRsltCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 209)]
        public string TDRP_ReturnedCvvRsltCode
        {
            get
            {
                return this.tDRP_ReturnedCvvRsltCodeField;
            }
            set
            {
                this.tDRP_ReturnedCvvRsltCodeField = value;
                this.RaisePropertyChanged("TDRP_ReturnedCvvRsltCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 210)]
        public string TDRP_ReturnedSecurityProtocol
        {
            get
            {
                return this.tDRP_ReturnedSecurityProtocolField;
            }
            set
            {
                this.tDRP_ReturnedSecurityProtocolField = value;
                this.RaisePropertyChanged("TDRP_ReturnedSecurityProtocol");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 211)]
        public string TDRP_ReturnedCardHolderAuth
        {
            get
            {
                return this.tDRP_ReturnedCardHolderAuthField;
            }
            set
            {
                this.tDRP_ReturnedCardHolderAuthField = value;
                this.RaisePropertyChanged("TDRP_ReturnedCardHolderAuth");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 212)]
        public string TDRP_ReturnedUCAFInd
        {
            get
            {
                return this.tDRP_ReturnedUCAFIndField;
            }
            set
            {
                this.tDRP_ReturnedUCAFIndField = value;
                this.RaisePropertyChanged("TDRP_ReturnedUCAFInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 213)]
        public string TDRP_ReturnedApprovalAmtType
        {
            get
            {
                return this.tDRP_ReturnedApprovalAmtTypeField;
            }
            set
            {
                this.tDRP_ReturnedApprovalAmtTypeField = value;
                this.RaisePropertyChanged("TDRP_ReturnedApprovalAmtType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 214)]
        public string TDRP_ReturnedDeclineCatCode
        {
            get
            {
                return this.tDRP_ReturnedDeclineCatCodeField;
            }
            set
            {
                this.tDRP_ReturnedDeclineCatCodeField = value;
                this.RaisePropertyChanged("TDRP_ReturnedDeclineCatCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 215)]
        public string TDRP_ReturnedAccountReference
        {
            get
            {
                return this.tDRP_ReturnedAccountReferenceField;
            }
            set
            {
                this.tDRP_ReturnedAccountReferenceField = value;
                this.RaisePropertyChanged("TDRP_ReturnedAccountReference");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 216)]
        public string TDCCRQ_DCCOptOutInd
        {
            get
            {
                return this.tDCCRQ_DCCOptOutIndField;
            }
            set
            {
                this.tDCCRQ_DCCOptOutIndField = value;
                this.RaisePropertyChanged("TDCCRQ_DCCOptOutInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 217)]
        public string TDCCRQ_DCCCardHolderCurrency
        {
            get
            {
                return this.tDCCRQ_DCCCardHolderCurrencyField;
            }
            set
            {
                this.tDCCRQ_DCCCardHolderCurrencyField = value;
                this.RaisePropertyChanged("TDCCRQ_DCCCardHolderCurrency");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 218)]
        public string TDCCRQ_DCCCardholderAmt
        {
            get
            {
                return this.tDCCRQ_DCCCardholderAmtField;
            }
            set
            {
                this.tDCCRQ_DCCCardholderAmtField = value;
                this.RaisePropertyChanged("TDCCRQ_DCCCardholderAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 219)]
        public string TDCCRQ_DCCRateLookupId
        {
            get
            {
                return this.tDCCRQ_DCCRateLookupIdField;
            }
            set
            {
                this.tDCCRQ_DCCRateLookupIdField = value;
                this.RaisePropertyChanged("TDCCRQ_DCCRateLookupId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 220)]
        public string TDCCRQ_DCCExchangeRate
        {
            get
            {
                return this.tDCCRQ_DCCExchangeRateField;
            }
            set
            {
                this.tDCCRQ_DCCExchangeRateField = value;
                this.RaisePropertyChanged("TDCCRQ_DCCExchangeRate");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 221)]
        public string TDCCRQ_DCCMarkupFee
        {
            get
            {
                return this.tDCCRQ_DCCMarkupFeeField;
            }
            set
            {
                this.tDCCRQ_DCCMarkupFeeField = value;
                this.RaisePropertyChanged("TDCCRQ_DCCMarkupFee");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 222)]
        public string TDPFRQ_PayFacAccountSource
        {
            get
            {
                return this.tDPFRQ_PayFacAccountSourceField;
            }
            set
            {
                this.tDPFRQ_PayFacAccountSourceField = value;
                this.RaisePropertyChanged("TDPFRQ_PayFacAccountSource");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 223)]
        public string TDPFRQ_PayFacCardholderIdentity
        {
            get
            {
                return this.tDPFRQ_PayFacCardholderIdentityField;
            }
            set
            {
                this.tDPFRQ_PayFacCardholderIdentityField = value;
                this.RaisePropertyChanged("TDPFRQ_PayFacCardholderIdentity");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 224)]
        public string TDPFRQ_PayFacCPSMeritInd
        {
            get
            {
                return this.tDPFRQ_PayFacCPSMeritIndField;
            }
            set
            {
                this.tDPFRQ_PayFacCPSMeritIndField = value;
                this.RaisePropertyChanged("TDPFRQ_PayFacCPSMeritInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 225)]
        public string TDPFRQ_PayFacMarketDataIdentifier
        {
            get
            {
                return this.tDPFRQ_PayFacMarketDataIdentifierField;
            }
            set
            {
                this.tDPFRQ_PayFacMarketDataIdentifierField = value;
                this.RaisePropertyChanged("TDPFRQ_PayFacMarketDataIdentifier");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 226)]
        public string TDPFRQ_PayFacMotoEcomInd
        {
            get
            {
                return this.tDPFRQ_PayFacMotoEcomIndField;
            }
            set
            {
                this.tDPFRQ_PayFacMotoEcomIndField = value;
                this.RaisePropertyChanged("TDPFRQ_PayFacMotoEcomInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 227)]
        public System.DateTime TDPFRP_DbCreateUtcDateTime
        {
            get
            {
                return this.tDPFRP_DbCreateUtcDateTimeField;
            }
            set
            {
                this.tDPFRP_DbCreateUtcDateTimeField = value;
                this.RaisePropertyChanged("TDPFRP_DbCreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TDPFRP_DbCreateUtcDateTimeSpecified
        {
            get
            {
                return this.tDPFRP_DbCreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tDPFRP_DbCreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TDPFRP_DbCreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 228)]
        public string TDPFRP_PayFacTxnId
        {
            get
            {
                return this.tDPFRP_PayFacTxnIdField;
            }
            set
            {
                this.tDPFRP_PayFacTxnIdField = value;
                this.RaisePropertyChanged("TDPFRP_PayFacTxnId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 229)]
        public string TDPFRP_PayFacTxnNbr
        {
            get
            {
                return this.tDPFRP_PayFacTxnNbrField;
            }
            set
            {
                this.tDPFRP_PayFacTxnNbrField = value;
                this.RaisePropertyChanged("TDPFRP_PayFacTxnNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 230)]
        public string TDPFRP_PayFacTxnType
        {
            get
            {
                return this.tDPFRP_PayFacTxnTypeField;
            }
            set
            {
                this.tDPFRP_PayFacTxnTypeField = value;
                this.RaisePropertyChanged("TDPFRP_PayFacTxnType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 231)]
        public string TDPFRP_PayFacTxnStatus
        {
            get
            {
                return this.tDPFRP_PayFacTxnStatusField;
            }
            set
            {
                this.tDPFRP_PayFacTxnStatusField = value;
                this.RaisePropertyChanged("TDPFRP_PayFacTxnStatus");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 232)]
        public string TDRS_Secure3DVer
        {
            get
            {
                return this.tDRS_Secure3DVerField;
            }
            set
            {
                this.tDRS_Secure3DVerField = value;
                this.RaisePropertyChanged("TDRS_Secure3DVer");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 233)]
        public string TDRS_Secure3DECI
        {
            get
            {
                return this.tDRS_Secure3DECIField;
            }
            set
            {
                this.tDRS_Secure3DECIField = value;
                this.RaisePropertyChanged("TDRS_Secure3DECI");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 234)]
        public string TDRS_Secure3DServerTxnId
        {
            get
            {
                return this.tDRS_Secure3DServerTxnIdField;
            }
            set
            {
                this.tDRS_Secure3DServerTxnIdField = value;
                this.RaisePropertyChanged("TDRS_Secure3DServerTxnId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 235)]
        public string TDRS_Secure3DEncodeType
        {
            get
            {
                return this.tDRS_Secure3DEncodeTypeField;
            }
            set
            {
                this.tDRS_Secure3DEncodeTypeField = value;
                this.RaisePropertyChanged("TDRS_Secure3DEncodeType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 236)]
        public string TDRS_Secure3DPaymentSource
        {
            get
            {
                return this.tDRS_Secure3DPaymentSourceField;
            }
            set
            {
                this.tDRS_Secure3DPaymentSourceField = value;
                this.RaisePropertyChanged("TDRS_Secure3DPaymentSource");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 237)]
        public string TDRS_Secure3DWalletECI
        {
            get
            {
                return this.tDRS_Secure3DWalletECIField;
            }
            set
            {
                this.tDRS_Secure3DWalletECIField = value;
                this.RaisePropertyChanged("TDRS_Secure3DWalletECI");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 238)]
        public string TDRS_Secure3DDecryptSource
        {
            get
            {
                return this.tDRS_Secure3DDecryptSourceField;
            }
            set
            {
                this.tDRS_Secure3DDecryptSourceField = value;
                this.RaisePropertyChanged("TDRS_Secure3DDecryptSource");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 239)]
        public string TDSM_PayFacSubMerchId
        {
            get
            {
                return this.tDSM_PayFacSubMerchIdField;
            }
            set
            {
                this.tDSM_PayFacSubMerchIdField = value;
                this.RaisePropertyChanged("TDSM_PayFacSubMerchId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 240)]
        public string TDSM_PayFacSubMerchTermId
        {
            get
            {
                return this.tDSM_PayFacSubMerchTermIdField;
            }
            set
            {
                this.tDSM_PayFacSubMerchTermIdField = value;
                this.RaisePropertyChanged("TDSM_PayFacSubMerchTermId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 241)]
        public string TDSM_PayFacSubMerchMcc
        {
            get
            {
                return this.tDSM_PayFacSubMerchMccField;
            }
            set
            {
                this.tDSM_PayFacSubMerchMccField = value;
                this.RaisePropertyChanged("TDSM_PayFacSubMerchMcc");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 242)]
        public string TDIPRQ_IPProgram
        {
            get
            {
                return this.tDIPRQ_IPProgramField;
            }
            set
            {
                this.tDIPRQ_IPProgramField = value;
                this.RaisePropertyChanged("TDIPRQ_IPProgram");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 243)]
        public string TDIPRQ_IPNbrInstallments
        {
            get
            {
                return this.tDIPRQ_IPNbrInstallmentsField;
            }
            set
            {
                this.tDIPRQ_IPNbrInstallmentsField = value;
                this.RaisePropertyChanged("TDIPRQ_IPNbrInstallments");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 244)]
        public string TDIPRQ_SIPOptionsReq
        {
            get
            {
                return this.tDIPRQ_SIPOptionsReqField;
            }
            set
            {
                this.tDIPRQ_SIPOptionsReqField = value;
                this.RaisePropertyChanged("TDIPRQ_SIPOptionsReq");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 245)]
        public string TDIPRQ_InstallmentPlan
        {
            get
            {
                return this.tDIPRQ_InstallmentPlanField;
            }
            set
            {
                this.tDIPRQ_InstallmentPlanField = value;
                this.RaisePropertyChanged("TDIPRQ_InstallmentPlan");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 246)]
        public string TDIPRQ_IPGracePeriod
        {
            get
            {
                return this.tDIPRQ_IPGracePeriodField;
            }
            set
            {
                this.tDIPRQ_IPGracePeriodField = value;
                this.RaisePropertyChanged("TDIPRQ_IPGracePeriod");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 247)]
        public string TDIPRP_IPTerms
        {
            get
            {
                return this.tDIPRP_IPTermsField;
            }
            set
            {
                this.tDIPRP_IPTermsField = value;
                this.RaisePropertyChanged("TDIPRP_IPTerms");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 248)]
        public string TDIPRP_IPIssuerName
        {
            get
            {
                return this.tDIPRP_IPIssuerNameField;
            }
            set
            {
                this.tDIPRP_IPIssuerNameField = value;
                this.RaisePropertyChanged("TDIPRP_IPIssuerName");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 249)]
        public string TDIPRP_SIPOptionsRsp
        {
            get
            {
                return this.tDIPRP_SIPOptionsRspField;
            }
            set
            {
                this.tDIPRP_SIPOptionsRspField = value;
                this.RaisePropertyChanged("TDIPRP_SIPOptionsRsp");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 250)]
        public string TDVIS_VISPlanConfId
        {
            get
            {
                return this.tDVIS_VISPlanConfIdField;
            }
            set
            {
                this.tDVIS_VISPlanConfIdField = value;
                this.RaisePropertyChanged("TDVIS_VISPlanConfId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 251)]
        public string TDVIS_VISPlanAcquirer
        {
            get
            {
                return this.tDVIS_VISPlanAcquirerField;
            }
            set
            {
                this.tDVIS_VISPlanAcquirerField = value;
                this.RaisePropertyChanged("TDVIS_VISPlanAcquirer");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 252)]
        public string TDVIS_VISPlanId
        {
            get
            {
                return this.tDVIS_VISPlanIdField;
            }
            set
            {
                this.tDVIS_VISPlanIdField = value;
                this.RaisePropertyChanged("TDVIS_VISPlanId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 253)]
        public string TDVISL_VISPlanFunction
        {
            get
            {
                return this.tDVISL_VISPlanFunctionField;
            }
            set
            {
                this.tDVISL_VISPlanFunctionField = value;
                this.RaisePropertyChanged("TDVISL_VISPlanFunction");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 254)]
        public string TDVISL_VISRspCode
        {
            get
            {
                return this.tDVISL_VISRspCodeField;
            }
            set
            {
                this.tDVISL_VISRspCodeField = value;
                this.RaisePropertyChanged("TDVISL_VISRspCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 255)]
        public string TDVISL_VISRspText
        {
            get
            {
                return this.tDVISL_VISRspTextField;
            }
            set
            {
                this.tDVISL_VISRspTextField = value;
                this.RaisePropertyChanged("TDVISL_VISRspText");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 256)]
        public System.DateTime TDVISL_VISCreateUtcDateTime
        {
            get
            {
                return this.tDVISL_VISCreateUtcDateTimeField;
            }
            set
            {
                this.tDVISL_VISCreateUtcDateTimeField = value;
                this.RaisePropertyChanged("TDVISL_VISCreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TDVISL_VISCreateUtcDateTimeSpecified
        {
            get
            {
                return this.tDVISL_VISCreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tDVISL_VISCreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TDVISL_VISCreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 257)]
        public System.DateTime TDVISL_VISUpdateUtcDateTime
        {
            get
            {
                return this.tDVISL_VISUpdateUtcDateTimeField;
            }
            set
            {
                this.tDVISL_VISUpdateUtcDateTimeField = value;
                this.RaisePropertyChanged("TDVISL_VISUpdateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TDVISL_VISUpdateUtcDateTimeSpecified
        {
            get
            {
                return this.tDVISL_VISUpdateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tDVISL_VISUpdateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TDVISL_VISUpdateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 258)]
        public string AD_TxnId
        {
            get
            {
                return this.aD_TxnIdField;
            }
            set
            {
                this.aD_TxnIdField = value;
                this.RaisePropertyChanged("AD_TxnId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 259)]
        public string AD_AttachmentType
        {
            get
            {
                return this.aD_AttachmentTypeField;
            }
            set
            {
                this.aD_AttachmentTypeField = value;
                this.RaisePropertyChanged("AD_AttachmentType");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 260)]
        public string BPF_BatchId
        {
            get
            {
                return this.bPF_BatchIdField;
            }
            set
            {
                this.bPF_BatchIdField = value;
                this.RaisePropertyChanged("BPF_BatchId");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 261)]
        public System.DateTime BPF_CreateUtcDateTime
        {
            get
            {
                return this.bPF_CreateUtcDateTimeField;
            }
            set
            {
                this.bPF_CreateUtcDateTimeField = value;
                this.RaisePropertyChanged("BPF_CreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BPF_CreateUtcDateTimeSpecified
        {
            get
            {
                return this.bPF_CreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.bPF_CreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("BPF_CreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 262)]
        public System.DateTime BPF_UpdateUtcDateTime
        {
            get
            {
                return this.bPF_UpdateUtcDateTimeField;
            }
            set
            {
                this.bPF_UpdateUtcDateTimeField = value;
                this.RaisePropertyChanged("BPF_UpdateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BPF_UpdateUtcDateTimeSpecified
        {
            get
            {
                return this.bPF_UpdateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.bPF_UpdateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("BPF_UpdateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 263)]
        public string BPF_Status
        {
            get
            {
                return this.bPF_StatusField;
            }
            set
            {
                this.bPF_StatusField = value;
                this.RaisePropertyChanged("BPF_Status");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 264)]
        public string BPF_Count
        {
            get
            {
                return this.bPF_CountField;
            }
            set
            {
                this.bPF_CountField = value;
                this.RaisePropertyChanged("BPF_Count");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 265)]
        public string BPF_ErrorMsg
        {
            get
            {
                return this.bPF_ErrorMsgField;
            }
            set
            {
                this.bPF_ErrorMsgField = value;
                this.RaisePropertyChanged("BPF_ErrorMsg");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 266)]
        public string BPF_Msg
        {
            get
            {
                return this.bPF_MsgField;
            }
            set
            {
                this.bPF_MsgField = value;
                this.RaisePropertyChanged("BPF_Msg");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 267)]
        public System.DateTime BPF_ReqUtcDateTime
        {
            get
            {
                return this.bPF_ReqUtcDateTimeField;
            }
            set
            {
                this.bPF_ReqUtcDateTimeField = value;
                this.RaisePropertyChanged("BPF_ReqUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BPF_ReqUtcDateTimeSpecified
        {
            get
            {
                return this.bPF_ReqUtcDateTimeFieldSpecified;
            }
            set
            {
                this.bPF_ReqUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("BPF_ReqUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 268)]
        public System.DateTime BPF_RspUtcDateTime
        {
            get
            {
                return this.bPF_RspUtcDateTimeField;
            }
            set
            {
                this.bPF_RspUtcDateTimeField = value;
                this.RaisePropertyChanged("BPF_RspUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool BPF_RspUtcDateTimeSpecified
        {
            get
            {
                return this.bPF_RspUtcDateTimeFieldSpecified;
            }
            set
            {
                this.bPF_RspUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("BPF_RspUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 269)]
        public string TDC_Id
        {
            get
            {
                return this.tDC_IdField;
            }
            set
            {
                this.tDC_IdField = value;
                this.RaisePropertyChanged("TDC_Id");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 270)]
        public string TDC_TxnNbr
        {
            get
            {
                return this.tDC_TxnNbrField;
            }
            set
            {
                this.tDC_TxnNbrField = value;
                this.RaisePropertyChanged("TDC_TxnNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 271)]
        public string TDC_AddToBatchTxnNbr
        {
            get
            {
                return this.tDC_AddToBatchTxnNbrField;
            }
            set
            {
                this.tDC_AddToBatchTxnNbrField = value;
                this.RaisePropertyChanged("TDC_AddToBatchTxnNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 272)]
        public System.DateTime TDC_CreateUtcDateTime
        {
            get
            {
                return this.tDC_CreateUtcDateTimeField;
            }
            set
            {
                this.tDC_CreateUtcDateTimeField = value;
                this.RaisePropertyChanged("TDC_CreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TDC_CreateUtcDateTimeSpecified
        {
            get
            {
                return this.tDC_CreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tDC_CreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TDC_CreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 273)]
        public string TDCPC_TxnNbr
        {
            get
            {
                return this.tDCPC_TxnNbrField;
            }
            set
            {
                this.tDCPC_TxnNbrField = value;
                this.RaisePropertyChanged("TDCPC_TxnNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 274)]
        public string TDCPC_PoNbr
        {
            get
            {
                return this.tDCPC_PoNbrField;
            }
            set
            {
                this.tDCPC_PoNbrField = value;
                this.RaisePropertyChanged("TDCPC_PoNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 275)]
        public string TDCPC_TaxAmt
        {
            get
            {
                return this.tDCPC_TaxAmtField;
            }
            set
            {
                this.tDCPC_TaxAmtField = value;
                this.RaisePropertyChanged("TDCPC_TaxAmt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 276)]
        public string TDCPC_L3Ind
        {
            get
            {
                return this.tDCPC_L3IndField;
            }
            set
            {
                this.tDCPC_L3IndField = value;
                this.RaisePropertyChanged("TDCPC_L3Ind");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 277)]
        public string TDFP_TxnNbr
        {
            get
            {
                return this.tDFP_TxnNbrField;
            }
            set
            {
                this.tDFP_TxnNbrField = value;
                this.RaisePropertyChanged("TDFP_TxnNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 278)]
        public string TDFP_RspCode
        {
            get
            {
                return this.tDFP_RspCodeField;
            }
            set
            {
                this.tDFP_RspCodeField = value;
                this.RaisePropertyChanged("TDFP_RspCode");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 279)]
        public string TDFP_HashInd
        {
            get
            {
                return this.tDFP_HashIndField;
            }
            set
            {
                this.tDFP_HashIndField = value;
                this.RaisePropertyChanged("TDFP_HashInd");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 280)]
        public string TDFP_Status
        {
            get
            {
                return this.tDFP_StatusField;
            }
            set
            {
                this.tDFP_StatusField = value;
                this.RaisePropertyChanged("TDFP_Status");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 281)]
        public System.DateTime TDFP_UpdateUtcDateTime
        {
            get
            {
                return this.tDFP_UpdateUtcDateTimeField;
            }
            set
            {
                this.tDFP_UpdateUtcDateTimeField = value;
                this.RaisePropertyChanged("TDFP_UpdateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TDFP_UpdateUtcDateTimeSpecified
        {
            get
            {
                return this.tDFP_UpdateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tDFP_UpdateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TDFP_UpdateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 282)]
        public System.DateTime TDFP_CreateUtcDateTime
        {
            get
            {
                return this.tDFP_CreateUtcDateTimeField;
            }
            set
            {
                this.tDFP_CreateUtcDateTimeField = value;
                this.RaisePropertyChanged("TDFP_CreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TDFP_CreateUtcDateTimeSpecified
        {
            get
            {
                return this.tDFP_CreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tDFP_CreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TDFP_CreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 283)]
        public string TDPFF_TxnNbr
        {
            get
            {
                return this.tDPFF_TxnNbrField;
            }
            set
            {
                this.tDPFF_TxnNbrField = value;
                this.RaisePropertyChanged("TDPFF_TxnNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 284)]
        public System.DateTime TDPFF_CreateUtcDateTime
        {
            get
            {
                return this.tDPFF_CreateUtcDateTimeField;
            }
            set
            {
                this.tDPFF_CreateUtcDateTimeField = value;
                this.RaisePropertyChanged("TDPFF_CreateUtcDateTime");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool TDPFF_CreateUtcDateTimeSpecified
        {
            get
            {
                return this.tDPFF_CreateUtcDateTimeFieldSpecified;
            }
            set
            {
                this.tDPFF_CreateUtcDateTimeFieldSpecified = value;
                this.RaisePropertyChanged("TDPFF_CreateUtcDateTimeSpecified");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 285)]
        public string TDPFF_AccountNbr
        {
            get
            {
                return this.tDPFF_AccountNbrField;
            }
            set
            {
                this.tDPFF_AccountNbrField = value;
                this.RaisePropertyChanged("TDPFF_AccountNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 286)]
        public string TDPFF_RecAccountNbr
        {
            get
            {
                return this.tDPFF_RecAccountNbrField;
            }
            set
            {
                this.tDPFF_RecAccountNbrField = value;
                this.RaisePropertyChanged("TDPFF_RecAccountNbr");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 287)]
        public string TDPFF_Amt
        {
            get
            {
                return this.tDPFF_AmtField;
            }
            set
            {
                this.tDPFF_AmtField = value;
                this.RaisePropertyChanged("TDPFF_Amt");
            }
        }

        /// <remarks/>
        [System.Xml.Serialization.XmlElementAttribute(Order = 288)]
        public string DataCenter
        {
            get
            {
                return this.dataCenterField;
            }
            set
            {
                this.dataCenterField = value;
                this.RaisePropertyChanged("DataCenter");
            }
        }

        /// <remarks/>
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
