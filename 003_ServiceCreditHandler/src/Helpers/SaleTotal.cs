namespace Service.CreditHandler.Helpers
{
    /// <summary>
    /// The totals of a transaction's sale, as GetSaleTotal computes them.
    /// </summary>
    public class SaleTotal
    {
        public int TotalItems { get; set; }
        public decimal TotalProducts { get; set; }
        public decimal SubTotal { get; set; }
        public decimal TotalDiscounts { get; set; }
        public decimal TotalFees { get; set; }
        public decimal TotalDeposits { get; set; }
        /// <summary>
        /// The highest TaxRate1 of the items.
        /// </summary>
        public decimal TaxRate { get; set; }
        /// <summary>
        /// True when the items use more than one of the four tax rates.
        /// </summary>
        public bool MultipleTaxRates { get; set; }
        public decimal TotalTaxes { get; set; }
        public decimal TieredFeeTaxes { get; set; }
        public decimal Total { get; set; }
    }
}
