using DataModel;
using Service.Configuration.Enums;
using Service.CreditHandler;
using Service.Device;
using Service.Middleware;
using Service.Session;
using Service.ShoppingCart;
using Service.TemperatureMonitor;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The shopping cart, built as the program's start builds it, on products and promotions in
    /// the program's database.
    /// </summary>
    public class ShoppingCartTests
    {
        #region Helpers

        /// <summary>
        /// Chips at 2.00 with a 10% tax, ice cream at 3.00 (Frozen), water at 1.00 and soup at 5.00
        /// with an 8% tax (Deli).
        /// </summary>
        private static readonly Product[] Catalogue =
        {
            new Product { Code = "A", Name = "Chips", Price = 2.00M, TaxRate1 = 0.10M, Category = "Snacks" },
            new Product { Code = "B", Name = "Ice cream", Price = 3.00M, Category = "Frozen" },
            new Product { Code = "C", Name = "Water", Price = 1.00M, Category = "Drinks" },
            new Product { Code = "D", Name = "Soup", Price = 5.00M, TaxRate1 = 0.08M, Category = "Deli" }
        };

        /// <summary>
        /// The cart and the middleware it follows.
        /// </summary>
        private sealed class Built
        {
            public ShoppingCartService Cart;
            public MiddlewareService Middleware;
        }

        /// <summary>
        /// Stores the catalogue and the promotions, sets the middleware's settings (at the given
        /// back office, else at an address never called, as the middleware is not started),
        /// builds the credit handler with the client that no setting gives, the middleware and the
        /// cart as the start does, and starts the cart.
        /// </summary>
        private static Built Start(TempDatabase db, string backOffice, params Promotion[] promotions)
        {
            // Products and promotions go in before the cart is built or started, so whatever the
            // cart reads from the repository at start already includes them.
            var services = db.Services;
            foreach (var product in Catalogue)
            {
                services.Repository.UpsertProduct(product);
            }
            foreach (var promotion in promotions)
            {
                services.Repository.UpsertPromos(promotion);
            }
            var config = services.Configuration;
            config.SetValue(SettingNames.NAME, "kiosk1");
            // With no back office given, the middleware still gets an address, so it can be built
            // even though no test without one ever syncs.
            config.SetValue(SettingNames.MIDDLEWARE_URI, backOffice ?? "http://127.0.0.1:9/");
            config.SetValue(SettingNames.MIDDLEWARE_APIKEY, "kiosk-api-key");
            config.SetValue(SettingNames.MIDDLEWARE_THREADPAUSEDURATION, 1);
            config.SetValue(SettingNames.MIDDLEWARE_ERRORCOUNTTOREBOOT, 3);
            config.SetValue(SettingNames.MIDDLEWARE_TIMEOUTREBOOT, 1);

            var devices = new DeviceService();
            var creditHandler = new CreditHandlerService(devices, config, services.Repository);
            // The credit handler is given its client explicitly, because no client type setting is
            // stored for it to pick one from.
            creditHandler.SetCreditHandlerClient(new MockCreditHandlerClient(devices.GetDevice<IMagneticStripeReader>(), creditHandler));
            var kiosk = new Built();
            kiosk.Middleware = new MiddlewareService(devices, new TemperatureMonitorService(devices, config, services.Repository), creditHandler,
                config, services.Repository, Services.EquipmentTypeId, new SessionService(), null);
            kiosk.Cart = new ShoppingCartService(config, kiosk.Middleware, creditHandler, services.Repository);
            // The cart is started only after the middleware and credit handler exist, since it is
            // built on both.
            kiosk.Cart.Start();
            return kiosk;
        }

        /// <summary>
        /// Used by the tests that never sync with a back office, which need only the cart.
        /// </summary>
        private static ShoppingCartService StartCart(TempDatabase db, params Promotion[] promotions)
        {
            return Start(db, null, promotions).Cart;
        }

        /// <summary>
        /// A promotion of every day, all day, on the given products, the first one adjusted.
        /// </summary>
        private static Promotion Promo(int code, PromotionTypes type, string adjustmentType, decimal adjustment, string categories, params string[] products)
        {
            // Only the first product listed gets Adjust set, so in a bundle of "B" and "C" the
            // discount lands on the ice cream; an empty list leaves the promotion tied to its
            // categories alone.
            return new Promotion
            {
                PromotionCode = code,
                PromotionTypeId = type,
                Title = type.ToString(),
                AdjustmentType = adjustmentType,
                Adjustment = adjustment,
                Days = "monday,tuesday,wednesday,thursday,friday,saturday,sunday",
                StartTime = "00:00",
                EndTime = "23:59:59",
                Categories = categories,
                PromotionProducts = products.Select((p, i) => new PromotionProduct { ProductCode = p, Adjust = i == 0 }).ToList()
            };
        }

        /// <summary>
        /// Adds one unit of each code, the product as read from the database.
        /// </summary>
        private static void Add(TempDatabase db, ShoppingCartService cart, string codes)
        {
            // Each character is one product code, so "CCC" adds three waters to one line and an
            // empty string adds nothing.
            foreach (char code in codes)
            {
                cart.AddItem(db.Services.Repository.GetProduct(code.ToString()));
            }
        }

        /// <summary>
        /// Joins each line's code and quantity in cart order, e.g. one chips and one ice cream give
        /// "A1B1"; an empty cart gives an empty string.
        /// </summary>
        private static string Codes(ShoppingCartService cart)
        {
            return string.Concat(cart.ShoppingCart.Select(x => x.Product.Code + x.Quantity));
        }

        #endregion Helpers

        [Fact]
        public void PromotionChangedAtTheBackOfficeReachesTheCartAfterTheNextSync()
        {
            var backOffice = StandIn.Start(x => Stubs.Servers.BackOfficeServer.Create(x), out int port);
            string url = "http://127.0.0.1:" + port + "/";
            try
            {
                using (var db = new TempDatabase())
                using (var http = new HttpClient())
                {
                    var kiosk = Start(db, url);
                    // Water, so much off each unit.
                    Action<string> publish = amount => http.PutAsync(url + "stub/catalogue/Promotions", new StringContent(
                        "[{\"Id\":7,\"Title\":\"Water\",\"PromotionTypeId\":6,\"Adjustment\":" + amount + ",\"DiscountMethod\":\"Amount\","
                        + "\"Days\":\"monday,tuesday,wednesday,thursday,friday,saturday,sunday\",\"StartTime\":\"00:00\",\"EndTime\":\"23:59:59\","
                        + "\"Products\":[{\"ProductCode\":\"C\",\"Adjust\":true}]}]", Encoding.UTF8, "application/json")).GetAwaiter().GetResult().EnsureSuccessStatusCode();

                    publish("0.25");
                    // The published promotion reaches the cart only through this pull; publishing
                    // alone changes nothing the cart sees.
                    kiosk.Middleware.UpdatePromotions();
                    Add(db, kiosk.Cart, "C");
                    // One water at 1.00 with 0.25 off comes to 0.75.
                    Assert.Equal(0.75M, kiosk.Cart.GetShoppingCartTotal().Total);

                    publish("0.40");
                    kiosk.Middleware.UpdatePromotions();
                    Add(db, kiosk.Cart, "C");
                    // Two waters with 0.40 off each give 2 × 0.60 = 1.20, so the new amount
                    // applies to the unit added before the second sync as well.
                    Assert.Equal(1.20M, kiosk.Cart.GetShoppingCartTotal().Total);
                }
            }
            finally
            {
                backOffice.StopAsync().GetAwaiter().GetResult();
            }
        }

        [Fact]
        public void AddsToOneLineAndRemovesUnitByUnitWithTheirSlotsAndCoffees()
        {
            using (var db = new TempDatabase())
            {
                var cart = StartCart(db);
                var chips = db.Services.Repository.GetProduct("A");
                var latte = new EvocaCoffeeProduct { EvocaCoffeeCode = "latte" };
                var mocha = new EvocaCoffeeProduct { EvocaCoffeeCode = "mocha" };
                var confirm = new List<ShoppingCartItem>();
                int cancelled = 0;
                cart.ConfirmRemoval += (s, e) => confirm.Add(e);
                cart.ShoppingCartCancelled += (s, e) => cancelled++;

                // Both units go to one line even though they carry different slots and coffees.
                cart.AddItem(chips, "0001", 11, latte);
                cart.AddItem(chips, "0001", 12, mocha);
                Assert.Equal("A2", Codes(cart));

                cart.RemoveItem(chips);
                Assert.Equal("A1", Codes(cart));
                // Removing a unit takes off the most recent slot and coffee: slot 12 and the mocha
                // go, and slot 11 and the latte stay.
                Assert.Equal(new Dictionary<int, int> { { 1, 11 } }, cart.ShoppingCart[0].SlotNumbers);
                Assert.Equal(new[] { latte }, cart.ShoppingCart[0].EvocaCoffeeProductList);

                // The last unit waits for the customer's confirmation.
                cart.RemoveItem(chips);
                Assert.Equal("A1", Codes(cart));
                // The first removal of the last unit leaves it in the cart and raises
                // ConfirmRemoval once instead.
                Assert.Single(confirm);

                // Passing false removes the last unit without asking, which empties the cart and
                // raises ShoppingCartCancelled once.
                cart.RemoveItem(chips, false);
                Assert.Empty(cart.ShoppingCart);
                Assert.Equal(1, cancelled);
            }
        }

        [Fact]
        public void RefusesTheUnitOverEachLimit()
        {
            using (var db = new TempDatabase())
            {
                var config = db.Services.Configuration;
                var cart = StartCart(db);
                var refused = new List<string>();
                int confirm = 0;
                cart.ShoppingCartMaxQuantityExceeded += (s, e) => refused.Add("quantity");
                cart.ShoppingCartMaxAmountExceeded += (s, e) => refused.Add("amount");
                cart.ConfirmRemoval += (s, e) => confirm++;

                // A new line over the quantity.
                config.SetValue(SettingNames.SHOPPINGCART_MAXQUANTITY, 2);
                // With at most two units, chips and ice cream go in and the water, a third unit,
                // is refused with the quantity event.
                Add(db, cart, "ABC");
                Assert.Equal("A1B1", Codes(cart));

                // 2.20 and 3.00, and 1.00 more is over 6.00.
                config.SetValue(SettingNames.SHOPPINGCART_MAXQUANTITY, 0);
                config.SetValue(SettingNames.SHOPPINGCART_MAXAMOUNT, 6.00M);
                // The cart stands at 2.00 + 0.20 tax + 3.00 = 5.20, and the water would bring it
                // to 6.20, over 6.00; with the quantity limit at 0, the refusal comes from the
                // amount instead.
                Add(db, cart, "C");
                Assert.Equal("A1B1", Codes(cart));

                Assert.Equal(new[] { "quantity", "amount" }, refused);
                // Neither refusal asks the customer to confirm a removal.
                Assert.Equal(0, confirm);
            }
        }

        /// <summary>
        /// Adjustments and totals come in as doubles and are cast to decimal, as an attribute
        /// argument cannot be a decimal.
        /// </summary>
        [Theory]
        // Every unit of water free.
        [InlineData(PromotionTypes.FreeProduct, "Amount", 0, null, "C", "CC", 0.00)]
        // One water free for each two.
        [InlineData(PromotionTypes.BOGO, "Amount", 0, null, "C", "CCC", 2.00)]
        // The second water at half its price.
        [InlineData(PromotionTypes.BOGO, "Percentage", 50, null, "C", "CC", 1.50)]
        // Ice cream: half the price off one for each two.
        [InlineData(PromotionTypes.BuyOneGetOneDiscounted, "Percentage", 50, null, "B", "BB", 4.50)]
        // An eighth off: 0.375, rounded to cents.
        [InlineData(PromotionTypes.BuyOneGetOneDiscounted, "Percentage", 12.5, null, "B", "BB", 5.62)]
        // Ice cream and water together for 3.50, taken off the ice cream.
        [InlineData(PromotionTypes.DiscountedBundle, "Amount", 3.50, null, "BC", "BC", 3.50)]
        // 10% off each frozen unit.
        [InlineData(PromotionTypes.MarketCategoryDiscount, "Percentage", 10, "[\"Frozen\"]", "", "BBC", 6.40)]
        // 0.25 off each water.
        [InlineData(PromotionTypes.SingleItemDiscount, "Amount", 0.25, null, "C", "CC", 1.50)]
        public void AppliesEachPromotionType(PromotionTypes type, string adjustmentType, double adjustment, string categories, string products, string units, double total)
        {
            using (var db = new TempDatabase())
            {
                // Each character of products becomes one promotion product, so "BC" makes a bundle
                // and "" leaves the category promotion with none.
                var cart = StartCart(db, Promo(500, type, adjustmentType, (decimal)adjustment, categories, products.Select(x => x.ToString()).ToArray()));
                Add(db, cart, units);

                // Traces: two BOGO waters at half price give 1.00 + 0.50 = 1.50; BBC with 10% off
                // frozen gives 2.70 + 2.70 + 1.00 = 6.40; an eighth off one of two ice creams
                // gives 6.00 − 0.375, which totals 5.62.
                Assert.Equal((decimal)total, cart.GetShoppingCartTotal().Total);
            }
        }

        [Fact]
        public void PromotionWithoutEndTimeOrDaysKeepsToItsOtherLimits()
        {
            using (var db = new TempDatabase())
            {
                // 0.25 off water, with no end time; 0.50 off ice cream, with no days, which
                // ended yesterday.
                var water = Promo(505, PromotionTypes.SingleItemDiscount, "Amount", 0.25M, null, "C");
                // Without an end time, the water promotion still applies, taking water to 0.75.
                water.EndTime = null;
                var iceCream = Promo(506, PromotionTypes.SingleItemDiscount, "Amount", 0.50M, null, "B");
                iceCream.Days = null;
                // Without days, the ice cream promotion is held back by its end date, so the ice
                // cream stays at 3.00 and the total is 0.75 + 3.00 = 3.75.
                iceCream.EndDate = DateTime.Today.AddDays(-1);
                var cart = StartCart(db, water, iceCream);
                Add(db, cart, "CB");

                Assert.Equal(3.75M, cart.GetShoppingCartTotal().Total);
            }
        }

        [Fact]
        public void CategoryDiscountAddsToItsOwnLineOnly()
        {
            using (var db = new TempDatabase())
            {
                // Ice cream and water for 3.50 once, then 10% off each other ice cream.
                var cart = StartCart(db, Promo(502, PromotionTypes.DiscountedBundle, "Amount", 3.50M, null, "B", "C"),
                    Promo(503, PromotionTypes.MarketCategoryDiscount, "Percentage", 10, "[\"Frozen\"]"));
                // Three ice creams and one water: the bundle takes one ice cream and the water at
                // 3.50, the other two get 10% off at 2.70 each, so 3.50 + 5.40 = 8.90, with no
                // category discount on the bundled ice cream.
                Add(db, cart, "BBBC");

                Assert.Equal(8.90M, cart.GetShoppingCartTotal().Total);
            }
        }

        [Fact]
        public void DineInExemptsTheCategoriesTaxesOnceChosen()
        {
            using (var db = new TempDatabase())
            {
                // Soup's category, Deli, is named as the dine-in/take-out tax category, so adding
                // soup should ask the customer.
                db.Services.Configuration.SetValue(SettingNames.SHOPPINGCART_DINEINOUT_TAXTYPE, "Deli");
                var cart = StartCart(db, Promo(504, PromotionTypes.SingleItemDiscount, "Amount", 1.00M, null, "D"));
                int asked = 0, taxChanged = 0;
                cart.DineInOutOn += (s, e) => asked++;
                cart.TaxChanged += (s, e) => taxChanged++;

                Add(db, cart, "DA");
                // Adding the soup raises DineInOutOn once, and adding the chips afterwards does
                // not raise it again.
                Assert.Equal(1, asked);
                // The soup, 1.00 off, at 8% and 2.00 at 10%.
                Assert.Equal(0.52M, cart.GetShoppingCartTotal().TotalTaxes);

                cart.DineInOutTaxExamptOn = true;
                cart.IsCustomerMadeSelection = true;
                // Once the exemption is on and the customer has chosen, only the chips' 0.20
                // remains, and TaxChanged has been raised once.
                Assert.Equal(0.20M, cart.GetShoppingCartTotal().TotalTaxes);
                Assert.Equal(1, taxChanged);

                cart.DineInOutTaxExamptOn = false;
                // Turning the exemption off brings the soup's 0.32 back.
                Assert.Equal(0.52M, cart.GetShoppingCartTotal().TotalTaxes);
            }
        }

        /// <summary>
        /// Two chips (4.00 and 0.40 tax), with each tiered pricing; the sale lines of a card sale
        /// (Fee) or a cash sale (Discount), priced by the credit handler, carry what the cart shows,
        /// and the sale comes to the cart's total, less the discount and its tax.
        /// </summary>
        [Theory]
        [InlineData(tieredPricingTypes.None, tieredPricingFeeTypes.Fixed, 0.25, 0.00, 0.00, 4.40, 4.40)]
        // 0.25 a unit, taxed at 10%.
        [InlineData(tieredPricingTypes.Fee, tieredPricingFeeTypes.Fixed, 0.25, 0.50, 0.00, 4.95, 4.95)]
        // 3% of 2.00 a unit; the tax 0.412 is rounded.
        [InlineData(tieredPricingTypes.Fee, tieredPricingFeeTypes.Percentage, 3, 0.12, 0.00, 4.53, 4.53)]
        // The discount is shown, not taken off the total.
        [InlineData(tieredPricingTypes.Discount, tieredPricingFeeTypes.Fixed, 0.25, 0.00, 0.50, 4.40, 3.85)]
        [InlineData(tieredPricingTypes.Discount, tieredPricingFeeTypes.Percentage, 3, 0.00, 0.12, 4.40, 4.27)]
        public void TotalsWithEachTieredPricing(tieredPricingTypes type, tieredPricingFeeTypes feeType, double fee, double tieredFee, double tieredDiscount, double total, double saleTotal)
        {
            using (var db = new TempDatabase())
            {
                var config = db.Services.Configuration;
                // The tiered pricing settings are stored before the cart starts, and the credit
                // handler later reads the same configuration to price the sale.
                config.SetValue(SettingNames.TIEREDPRICING_TIEREDPRICINGTYPE, type);
                config.SetValue(SettingNames.TIEREDPRICING_TIEREDPRICINGFEETYPE, feeType);
                config.SetValue(SettingNames.TIEREDPRICING_TIEREDPRICINGFEE, (decimal)fee);
                var cart = StartCart(db);
                Add(db, cart, "AA");

                var totals = cart.GetShoppingCartTotal();
                Assert.Equal((decimal)tieredFee, totals.TieredFee);
                Assert.Equal((decimal)tieredDiscount, totals.TieredDiscount);
                Assert.Equal((decimal)total, totals.Total);

                var sale = new TransactionData
                {
                    TransactionType = TransactionType.SALE,
                    Sale = new Sale { SaleItems = cart.ToSaleItems(), PaymentTypeId = type == tieredPricingTypes.Fee ? PaymentTypes.CREDIT_CARD : PaymentTypes.CASH }
                };
                // The credit handler prices the sale lines from the cart's lines, without using
                // the cart's totals.
                sale.ApplyTieredPricing(config);
                Assert.Equal(totals.TieredFee, sale.Sale.SaleItems.Sum(x => x.Fee * x.Quantity));
                Assert.Equal(totals.TieredDiscount, sale.Sale.SaleItems.Sum(x => x.Discount * x.Quantity));
                // For the cash discount by percentage: 0.06 off each chip gives 0.12, with 0.012
                // of tax, so 4.40 − 0.132 rounds to 4.27.
                Assert.Equal((decimal)saleTotal, sale.GetGrandTotal());
            }
        }

        [Fact]
        public void SaleLinesSplitThePromotionUnitsFromTheRest()
        {
            using (var db = new TempDatabase())
            {
                // BOGO at no charge on water: one water in each two is free.
                var cart = StartCart(db, Promo(501, PromotionTypes.BOGO, "Amount", 0, null, "C"));
                var water = db.Services.Repository.GetProduct("C");
                // Scanned with a barcode, which each water sale line keeps.
                cart.AddItem(water, "0042");
                cart.AddItem(water, "0042");
                cart.AddItem(water, "0042");
                Add(db, cart, "A");

                var lines = cart.ToSaleItems();
                // Of the three waters, one line holds the free unit with its promotion and full
                // discount, and the other two are priced in one line with no promotion.
                Assert.Equal(new[] { "C x1 1.00-1.00 promo 501", "C x2 1.00-0.00 promo 0", "A x1 2.00-0.00 promo 0" },
                    lines.Select(x => $"{x.ProductCode} x{x.Quantity} {x.Price:0.00}-{x.Discount:0.00} promo {x.PromotionId}"));
                Assert.All(lines.Where(x => x.ProductCode == "C"), x => Assert.Equal(("Water", "0042"), (x.ProductName, x.ScannedBarcode)));
                Assert.Equal(0.10M, lines.Single(x => x.ProductCode == "A").TaxRate1);
                // The sale comes to the cart's products total.
                Assert.Equal(cart.GetShoppingCartTotal().TotalProducts, lines.Sum(x => (x.Price + x.Fee - x.Discount + x.Deposit) * x.Quantity));
            }
        }
    }
}
