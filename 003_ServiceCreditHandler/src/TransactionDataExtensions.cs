/*
 * Turns stored transaction rows into TransactionData objects, computes a sale's totals, applies
 * tiered pricing to its lines, and finds the stored-value identifier a transaction carries.
 * LoadFromData reads the row's XML sale and card-swipe data and its JSON account data.
 * GetSaleTotal sums every sale line and writes the totals back onto the Sale. GetGrandTotal and
 * ApplyTieredPricing both call it, so each of them also updates the Sale. ApplyTieredPricing
 * changes line Discount or Fee in place and then recomputes, so totals read before it are stale.
 * CopyStoredValue moves the payment identifier between transactions, and IsStoredValue depends on
 * GetStoredValueCardNumber.
 */
namespace Service.CreditHandler
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using DataModel;
    using System.Xml.Serialization;
    using System.Xml;
    using System.IO;
    using Newtonsoft.Json;
    using Service.Device;
    using NLog;
    using Service.Configuration;
    using Service.Configuration.Enums;
    public static class TransactionDataExtensions
    {
        /// <summary>
        /// Created once and reused for every row: xs reads SaleData and xcs reads CardSwipeData.
        /// </summary>
        private static XmlSerializer xs = new XmlSerializer(typeof(Sale));
        private static XmlSerializer xcs = new XmlSerializer(typeof(List<CardData>));
        static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Process-wide value shared by every transaction and thread. GetSaleTotal adds it to
        /// TotalTaxes; ApplyTieredPricing only clears it, since the tiered fee it adds to each
        /// line's Fee is taxed with the line.
        /// </summary>
        static decimal TieredTaxTotalForTransaction = 0.00M;

        /// <summary>
        /// Ignores the transaction and returns the current time as Unix seconds; DateTime.Now is
        /// wrapped with the local offset, so the result counts from the UTC epoch.
        /// </summary>
        public static long GenerateTimestamp(this TransactionData transaction)
        {
            return new DateTimeOffset(DateTime.Now).ToUnixTimeSeconds();
        }

        /// <summary>
        /// Rows whose single-row load returns null are skipped. A null list throws inside the try,
        /// and the method then returns an empty list. An exception in the loop keeps the rows
        /// already added.
        /// </summary>
        public static List<Service.CreditHandler.TransactionData> LoadFromData(this List<DataModel.Transaction> transactions)
        {
            List<Service.CreditHandler.TransactionData> toReturn = new List<Service.CreditHandler.TransactionData>();

            try
            {
                foreach (var transaction in transactions)
                {
                    Service.CreditHandler.TransactionData toAdd = transaction.LoadFromData();
                    if(toAdd != null)
                        toReturn.Add(toAdd);
                }
            }
            catch(Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while Loading Transactions from DB");
            }

            return toReturn;
        }

        public static Service.CreditHandler.TransactionData LoadFromData(this DataModel.Transaction transaction)
        {
            // Null when any part of the row cannot be read (a null row, or null or malformed sale,
            // card or stored-value data), so no partly filled object is returned.
            Service.CreditHandler.TransactionData toReturn = null;

            try
            {
                // Scalar columns are copied first; note that TransactionRequest comes from the
                // row's TransactionData column.
                toReturn = new Service.CreditHandler.TransactionData()
                {
                    Id = transaction.Id,
                    Barcode = transaction.Barcode,
                    NumberOfAttempts = transaction.NumberOfAttempts,
                    ReloadAmount = transaction.ReloadAmount,
                    Token = transaction.Token,
                    TransactionId = transaction.TransactionId,
                    TransactionId2 = transaction.TransactionId2,
                    Offline = transaction.Offline,
                    TransactionDate = transaction.TransactionDate,
                    LastAttempt = transaction.LastAttempt,
                    ReloadTransactionId = transaction.ReloadTransactionId,
                    BadgeNum = transaction.BadgeNum,
                    TransactionRequest = transaction.TransactionData,
                    TransactionResult = transaction.TransactionResult,
                    InsufficientFunds = transaction.InsufficientFunds,
                    Duration = transaction.Duration
                };

                

                using (var reader = XmlReader.Create(new StringReader(transaction.SaleData)))
                {
                    toReturn.Sale = (Sale)xs.Deserialize(reader);
                }

                using (var reader = XmlReader.Create(new StringReader(transaction.CardSwipeData)))
                {
                    toReturn.CardSwipes = ((List<CardData>)xcs.Deserialize(reader));
                }

                toReturn.StoredValueInfo = JsonConvert.DeserializeObject<AccountInfo>(transaction.StoredValueInfo);

                // When a parse fails, the error is logged, the property keeps its enum default and
                // the object is still returned. TryParse also accepts numeric strings.
                TransactionType parsedValue;
                if (Enum.TryParse<TransactionType>(transaction.TransactionType, out parsedValue))
                {
                    toReturn.TransactionType = parsedValue;
                }
                else
                {
                    logger.Error("Cannot successfully parse TransactionStatus from DB Transaction");
                }

                // The SUBMITTED start value does not survive a failure, because TryParse resets
                // the out value. Status is assigned only on success, so otherwise it stays at its
                // default.
                CreditHandlerTransactionStatus parsedValue2 = CreditHandlerTransactionStatus.SUBMITTED;
                if (Enum.TryParse<CreditHandlerTransactionStatus>(transaction.Status, out parsedValue2))
                {
                    toReturn.Status = parsedValue2;
                }
                else
                {
                    logger.Error("Cannot successfully parse TransactionStatus from DB Transaction");
                }

                TransactionMethod parsedValue3;
                if (Enum.TryParse<TransactionMethod>(transaction.TransactionMethod, out parsedValue3))
                {
                    toReturn.TransactionMethod = parsedValue3;
                }
                else
                {
                    logger.Error("Cannot successfully parse TransactionMethod from DB Transaction");
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while Loading Transaction from DB");
                toReturn = null;
            }

            return toReturn;
        }

        /// <summary>
        /// Worked example, one line with Price 10, Fee 1, Discount 2, Deposit 0.5, Quantity 2 and
        /// TaxRate1 0.08: TotalItems 2, SubTotal 20, TotalDiscounts 4, TotalFees 2, TotalProducts
        /// 18, TotalDeposits 1, TotalTaxes 1.44, Total 20.44. A null Sale or SaleItems throws.
        /// </summary>
        public static Service.CreditHandler.Helpers.SaleTotal GetSaleTotal(this Service.CreditHandler.TransactionData transaction)
        {
            Service.CreditHandler.Helpers.SaleTotal toReturn = new Service.CreditHandler.Helpers.SaleTotal();

            toReturn.TotalItems = transaction.Sale.SaleItems.Sum(x => x.Quantity);
            // Price, Fee, Discount and Deposit are per unit and multiplied by Quantity. Deposits
            // stay out of TotalProducts and are never taxed.
            toReturn.TotalProducts = transaction.Sale.SaleItems.Sum(x => (x.Price + x.Fee - x.Discount) * x.Quantity);
            toReturn.SubTotal = transaction.Sale.SaleItems.Sum(x => (x.Price) * x.Quantity);
            toReturn.TotalDiscounts = transaction.Sale.SaleItems.Sum(x => x.Discount * x.Quantity);
            toReturn.TotalFees = transaction.Sale.SaleItems.Sum(x => x.Fee * x.Quantity);
            toReturn.TotalDeposits = transaction.Sale.SaleItems.Sum(x => x.Deposit * x.Quantity);
            // The highest TaxRate1 on any line, or 0 for an empty sale.
            toReturn.TaxRate = transaction.Sale.SaleItems.OrderByDescending(x => x.TaxRate1).Select(x => x.TaxRate1).FirstOrDefault();
            // Counts how many of the four tax-rate slots are positive on at least one line.
            // MultipleTaxRates is true from two slots up, not for different TaxRate1 values across
            // lines.
            int multipleTaxRates = transaction.Sale.SaleItems.Where(x => x.TaxRate1 > 0).Any() ? 1 : 0;
            multipleTaxRates += transaction.Sale.SaleItems.Where(x => x.TaxRate2 > 0).Any() ? 1 : 0;
            multipleTaxRates += transaction.Sale.SaleItems.Where(x => x.TaxRate3 > 0).Any() ? 1 : 0;
            multipleTaxRates += transaction.Sale.SaleItems.Where(x => x.TaxRate4 > 0).Any() ? 1 : 0;
            toReturn.MultipleTaxRates = multipleTaxRates > 1;
            // The taxable base is clamped at zero, so a line discounted below zero adds no
            // negative tax. Rates are used as fractions (0.08 for 8%).
            toReturn.TotalTaxes = transaction.Sale.SaleItems.Sum(x => (x.Price + x.Fee - x.Discount > 0 ? x.Price + x.Fee - x.Discount : 0) * x.TaxRate1 * x.Quantity);
            toReturn.TotalTaxes += transaction.Sale.SaleItems.Sum(x => (x.Price + x.Fee - x.Discount > 0 ? x.Price + x.Fee - x.Discount : 0) * x.TaxRate2 * x.Quantity);
            toReturn.TotalTaxes += transaction.Sale.SaleItems.Sum(x => (x.Price + x.Fee - x.Discount > 0 ? x.Price + x.Fee - x.Discount : 0) * x.TaxRate3 * x.Quantity);
            toReturn.TotalTaxes += transaction.Sale.SaleItems.Sum(x => (x.Price + x.Fee - x.Discount > 0 ? x.Price + x.Fee - x.Discount : 0) * x.TaxRate4 * x.Quantity);
            toReturn.Total = toReturn.TotalProducts + toReturn.TotalDeposits;

            //Calculate TieredPricingFee Taxes
            if (TieredTaxTotalForTransaction > 0)
            {
                toReturn.TieredFeeTaxes = TieredTaxTotalForTransaction;
                toReturn.TotalTaxes = toReturn.TotalTaxes + toReturn.TieredFeeTaxes;
            }

            // Rounds once after all lines and slots are summed, to two places, with halves away
            // from zero: 1.445 becomes 1.45.
            toReturn.TotalTaxes = Math.Round(toReturn.TotalTaxes, 2, MidpointRounding.AwayFromZero);
            toReturn.Total = toReturn.Total + toReturn.TotalTaxes;

            // Overwrites the Sale's stored totals every time it is called, including calls made
            // only to read a total.
            transaction.Sale.FeeTotal = toReturn.TotalFees;
            transaction.Sale.DiscountTotal = toReturn.TotalDiscounts;
            transaction.Sale.DepositTotal = toReturn.TotalDeposits;
            transaction.Sale.ProductTotal = toReturn.TotalProducts;
            transaction.Sale.TaxTotal = toReturn.TotalTaxes;
            transaction.Sale.GrandTotal = toReturn.Total;

            return toReturn;
        }

        /// <summary>
        /// Goes through GetSaleTotal, so it also rewrites the Sale's totals.
        /// </summary>
        public static decimal GetGrandTotal(this Service.CreditHandler.TransactionData transaction)
        {
            var transactionToReturn = GetSaleTotal(transaction);
            return transactionToReturn.Total;
        }

        public static void ApplyTieredPricing(this Service.CreditHandler.TransactionData transaction, IConfigurationService configuration)
        {
            // Cleared first, so no tiered tax from an earlier transaction is added to this one's
            // totals.
            if (TieredTaxTotalForTransaction > 0)
            {
                TieredTaxTotalForTransaction = 0;
            }

            Helpers.SaleTotal transactionToReturn = GetSaleTotal(transaction);
            // Adjusts nothing when the current total is zero or less.
            if (transactionToReturn.Total > 0)
            {
                // Missing settings fall back to fee 0, fee type Fixed and the pricing type's
                // default.
                decimal tieredPricingFee = configuration.GetValue(SettingNames.TIEREDPRICING_TIEREDPRICINGFEE, 0.00M);
                tieredPricingFeeTypes tieredPricingFeeType = configuration.GetValue<tieredPricingFeeTypes>(SettingNames.TIEREDPRICING_TIEREDPRICINGFEETYPE, tieredPricingFeeTypes.Fixed);
                tieredPricingTypes tieredPricingType = configuration.GetValue<tieredPricingTypes>(SettingNames.TIEREDPRICING_TIEREDPRICINGTYPE, default(tieredPricingTypes));
                // Each call adds to line Discount or Fee again; nothing marks a sale as already
                // adjusted, so two calls apply the adjustment twice.
                if (tieredPricingFee > 0 && transaction.TransactionType == TransactionType.SALE)
                {
                    // Discount gives non-credit payments a discount. Fee adds a surcharge to
                    // credit payments. Any other type changes nothing.
                    if (tieredPricingType == tieredPricingTypes.Discount)
                    {
                        if (transaction.Sale.PaymentTypeId != PaymentTypes.CREDIT_CARD)
                        {
                            if (tieredPricingFeeType == tieredPricingFeeTypes.Percentage)
                            {
                                transaction.Sale.SaleItems.ForEach(x =>
                                {
                                    // Percentage of Price only. Example: Price 10 with setting 3
                                    // gives 0.30 off per unit. It is skipped when the extra
                                    // discount would push Discount past Price + Fee.
                                    decimal discount = Math.Round(x.Price * (tieredPricingFee / 100), 2, MidpointRounding.AwayFromZero);
                                    if ((x.Discount + discount) <= (x.Price + x.Fee))
                                    {
                                        x.Discount += discount;
                                    }
                                });
                            }

                            if (tieredPricingFeeType == tieredPricingFeeTypes.Fixed)
                            {
                                transaction.Sale.SaleItems.ForEach(x =>
                                {
                                    // The fixed amount is added per unit under the same cap: with
                                    // Price 1, Fee 0 and setting 1.50, that line gets nothing.
                                    if ((x.Discount + tieredPricingFee) <= (x.Price + x.Fee))
                                    {
                                        x.Discount += tieredPricingFee;
                                    }
                                });
                            }
                        }
                    }
                    else if (tieredPricingType == tieredPricingTypes.Fee)
                    {
                        if (transaction.Sale.PaymentTypeId == PaymentTypes.CREDIT_CARD)
                        {
                            if (tieredPricingFeeType == tieredPricingFeeTypes.Percentage)
                            {
                                transaction.Sale.SaleItems.ForEach(x =>
                                {
                                    // Same amount as in the discount branch, e.g. Price 10 at 3%
                                    // adds 0.30 per unit to Fee. It is added only when Discount
                                    // plus that amount is at most Price + Fee.
                                    if ((x.Discount + Math.Round(x.Price * (tieredPricingFee / 100), 2, MidpointRounding.AwayFromZero)) <= (x.Price + x.Fee))
                                    {
                                        x.Fee += Math.Round(x.Price * (tieredPricingFee / 100), 2, MidpointRounding.AwayFromZero);
                                    }
                                });
                                //compute what would be the tax fee
                                transaction.Sale.SaleItems.ForEach(x =>
                                {
                                    transactionToReturn.TieredFeeTaxes += (x.Price * (tieredPricingFee/100) * x.TaxRate1 * x.Quantity) + (x.Price * (tieredPricingFee / 100) * x.TaxRate2 * x.Quantity) + (x.Price * (tieredPricingFee / 100) * x.TaxRate3 * x.Quantity) + (x.Price * (tieredPricingFee / 100) * x.TaxRate4 * x.Quantity);
                                });
                            }

                            if (tieredPricingFeeType == tieredPricingFeeTypes.Fixed)
                            {
                                transaction.Sale.SaleItems.ForEach(x =>
                                {
                                    // Adds the fixed amount to each unit's Fee, under the same
                                    // comparison against Price + Fee.
                                    if ((x.Discount + tieredPricingFee) <= (x.Price + x.Fee))
                                    {
                                        x.Fee += tieredPricingFee;
                                    }
                                });
                                //compute what would be the tax fee
                                transaction.Sale.SaleItems.ForEach(x =>
                                {
                                    transactionToReturn.TieredFeeTaxes += (tieredPricingFee * x.TaxRate1 * x.Quantity) + (tieredPricingFee * x.TaxRate2 * x.Quantity) + (tieredPricingFee * x.TaxRate3 * x.Quantity) + (tieredPricingFee * x.TaxRate4 * x.Quantity);
                                });
                            }
                        }
                    }

                    // Recomputes so the Sale's fee, discount, tax and grand totals cover the
                    // changed lines. GetSaleTotal taxes the new Fee as part of each line, and
                    // callers read the results from Sale.
                    transactionToReturn = GetSaleTotal(transaction);
                }
                else
                {
                    // Logged whenever the fee setting is zero or less or the transaction is not a
                    // SALE; the sale is left unchanged.
                    logger.Warn("Unable to determine Tiered Pricing Type from configuration setting");
                }
            }
        }

        /// <summary>
        /// Copies only the identifier that belongs to copyFrom's method and sets transaction's
        /// method to match. Other identifiers on transaction are left as they are.
        /// </summary>
        public static void CopyStoredValue(this Service.CreditHandler.TransactionData transaction, Service.CreditHandler.TransactionData copyFrom)
        {
            List<TransactionMethod> transactionMethodsToCopy = new List<TransactionMethod>()
            {
                TransactionMethod.CARD,
                TransactionMethod.BARCODE,
                TransactionMethod.TOKEN,
                TransactionMethod.BADGE
            };

            // A method that is the enum default or outside the four listed copies nothing, not
            // even TransactionMethod.
            if (copyFrom.TransactionMethod != default(TransactionMethod) && transactionMethodsToCopy.Contains(copyFrom.TransactionMethod))
            {
                transaction.TransactionMethod = copyFrom.TransactionMethod;
                switch(copyFrom.TransactionMethod)
                {
                    case DataModel.TransactionMethod.CARD:
                        if (transaction.CardSwipes == null)
                        {
                            //this is legacy online mode
                            //need to create a CardData object to contain the svcinfocheck track2 data
                            transaction.CardSwipes = new List<CardData>();
                        }
                        // Afterwards the list holds only the first stored-value swipe of
                        // copyFrom, or nothing when it has none. A null copyFrom.CardSwipes
                        // throws.
                        if (transaction.CardSwipes.Any())
                        {
                            transaction.CardSwipes.Clear();
                        }
                        transaction.CardSwipes.AddRange(copyFrom.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).Take(1));
                        break;
                    case DataModel.TransactionMethod.BARCODE:
                        transaction.Barcode = copyFrom.Barcode;
                        break;
                    case DataModel.TransactionMethod.TOKEN:
                        transaction.Token = copyFrom.Token;
                        break;
                    case DataModel.TransactionMethod.BADGE:
                        // Prefers copyFrom's Barcode when one is present, and otherwise copies
                        // BadgeNum.
                        if (!string.IsNullOrEmpty(copyFrom.Barcode))
                        {
                            transaction.Barcode = copyFrom.Barcode;
                        }
                        else
                        {
                            transaction.BadgeNum = copyFrom.BadgeNum;
                        }
                        break;
                }
            }
        }

        public static string ToJson(this Sale sale)
        {
            // Uses Newtonsoft.Json with its default settings.
            return JsonConvert.SerializeObject(sale);
        }

        /// <summary>
        /// Order of precedence: Barcode, then the first stored-value swipe's masked track 2, then
        /// Token, then BadgeNum. Returns an empty string when none is present.
        /// </summary>
        public static string GetStoredValueCardNumber(this Service.CreditHandler.TransactionData transaction)
        {
            string toReturn = string.Empty;

            if(!string.IsNullOrEmpty(transaction.Barcode))
            {
                toReturn = transaction.Barcode;
            }
            else if (transaction.CardSwipes != null && transaction.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).Any())
            {
                string track2Masked = transaction.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).FirstOrDefault().Track2Masked;
                int start = track2Masked.IndexOf(";") + 1;
                int len = track2Masked.Length - start > 16 ? 16 : track2Masked.Length - start;
                // Starts after the first ';', or at index 0 when there is none. Takes up to 16 of
                // the characters after the start. Example:
                // ";1234567890123456=…" gives "1234567890123456".
                toReturn = track2Masked.Substring(start, len);
            }
            else if (!string.IsNullOrEmpty(transaction.Token))
            {
                toReturn = transaction.Token;
            }
            else if(!string.IsNullOrEmpty(transaction.BadgeNum))
            {
                toReturn = transaction.BadgeNum;
            }

            return toReturn;
        }

        /// <summary>
        /// Token is taken first for TOKEN transactions, but a Barcode or stored-value swipe then
        /// replaces it. Otherwise the precedence matches GetStoredValueCardNumber.
        /// </summary>
        public static string GetStoredValueVeCashCardNumber(this Service.CreditHandler.TransactionData transaction, bool isUsatCard)
        {
            string toReturn = string.Empty;

            if (transaction.TransactionMethod == DataModel.TransactionMethod.TOKEN)
            {
                toReturn = transaction.Token;
            }

            if (!string.IsNullOrEmpty(transaction.Barcode))
            {
                toReturn = transaction.Barcode;
            }
            else if (transaction.CardSwipes != null && transaction.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).Any())
            {
                string track2Masked = transaction.CardSwipes.Where(x => x.CardType == CardType.STORED_VALUE).FirstOrDefault().Track2Masked;

                int len = 0;
                // For these cards the length is everything before the first '=', minus a leading
                // ';', with no 16-character cap. Example: ";12345678901234567=…" gives
                // "12345678901234567" (17 characters).
                if (isUsatCard)
                {
                    if (track2Masked.StartsWith(";"))
                    {
                        len = track2Masked.Split('=')[0].Length - 1;
                    }
                    else
                    {
                        len = track2Masked.Split('=')[0].Length;
                    }

                }
                else
                {
                    // Other cards take up to 16 characters after the first ';', as
                    // GetStoredValueCardNumber does.
                    len = track2Masked.Length - track2Masked.IndexOf(";") - 1 > 16 ? 16 : track2Masked.Length - track2Masked.IndexOf(";") - 1;
                }

                // IndexOf returns -1 when there is no ';', so the substring then starts at index
                // 0.
                toReturn = track2Masked.Substring(track2Masked.IndexOf(";") + 1, len);
            }
            else if (!string.IsNullOrEmpty(transaction.Token))
            {
                toReturn = transaction.Token;
            }
            else if (!string.IsNullOrEmpty(transaction.BadgeNum))
            {
                toReturn = transaction.BadgeNum;
            }

            return toReturn;
        }

        /// <summary>
        /// True for any identifier GetStoredValueCardNumber finds, so a Token or BadgeNum alone
        /// also counts.
        /// </summary>
        public static bool IsStoredValue(this Service.CreditHandler.TransactionData transaction)
        {
            return !string.IsNullOrEmpty(transaction.GetStoredValueCardNumber());
        }
    }
}
