/*
 * Builds the JSON stored in a Message's Sale field. An anonymous object picks the sale's fields
 * and each item's fields under the middleware's SaleDTO names, including TaxID1 to TaxID4 for the
 * items' tax ids.
 */
using System;
using System.Linq;
using Newtonsoft.Json;

namespace DataModel.Extensions
{
    public static class SaleExtensions
    {
        /// <summary>
        /// Serializes the sale with the field names of the middleware's SaleDTO, so a message's
        /// sale can be read back as one.
        /// </summary>
        public static string ToSaleDTO(this Sale sale)
        {
            // TransactionDate becomes a DateTimeOffset whose offset follows the DateTime's Kind:
            // Utc gives +00:00, Local or Unspecified takes the machine's zone. A null SaleItems is
            // written as null, not as an empty list.
            return JsonConvert.SerializeObject(new
            {
                TransactionDateOffset = new DateTimeOffset(sale.TransactionDate),
                sale.TransactionId,
                sale.TieredPricing,
                PaymentTypeId = (int)sale.PaymentTypeId,
                sale.GrandTotal,
                sale.BadgeNum,
                SaleItems = sale.SaleItems?.Select(y => new
                {
                    y.PromotionId,
                    y.Deposit,
                    y.Discount,
                    y.Fee,
                    y.Price,
                    y.ProductCode,
                    y.ProductName,
                    y.Quantity,
                    y.Tax1,
                    y.TaxRate1,
                    TaxID1 = y.TaxId1,
                    y.Tax2,
                    y.TaxRate2,
                    TaxID2 = y.TaxId2,
                    y.Tax3,
                    y.TaxRate3,
                    TaxID3 = y.TaxId3,
                    y.Tax4,
                    y.TaxRate4,
                    TaxID4 = y.TaxId4,
                    y.ScannedBarcode
                }).ToList()
            });
        }
    }
}
