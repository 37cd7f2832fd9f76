using System;

namespace Service.Middleware
{
    /// <summary>
    /// A message (email, receipt, information), as POST api/messages/{name} sends them.
    /// </summary>
    public class MessageDTO
    {
        /// <summary>
        /// A DataModel.MessageTypes value.
        /// </summary>
        public int MessageType { get; set; }
        public DateTimeOffset MessageTimeOffset { get; set; }
        public string Recipient { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public SaleDTO Sale { get; set; }
    }
}
