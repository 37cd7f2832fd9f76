/*
 * Keeps an observable cart of product lines, works out which cached promotions apply to it, and
 * prices it with fees, deposits, taxes and an optional tiered fee. Start loads promotions from the
 * equipment repository, reads the dine-in/out tax categories and hooks the cart's change event, so
 * each add, remove, replace or clear rebuilds the promotion lines in ShoppingCartPromotions and
 * may raise DineInOutOn. AddItem and RemoveItem change a line's quantity together with its
 * per-unit slot numbers and coffee entries, and AddItem takes the unit back out when the
 * configured amount or quantity limit is passed. GetShoppingCartTotal first refreshes dine-in/out
 * tax rates on the cart's own product objects, then sums cart lines and promotion lines.
 * Promotions are priced on copies of cart products, so their discounts sit beside each product's
 * own discount, and ToSaleItems later splits cart lines into promoted and plain sale items.
 */
using Newtonsoft.Json;
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler;
using Service.Device;
using Service.Middleware;

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Dynamic;
using System.Linq;
using System.Diagnostics;
using DataModel.Repositories;

namespace Service.ShoppingCart
{
    public class ShoppingCartService : IShoppingCartService
    {
        /// <summary>
        /// Prefix of the add and remove log messages.
        /// </summary>
        private const string SERVICE_NAME = "Shopping Cart Service";
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        
        /// <summary>
        /// Supplies the dine-in/out switch, tax categories, cart limits and tiered pricing
        /// settings, all read fresh on each call.
        /// </summary>
        private IConfigurationService configurationService;
        private IMiddlewareService middlewareService;
        /// <summary>
        /// Used only to ask its client whether it is DeviceDriven, which gates the tiered discount
        /// in GetShoppingCartTotal.
        /// </summary>
        private ICreditHandlerService creditHandlerService;
        /// <summary>
        /// Raised by RemoveItem when a line is removed without confirmation and the cart is left
        /// empty, which includes a rollback in AddItem of the cart's only unit.
        /// </summary>
        public event System.EventHandler ShoppingCartCancelled;
        public event System.EventHandler<string> ShoppingCartMaxAmountExceeded;
        public event System.EventHandler<string> ShoppingCartMaxQuantityExceeded;
        /// <summary>
        /// Raised by RemoveItem in place of removing a line's last unit when confirm is true; the
        /// line stays in the cart.
        /// </summary>
        public event System.EventHandler<ShoppingCartItem> ConfirmRemoval;
        public event System.EventHandler ServiceStarted;
        /// <summary>
        /// Raised from the collection handler the first time a tax-category item is in the cart
        /// while IsCustomerAskedForDineInOut is false.
        /// </summary>
        public event System.EventHandler DineInOutOn;
        /// <summary>
        /// Raised from UpdateProductTax, once per time IsCustomerMadeSelection is set to true.
        /// </summary>
        public event System.EventHandler TaxChanged;
        /// <summary>
        /// One line per product, holding the quantity and per-unit slot and coffee data; any change
        /// to this collection runs ShoppingCart_CollectionChanged once Start has hooked it.
        /// </summary>
        public ObservableCollection<ShoppingCartItem> ShoppingCart { get; set; }
        private IEquipmentRepository equipmentRepository;
        /// <summary>
        /// Cached promotions from the repository, replaced by UpdatePromos; UpdateCartPromos checks
        /// them in list order.
        /// </summary>
        private List<DataModel.Promotion> promotions;
        public ObservableCollection<ShoppingCartItem> ShoppingCartTotal { get; set; }
        /// <summary>
        /// Derived lines rebuilt by UpdateCartPromos: Product is a copy of a cart product whose
        /// Discount holds the discount of one application, and Quantity counts applications, not
        /// units.
        /// </summary>
        public List<ShoppingCartItem> ShoppingCartPromotions { get; set; }
        /// <summary>
        /// Name of the product most recently passed to AddItem, set before the limit checks, so it
        /// keeps the name even when the unit is rolled back.
        /// </summary>
        public string ProductName;
        /// <summary>
        /// Read by UpdateProductTax on each total: true zeroes the tax rates of tax-category items,
        /// false reloads them from the repository.
        /// </summary>
        public bool DineInOutTaxExamptOn = false;
        /// <summary>
        /// Guard that limits DineInOutOn to one raise; this class only ever sets it to true.
        /// </summary>
        public bool IsCustomerAskedForDineInOut = false;
        /// <summary>
        /// One-shot flag: the next UpdateProductTax clears it and raises TaxChanged.
        /// </summary>
        public bool IsCustomerMadeSelection = false;
        /// <summary>
        /// Category names from the dine-in/out tax type setting; null until Start builds it, and
        /// isItemTaxExempt and UpdateProductTax read it, so Start must run before items are added
        /// or totals taken while dine-in/out is on.
        /// </summary>
        private List<string> Taxtype;
        /// <summary>
        /// Only stores the dependencies and creates empty collections; no handlers are hooked and
        /// no promotions loaded until Start.
        /// </summary>
        public ShoppingCartService(
            IConfigurationService configuration,
            IMiddlewareService middlewareService,
            ICreditHandlerService creditHandlerService,
            IEquipmentRepository equipmentRepository)
        {

            this.ShoppingCart = new ObservableCollection<ShoppingCartItem>();
            ShoppingCartPromotions = new List<ShoppingCartItem>();
            this.configurationService = configuration;
            this.middlewareService = middlewareService;
            this.creditHandlerService = creditHandlerService;
            this.equipmentRepository = equipmentRepository;
            // Starts empty rather than null, so UpdateCartPromos has a list to loop over before
            // UpdatePromos has run.
            this.promotions = new List<DataModel.Promotion>();

        }

        public void Start()
        {
            // Loads promotions before the cart handler is hooked, so the first change already
            // prices against them.
            UpdatePromos();

            // A promotion update only replaces the cache; cart promotion lines are rebuilt on the
            // next cart change or total.
            this.middlewareService.PromotionUpdate += MiddlewareService_PromotionUpdate;
            // From here on every Add, Remove, Replace or Clear on the cart rebuilds the promotion
            // lines.
            this.ShoppingCart.CollectionChanged += ShoppingCart_CollectionChanged;
            ServiceStarted?.Invoke(this, EventArgs.Empty);
            Taxtype = new List<string>();
            // The dine-in/out switch defaults to true when unset; with no tax type setting the
            // list stays empty and nothing counts as tax exempt.
            if (configurationService.GetValue(SettingNames.SHOPPINGCART_DINEINOUT, true) && configurationService.GetValue(SettingNames.SHOPPINGCART_DINEINOUT_TAXTYPE) != null)
            {
                // Entries are not trimmed, so a space after a comma becomes part of the category
                // name and must match the product's category exactly, apart from letter case.
                foreach (string s in configurationService.GetValue(SettingNames.SHOPPINGCART_DINEINOUT_TAXTYPE).Split(','))
                    Taxtype.Add(s);
            }
        }

        /// <summary>
        /// Runs after every cart change, including the replace that AddItem and RemoveItem use to
        /// report quantity changes.
        /// </summary>
        private void ShoppingCart_CollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // For example, with dine-in/out on and the tax types "Food,Drinks", adding a "food"
            // item raises DineInOutOn once; later changes skip it because the guard is now true.
            if (configurationService.GetValue(SettingNames.SHOPPINGCART_DINEINOUT, true) && this.ShoppingCart.Count > 0 && isItemTaxExempt() && !IsCustomerAskedForDineInOut)
            {
                IsCustomerAskedForDineInOut = true;
                DineInOutOn?.Invoke(this, EventArgs.Empty);
            }
            // Promotion lines depend on the whole cart, so they are rebuilt from scratch on each
            // change.
            UpdateCartPromos();
        }

        public void Stop()
        {
            // The collection handler stays hooked, so the Clear in EmptyCart still runs it and
            // finds an empty cart.
            this.middlewareService.PromotionUpdate -= MiddlewareService_PromotionUpdate;
            EmptyCart();
        }

        public List<ShoppingCartItem> GetShoppingCart()
        {
            // A new list, so callers can loop over it while the cart changes; the item objects are
            // the cart's own.
            return this.ShoppingCart.ToList();
        }

        public bool CanCheckout()
        {
            // True as soon as one line exists, whatever its quantity.
            return this.ShoppingCart.Any();
        }

        /// <summary>
        /// Refreshes the cache only; see the note at the subscription in Start.
        /// </summary>
        private void MiddlewareService_PromotionUpdate(object sender, EventArgs e)
        {
            UpdatePromos();
        }

        /// <summary>
        /// This method is to be used to add a product to the cart when the scanner scans something.
        /// 
        /// At a minimum it is expected that the full product object is added to the cart.
        /// </summary>
        /// <param name="product">The Product object corresponding to the barcode that was scanned</param>
        /// <param name="scannedBarcode">The barcode that was scanned from the barcode scanner</param>
        public void AddItem(DataModel.Product product, string scannedBarcode = null, int slotNum = 0, EvocaCoffeeProduct coffeeProduct = null)
        {
            // A null product is only logged; nothing else changes.
            if (product != null)
            {
                // A line matches on both Id and Name, while RemoveItem and RemoveAllItem find a
                // line by Id alone.
                ShoppingCartItem existingItem = this.ShoppingCart
                        .Where(i => i.Product.Id == product.Id && i.Product.Name == product.Name)
                        .FirstOrDefault();
                ProductName = product.Name;
                if (existingItem == null)
                {
                    // Slot map: key is the unit's position in the line's quantity, value the slot
                    // it came from.
                    Dictionary<int, int> slotNumber = new Dictionary<int, int>();
                    List<EvocaCoffeeProduct> evocaCoffeeList = new List<EvocaCoffeeProduct>();
                    if(coffeeProduct != null)
                    {
                        evocaCoffeeList.Add(coffeeProduct);
                    }
                    if (slotNum != 0)
                    {
                        //Slot number key will be added as 1 by default to display which quantity the slot is added.
                        slotNumber.Add(1, slotNum);
                    }
                    // The assignment inside the call keeps existingItem non-null for the log line
                    // at the end.
                    this.ShoppingCart.Add(existingItem = new ShoppingCartItem()
                    {
                        Product = product,
                        Quantity = 1,
                        ScannedBarcode = scannedBarcode,
                        SlotNumbers = slotNumber,
                        EvocaCoffeeProductList = evocaCoffeeList
                    });
                }
                else
                {
                    existingItem.Quantity += 1;
                    if (slotNum != 0)
                    {
                        // The key is the quantity after the increment, e.g. a line at quantity 2
                        // added from slot 14 gains the entry 3 -> 14; with a slot number of 0 no
                        // entry is made.
                        existingItem.SlotNumbers.Add(existingItem.Quantity, slotNum);
                    }
                    if (coffeeProduct != null)
                    {
                        existingItem.EvocaCoffeeProductList.Add(coffeeProduct);
                    }
                    // Putting the same object back at its own index raises a Replace event, which
                    // reruns the collection handler and so the promotion rebuild; changing
                    // Quantity alone raises nothing.
                    this.ShoppingCart[this.ShoppingCart.IndexOf(existingItem)] = existingItem;
                }

                // A limit of 0, the default, switches that check off.
                decimal maxAmount = configurationService.GetValue(SettingNames.SHOPPINGCART_MAXAMOUNT, 0M);
                decimal maxQuantity = configurationService.GetValue(SettingNames.SHOPPINGCART_MAXQUANTITY, 0M);

                // Total here includes taxes and any tiered fee; computing it also runs
                // UpdateProductTax when dine-in/out is on, which can rebuild promotions and raise
                // TaxChanged.
                if (maxAmount > 0 && GetShoppingCartTotal().Total > maxAmount)
                {
                    // Both rollbacks pass confirm false so that the item is removed without asking
                    // the customer.
                    RemoveItem(product, false);
                    // The rollback runs before the event, so listeners see the cart without the
                    // extra unit.
                    ShoppingCartMaxAmountExceeded?.Invoke(
                        this,
                        "Adding item causes cart to exceed maximum amount of " +
                        maxAmount.ToString("c"));
                    return;
                }
                else if (maxQuantity > 0)
                {
                    // This branch runs whenever the amount check did not roll back, including when
                    // an amount limit is set but not passed; e.g. a limit of 5 with 5 units in the
                    // cart rolls back the sixth.
                    if (GetShoppingCart().Sum(x => x.Quantity) > maxQuantity)
                    {
                        RemoveItem(product, false);
                        ShoppingCartMaxQuantityExceeded?.Invoke(
                            this,
                            string.Format(
                                "Adding item causes cart to exceed maximum quantity of {0}",
                                maxQuantity));
                        return;
                    }
                }

                // Reached only when no limit was passed; the quantity shown is the line's new
                // quantity.
                logger.Info(string.Format("{0} - Added ({1} x 1) to the cart, the current quantity in cart is: {2}", SERVICE_NAME, product?.Name, existingItem.Quantity));
            }
            else
            {
                logger.Error("Shopping Cart Service - Attempted to add NULL product to cart");
            }
        }

        /// <summary>
        /// True when dine-in/out is on and any line's product category matches a configured tax
        /// type, ignoring letter case; false for an empty cart.
        /// </summary>
        public bool isItemTaxExempt()
        {
            bool Isitemavailable = false;
            if(configurationService.GetValue(SettingNames.SHOPPINGCART_DINEINOUT, true))
            {
                foreach (ShoppingCartItem cartItem in this.ShoppingCart)
                {
                    if (Taxtype.Any(x => x.Equals(cartItem.Product.Category, StringComparison.OrdinalIgnoreCase)))
                    {
                        Isitemavailable = true;
                    }
                }
            }
            return Isitemavailable;
        }

        /// <summary>
        /// Changes the tax rates on the Product objects held by the cart lines, so later totals and
        /// sale items see the new rates.
        /// </summary>
        private void UpdateProductTax()
        {
            if (DineInOutTaxExamptOn)
            {
                foreach (ShoppingCartItem cartItem in this.ShoppingCart)
                {
                    if (Taxtype.Any(x => x.Equals(cartItem.Product.Category, StringComparison.OrdinalIgnoreCase)))
                    {
                        // All four rates go to zero only for items in the configured categories;
                        // other items keep their rates.
                        cartItem.Product.TaxRate1 = 0;
                        cartItem.Product.TaxRate2 = 0;
                        cartItem.Product.TaxRate3 = 0;
                        cartItem.Product.TaxRate4 = 0;
                    }
                }
            }
            else
            {
                foreach (ShoppingCartItem cartItem in this.ShoppingCart)
                {
                    // The repository product is looked up by Code for every line, before the
                    // category check, and its rates become the cart product's rates again.
                    DataModel.Product productTax = this.equipmentRepository.GetProduct(cartItem.Product.Code);
                    if (Taxtype.Any(x => x.Equals(cartItem.Product.Category, StringComparison.OrdinalIgnoreCase)))
                    {
                        cartItem.Product.TaxRate1 = productTax.TaxRate1;
                        cartItem.Product.TaxRate2 = productTax.TaxRate2;
                        cartItem.Product.TaxRate3 = productTax.TaxRate3;
                        cartItem.Product.TaxRate4 = productTax.TaxRate4;
                    }
                }
            } 
            // Promotion lines hold copies of tax rates made when they were built, so they are
            // rebuilt after rates change to keep the promotion tax reductions in
            // GetShoppingCartTotal in step.
            UpdateCartPromos();
            // GetShoppingCartTotal calls this each time, so TaxChanged fires only on the first
            // total after the flag was set.
            if(IsCustomerMadeSelection)
            {
                IsCustomerMadeSelection = false;
                TaxChanged?.Invoke(this, EventArgs.Empty);
            }
        } 
        
        /// <summary>
        /// This method is to be used if an item needs to be removed from the cart by the UI.
        /// 
        /// At a minimum it is expected that the full product object that matches the scanner barcode
        /// is passed and the corresponding item is removed.
        /// </summary>
        /// <param name="product">The product that corresponds to the item to be removed.</param>
        /// <param name="confirm">Confirm the removal if quantity == 0</param>
        public void RemoveItem(DataModel.Product product, bool confirm = true)
        {
            // A null product is only logged.
            if (product != null)
            {
                // If no line matches, nothing changes and the log shows an empty quantity.
                ShoppingCartItem existingItem = this.ShoppingCart.Where(i => i.Product.Id == product.Id).FirstOrDefault();
                if (existingItem != null)
                {
                    // The last unit is handled apart: it removes the whole line, or only asks when
                    // confirm is true.
                    if (existingItem.Quantity <= 1)
                    {
                        if (!confirm)
                        {
                            // Removing the line raises the collection change, which rebuilds
                            // promotions before the empty check below.
                            this.ShoppingCart.Remove(existingItem);
                            if (this.ShoppingCart.Count == 0)
                            {
                                logger.Warn("Last item from cart removed - firing Cancelled event");
                                ShoppingCartCancelled?.Invoke(this, EventArgs.Empty);
                            }
                        }
                        else
                        {
                            // The line is left in place; the handler gets the cart item itself.
                            ConfirmRemoval?.Invoke(this, existingItem);
                        }
                    }
                    else
                    {
                        if (existingItem.SlotNumbers.Any())
                        {
                            // Drops the key that the slot map enumerates last, the entry added
                            // with the last unit when units were added and removed in order.
                            var keydata = existingItem.SlotNumbers.Keys.Last();
                            existingItem.SlotNumbers.Remove(keydata);
                        }
                        if (existingItem.EvocaCoffeeProductList.Any())
                        {
                            // The coffee entry of the unit added last goes with it.
                            existingItem.EvocaCoffeeProductList.RemoveAt(existingItem.EvocaCoffeeProductList.Count - 1);
                        }
                        // Quantity and slot and coffee entries go down together, and the replace
                        // below raises the change event, as in AddItem.
                        existingItem.Quantity -= 1;
                        this.ShoppingCart[this.ShoppingCart.IndexOf(existingItem)] = existingItem;
                    }
                }
                // After removal of the last unit the item object still holds quantity 1, which is
                // what is logged.
                logger.Info(string.Format("{0} - Removed ({1} x 1) from the cart, the current quantity is {2}", SERVICE_NAME, product?.Name, existingItem?.Quantity));
            }
            else
            {
                logger.Error("Shopping Cart Service - Attempted to remove NULL product from cart");
            }
        }

        /// <summary>
        /// Remove all particular item from the cart.
        /// </summary>
        /// <param name="product">The product that corresponds to the item to be removed.</param>
        public void RemoveAllItem(DataModel.Product product)
        {
            // Finds the line by Id only; the product is dereferenced without a null check.
            ShoppingCartItem existingItem = this.ShoppingCart.Where(i => i.Product.Id == product.Id).FirstOrDefault();
            if (existingItem != null)
            {
                // Unlike RemoveItem, it neither asks for confirmation nor raises
                // ShoppingCartCancelled when the cart becomes empty.
                this.ShoppingCart.Remove(existingItem);
                logger.Info("Shopping Cart Service - Removed all quantity of " + product?.Name + " from the cart");
            }
            else
            {
                // Reached when no line has the product's Id; the cart is unchanged.
                logger.Error("Shopping Cart Service - Attempted to remove non-existant product from cart");
            }
        }

        public void EmptyCart()
        {
            // Clear raises a Reset event, whose handler rebuilds promotions on an empty cart.
            this.ShoppingCart.Clear();
            // Cleared again so the promotion list is empty even before Start has hooked the
            // handler.
            ShoppingCartPromotions.Clear();
            logger.Info("Shopping Cart Service - ShoppingCart has been emptied");
        }

        public bool HasVends()
        {
            // True when any line has a slot entry with a value above zero, which AddItem records
            // only for non-zero slot numbers.
            return this.ShoppingCart.Any(x => x.SlotNumbers.Any(y => y.Value > 0));
        }

        public bool HasEvocaCoffeeOrder()
        {
            // True when any line holds a coffee entry with a non-null code.
            return this.ShoppingCart.Any(x => x.EvocaCoffeeProductList.Any(y => y.EvocaCoffeeCode != null));
        }

        public void UpdatePromos()
        {
            // Replaces the whole cache; whatever the repository returns, null included, is kept,
            // and UpdateCartPromos skips its work on null.
            this.promotions = this.equipmentRepository.GetPromos();
        }

        /// <summary>
        /// This Method Checks if Promotion Is Active
        /// </summary>
        /// <param name="promotion"></param>
        /// <returns></returns>
        public bool IsPromoActive(DataModel.Promotion promotion)
        {
            // Starts true and is only set false after all checks pass, so if anything below throws
            // the error is logged and the promotion counts as active.
            bool active = true;
            try
            {
                DateTime now = DateTime.Now;
                string day = now.DayOfWeek.ToString().ToLower();
                // A missing start or end date leaves that side open, using the smallest and
                // largest DateTime values.
                DateTime promoStartDate = promotion.StartDate == null ? DateTime.MinValue : (DateTime)promotion.StartDate;
                DateTime promoEndDate = promotion.EndDate == null ? DateTime.MaxValue : (DateTime)promotion.EndDate;
                DateTime startTime = DateTime.Today;
                // StartTime and EndTime are read as times of day on today's date. If parsing
                // fails, TryParse leaves DateTime.MinValue, so an unparsable start counts as
                // already begun, while an unparsable end makes the promotion inactive. With no
                // EndTime set, the promotion runs to the end of the day.
                DateTime.TryParse(startTime.ToString("yyyy-MM-dd") + " " + promotion.StartTime, out startTime);
                // Default end is 23:59:59 today.
                DateTime endTime = DateTime.Today.AddDays(1).AddSeconds(-1);
                if (!string.IsNullOrEmpty(promotion.EndTime))
                    DateTime.TryParse(startTime.ToString("yyyy-MM-dd") + " " + promotion.EndTime, out endTime);
                // Days is matched by substring against the lowercase English day name. For
                // example, "monday,friday" matches on Friday. With no Days set, every day matches.
                string promoDay = (promotion.Days ?? day).ToLower();
                // Inactive when any check fails: now outside the dates, today not in Days, or now
                // outside today's time window. For example, Days "saturday,sunday" with times
                // 09:00 to 17:00 is inactive on a Saturday at 18:30 because endTime is before now.
                if (promoStartDate > now || promoEndDate < now || !(promoDay.Contains(day)) || (startTime > now || endTime < now))
                {
                    active = false;
                }

            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred");
            }
            return active;
        }

        /// <summary>
        /// Update Promotions For Cart
        /// </summary>
        public void UpdateCartPromos()
        {
            // With no promotions at all, the previous promotion lines stay untouched.
            if (this.promotions != null)
            {
                try
                {
                    // Units not yet used by a promotion, by product code, e.g. 3 of A and 1 of B
                    // gives {A:3, B:1}. Two cart lines with the same Code make ToDictionary throw
                    // before the clear below, so the error is logged and the old promotion lines
                    // stay.
                    Dictionary<string, int> shoppingCartItems = this.ShoppingCart.ToDictionary(x => x.Product.Code, x => x.Quantity);
                    // From here the promotion lines are rebuilt from nothing; if a later step
                    // throws, the lines added so far are kept.
                    ShoppingCartPromotions.Clear();
                    bool adjusted = false;
                    // Promotions are tried in list order and each one uses up units, so an earlier
                    // promotion can leave nothing for a later one on the same product.
                    foreach (DataModel.Promotion promotion in this.promotions)
                    {
                        // The shared unit count is checked before each promotion, so once every
                        // unit is used the rest are skipped.
                        if (IsPromoActive(promotion) && shoppingCartItems.Any())
                        {
                            // One promotion is applied again and again until a pass adjusts
                            // nothing or no units remain; each pass adds or counts up one
                            // promotion line.
                            do
                            {
                                adjusted = false;
                                DataModel.Product promoItem = null;
                                string productCode = string.Empty;
                                switch (promotion.PromotionTypeId)
                                {
                                    /**3 For $4**/
                                    case DataModel.PromotionTypes.FreeProduct:
                                        // Only the first promotion product is used.
                                        productCode = promotion.PromotionProducts.FirstOrDefault().ProductCode;
                                        if (!(string.IsNullOrEmpty(productCode)) && shoppingCartItems.ContainsKey(productCode))
                                        {
                                            promoItem = this.GetCartPromoProduct(productCode);
                                            // Unit price as charged: price plus deposit and fee,
                                            // less the product's own discount; the same sum is
                                            // used by the other promotion types.
                                            decimal productprice = promoItem.Price + promoItem.Deposit + promoItem.Fee - promoItem.Discount;
                                            Trace.WriteLine("Product Total Price " + productprice.ToString("c"));
                                            // The whole unit price becomes the discount, and the
                                            // loop repeats per unit, so e.g. 3 units of the
                                            // product give a promotion line of quantity 3, each
                                            // unit free.
                                            promoItem.Discount = productprice;
                                            Trace.WriteLine("Final Adjustment Price: " + promoItem.Price.ToString("c"));
                                            // Uses up one unit; the key is removed at zero so
                                            // ContainsKey checks and the loop's Any test see the
                                            // product as used.
                                            if (shoppingCartItems[productCode] == 1)
                                            {
                                                shoppingCartItems.Remove(productCode);
                                            }
                                            else
                                            {
                                                shoppingCartItems[productCode]--;
                                            }
                                            adjusted = true;
                                        }

                                        break;

                                    //**Buy 1 Get 1 At Price**/
                                    case DataModel.PromotionTypes.BOGO:

                                        productCode = promotion.PromotionProducts.FirstOrDefault().ProductCode;
                                        // Needs at least two unused units, and each pass uses two,
                                        // so the promotion line's quantity counts pairs.
                                        if (!(string.IsNullOrEmpty(productCode)) && shoppingCartItems.ContainsKey(productCode) && shoppingCartItems[productCode] >= 2)
                                        {
                                            promoItem = this.GetCartPromoProduct(productCode);
                                            decimal productprice = promoItem.Price + promoItem.Deposit + promoItem.Fee - promoItem.Discount;
                                            Trace.WriteLine("Product Total Price " + productprice.ToString("c"));
                                            // adjustedPrice is the price the second unit comes at,
                                            // that share of the unit price: 0 makes it free, and a
                                            // price above the unit price takes nothing off.
                                            decimal adjustedPrice = ((productprice) * ((promotion.Adjustment ?? 0) / 100));
                                            Trace.WriteLine("Is Adjustment " + adjustedPrice.ToString("c") + " >  Product " + productprice.ToString("c") + "?");
                                            // For example, unit price 2.00 and Adjustment 25 give
                                            // an adjusted price of 0.50 and a discount of 1.50; 5
                                            // units give two passes and leave one unit.
                                            promoItem.Discount = adjustedPrice > productprice ? 0 : Math.Round(productprice - adjustedPrice, 2);
                                            Trace.WriteLine("Final Adjustment Price: " + adjustedPrice.ToString("c"));
                                            if (shoppingCartItems[productCode] == 2)
                                            {
                                                shoppingCartItems.Remove(productCode);
                                            }
                                            else
                                            {
                                                shoppingCartItems[productCode] -= 2;
                                            }
                                            adjusted = true;
                                        }
                                        break;
                                    /**Buy 1 Get 1**/
                                    case DataModel.PromotionTypes.BuyOneGetOneDiscounted:
                                        productCode = promotion.PromotionProducts.FirstOrDefault().ProductCode;
                                        // Like BOGO, each pass needs and uses two units and adds
                                        // one to the promotion line's quantity.
                                        if (!(string.IsNullOrEmpty(productCode)) && shoppingCartItems.ContainsKey(productCode) && shoppingCartItems[productCode] >= 2)
                                        {
                                            promoItem = this.GetCartPromoProduct(productCode);
                                            decimal productprice = promoItem.Price + promoItem.Deposit + promoItem.Fee - promoItem.Discount;
                                            Trace.WriteLine("Product Total Price " + productprice.ToString("c"));
                                            if (promotion.AdjustmentType == "Percentage")
                                            {
                                                decimal adjustedPrice = ((productprice) * ((promotion.Adjustment ?? 0) / 100));
                                                Trace.WriteLine("Is Adjustment " + adjustedPrice.ToString("c") + " >  Product " + productprice.ToString("c") + "?");
                                                // Adjustment is the percent taken off one unit,
                                                // capped at the unit price; e.g. 3.00 at 50 gives
                                                // 1.50.
                                                promoItem.Discount = Math.Round(adjustedPrice > productprice ? productprice : adjustedPrice, 2);
                                                Trace.WriteLine("Final Adjustment Price: " + adjustedPrice.ToString("c"));
                                            }
                                            else
                                            {
                                                // Any other AdjustmentType treats Adjustment as an
                                                // amount taken off one unit: 3.00 with 1.00 gives a
                                                // discount of 1.00, and with 5.00 the discount stops
                                                // at the unit price 3.00.
                                                decimal adjtotprice = ((productprice) - (promotion.Adjustment ?? 0));
                                                Trace.WriteLine("Is Adjustment " + adjtotprice.ToString("c") + " >  Product " + productprice.ToString("c") + "?");
                                                if (adjtotprice < 0)
                                                {
                                                    promoItem.Discount = productprice;
                                                }
                                                else
                                                {
                                                    promoItem.Discount = productprice - adjtotprice;
                                                }
                                                Trace.WriteLine("Final Adjustment Price: " + adjtotprice.ToString("c"));
                                            }
                                            if (shoppingCartItems[productCode] == 2)
                                            {
                                                shoppingCartItems.Remove(productCode);
                                            }
                                            else
                                            {
                                                shoppingCartItems[productCode] -= 2;
                                            }

                                            adjusted = true;
                                        }
                                        break;

                                    /**Multi-Item Bundle**/
                                    case DataModel.PromotionTypes.DiscountedBundle:
                                        // Every promotion product must still have an unused unit;
                                        // an empty product list counts as contained.
                                        bool allitemscontained = true;
                                        promotion.PromotionProducts.ForEach(x => allitemscontained = allitemscontained && shoppingCartItems.ContainsKey(x.ProductCode));
                                        if (allitemscontained)
                                        {

                                            // The bundle sum uses Price only, once per matching
                                            // cart line, without fee, deposit, discount or
                                            // quantity, and counts lines whose units earlier
                                            // passes used up.
                                            List<DataModel.Product> Productlist = this.ShoppingCart.Where(x => promotion.PromotionProducts.Select(y => y.ProductCode).Contains(x.Product.Code)).Select(x => x.Product).ToList();
                                            decimal productprice = Productlist.Sum(x => x.Price);
                                            // This cast needs Adjustment to be set; when it is
                                            // null the cast throws and the error is logged by the
                                            // outer catch.
                                            decimal adjustedPrice = (decimal)promotion.Adjustment;
                                            Trace.WriteLine(String.Format("Products: {0} = Product Total Price {1}", Productlist.Count, productprice.ToString("c")));
                                            // The discount of the whole bundle goes on the first
                                            // promotion product marked Adjust.
                                            productCode = promotion.PromotionProducts.Where(x => x.Adjust == true).FirstOrDefault().ProductCode;
                                            promoItem = this.GetCartPromoProduct(productCode);
                                            decimal productPrice = promoItem.Price + promoItem.Deposit + promoItem.Fee - promoItem.Discount;
                                            // Percentage of the bundle sum, capped at the adjusted
                                            // item's unit price; e.g. A at 2.00 and B at 3.00 with
                                            // 10 give 0.50.
                                            if (promotion.AdjustmentType == "Percentage")
                                            {
                                                decimal adjPrice = ((productprice) * ((promotion.Adjustment ?? 0) / 100));
                                                Trace.WriteLine("Is Adjustment " + adjPrice.ToString("c") + " >  Product " + productPrice.ToString("c") + "?");
                                                promoItem.Discount = adjPrice > productPrice ? productPrice : adjPrice;
                                                promoItem.Discount = Math.Round(promoItem.Discount, 2);
                                                Trace.WriteLine("Final Adjustment Price: " + adjPrice.ToString("c"));
                                            }
                                            else
                                            {
                                                // Other types treat Adjustment as the bundle price:
                                                // A at 2.00 and B at 3.00 with 4.00 give a discount
                                                // of 1.00, not capped by the item's price; if the
                                                // sum is not above Adjustment, the copy keeps the
                                                // Discount it was copied with.
                                                decimal adjtotprice = productprice - adjustedPrice;
                                                Trace.WriteLine("Is Adjustment " + adjtotprice.ToString("c") + " >  Product " + productPrice.ToString("c") + "?");
                                                if (adjtotprice > 0)
                                                {
                                                    promoItem.Discount = adjtotprice;
                                                }
                                                Trace.WriteLine("Final Adjustment Price: " + adjtotprice.ToString("c"));
                                            }
                                            // Each pass uses one unit of every promotion product,
                                            // so the loop makes as many bundles as the scarcest
                                            // product allows.
                                            promotion.PromotionProducts.ForEach(x =>
                                            {
                                                if (shoppingCartItems[x.ProductCode] == 1)
                                                {
                                                    shoppingCartItems.Remove(x.ProductCode);
                                                }
                                                else
                                                {
                                                    shoppingCartItems[x.ProductCode] -= 1;
                                                }
                                            });
                                            adjusted = true;
                                        }

                                        break;

                                    /* Transaction Discount*/
                                    case DataModel.PromotionTypes.MarketCategoryDiscount:
                                        // "*" covers any product; this branch always treats
                                        // Adjustment as a percentage, whatever AdjustmentType
                                        // says.
                                        if ((promotion.Categories) == "*")
                                        {
                                            // Takes the code the dictionary enumerates first; as
                                            // the loop repeats, every unused unit in the cart gets
                                            // the percentage off, one unit per pass.
                                            productCode = shoppingCartItems.First().Key;
                                            promoItem = this.GetCartPromoProduct(productCode);
                                            decimal productprice = promoItem.Price + promoItem.Deposit + promoItem.Fee - promoItem.Discount;
                                            Trace.WriteLine("Product Total Price " + productprice.ToString("c"));
                                            // Example: unit price 4.00 at 15 gives 0.60, capped at
                                            // the unit price and rounded to cents.
                                            decimal adjustedPrice = ((productprice) * ((promotion.Adjustment ?? 0) / 100));
                                            Trace.WriteLine("Is Adjustment " + adjustedPrice.ToString("c") + " >  Product " + productprice.ToString("c") + "?");
                                            promoItem.Discount = adjustedPrice > productprice ? productprice : adjustedPrice;
                                            promoItem.Discount = Math.Round(promoItem.Discount, 2);
                                            Trace.WriteLine("Final Adjustment Price: " + adjustedPrice.ToString("c"));

                                            if (shoppingCartItems[productCode] == 1)
                                            {
                                                shoppingCartItems.Remove(productCode);
                                            }
                                            else
                                            {
                                                shoppingCartItems[productCode] -= 1;
                                            }
                                            adjusted = true;
                                        }
                                        else
                                        {
                                            // Otherwise Categories must be a JSON array of
                                            // category names; text that is not valid JSON throws
                                            // and is logged by the outer catch.
                                            var categoryList = JsonConvert.DeserializeObject<List<string>>(promotion.Categories);
                                            List<DataModel.Product> products = new List<DataModel.Product>();
                                            // Copies every product that still has unused units,
                                            // and the first one in a listed category gets the
                                            // discount.
                                            foreach (KeyValuePair<string, int> item in shoppingCartItems.ToList())
                                            {
                                                productCode = item.Key;
                                                promoItem = this.GetCartPromoProduct(productCode);
                                                products.Add(promoItem);
                                            }
                                            // Category matching here is exact and case-sensitive,
                                            // unlike the tax type check.
                                            if (categoryList != null && products.Where(x => categoryList.Contains(x.Category)).Any())
                                            {
                                                promoItem = products.Where(x => categoryList.Contains(x.Category)).FirstOrDefault();
                                                decimal productprice = promoItem.Price + promoItem.Deposit + promoItem.Fee - promoItem.Discount;
                                                Trace.WriteLine("Product Total Price " + productprice.ToString("c"));
                                                decimal adjustedPrice;
                                                if (promotion.AdjustmentType == "Percentage")
                                                {
                                                    adjustedPrice = ((productprice) * ((promotion.Adjustment ?? 0) / 100));
                                                    Trace.WriteLine("Is Adjustment " + adjustedPrice.ToString("c") + " >  Product " + productprice.ToString("c") + "?");
                                                    promoItem.Discount = adjustedPrice > productprice ? productprice : adjustedPrice;
                                                    promoItem.Discount = Math.Round(promoItem.Discount, 2);

                                                }
                                                else
                                                {
                                                    adjustedPrice = productprice - (promotion.Adjustment ?? 0);
                                                    Trace.WriteLine("Is Adjustment " + adjustedPrice.ToString("c") + " >  Product " + productprice.ToString("c") + "?");
                                                    if (adjustedPrice < 0)
                                                        promoItem.Discount = productprice;
                                                    else
                                                        promoItem.Discount = productprice - adjustedPrice;
                                                }
                                                Trace.WriteLine("Final Adjustment Price: " + adjustedPrice.ToString("c"));
                                                // The unit is used up under the chosen copy's own
                                                // code, which may differ from productCode left over
                                                // from the loop above.
                                                if (shoppingCartItems[promoItem.Code] == 1)
                                                {
                                                    shoppingCartItems.Remove(promoItem.Code);
                                                }
                                                else
                                                {
                                                    shoppingCartItems[promoItem.Code] -= 1;
                                                }
                                                adjusted = true;
                                                break;
                                            }
                                        }
                                        break;

                                    /**Price Reduction**/
                                    case DataModel.PromotionTypes.SingleItemDiscount:
                                        // The first listed product that still has unused units;
                                        // once none remain the promotion stops, so every unit of
                                        // the listed products gets one discount.
                                        productCode = promotion.PromotionProducts.Where(x => shoppingCartItems.ContainsKey(x.ProductCode)).FirstOrDefault()?.ProductCode;
                                        if (!(string.IsNullOrEmpty(productCode)))
                                        {

                                            promoItem = this.GetCartPromoProduct(productCode);
                                            decimal productprice = promoItem.Price + promoItem.Deposit + promoItem.Fee - promoItem.Discount;
                                            Trace.WriteLine("Product Total Price " + productprice.ToString("c"));
                                            decimal adjustedPrice;
                                            // Percentage and fixed-amount rules match the other
                                            // types: a percent of the unit price capped at it, or
                                            // a fixed amount off capped at it.
                                            if (promotion.AdjustmentType == "Percentage")
                                            {
                                                adjustedPrice = (productprice * ((promotion.Adjustment ?? 0) / 100));
                                                Trace.WriteLine("Is Adjustment " + adjustedPrice.ToString("c") + " >  Product " + productprice.ToString("c") + "?");
                                                promoItem.Discount = adjustedPrice > productprice ? productprice : adjustedPrice;
                                                promoItem.Discount = Math.Round(promoItem.Discount, 2);
                                                Trace.WriteLine("Final Adjustment Price: " + adjustedPrice.ToString("c"));
                                            }
                                            else
                                            {
                                                adjustedPrice = productprice - (promotion.Adjustment ?? 0);
                                                Trace.WriteLine("Is Adjustment " + adjustedPrice.ToString("c") + " >  Product " + productprice.ToString("c") + "?");
                                                if (adjustedPrice < 0)
                                                {
                                                    promoItem.Discount = productprice;
                                                }
                                                else
                                                {
                                                    promoItem.Discount = productprice - adjustedPrice;
                                                }
                                                Trace.WriteLine("Final Adjustment Price: " + adjustedPrice.ToString("c"));
                                            }
                                            if (shoppingCartItems[productCode] == 1)
                                            {
                                                shoppingCartItems.Remove(productCode);
                                            }
                                            else
                                            {
                                                shoppingCartItems[productCode] -= 1;
                                            }
                                            adjusted = true;
                                        }
                                        break;
                                }
                                // Only passes that applied the promotion touch the promotion
                                // lines.
                                if (adjusted)
                                {
                                    // The first line already made for this promotion in this
                                    // rebuild, if any.
                                    var existingItem = ShoppingCartPromotions.Where(x => x.Promotion.Id == promotion.Id).FirstOrDefault();
                                    if (existingItem == null)
                                    {
                                        // A new line holds the product copy of this pass, with its
                                        // Discount for one application.
                                        ShoppingCartPromotions.Add(new ShoppingCartItem()
                                        {
                                            Quantity = 1,
                                            Promotion = promotion,
                                            Product = promoItem
                                        });
                                    }
                                    //Adding Existing ProductCode Discounts
                                    else if (promotion.PromotionTypeId == DataModel.PromotionTypes.MarketCategoryDiscount)
                                    {
                                        // Only this promotion's existing line with the same
                                        // product code is counted here.
                                        ShoppingCartItem existingLine = ShoppingCartPromotions.FirstOrDefault(x => x.Promotion.Id == promotion.Id && x.Product.Code == promoItem.Code);
                                        if (existingLine != null)
                                        {
                                            existingLine.Quantity++;
                                        }
                                        else
                                        {

                                            ShoppingCartPromotions.Add(new ShoppingCartItem()
                                            {
                                                Quantity = 1,
                                                Promotion = promotion,
                                                Product = promoItem
                                            });
                                        }
                                    }
                                    else
                                    {
                                        // All other types add to the promotion's first line, whose
                                        // product copy and discount are the ones from the first
                                        // pass.
                                        existingItem.Quantity += 1;
                                    }
                                }
                            } while (adjusted && shoppingCartItems.Any());
                        }
                    }
                }
                catch (Exception e)
                {
                    // The error is logged and the promotion lines keep whatever was built before
                    // it.
                    logger.Error(e, "An unhandled Exception has occured");
                }
            }
        }

        /// <summary>
        /// Returns a new Product copying the listed fields of the first cart line with that code,
        /// or null when none matches or on an error. Promotions write their Discount on this copy,
        /// so cart products keep their own discounts; Id is not copied, which is why promotion
        /// lines are matched back by Code.
        /// </summary>
        public DataModel.Product GetCartPromoProduct(string productCode)
        {
            DataModel.Product promoItem = null;
            try
            {
                promoItem = this.ShoppingCart.Where(x => x.Product.Code == productCode).Select(x => new DataModel.Product()
                {
                    Name = x.Product.Name,
                    Code = x.Product.Code,
                    Deposit = x.Product.Deposit,
                    Discount = x.Product.Discount,
                    Fee = x.Product.Fee,
                    Price = x.Product.Price,
                    TaxRate1 = x.Product.TaxRate1,
                    TaxRate2 = x.Product.TaxRate2,
                    TaxRate3 = x.Product.TaxRate3,
                    TaxRate4 = x.Product.TaxRate4,
                    Category = x.Product.Category,
                    CategoryCode = x.Product.CategoryCode
                }).FirstOrDefault();

            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred");
            }
            return promoItem;
        }

        public ShoppingCartTotal GetShoppingCartTotal()
        {
            // Tax rates are refreshed before summing, and this also rebuilds promotion lines; with
            // dine-in/out off, the lines from the last cart change are used as they are.
            if (configurationService.GetValue(SettingNames.SHOPPINGCART_DINEINOUT, true))
            {
                UpdateProductTax();
            }
            ShoppingCartTotal total = new ShoppingCartTotal();
            // Tiered pricing is off unless a fee above 0 and a type of Fee or Discount are both
            // set.
            var tieredPricingFee = configurationService.GetValue(SettingNames.TIEREDPRICING_TIEREDPRICINGFEE, 0.00M);
            var tieredPricingFeeType = configurationService.GetValue(SettingNames.TIEREDPRICING_TIEREDPRICINGFEETYPE, tieredPricingFeeTypes.Fixed);
            var tieredPricingType = configurationService.GetValue(SettingNames.TIEREDPRICING_TIEREDPRICINGTYPE, tieredPricingTypes.None);

            // An empty cart gives a total with all amounts left at their defaults.
            if (this.ShoppingCart.Any())
            {
                //handle adding the item to the total and make sure we grab the quantity
                total.TotalItems = this.ShoppingCart.Sum(x => x.Quantity);

                //price including fee and deposit, less discount
                total.TotalProducts = this.ShoppingCart.Sum(x => (x.Product.Price + x.Product.Fee - x.Product.Discount + x.Product.Deposit) * x.Quantity);

                //Remove Discount Promotions Without TAX
                total.TotalProducts += ShoppingCartPromotions.Sum(x => (-x.Product.Discount) * x.Quantity);

                //calculate subtotal
                total.SubTotal = this.ShoppingCart.Sum(x => x.Product.Price * x.Quantity);

                // Promotion discounts are counted together with the products' own discounts.
                total.TotalDiscounts = this.ShoppingCart.Sum(x => x.Product.Discount * x.Quantity);
                total.TotalDiscounts += ShoppingCartPromotions.Sum(x => x.Product.Discount * x.Quantity);
                total.TotalFees = this.ShoppingCart.Sum(x => x.Product.Fee * x.Quantity);
                total.TotalDeposits = this.ShoppingCart.Sum(x => x.Product.Deposit * x.Quantity);

                // Each of the four tax rates is a plain multiplier on the taxable base: price plus
                // fee less the product's discount, per unit; deposits are not taxed.
                total.TotalTaxes = this.ShoppingCart.Sum(x => (x.Product.Price + x.Product.Fee - x.Product.Discount) * x.Product.TaxRate1 * x.Quantity);
                // A promotion's tax reduction leaves out the deposit, which sits inside its
                // discount. Example: price 2.00, fee 0.10, deposit 0.05 and rate 0.08 give 0.168
                // of tax; a free-product discount of 2.15 less the 0.05 deposit times 0.08 takes
                // the same 0.168 off again.
                total.TotalTaxes -= ShoppingCartPromotions.Sum(x => (x.Product.Discount - x.Product.Deposit) * x.Product.TaxRate1 * x.Quantity);

                total.TotalTaxes += this.ShoppingCart.Sum(x => (x.Product.Price + x.Product.Fee - x.Product.Discount) * x.Product.TaxRate2 * x.Quantity);
                total.TotalTaxes -= ShoppingCartPromotions.Sum(x => (x.Product.Discount - x.Product.Deposit) * x.Product.TaxRate2 * x.Quantity);

                total.TotalTaxes += this.ShoppingCart.Sum(x => (x.Product.Price + x.Product.Fee - x.Product.Discount) * x.Product.TaxRate3 * x.Quantity);
                total.TotalTaxes -= ShoppingCartPromotions.Sum(x => (x.Product.Discount - x.Product.Deposit) * x.Product.TaxRate3 * x.Quantity);

                total.TotalTaxes += this.ShoppingCart.Sum(x => (x.Product.Price + x.Product.Fee - x.Product.Discount) * x.Product.TaxRate4 * x.Quantity);
                total.TotalTaxes -= ShoppingCartPromotions.Sum(x => (x.Product.Discount - x.Product.Deposit) * x.Product.TaxRate4 * x.Quantity);

                // Promotion reductions can outweigh the cart's tax, and the total tax never goes
                // below zero.
                if (total.TotalTaxes < 0)
                {
                    total.TotalTaxes = 0;
                }

                // Taxes are added only at the end, after rounding; tiered fees come first.
                total.Total = total.TotalProducts;

                // A cart that promotions bring to zero or less gets no tiered fee or discount.
                if (total.Total > 0)
                {
                    if (tieredPricingFee > 0 && tieredPricingType == tieredPricingTypes.Fee)
                    {
                        if (tieredPricingFeeType == tieredPricingFeeTypes.Fixed)
                        {
                            foreach (ShoppingCartItem cartItem in this.ShoppingCart)
                            {
                                // A line gets the fixed fee per unit only when its own discount
                                // plus the fee does not pass price plus fee; e.g. price 1.00 with
                                // discount 0.90 and a fee of 0.25 gives 1.15, so the line is
                                // skipped.
                                if (((cartItem.Product.Discount + tieredPricingFee) <= (cartItem.Product.Price + cartItem.Product.Fee)))
                                {
                                    total.TieredFee = total.TieredFee + (tieredPricingFee * cartItem.Quantity);
                                }
                            }
                            // Tax on the fee is worked out with each line's four rates and its
                            // quantity.
                            this.ShoppingCart.ToList().ForEach(x =>
                            {
                                total.TieredFeeTaxes += (tieredPricingFee * x.Product.TaxRate1 * x.Quantity) + (tieredPricingFee * x.Product.TaxRate2 * x.Quantity) + (tieredPricingFee * x.Product.TaxRate3 * x.Quantity) +
                                                        (tieredPricingFee * x.Product.TaxRate4) * x.Quantity;
                            });
                            total.TotalFees += total.TieredFee;
                            total.TotalTaxes += total.TieredFeeTaxes;
                            total.Total += total.TieredFee;
                        }

                        // The percent fee is taken of Price, rounded to cents away from zero:
                        // price 1.99 at 3 gives 0.06 per unit for the check, and for quantity 2
                        // the line adds Round(0.1194) = 0.12.
                        if (tieredPricingFeeType == tieredPricingFeeTypes.Percentage)
                        {
                            foreach (ShoppingCartItem cartItem in this.ShoppingCart)
                            {
                                if (((cartItem.Product.Discount + Math.Round(cartItem.Product.Price * (tieredPricingFee / 100), 2, MidpointRounding.AwayFromZero)) <= (cartItem.Product.Price + cartItem.Product.Fee)))
                                {
                                    total.TieredFee = total.TieredFee + Math.Round(cartItem.Product.Price * (tieredPricingFee / 100) * cartItem.Quantity, 2, MidpointRounding.AwayFromZero);
                                }
                            }
                            this.ShoppingCart.ToList().ForEach(x =>
                            {
                                total.TieredFeeTaxes += (x.Product.Price * (tieredPricingFee / 100) * x.Product.TaxRate1 * x.Quantity) + (x.Product.Price * (tieredPricingFee / 100) * x.Product.TaxRate2 * x.Quantity) +
                                                        (x.Product.Price * (tieredPricingFee / 100) * x.Product.TaxRate3 * x.Quantity) + (x.Product.Price * (tieredPricingFee / 100) * x.Product.TaxRate4 * x.Quantity);
                            });
                            total.TotalFees += total.TieredFee;
                            total.TotalTaxes += total.TieredFeeTaxes;
                            total.Total += total.TieredFee;
                        }
                    }
                    else if (tieredPricingFee > 0 && tieredPricingType == tieredPricingTypes.Discount && !this.creditHandlerService.Client.DeviceDriven())
                    {
                        if(tieredPricingFeeType == tieredPricingFeeTypes.Fixed)
                        {
                            foreach (ShoppingCartItem cartItem in this.ShoppingCart)
                            {
                                if (((cartItem.Product.Discount + tieredPricingFee) <= (cartItem.Product.Price + cartItem.Product.Fee)))
                                {
                                    total.TieredDiscount = total.TieredDiscount + (tieredPricingFee * cartItem.Quantity);
                                }
                            }
                        }
                        if (tieredPricingFeeType == tieredPricingFeeTypes.Percentage)
                        {
                            foreach (ShoppingCartItem cartItem in this.ShoppingCart)
                            {
                                // The rounded amount covers the whole line, quantity included, and
                                // that same amount is compared with the unit price and fee and
                                // then added.
                                decimal tieredPrice = Math.Round(cartItem.Product.Price * (tieredPricingFee / 100) * cartItem.Quantity, 2, MidpointRounding.AwayFromZero);
                                if (((cartItem.Product.Discount + tieredPrice) <= (cartItem.Product.Price + cartItem.Product.Fee)))
                                {
                                    total.TieredDiscount = total.TieredDiscount + tieredPrice;
                                }
                            }
                        }
                    }
                }

                // Taxes, tiered fee taxes included, are rounded to cents away from zero, e.g.
                // 0.125 becomes 0.13.
                total.TotalTaxes = Math.Round(total.TotalTaxes, 2, MidpointRounding.AwayFromZero);
                total.Total += total.TotalTaxes;
            }

            return total;
        }

        /// <summary>
        /// Builds the sale items: one per promotion line, then what is left of each cart line. Any
        /// exception is logged and the items built so far are returned.
        /// </summary>
        public List<DataModel.SaleItem> ToSaleItems()
        {
            List<DataModel.SaleItem> saleItems = new List<DataModel.SaleItem>();

            try
            {
                /**Convert Existing Cart Items**/
                List<DataModel.SaleItem> cartItems = new List<DataModel.SaleItem>();
                // One plain sale item per cart line, whose quantities are reduced below as
                // promotion lines claim units.
                this.ShoppingCart.ToList().ForEach(x => cartItems.Add(x.ToSaleItem()));
                /**For Promotions items**/
                ShoppingCartItem shoppingCarItem = null;
                DataModel.SaleItem saleItem = null;
                DataModel.SaleItem cartItem = null;

                foreach (ShoppingCartItem shoppingCartPromo in ShoppingCartPromotions)
                {
                    // Matched by Code, because promotion copies carry no Id.
                    shoppingCarItem = this.ShoppingCart.Where(x => x.Product.Code == shoppingCartPromo.Product.Code).FirstOrDefault();
                    saleItem = shoppingCarItem.ToSaleItem();
                    // The promotion item takes the number of applications as its quantity; e.g. a
                    // BOGO promotion line of quantity 2 on a cart line of 4 gives a promotion item
                    // of 2 and leaves 2 plain.
                    saleItem.Quantity = shoppingCartPromo.Quantity;
                    saleItem.PromotionId = shoppingCartPromo.Promotion.PromotionCode;
                    // The promotion's per-application discount is added to the discount the sale
                    // item got from the cart line.
                    saleItem.Discount += shoppingCartPromo.Product.Discount;
                    saleItems.Add(saleItem);
                    cartItem = cartItems.Where(x => x.ProductCode == saleItem.ProductCode).FirstOrDefault();
                    // The plain item is reduced by the promotion quantity, or dropped when that
                    // covers all of it.
                    if (saleItem.Quantity < cartItem.Quantity)
                    {
                        cartItem.Quantity -= saleItem.Quantity;
                    }
                    else
                    {
                        cartItems.Remove(cartItem);
                    }
                }
                // Remaining plain items come after all promotion items.
                if (cartItems.Any())
                {
                    saleItems.AddRange(cartItems);
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred");
            }

            return saleItems;
        }
    }
}
