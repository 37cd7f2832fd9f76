using System;
using System.Collections.Generic;

namespace Service.Middleware
{
    /// <summary>
    /// A sale, as POST api/sales/{name} sends it; a message's sale is stored in the same shape by
    /// DataModel's SaleExtensions.ToSaleDTO.
    /// </summary>
    public class SaleDTO
    {
        public string TransactionId { get; set; }
        public DateTimeOffset TransactionDateOffset { get; set; }
        public bool TieredPricing { get; set; }
        /// <summary>
        /// A DataModel.PaymentTypes value.
        /// </summary>
        public int PaymentTypeId { get; set; }
        public decimal GrandTotal { get; set; }
        public string BadgeNum { get; set; }
        public List<SaleItemDTO> SaleItems { get; set; }
    }
}
