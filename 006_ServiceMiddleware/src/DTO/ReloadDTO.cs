using System;

namespace Service.Middleware
{
    /// <summary>
    /// A stored-value reload, as POST api/reloads/{name} sends them.
    /// </summary>
    public class ReloadDTO
    {
        public string TransactionId { get; set; }
        public DateTimeOffset TransactionDateOffset { get; set; }
        public decimal ReloadAmount { get; set; }
        public string PaymentTransactionId { get; set; }
        /// <summary>
        /// A DataModel.PaymentTypes value.
        /// </summary>
        public int PaymentTypeId { get; set; }
    }
}
