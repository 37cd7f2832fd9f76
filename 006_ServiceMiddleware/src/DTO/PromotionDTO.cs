using System;
using System.Collections.Generic;

namespace Service.Middleware
{
    /// <summary>
    /// A promotion, as GET api/Promotions/{name} lists them.
    /// </summary>
    public class PromotionDTO
    {
        /// <summary>
        /// The server's id, kept as the promotion's PromotionCode.
        /// </summary>
        public int Id { get; set; }
        public string Title { get; set; }
        /// <summary>
        /// A DataModel.PromotionTypes value.
        /// </summary>
        public int PromotionTypeId { get; set; }
        public decimal? Adjustment { get; set; }
        /// <summary>
        /// "Percentage", or anything else for a fixed amount.
        /// </summary>
        public string DiscountMethod { get; set; }
        /// <summary>
        /// The lowercase English names of the days it runs on, e.g. "monday,friday".
        /// </summary>
        public string Days { get; set; }
        public string StartTime { get; set; }
        public string EndTime { get; set; }
        public DateTime? StartDate { get; set; }
        public DateTime? EndDate { get; set; }
        /// <summary>
        /// "*" or the JSON text of a list of categories.
        /// </summary>
        public string ProductCategories { get; set; }
        /// <summary>
        /// Never null; an empty list for none.
        /// </summary>
        public List<PromotionProductDTO> Products { get; set; }
    }
}
