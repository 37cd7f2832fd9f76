/*
 * Describes one sellable item: its code, name, cost and price, four tax slots, deposit, fee,
 * discount, barcodes, area, hot button, a TempLock flag and a category. The repository looks
 * products up by their string code, not by Id, and SaleItem carries the same four tax slots.
 */
using System.ComponentModel.DataAnnotations;

namespace DataModel
{
    public class Product
    {
        public int Id { get; set; }
        public string Code { get; set; }
        public decimal Cost { get; set; }
        public string Name { get; set; }
        public decimal Price { get; set; }
        /// <summary>
        /// Tax slots 1 to 4 share one layout: an id, a name, a decimal amount in Tax and a decimal
        /// rate in TaxRate, so slot n reads TaxIDn, TaxNamen, Taxn and TaxRaten.
        /// </summary>
        public string TaxID1 { get; set; }
        public string TaxName1 { get; set; }
        public decimal Tax1 { get; set; }
        public decimal TaxRate1 { get; set; }
        public string TaxID2 { get; set; }
        public string TaxName2 { get; set; }
        public decimal Tax2 { get; set; }
        public decimal TaxRate2 { get; set; }
        public string TaxID3  { get; set; }
        public string TaxName3 { get; set; }
        public decimal Tax3 { get; set; }
        public decimal TaxRate3 { get; set; }
        public string TaxID4 { get; set; }
        public string TaxName4 { get; set; }
        public decimal Tax4 { get; set; }
        public decimal TaxRate4 { get; set; }
        public decimal Deposit { get; set; }
        public decimal Fee { get; set; }
        public decimal Discount { get; set; }
        public string Area { get; set; }
        public string Barcodes { get; set; }
        public string HotButton { get; set; }
        public bool TempLock { get; set; }
        public string CategoryCode { get; set; }
        public string Category { get; set; }
    }
}
