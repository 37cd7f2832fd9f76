namespace Service.ShoppingCart
{
    /// <summary>
    /// The totals of the cart, as GetShoppingCartTotal computes them.
    /// </summary>
    public class ShoppingCartTotal
    {
        public int TotalItems { get; set; }
        public decimal TotalProducts { get; set; }
        public decimal SubTotal { get; set; }
        public decimal TotalDiscounts { get; set; }
        public decimal TotalFees { get; set; }
        public decimal TotalDeposits { get; set; }
        public decimal TotalTaxes { get; set; }
        public decimal Total { get; set; }
        /// <summary>
        /// The tiered pricing fee, included in TotalFees and Total.
        /// </summary>
        public decimal TieredFee { get; set; }
        /// <summary>
        /// The tax on the tiered pricing fee, included in TotalTaxes.
        /// </summary>
        public decimal TieredFeeTaxes { get; set; }
        /// <summary>
        /// The tiered pricing discount, for display only: it is not taken off Total; the sale gets
        /// it through ApplyTieredPricing.
        /// </summary>
        public decimal TieredDiscount { get; set; }
    }
}
