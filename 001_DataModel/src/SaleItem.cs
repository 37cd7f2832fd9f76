/*
 * Holds one line of a Sale: product code and name, quantity, price and cost, four tax slots, fee,
 * deposit, discount, the scanned barcode and a promotion id. It points back to its sale both by
 * SaleId and by the Sale reference.
 */
using Newtonsoft.Json;
using System;
using System.ComponentModel.DataAnnotations.Schema;
using System.Xml.Serialization;

namespace DataModel
{
    public class SaleItem : ICloneable
    {
        public int Id { get; set; }
        public int SaleId { get; set; }
        /// <summary>
        /// Both serializers skip this back-reference, so an item serializes with SaleId alone and
        /// never loops back into its Sale.
        /// </summary>
        [XmlIgnore]
        [JsonIgnore]
        public Sale Sale { get; set; }
        public string ProductCode { get; set; }
        public string ProductName { get; set; }
        public int Quantity { get; set; }
        public decimal Price { get; set; }
        public decimal Cost { get; set; }
        public decimal Tax1 { get; set; }
        public decimal TaxRate1 { get; set; }
        public string TaxId1 { get; set; }
        public string TaxName1 { get; set; }
        public decimal Tax2 { get; set; }
        public decimal TaxRate2 { get; set; }
        public string TaxId2 { get; set; }
        public string TaxName2 { get; set; }
        public decimal Tax3 { get; set; }
        public decimal TaxRate3 { get; set; }
        public string TaxId3 { get; set; }
        public string TaxName3 { get; set; }
        public decimal Tax4 { get; set; }
        public decimal TaxRate4 { get; set; }
        public string TaxId4 { get; set; }
        public string TaxName4 { get; set; }
        public decimal Fee { get; set; }
        public decimal Deposit { get; set; }
        public decimal Discount { get; set; }
        public string ScannedBarcode { get; set; }
        public int PromotionId { get; set; }

        /// <summary>
        /// Shallow copy: the clone refers to the same Sale object but is not added to that sale's
        /// SaleItems.
        /// </summary>
        public object Clone()
        {
            return this.MemberwiseClone();
        }
    }
}
