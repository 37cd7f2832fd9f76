namespace Service.CreditHandler.EPortConnect
{
    /// <summary>
    /// The answer every ePort Connect operation gives: its return code, message and the terminal's
    /// serial number. The other answers extend it.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = ec2PortType.Namespace)]
    public partial class EC2Response
    {
        /// <summary>
        /// The outcome; see USATReturnCodeType.
        /// </summary>
        public int returnCode { get; set; }

        /// <summary>
        /// The service's text for the outcome.
        /// </summary>
        public string returnMessage { get; set; }

        /// <summary>
        /// The terminal the service answered for.
        /// </summary>
        public string serialNumber { get; set; }
    }

    /// <summary>
    /// The answer of processUpdates.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = ec2PortType.Namespace)]
    public partial class EC2ProcessUpdatesResponse : EC2Response
    {
        /// <summary>
        /// The terminal's new password, or empty when it keeps its password.
        /// </summary>
        public string newPassword { get; set; }
    }

    /// <summary>
    /// The answer of getCardInfoPlain: the card's account and balance.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = ec2PortType.Namespace)]
    public partial class EC2CardInfo : EC2Response
    {
        public long cardId { get; set; }

        /// <summary>
        /// The balance in minor units (cents).
        /// </summary>
        public long balanceAmount { get; set; }

        public long consumerId { get; set; }

        /// <summary>
        /// The card's attributes as name=value pairs; see USATAttributesToDictionary.
        /// </summary>
        public string attributes { get; set; }
    }

    /// <summary>
    /// The answer of a charge: on a used transaction id, actionCode asks for a retry under
    /// newTranId.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = ec2PortType.Namespace)]
    public partial class EC2AuthResponse : EC2Response
    {
        /// <summary>
        /// What the terminal is to do next; see USATActionType.
        /// </summary>
        public int actionCode { get; set; }

        public long newTranId { get; set; }

        public long cardId { get; set; }

        /// <summary>
        /// Name=value pairs; a charge gives adjustedBalanceAmount, the balance left in cents.
        /// </summary>
        public string attributes { get; set; }
    }

    /// <summary>
    /// The answer of replenishCash: a charge's answer with the balance after the replenish.
    /// </summary>
    [System.Xml.Serialization.XmlTypeAttribute(Namespace = ec2PortType.Namespace)]
    public partial class EC2ReplenishResponse : EC2AuthResponse
    {
        /// <summary>
        /// The balance after the replenish, in minor units (cents).
        /// </summary>
        public long replenishBalanceAmount { get; set; }
    }
}
