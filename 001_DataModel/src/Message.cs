using System;

namespace DataModel
{
    /// <summary>
    /// An outgoing message or equipment event; ProcessedDate stays null until it is handed on.
    /// </summary>
    public class Message
    {
        public int Id { get; set; }
        /// <summary>
        /// A <see cref="MessageTypes"/> value.
        /// </summary>
        public int MessageType { get; set; }
        public DateTime MessageTime { get; set; }
        public string Recipient { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        /// <summary>
        /// Comma separated DataFile ids.
        /// </summary>
        public string Attachments { get; set; }
        /// <summary>
        /// The sale as SaleDTO JSON, see <see cref="Extensions.SaleExtensions.ToSaleDTO"/>.
        /// </summary>
        public string Sale { get; set; }
        public DateTime? ProcessedDate { get; set; }
    }
}
