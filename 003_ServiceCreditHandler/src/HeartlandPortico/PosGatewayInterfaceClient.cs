namespace Service.CreditHandler.HeartlandPortico
{
    /// <summary>
    /// The gateway's one operation: a PosRequest in the SOAP body, a PosResponse back.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ServiceModel.ServiceContractAttribute(Namespace="http://Hps.Exchange.PosGateway", ConfigurationName="Service.CreditHandler.HeartlandPortico.PosGatewayInterface")]
    public interface PosGatewayInterface
    {
        /// <remarks/>
        [System.ServiceModel.OperationContractAttribute(Action="", ReplyAction="*")]
        [System.ServiceModel.XmlSerializerFormatAttribute(SupportFaults=true)]
        DoTransactionResponse DoTransaction(DoTransactionRequest request);
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DoTransactionRequest
    {
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Hps.Exchange.PosGateway", Order=0)]
        public PosRequest PosRequest;

        public DoTransactionRequest()
        {
        }

        public DoTransactionRequest(PosRequest PosRequest)
        {
            this.PosRequest = PosRequest;
        }
    }

    /// <remarks/>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
    [System.ServiceModel.MessageContractAttribute(IsWrapped=false)]
    public partial class DoTransactionResponse
    {
        /// <remarks/>
        [System.ServiceModel.MessageBodyMemberAttribute(Namespace="http://Hps.Exchange.PosGateway", Order=0)]
        public PosResponse PosResponse;

        public DoTransactionResponse()
        {
        }

        public DoTransactionResponse(PosResponse PosResponse)
        {
            this.PosResponse = PosResponse;
        }
    }

    /// <summary>
    /// The SOAP client of the gateway, on the binding and address its user gives.
    /// </summary>
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.ServiceModel", "4.0.0.0")]
    public partial class PosGatewayInterfaceClient : System.ServiceModel.ClientBase<PosGatewayInterface>, PosGatewayInterface
    {
        public PosGatewayInterfaceClient(System.ServiceModel.Channels.Binding binding, System.ServiceModel.EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        DoTransactionResponse PosGatewayInterface.DoTransaction(DoTransactionRequest request)
        {
            return base.Channel.DoTransaction(request);
        }

        /// <summary>
        /// Sends the request and returns the gateway's response.
        /// </summary>
        public PosResponse DoTransaction(PosRequest PosRequest)
        {
            DoTransactionRequest inValue = new DoTransactionRequest();
            inValue.PosRequest = PosRequest;
            DoTransactionResponse retVal = ((PosGatewayInterface)(this)).DoTransaction(inValue);
            return retVal.PosResponse;
        }
    }
}
