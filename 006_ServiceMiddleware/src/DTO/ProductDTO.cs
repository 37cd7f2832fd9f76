/*
 * Carries one catalogue product: its code and name, cost and price, up to four taxes, deposit, fee
 * and discount, and its category and barcodes.
 */
using System.Collections.Generic;

namespace Service.Middleware
{
    /// <summary>
    /// A product of the equipment's catalogue, as GET api/products/{name} lists them.
    /// </summary>
    public class ProductDTO
    {
        public string Code { get; set; }
        public string Name { get; set; }
        public decimal Cost { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// The four tax slots have the same shape and are numbered 1 to 4. Each slot's id, name and
        /// rate describe the same tax.
        /// </summary>
        public string TaxID1 { get; set; }
        public string TaxName1 { get; set; }
        public decimal TaxRate1 { get; set; }
        public string TaxID2 { get; set; }
        public string TaxName2 { get; set; }
        public decimal TaxRate2 { get; set; }
        public string TaxID3 { get; set; }
        public string TaxName3 { get; set; }
        public decimal TaxRate3 { get; set; }
        public string TaxID4 { get; set; }
        public string TaxName4 { get; set; }
        public decimal TaxRate4 { get; set; }
        public decimal Deposit { get; set; }
        public decimal Fee { get; set; }
        public decimal Discount { get; set; }
        public string Area { get; set; }
        public string HotButton { get; set; }
        /// <summary>
        /// CategoryCode and Category are two separate strings, and nothing here ties one to the
        /// other.
        /// </summary>
        public string CategoryCode { get; set; }
        public string Category { get; set; }
        /// <summary>
        /// The product's barcodes; null or empty for none.
        /// </summary>
        public List<string> Barcodes { get; set; }
    }
}
