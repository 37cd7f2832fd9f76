namespace DataModel
{
    /// <summary>
    /// A product taking part in a promotion; Adjust marks the product whose price is adjusted.
    /// </summary>
    public class PromotionProduct
    {
        public int Id { get; set; }
        public int PromotionId { get; set; }
        public string ProductCode { get; set; }
        public bool Adjust { get; set; }
    }
}
