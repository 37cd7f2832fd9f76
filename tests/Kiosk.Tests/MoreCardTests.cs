/*
 * These tests run the `MoreCard` stored-value client over HTTPS against a stub USAT server and
 * check balances, declines, reloads and what is saved to the repository. `WithMoreCard` starts a
 * fresh server and database for each test, points the USAT settings at that server and starts a
 * `CreditHandlerService` with the mock client. Every test therefore begins with the server's
 * initial balances. `Stored` and `Swipe` build the transaction and card data. `LookUp` is used
 * both to supply the account a reload needs and to read balances after a change. The last region
 * checks which loyalty client `LoyaltyHandlerClient.Factory` builds for each setting value.
 */
using DataModel;
using Microsoft.AspNetCore.Builder;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler;
using Service.Device;
using Service.Session;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The USAT stand-in's certificate, made and trusted on this machine by
    /// stubs/Servers/usat-cert.sh, once for the class.
    /// </summary>
    public sealed class UsatCertificate
    {
        /// <summary>
        /// xUnit builds this fixture once for the test class before any test runs, so the
        /// certificate script runs once. Standard error is read to the end before `WaitForExit`, so
        /// a full pipe cannot stall the script. A non-zero exit fails the tests with the script's
        /// own message.
        /// </summary>
        public UsatCertificate()
        {
            using (var process = Process.Start(new ProcessStartInfo("bash", "\"" + Script() + "\"") { RedirectStandardError = true, UseShellExecute = false }))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                Assert.True(process.ExitCode == 0, "usat-cert.sh failed (it needs root and openssl): " + error);
            }
        }

        /// <summary>
        /// `CallerFilePath` fills in the path of this source file at compile time, so the script is
        /// found relative to the test sources, two levels up, and not relative to the build output.
        /// </summary>
        private static string Script([CallerFilePath] string testFile = "")
        {
            return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(testFile), "../../stubs/Servers/usat-cert.sh"));
        }
    }

    /// <summary>
    /// The MoreCard stored-value client against the USAT stand-in (stubs/Servers/UsatServer.cs, a
    /// new one for each test), calling back the credit handler service as the start builds it. The
    /// service keeps its cancellation source in a static field, so the credit test classes share
    /// one collection and never run at once.
    /// </summary>
    [Collection("CreditHandler")]
    public class MoreCardTests : IClassFixture<UsatCertificate>
    {
        private const string Card = "6396210000000001";
        private const string LowCard = "6396210000000002";
        private const string UnknownCard = "6396219999999999";
        private const string FundingCard = "4055011111111111";

        #region Helpers

        /// <summary>
        /// Runs a test on a MoreCard client whose settings point at a new stand-in, with a credit
        /// handler service of a new database (its client the mock, as the start takes it with no
        /// CreditHandler.Client), and stops both whatever the outcome.
        /// </summary>
        private static void WithMoreCard(Action<MoreCard, CreditHandlerService, Services> test, string password = Stubs.Servers.UsatServer.Password)
        {
            // The server listens on a port chosen at start, which is returned through `port` and
            // used in the URI below.
            WebApplication app = StandIn.Start(x => Stubs.Servers.UsatServer.Create(x), out int port);
            try
            {
                using (var db = new TempDatabase())
                {
                    ServiceConfiguration config = db.Services.Configuration;
                    // The URI uses https on the loopback address, which only connects because the
                    // class fixture has set up the certificate.
                    config.SetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_URI, "https://127.0.0.1:" + port + Stubs.Servers.UsatServer.Path);
                    config.SetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_USERNAME, Stubs.Servers.UsatServer.Username);
                    config.SetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_PASSWORD, password);
                    config.SetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_SERIALNUMBER, Stubs.Servers.UsatServer.SerialNumber);
                    config.SetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_TOKEN, string.Empty);
                    var devices = new DeviceService();
                    devices.AddDevice(new MockMagneticStripeReader());
                    var service = new CreditHandlerService(devices, config, db.Services.Repository);
                    // The client must be set before `Start`; the `MoreCard` under test shares this
                    // service and the same reader device.
                    service.SetCreditHandlerClient(new MockCreditHandlerClient(devices.GetDevice<IMagneticStripeReader>(), service));
                    service.Start();
                    try
                    {
                        test(new MoreCard(devices.GetDevice<IMagneticStripeReader>(), service, config), service, db.Services);
                    }
                    finally
                    {
                        // `Stop` runs in `finally`, so a failed assertion still stops the service
                        // before the database is disposed.
                        service.Stop();
                        // The worker loops end at their next wait; let them go before the next service.
                        Thread.Sleep(300);
                    }
                }
            }
            finally
            {
                // The server is stopped last and waited on synchronously, whether or not the test
                // or the database setup threw.
                app.StopAsync().GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// A transaction on the stored-value card: a sale of one item at price, or a reload of
        /// reload by method, with the card swiped.
        /// </summary>
        private static TransactionData Stored(string pan, decimal price = 0, decimal reload = 0, TransactionMethod method = TransactionMethod.CARD)
        {
            // The type is chosen by which amount is positive, and reload is checked first.
            // `Stored(Card)` gives a balance inquiry with no `Sale`. `Stored(Card, price: 4.50m)`
            // gives a SALE with one 4.50 item. `Stored(Card, reload: 10.00m)` gives a RELOAD, also
            // with no `Sale`.
            return new TransactionData
            {
                TransactionType = reload > 0 ? TransactionType.RELOAD : price > 0 ? TransactionType.SALE : TransactionType.BALANCE_INQUIRY,
                TransactionMethod = method,
                ReloadAmount = reload,
                CardSwipes = { Swipe(pan, CardType.STORED_VALUE) },
                Sale = price > 0
                    ? new Sale
                    {
                        TransactionDate = DateTime.Now,
                        PaymentTypeId = PaymentTypes.STORED_VALUE,
                        SaleItems = new List<SaleItem> { new SaleItem { ProductCode = "P1", ProductName = "Water", Quantity = 1, Price = price } }
                    }
                    : null
            };
        }

        /// <summary>
        /// For "6396210000000001", the masked track keeps the first six digits and the digits from
        /// index 12 on: ";639621******0001=4912****?".
        /// </summary>
        private static CardData Swipe(string pan, CardType type)
        {
            return new CardData
            {
                CardType = type,
                Track2 = ";" + pan + "=49121010000000000000?",
                Track2Masked = ";" + pan.Substring(0, 6) + "******" + pan.Substring(12) + "=4912****?"
            };
        }

        /// <summary>
        /// The card's account as a lookup gives it; the lookup must succeed.
        /// </summary>
        private static AccountInfo LookUp(MoreCard moreCard, string pan)
        {
            // The lookup is a balance-inquiry transaction, so the same `Stored` helper serves
            // lookups, sales and reloads.
            var lookup = Stored(pan);
            moreCard.GetAccountInfo(lookup);
            Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, lookup.Status);
            return lookup.StoredValueInfo;
        }

        #endregion Helpers

        #region Jobs

        [Fact]
        public void AnAccountLookupGivesTheCardsAccountBalanceAndConsumer()
        {
            WithMoreCard((moreCard, service, services) =>
            {
                // These values are whatever the stub server holds for `Card`, and other tests
                // start from its balance of 25.00.
                AccountInfo account = LookUp(moreCard, Card);
                Assert.Equal("7001", account.AccountId);
                Assert.Equal(25.00m, account.Balance);
                Assert.Equal("9001", account.Attributes["consumerId"]);
            });
        }

        [Fact]
        public void ASaleChargesTheCardAtTheServiceAndSavesTheSaleUnderItsTransactionId()
        {
            WithMoreCard((moreCard, service, services) =>
            {
                var sale = Stored(Card, price: 4.50m);
                moreCard.StoredValueSale(sale);

                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, sale.Status);
                // 25.00 minus the 4.50 sale leaves 20.50, both in the reply and in a fresh lookup
                // afterwards.
                Assert.Equal(20.50m, sale.StoredValueInfo.Balance);
                Assert.Equal(4.50m, services.Repository.GetSale(sale.TransactionId).GrandTotal);
                Assert.Equal(20.50m, LookUp(moreCard, Card).Balance);
            });
        }

        [Fact]
        public void ASaleAboveTheBalanceIsDeclinedAsInsufficientFundsAndChargesNothing()
        {
            WithMoreCard((moreCard, service, services) =>
            {
                // `LowCard` holds 1.50, which is below 4.50, so the sale is declined.
                var sale = Stored(LowCard, price: 4.50m);
                moreCard.StoredValueSale(sale);

                Assert.Equal(CreditHandlerTransactionStatus.FAILURE, sale.Status);
                Assert.True(sale.InsufficientFunds);
                // A declined sale is not saved, and the balance stays at 1.50.
                Assert.Null(services.Repository.GetSale(sale.TransactionId));
                Assert.Equal(1.50m, LookUp(moreCard, LowCard).Balance);
            });
        }

        [Fact]
        public void ACashReloadAddsToTheBalanceAtTheServiceAndIsSavedAsACashReload()
        {
            WithMoreCard((moreCard, service, services) =>
            {
                var reload = Stored(Card, reload: 10.00m, method: TransactionMethod.CASH);
                // `SendReload` is given the account from a prior lookup, which is where the
                // starting balance comes from.
                reload.StoredValueInfo = LookUp(moreCard, Card);
                moreCard.SendReload(reload, null);

                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, reload.Status);
                // 25.00 plus the 10.00 cash reload gives 35.00, and the reload is stored as
                // pending with the CASH payment type.
                Assert.Equal(35.00m, reload.StoredValueInfo.Balance);
                Reload saved = services.Repository.GetPendingReloads().Single(x => x.TransactionId == reload.TransactionId);
                Assert.Equal(10.00m, saved.ReloadAmount);
                Assert.Equal(PaymentTypes.CASH, saved.PaymentTypeId);
                Assert.Equal(35.00m, LookUp(moreCard, Card).Balance);
            });
        }

        #endregion Jobs

        #region Rules and branches

        [Fact]
        public void AnUnknownCardFailsItsLookup()
        {
            WithMoreCard((moreCard, service, services) =>
            {
                // An unknown card fails, and its `StoredValueInfo` stays null.
                var lookup = Stored(UnknownCard);
                moreCard.GetAccountInfo(lookup);

                Assert.Equal(CreditHandlerTransactionStatus.FAILURE, lookup.Status);
                Assert.Null(lookup.StoredValueInfo);
            });
        }

        [Fact]
        public void ARefusedPasswordFailsTheLookupAndIsReportedAsAnAuthorizationFailure()
        {
            WithMoreCard((moreCard, service, services) =>
            {
                var failures = new ConcurrentQueue<string>();
                // The failure arrives through the service's `AuthorizationFailure` event, so the
                // handler is attached before the lookup runs.
                service.AuthorizationFailure += (s, e) => failures.Enqueue(e);
                var lookup = Stored(Card);
                moreCard.GetAccountInfo(lookup);

                Assert.Equal(CreditHandlerTransactionStatus.FAILURE, lookup.Status);
                Assert.Contains(failures, x => x.Contains("Authentication failure"));
            }, password: "wrong");
        }

        [Fact]
        public void AReloadRefusedItsTransactionIdIsSentAgainUnderTheNewIdAndReloadsOnce()
        {
            WithMoreCard((moreCard, service, services) =>
            {
                var sale = Stored(Card, price: 4.50m);
                moreCard.StoredValueSale(sale);
                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, sale.Status);

                // The sale's id is used, so the service asks for the reload under a new one.
                var reload = Stored(Card, reload: 10.00m, method: TransactionMethod.CASH);
                reload.StoredValueInfo = LookUp(moreCard, Card);
                // Reusing the sale's id makes the reload go through the path where the server asks
                // for a new id.
                reload.TransactionId = sale.TransactionId;
                moreCard.SendReload(reload, null);

                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, reload.Status);
                Assert.NotEqual(sale.TransactionId, reload.TransactionId);
                // 25.00 − 4.50 + 10.00 = 30.50 shows the reload was applied once, even though it
                // was sent again.
                Assert.Equal(30.50m, LookUp(moreCard, Card).Balance);
            });
        }

        [Fact]
        public void ACardReloadNeedsItsFundingCardAndIsSavedWithItsPaymentAsTheCallItMakes()
        {
            WithMoreCard((moreCard, service, services) =>
            {
                // A card-method reload with no funding payment fails; since it failed, the later
                // balance check still starts from 25.00.
                var unfunded = Stored(Card, reload: 10.00m);
                unfunded.StoredValueInfo = LookUp(moreCard, Card);
                moreCard.SendReload(unfunded, null);
                Assert.Equal(CreditHandlerTransactionStatus.FAILURE, unfunded.Status);

                // The funding card pays through the credit handler first, as a sale of the amount.
                var payment = Stored(FundingCard, price: 10.00m);
                // Each swipe has its card type set by the service before the transaction is
                // submitted.
                payment.CardSwipes.ForEach(service.GetCardDataType);
                service.SubmitTransaction(payment);
                // The loop waits up to 20 seconds, 100 ms at a time. It ends at the deadline
                // without failing, so a payment that never succeeds only shows up in the
                // assertions further down.
                var deadline = DateTime.Now.AddSeconds(20);
                while (payment.Status != CreditHandlerTransactionStatus.SUCCESS && DateTime.Now < deadline)
                {
                    Thread.Sleep(100);
                }

                var reload = Stored(Card, reload: 10.00m);
                reload.StoredValueInfo = LookUp(moreCard, Card);
                // The reload points at the payment by id and carries the funding card's swipe next
                // to its own.
                reload.ReloadTransactionId = payment.Id;
                reload.CardSwipes.AddRange(payment.CardSwipes);
                moreCard.SendReload(reload, null);

                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, reload.Status);
                // The request text shows that a funded card reload is sent as `replenishCash`, and
                // it is saved with the CREDIT_CARD payment type and a payment transaction id.
                Assert.StartsWith("EPortConnectService.replenishCash(", reload.TransactionRequest);
                Reload saved = services.Repository.GetPendingReloads().Single(x => x.TransactionId == reload.TransactionId);
                Assert.Equal(PaymentTypes.CREDIT_CARD, saved.PaymentTypeId);
                Assert.NotNull(saved.PaymentTransactionId);
                Assert.Equal(35.00m, LookUp(moreCard, Card).Balance);
            });
        }

        #endregion Rules and branches

        #region The loyalty client of the start

        /// <summary>
        /// Both "MoreCard" and "USATMoreCard" give `MoreCard`. An absent setting and "None" both
        /// give the mock client and report the value as unrecognized. "TradeShow" also gives the
        /// mock client but reports nothing.
        /// </summary>
        [Theory]
        [InlineData(null, typeof(MockCreditHandlerClient), true)]
        [InlineData("None", typeof(MockCreditHandlerClient), true)]
        [InlineData("TradeShow", typeof(MockCreditHandlerClient), false)]
        [InlineData("USATMoreCard", typeof(MoreCard), false)]
        [InlineData("MoreCard", typeof(MoreCard), false)]
        [InlineData("BiteBucks", typeof(BiteBucks), false)]
        [InlineData("Volante", typeof(Volante), false)]
        [InlineData("TalveNo", typeof(TalveNo), false)]
        public void TheFactoryBuildsTheClientTheSettingNamesAndReportsAnUnrecognizedOne(string setting, Type expected, bool reported)
        {
            using (var db = new TempDatabase())
            {
                ServiceConfiguration config = db.Services.Configuration;
                // For the null row the setting is never written, so the factory sees whatever the
                // database holds by default.
                if (setting != null)
                {
                    config.SetValue(SettingNames.LOYALTYHANDLER_CLIENT, setting);
                }
                // The prefixes the BiteBucks and Volante clients split as they are built.
                config.SetValue(SettingNames.CREDITHANDLER_USAT_LOYALTY_PREFIX, "639621");
                config.SetValue(SettingNames.CREDITHANDLER_CASHCARD_MAGNET_PREFIX, "639600");
                config.SetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX, "639700");
                config.SetValue(SettingNames.CREDITHANDLER_VOLANTE_PREFIX, "585710");
                var devices = new DeviceService();
                devices.AddDevice(new MockMagneticStripeReader());
                var service = new CreditHandlerService(devices, config, db.Services.Repository);
                var failures = new ConcurrentQueue<string>();
                // The handler is attached before `Factory` is called because the
                // unrecognized-value report is raised while the client is being built; the service
                // is never started here.
                service.ClientFailure += (s, e) => failures.Enqueue(e);

                ILoyaltyHandlerClient client = LoyaltyHandlerClient.Factory(devices, service, config, new SessionService());

                Assert.IsType(expected, client);
                Assert.Equal(reported, failures.Any(x => x.Contains("Configuration unrecognized")));
            }
        }

        [Fact]
        public void TheTradeShowLoyaltyClientEndsEachOperationAsItsOutcomeIsSet()
        {
            using (var db = new TempDatabase())
            {
                ServiceConfiguration config = db.Services.Configuration;
                config.SetValue(SettingNames.LOYALTYHANDLER_CLIENT, "TradeShow");
                var devices = new DeviceService();
                devices.AddDevice(new MockMagneticStripeReader());
                var service = new CreditHandlerService(devices, config, db.Services.Repository);
                // The cast depends on "TradeShow" giving `MockCreditHandlerClient`, as the theory
                // above asserts.
                var client = (MockCreditHandlerClient)LoyaltyHandlerClient.Factory(devices, service, config, new SessionService());

                var sale = Stored(Card, price: 4.50m);
                client.StoredValueSale(sale);
                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, sale.Status);

                // The status set here is the outcome of the next operation, so the cash reload
                // fails where the sale before it succeeded.
                client.SetTransactionOutputStatus(CreditHandlerTransactionStatus.FAILURE);
                var reload = Stored(Card, reload: 10.00m, method: TransactionMethod.CASH);
                client.SendReload(reload, null);
                Assert.Equal(CreditHandlerTransactionStatus.FAILURE, reload.Status);
            }
        }

        #endregion The loyalty client of the start
    }
}
