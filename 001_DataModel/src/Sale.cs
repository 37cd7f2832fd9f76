/*
 * Holds one sale's totals, payment type, badge number and optional processed date, with its line
 * items in SaleItems. Clone copies it shallowly.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;
using Newtonsoft.Json;

namespace DataModel
{
    public class Sale : ICloneable
    {
        public int Id { get; set; }
        public string TransactionId { get; set; }
        public DateTime TransactionDate { get; set; }
        public decimal TaxTotal { get; set; }
        public decimal DiscountTotal { get; set; }
        public decimal FeeTotal { get; set; }
        public decimal DepositTotal { get; set; }
        public decimal ProductTotal { get; set; }
        public decimal GrandTotal { get; set; }
        public bool TieredPricing { get; set; }
        public PaymentTypes PaymentTypeId { get; set; }
        public DateTime? ProcessedDate { get; set; }
        public string BadgeNum { get; set; }

        /// <summary>
        /// JsonIgnore keeps SaleItems out of JSON, so serialized sales carry totals only.
        /// </summary>
        [JsonIgnore]
        public virtual List<SaleItem> SaleItems { get; set; }

        /// <summary>
        /// MemberwiseClone shares the SaleItems list with the original; changing the clone's list
        /// changes both.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
