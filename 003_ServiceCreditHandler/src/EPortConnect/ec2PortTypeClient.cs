using System.ServiceModel;
using System.ServiceModel.Channels;

namespace Service.CreditHandler.EPortConnect
{
    /// <summary>
    /// The ePort Connect operations the kiosk calls (SOAP 1.2, document/literal, XmlSerializer),
    /// written by hand from MoreCard's calls in the shape a generated WCF client has. The
    /// namespace, element and parameter names are this project's own, as the stand-in
    /// (stubs/Servers/UsatServer.cs) reads them; a live service is reached only when they match
    /// its WSDL.
    /// </summary>
    [ServiceContract(Namespace = ec2PortType.Namespace, ConfigurationName = "Service.CreditHandler.EPortConnect.ec2PortType")]
    public interface ec2PortType
    {
        /// <summary>
        /// The XML namespace of the operations and their types.
        /// </summary>
        const string Namespace = "urn:kiosk:eportconnect:ec2";

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "return")]
        EC2ProcessUpdatesResponse processUpdates(string username, string password, string serialNumber, int updateStatus, int protocolVersion, string appType, string appVersion, string attributes);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "return")]
        EC2CardInfo getCardInfoPlain(string username, string password, string serialNumber, string cardData, string tranResult, string attributes);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "return")]
        EC2AuthResponse chargePlain(string username, string password, string serialNumber, long tranId, long amount, string cardData, string tranResult, string entryType, string tranDetails, string attributes);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "return")]
        EC2ReplenishResponse replenishCash(string username, string password, string serialNumber, long tranId, long amount, long replenishCardId, long replenishConsumerId, string attributes);

        [OperationContract(Action = "", ReplyAction = "*")]
        [XmlSerializerFormat(SupportFaults = true)]
        [return: MessageParameter(Name = "return")]
        EC2Response batch(string username, string password, string serialNumber, long tranId, long amount, string tranResult, string tranDetails, string attributes);
    }

    /// <summary>
    /// The ePort Connect client over the binding and address its caller gives; each call is
    /// synchronous.
    /// </summary>
    public partial class ec2PortTypeClient : ClientBase<ec2PortType>, ec2PortType
    {
        public ec2PortTypeClient(Binding binding, EndpointAddress remoteAddress) :
                base(binding, remoteAddress)
        {
        }

        /// <summary>
        /// Checks the terminal's credentials in and takes a new password when the service gives
        /// one.
        /// </summary>
        public EC2ProcessUpdatesResponse processUpdates(string username, string password, string serialNumber, int updateStatus, int protocolVersion, string appType, string appVersion, string attributes)
        {
            return base.Channel.processUpdates(username, password, serialNumber, updateStatus, protocolVersion, appType, appVersion, attributes);
        }

        /// <summary>
        /// Looks up the account and balance of a card by its track data or token.
        /// </summary>
        public EC2CardInfo getCardInfoPlain(string username, string password, string serialNumber, string cardData, string tranResult, string attributes)
        {
            return base.Channel.getCardInfoPlain(username, password, serialNumber, cardData, tranResult, attributes);
        }

        /// <summary>
        /// Charges amount (minor units) to the card under the transaction id tranId.
        /// </summary>
        public EC2AuthResponse chargePlain(string username, string password, string serialNumber, long tranId, long amount, string cardData, string tranResult, string entryType, string tranDetails, string attributes)
        {
            return base.Channel.chargePlain(username, password, serialNumber, tranId, amount, cardData, tranResult, entryType, tranDetails, attributes);
        }

        /// <summary>
        /// Adds amount (minor units), paid outside the service, to the card's account.
        /// </summary>
        public EC2ReplenishResponse replenishCash(string username, string password, string serialNumber, long tranId, long amount, long replenishCardId, long replenishConsumerId, string attributes)
        {
            return base.Channel.replenishCash(username, password, serialNumber, tranId, amount, replenishCardId, replenishConsumerId, attributes);
        }

        /// <summary>
        /// Settles the transaction tranId for amount (minor units).
        /// </summary>
        public EC2Response batch(string username, string password, string serialNumber, long tranId, long amount, string tranResult, string tranDetails, string attributes)
        {
            return base.Channel.batch(username, password, serialNumber, tranId, amount, tranResult, tranDetails, attributes);
        }
    }
}
