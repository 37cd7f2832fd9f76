/*
 * Carries one line of a sale in SaleDTO.SaleItems, the shape POST api/sales/{name} sends: the
 * product, its quantity and price, the amounts added or taken off, and up to four taxes.
 */
namespace Service.Middleware
{
    /// <summary>
    /// A line of a sale.
    /// </summary>
    public class SaleItemDTO
    {
        public int PromotionId { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Deposit { get; set; }
        public decimal Discount { get; set; }
        public decimal Fee { get; set; }
        /// <summary>
        /// Each of the four tax slots pairs an amount with its rate and tax id; unlike
        /// DataModel.SaleItem, no tax name or cost is carried.
        /// </summary>
        public decimal Tax1 { get; set; }
        public decimal TaxRate1 { get; set; }
        public string TaxID1 { get; set; }
        public decimal Tax2 { get; set; }
        public decimal TaxRate2 { get; set; }
        public string TaxID2 { get; set; }
        public decimal Tax3 { get; set; }
        public decimal TaxRate3 { get; set; }
        public string TaxID3 { get; set; }
        public decimal Tax4 { get; set; }
        public decimal TaxRate4 { get; set; }
        public string TaxID4 { get; set; }
        public string ScannedBarcode { get; set; }
    }
}
