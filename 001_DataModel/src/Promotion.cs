using System;
using System.Collections.Generic;

namespace DataModel
{
    /// <summary>
    /// A promotion received from the back office; PromotionCode is the server's id.
    /// </summary>
    public class Promotion
    {
        public int Id { get; set; }
        public int PromotionCode { get; set; }
        public PromotionTypes PromotionTypeId { get; set; }
        public string Title { get; set; }
        public decimal? Adjustment { get; set; }
        /// <summary>
        /// "Percentage", otherwise a fixed amount.
        /// </summary>
        public string AdjustmentType { get; set; }
        public string Days { get; set; }
        /// <summary>
        /// Times of day, read on the current date.
        /// </summary>
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        public DateTime LastUpdated { get; set; }
        /// <summary>
        /// JSON list of category codes, or "*" for every category.
        /// </summary>
        public string Categories { get; set; }
        public List<PromotionProduct> PromotionProducts { get; set; }
    }
}
