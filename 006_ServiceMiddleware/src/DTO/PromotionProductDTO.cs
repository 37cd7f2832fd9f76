namespace Service.Middleware
{
    /// <summary>
    /// A product of a promotion.
    /// </summary>
    public class PromotionProductDTO
    {
        public string ProductCode { get; set; }
        /// <summary>
        /// Whether the promotion's adjustment is booked on this product.
        /// </summary>
        public bool Adjust { get; set; }
    }
}
