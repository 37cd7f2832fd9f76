using Service.Device;
using System.Collections.Generic;

namespace Service.ShoppingCart
{
    /// <summary>
    /// One line of the cart, or one promotion line: a product with its quantity. A class, because
    /// the cart replaces a line with itself in its collection to raise a change.
    /// </summary>
    public class ShoppingCartItem
    {
        public DataModel.Product Product { get; set; }
        public int Quantity { get; set; }
        public string ScannedBarcode { get; set; }
        /// <summary>
        /// The slot to vend from for each unit, keyed by the unit's position in the quantity.
        /// </summary>
        public Dictionary<int, int> SlotNumbers { get; set; }
        public List<EvocaCoffeeProduct> EvocaCoffeeProductList { get; set; }
        /// <summary>
        /// The promotion of a promotion line; null on a cart line.
        /// </summary>
        public DataModel.Promotion Promotion { get; set; }

        /// <summary>
        /// The sale line of this line: the product's codes, prices, taxes, fee, deposit and
        /// discount, the quantity and the scanned barcode.
        /// </summary>
        public DataModel.SaleItem ToSaleItem()
        {
            return new DataModel.SaleItem()
            {
                ProductCode = Product.Code,
                ProductName = Product.Name,
                Quantity = Quantity,
                Price = Product.Price,
                Cost = Product.Cost,
                Tax1 = Product.Tax1,
                TaxRate1 = Product.TaxRate1,
                TaxId1 = Product.TaxID1,
                TaxName1 = Product.TaxName1,
                Tax2 = Product.Tax2,
                TaxRate2 = Product.TaxRate2,
                TaxId2 = Product.TaxID2,
                TaxName2 = Product.TaxName2,
                Tax3 = Product.Tax3,
                TaxRate3 = Product.TaxRate3,
                TaxId3 = Product.TaxID3,
                TaxName3 = Product.TaxName3,
                Tax4 = Product.Tax4,
                TaxRate4 = Product.TaxRate4,
                TaxId4 = Product.TaxID4,
                TaxName4 = Product.TaxName4,
                Fee = Product.Fee,
                Deposit = Product.Deposit,
                Discount = Product.Discount,
                ScannedBarcode = ScannedBarcode
            };
        }
    }
}
