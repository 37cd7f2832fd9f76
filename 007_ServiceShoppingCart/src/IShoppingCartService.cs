using Service.Device;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace Service.ShoppingCart
{
    /// <summary>
    /// The customer's cart: its lines, the promotion lines derived from them, the limits, the
    /// dine-in tax exemption, the totals and the sale lines.
    /// </summary>
    public interface IShoppingCartService
    {
        #region Events
        /// <summary>
        /// Raised when the last line is removed.
        /// </summary>
        event EventHandler ShoppingCartCancelled;

        /// <summary>
        /// Raised with a message when an added unit was taken back for exceeding
        /// ShoppingCart.MaxAmount.
        /// </summary>
        event EventHandler<string> ShoppingCartMaxAmountExceeded;

        /// <summary>
        /// Raised with a message when an added unit was taken back for exceeding
        /// ShoppingCart.MaxQuantity.
        /// </summary>
        event EventHandler<string> ShoppingCartMaxQuantityExceeded;

        /// <summary>
        /// Raised instead of removing a line's last unit when the removal is to be confirmed.
        /// </summary>
        event EventHandler<ShoppingCartItem> ConfirmRemoval;

        /// <summary>
        /// Raised by Start.
        /// </summary>
        event EventHandler ServiceStarted;

        /// <summary>
        /// Raised once, when the first item of a dine-in tax-exempt category is added.
        /// </summary>
        event EventHandler DineInOutOn;

        /// <summary>
        /// Raised at the next total after the customer made the dine-in selection.
        /// </summary>
        event EventHandler TaxChanged;
        #endregion

        #region Properties
        /// <summary>
        /// The cart's lines.
        /// </summary>
        ObservableCollection<ShoppingCartItem> ShoppingCart { get; set; }

        /// <summary>
        /// The promotion lines, rebuilt on every change to ShoppingCart.
        /// </summary>
        List<ShoppingCartItem> ShoppingCartPromotions { get; set; }
        #endregion

        #region Lifecycle
        /// <summary>
        /// Loads the promotions, follows the middleware's promotion updates and reads the dine-in
        /// tax categories.
        /// </summary>
        void Start();

        /// <summary>
        /// Stops following the promotion updates and empties the cart.
        /// </summary>
        void Stop();
        #endregion

        #region Cart
        /// <summary>
        /// Adds one unit of the product, with the slot to vend from and the coffee ordered, and
        /// takes it back when a limit is exceeded.
        /// </summary>
        void AddItem(DataModel.Product product, string scannedBarcode = null, int slotNum = 0, EvocaCoffeeProduct coffeeProduct = null);

        /// <summary>
        /// Removes one unit of the product; the last unit only when confirm is false, else
        /// ConfirmRemoval is raised.
        /// </summary>
        void RemoveItem(DataModel.Product product, bool confirm = true);

        /// <summary>
        /// Removes the product's line.
        /// </summary>
        void RemoveAllItem(DataModel.Product product);

        /// <summary>
        /// Removes every line and promotion line.
        /// </summary>
        void EmptyCart();

        /// <summary>
        /// A copy of the list of lines.
        /// </summary>
        List<ShoppingCartItem> GetShoppingCart();

        /// <summary>
        /// True when the cart has a line.
        /// </summary>
        bool CanCheckout();

        /// <summary>
        /// True when a unit is to be vended from a slot.
        /// </summary>
        bool HasVends();

        /// <summary>
        /// True when a unit has a coffee to make.
        /// </summary>
        bool HasEvocaCoffeeOrder();

        /// <summary>
        /// True when a line's category is one of the dine-in tax-exempt categories.
        /// </summary>
        bool isItemTaxExempt();
        #endregion

        #region Promotions
        /// <summary>
        /// Loads the promotions from the repository.
        /// </summary>
        void UpdatePromos();

        /// <summary>
        /// True when the promotion's dates, days and times include now.
        /// </summary>
        bool IsPromoActive(DataModel.Promotion promotion);

        /// <summary>
        /// Rebuilds ShoppingCartPromotions from the lines.
        /// </summary>
        void UpdateCartPromos();

        /// <summary>
        /// A copy of the cart's product with the code; null when absent.
        /// </summary>
        DataModel.Product GetCartPromoProduct(string productCode);
        #endregion

        #region Totals and sale
        /// <summary>
        /// The totals, with the promotions, the dine-in tax exemption and the tiered pricing.
        /// </summary>
        ShoppingCartTotal GetShoppingCartTotal();

        /// <summary>
        /// The sale lines: one per promotion line, with the promotion's code and discount, and the
        /// plain lines with the units left.
        /// </summary>
        List<DataModel.SaleItem> ToSaleItems();
        #endregion
    }
}
