/*
 * Runs the stored-value clients Volante, TalveNo and BiteBucks against local HTTP servers and
 * checks what each leaves in the transaction, the repository and the server's balance.
 * StoredValueStandIns starts the three servers once for the test class and reads balances back
 * from their /stub/accounts lists. With builds a fresh TempDatabase, points its settings at those
 * servers, starts Services, builds a client and stops the services afterwards. A test saves each
 * transaction first through Stored so it has a row id, calls one client method, then compares the
 * in-memory status with the stored row, the recorded sale or reload, and the balance before and
 * after.
 */
using DataModel;
using Microsoft.AspNetCore.Builder;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler;
using Service.Device;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text.Json.Nodes;
using System.Threading;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The Volante, TalveNo and cash-card stand-ins (stubs/Servers), each on a free port of
    /// 127.0.0.1, for the whole class.
    /// </summary>
    public sealed class StoredValueStandIns : IDisposable
    {
        /// <summary>
        /// Holds every started app so Dispose can stop them all.
        /// </summary>
        private readonly List<WebApplication> apps = new List<WebApplication>();
        /// <summary>
        /// One static client shared by all instances; used only for the blocking balance reads.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();

        public string VolanteUrl { get; }
        public string TalveNoUrl { get; }
        public string CashCardUrl { get; }

        /// <summary>
        /// The URL properties carry no trailing slash, so callers append paths or a slash
        /// themselves; With adds one to the Volante URL only.
        /// </summary>
        public StoredValueStandIns()
        {
            VolanteUrl = Start(Stubs.Servers.VolanteServer.Create);
            TalveNoUrl = Start(Stubs.Servers.TalveNoServer.Create);
            CashCardUrl = Start(Stubs.Servers.CashCardServer.Create);
        }

        /// <summary>
        /// StandIn.Start finds a free port by opening a loopback listener on port 0, reading the
        /// port it was given and closing it, then starts the app on that port; the base URL is
        /// built from it.
        /// </summary>
        private string Start(Func<int, WebApplication> create)
        {
            var app = StandIn.Start(create, out int port);
            apps.Add(app);
            return "http://127.0.0.1:" + port;
        }

        /// <summary>
        /// The balance a stand-in keeps for an account, as its /stub/accounts lists it.
        /// </summary>
        public decimal Balance(string url, string key, string account)
        {
            // Blocks on the GET; the body must be a JSON array of account objects.
            var accounts = JsonNode.Parse(http.GetStringAsync(url + "/stub/accounts").Result).AsArray();
            // key names the property that identifies an account on that server (card, name or
            // token); Single throws unless exactly one account matches, and the balance node is
            // cast straight to decimal.
            return (decimal)accounts.Single(x => (string)x[key] == account)["balance"];
        }

        public void Dispose()
        {
            // Stops the apps one by one, in start order, blocking on each.
            apps.ForEach(x => x.StopAsync().GetAwaiter().GetResult());
        }
    }

    /// <summary>
    /// The stored-value clients, built as the loyalty factory (LoyaltyHandlerClient.cs) builds
    /// them, against their stand-ins, calling back the credit handler service that the program's
    /// start builds. One class in the credit handler's collection: the service keeps its
    /// cancellation source in a static field, so two services in one process must not run at once.
    /// </summary>
    [Collection("CreditHandler")]
    public class StoredValueTests : IClassFixture<StoredValueStandIns>
    {
        /// <summary>
        /// QuadCard is what gets swiped, while TalveNoBalance is read under QuadAccount, the name
        /// the TalveNo server lists for that card.
        /// </summary>
        private const string QuadCard = "5857100000000012";
        private const string QuadAccount = "quadbb~585710000000001";
        private const string TalveNoCard = "40000000000001";
        private readonly StoredValueStandIns standIns;

        public StoredValueTests(StoredValueStandIns standIns)
        {
            this.standIns = standIns;
        }

        #region Helpers

        /// <summary>
        /// Runs a test on the started services of a new database whose settings point the three
        /// clients at the stand-ins, with a client the build function makes from them; stops the
        /// services whatever the outcome.
        /// </summary>
        private void With<T>(Func<Services, T> build, Action<Services, T> test)
        {
            // Each call gets its own database, so rows and settings never carry over between
            // tests; the servers' balances do carry over for the whole class, which is why tests
            // compare against a balance read first rather than fixed amounts.
            using (var db = new TempDatabase())
            {
                var s = db.Services;
                var config = s.Configuration;
                config.SetValue(SettingNames.NAME, "kiosk1");
                config.SetValue(SettingNames.CREDITHANDLER_VOLANTE_URL, standIns.VolanteUrl + "/");
                config.SetValue(SettingNames.CREDITHANDLER_VOLANTE_USERNAME, "kiosk");
                config.SetValue(SettingNames.CREDITHANDLER_VOLANTE_PASSWORD, "kiosk-secret");
                config.SetValue(SettingNames.CREDITHANDLER_VOLANTE_MENUITEMID, "9001");
                config.SetValue(SettingNames.CREDITHANDLER_VOLANTE_TERMINALID, "1");
                config.SetValue(SettingNames.CREDITHANDLER_VOLANTE_PREFIX, "VL");
                config.SetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOURI, standIns.TalveNoUrl);
                config.SetValue(SettingNames.CREDITHANDLER_HEARTLAND_TALVENOTOKEN, "kiosk-talveno-token");
                config.SetValue(SettingNames.CREDITHANDLER_CASHCARD_URI, standIns.CashCardUrl);
                config.SetValue(SettingNames.STOREDVALUECARD_WEBTOKEN, "kiosk-cashcard-token");
                // A comma-separated list of barcode prefixes; "CC0000000001" is accepted through
                // "CC".
                config.SetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX, "CC,GC");
                config.SetValue(SettingNames.CREDITHANDLER_USAT_LOYALTY_PREFIX, "639621");
                config.SetValue(SettingNames.CREDITHANDLER_CASHCARD_MAGNET_PREFIX, "639600");
                // Services start only after every setting is in place, and build runs after the
                // start, so a build function can still change settings before it constructs its
                // client.
                s.Start();
                try
                {
                    test(s, build(s));
                }
                finally
                {
                    // Runs whether the test passed, failed or threw, so the services never outlive
                    // the database they use.
                    s.Stop();
                    // The worker loops end at their next wait; let them go before the next service.
                    Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// Each client is built over the started CreditHandler and Configuration, matching the
        /// Func&lt;Services, T&gt; that With expects.
        /// </summary>
        private static Volante VolanteClient(Services s) => new Volante(s.CreditHandler, s.Configuration);

        private static TalveNo TalveNoClient(Services s) => new TalveNo(s.CreditHandler, s.Configuration);

        private static BiteBucks CashCardClient(Services s) => new BiteBucks(s.CreditHandler, s.Configuration);

        /// <summary>
        /// A stored-value sale (or auth) of one item at the given price, paid with a scanned card.
        /// </summary>
        private static TransactionData Sale(string barcode, decimal price, TransactionType type = TransactionType.SALE)
        {
            // One item at quantity 1, so GrandTotal equals its price; e.g. Sale("VL0000000001",
            // 12.34m) gives a 12.34 total that tests later find on the recorded sale.
            return new TransactionData
            {
                TransactionType = type,
                TransactionMethod = TransactionMethod.BARCODE,
                Barcode = barcode,
                Sale = new Sale
                {
                    TransactionDate = DateTime.Now,
                    PaymentTypeId = PaymentTypes.STORED_VALUE,
                    GrandTotal = price,
                    SaleItems = new List<SaleItem> { new SaleItem { ProductCode = "P1", ProductName = "Water", Quantity = 1, Price = price } }
                }
            };
        }

        /// <summary>
        /// A transaction that pays with a swiped stored-value card.
        /// </summary>
        private static TransactionData Swiped(TransactionData transaction, string card)
        {
            // Clearing the barcode and switching the method to CARD leaves the swipe as the only
            // source of the card number, which is wrapped in track 2 form: start sentinel ";",
            // number, separator "=", trailing data, end sentinel "?".
            transaction.Barcode = null;
            transaction.TransactionMethod = TransactionMethod.CARD;
            transaction.CardSwipes.Add(new CardData { CardType = CardType.STORED_VALUE, Track2Masked = ";" + card + "=4912?" });
            return transaction;
        }

        /// <summary>
        /// A cash reload of a scanned card, stored first as the caller stores it.
        /// </summary>
        private static TransactionData Reload(Services s, string barcode, decimal amount)
        {
            // The reload is saved before the client sees it, as sales are, so Reloaded can look up
            // its row.
            return Stored(s, new TransactionData { TransactionType = TransactionType.RELOAD, TransactionMethod = TransactionMethod.CASH, Barcode = barcode, ReloadAmount = amount });
        }

        private static TransactionData Stored(Services s, TransactionData transaction)
        {
            // SaveToDB returns the new row id; 0 would mean no row, and every later Row or
            // GetTransaction lookup depends on this id.
            transaction.Id = s.CreditHandler.SaveToDB(transaction);
            Assert.NotEqual(0, transaction.Id);
            return transaction;
        }

        /// <summary>
        /// The stored status of a transaction.
        /// </summary>
        private static string Row(Services s, TransactionData transaction)
        {
            return s.Repository.GetTransaction(transaction.Id).Status;
        }

        /// <summary>
        /// Asserts that a transaction failed, nothing was recorded as sold, and the balance stayed.
        /// </summary>
        private void Declined(Services s, TransactionData transaction, Func<decimal> balance, decimal before)
        {
            Assert.Equal(CreditHandlerTransactionStatus.FAILURE, transaction.Status);
            Assert.Equal("FAILURE", Row(s, transaction));
            // A declined transaction can leave TransactionId null, so it is replaced before the
            // lookup, which must then find no recorded sale.
            Assert.Null(s.Repository.GetSale(transaction.TransactionId ?? string.Empty));
            // balance is read fresh after the call and compared with the value the test read
            // before it.
            Assert.Equal(before, balance());
        }

        /// <summary>
        /// Asserts that a reload succeeded and was recorded as a cash reload of its amount.
        /// </summary>
        private static void Reloaded(Services s, TransactionData reload)
        {
            Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, reload.Status);
            Assert.Equal("SUCCESS", Row(s, reload));
            // The reload must appear exactly once among pending reloads, matched by the
            // TransactionId the client set on it.
            var row = s.Repository.GetPendingReloads().Single(x => x.TransactionId == reload.TransactionId);
            Assert.Equal(reload.ReloadAmount, row.ReloadAmount);
            // The payment type recorded must be cash, as every reload made by Reload is a cash
            // reload.
            Assert.Equal(PaymentTypes.CASH, row.PaymentTypeId);
        }

        /// <summary>
        /// Each server identifies accounts by a different property: card for Volante, name for
        /// TalveNo, token for the cash card.
        /// </summary>
        private decimal VolanteBalance(string card) => standIns.Balance(standIns.VolanteUrl, "card", card);

        private decimal TalveNoBalance(string account) => standIns.Balance(standIns.TalveNoUrl, "name", account);

        private decimal CashCardBalance(string card) => standIns.Balance(standIns.CashCardUrl, "token", card);

        #endregion Helpers

        #region Volante

        [Fact]
        public void VolanteChargesASaleToTheCustomerAndRecordsIt()
        {
            With(VolanteClient, (s, client) =>
            {
                // Read first because balances persist across the class's tests; the expectation
                // after the sale is this value minus 12.34.
                decimal before = VolanteBalance("VL0000000001");
                var sale = Stored(s, Sale("VL0000000001", 12.34m));
                client.StoredValueSale(sale);

                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, sale.Status);
                Assert.Equal("SUCCESS", Row(s, sale));
                // The Volante client's transaction id is expected to start with "T".
                Assert.StartsWith("T", sale.TransactionId);
                Assert.Equal(12.34m, s.Repository.GetSale(sale.TransactionId).GrandTotal);
                Assert.Equal(before - 12.34m, VolanteBalance("VL0000000001"));
            });
        }

        [Fact]
        public void VolanteDeclinesASaleOverTheBalanceAndAnUnknownCard()
        {
            With(VolanteClient, (s, client) =>
            {
                decimal before = VolanteBalance("VL0000000002");
                // One cent over the balance, the smallest amount that must be declined; e.g. a
                // balance of 20.00 gives a sale of 20.01.
                var over = Stored(s, Sale("VL0000000002", before + 0.01m));
                client.StoredValueSale(over);
                Declined(s, over, () => VolanteBalance("VL0000000002"), before);
                Assert.Contains("Insufficient funds", over.TransactionResult);

                // An unknown card must fail too; the known card's balance is checked again to show
                // nothing was charged anywhere.
                var unknown = Stored(s, Sale("VL0000009999", 1.00m));
                client.StoredValueSale(unknown);
                Declined(s, unknown, () => VolanteBalance("VL0000000002"), before);
                Assert.Contains("Customer not found", unknown.TransactionResult);

                // The URL is pointed at a loopback port with no server from this class, and a
                // fresh client is built after the change so the sale goes to the new URL.
                s.Configuration.SetValue(SettingNames.CREDITHANDLER_VOLANTE_URL, "http://127.0.0.1:9/");
                var unreachable = Stored(s, Sale("VL0000000002", 1.00m));
                VolanteClient(s).StoredValueSale(unreachable);
                Declined(s, unreachable, () => VolanteBalance("VL0000000002"), before);
            });
        }

        #endregion Volante

        #region TalveNo

        [Fact]
        public void TalveNoChargesASaleToAQuadCardAndRecordsIt()
        {
            With(TalveNoClient, (s, client) =>
            {
                decimal before = TalveNoBalance(QuadAccount);
                // Sale(null, ...) starts with no barcode and Swiped adds the card, so the sale is
                // paid only by the swipe.
                var sale = Stored(s, Swiped(Sale(null, 12.00m), QuadCard));
                client.StoredValueSale(sale);

                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, sale.Status);
                Assert.Equal("SUCCESS", Row(s, sale));
                Assert.Equal(12.00m, s.Repository.GetSale(sale.TransactionId).GrandTotal);
                Assert.Equal(before - 12.00m, TalveNoBalance(QuadAccount));
                // The balance the client copies into StoredValueInfo must match what the server
                // now holds.
                Assert.Equal(before - 12.00m, sale.StoredValueInfo.Balance);
            });
        }

        [Fact]
        public void TalveNoDeclinesASaleOverTheBalanceAsInsufficientFundsAndAnUnknownCard()
        {
            With(TalveNoClient, (s, client) =>
            {
                decimal before = TalveNoBalance(TalveNoCard);
                var over = Stored(s, Sale(TalveNoCard, before + 0.01m));
                client.StoredValueSale(over);
                Declined(s, over, () => TalveNoBalance(TalveNoCard), before);
                // InsufficientFunds is set for the over-balance decline and stays false for the
                // unknown card, so the flag tells the two failures apart.
                Assert.True(over.InsufficientFunds);

                var unknown = Stored(s, Sale("40000000009999", 1.00m));
                client.StoredValueSale(unknown);
                Declined(s, unknown, () => TalveNoBalance(TalveNoCard), before);
                Assert.False(unknown.InsufficientFunds);
            });
        }

        [Fact]
        public void TalveNoReloadRaisesTheBalanceAndIsRecorded()
        {
            With(TalveNoClient, (s, client) =>
            {
                decimal before = TalveNoBalance(TalveNoCard);
                var reload = Reload(s, TalveNoCard, 10.00m);
                // SendReload takes the saved transaction and a ReloadTwoModelDto filled by the
                // caller; the TalveNo client uses card_number, amount and external_reference_id,
                // while the BiteBucks reload below fills id, totalAmount and transactionDate
                // instead.
                client.SendReload(reload, new ReloadTwoModelDto
                {
                    card_number = TalveNoCard,
                    amount = 10.00m,
                    external_reference_id = Guid.NewGuid().ToString(),
                    device_serial_number = "kiosk1",
                    load_type = "cash"
                });

                Reloaded(s, reload);
                Assert.Equal(before + 10.00m, TalveNoBalance(TalveNoCard));
                Assert.Equal(before + 10.00m, reload.StoredValueInfo.Balance);
            });
        }

        [Fact]
        public void TalveNoLooksUpAQuadCardByItsAccountInfo()
        {
            With(TalveNoClient, (s, client) =>
            {
                // A balance inquiry paid by nothing: only the swipe identifies the account, and it
                // is saved first so its status is stored.
                var lookup = Stored(s, Swiped(new TransactionData { TransactionType = TransactionType.BALANCE_INQUIRY }, QuadCard));
                client.GetAccountInfo(lookup);

                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, lookup.Status);
                Assert.Equal("SUCCESS", Row(s, lookup));
                Assert.Equal("A-1001", lookup.StoredValueInfo.AccountId);
                // The balance is read under the account name, not the card number.
                Assert.Equal(TalveNoBalance(QuadAccount), lookup.StoredValueInfo.Balance);
            });
        }

        #endregion TalveNo

        #region Cash card (BiteBucks)

        [Fact]
        public void BiteBucksChargesASaleToTheCardAndRecordsIt()
        {
            With(CashCardClient, (s, client) =>
            {
                // Same relative check as the other clients, here against the cash-card server's
                // token list.
                decimal before = CashCardBalance("CC0000000001");
                var sale = Stored(s, Sale("CC0000000001", 12.34m));
                client.StoredValueSale(sale);

                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, sale.Status);
                Assert.Equal("SUCCESS", Row(s, sale));
                Assert.Equal(12.34m, s.Repository.GetSale(sale.TransactionId).GrandTotal);
                Assert.Equal(before - 12.34m, CashCardBalance("CC0000000001"));
                Assert.Equal(before - 12.34m, sale.StoredValueInfo.Balance);
            });
        }

        [Fact]
        public void BiteBucksDeclinesASaleOverTheBalanceAsInsufficientFundsAndAnUnknownCardAsNotRegistered()
        {
            With(CashCardClient, (s, client) =>
            {
                decimal before = CashCardBalance("CC0000000001");
                // One cent over, as in the other decline tests.
                var over = Stored(s, Sale("CC0000000001", before + 0.01m));
                client.StoredValueSale(over);
                Declined(s, over, () => CashCardBalance("CC0000000001"), before);
                Assert.True(over.InsufficientFunds);

                var unknown = Stored(s, Sale("CC0000009999", 1.00m));
                client.StoredValueSale(unknown);
                Declined(s, unknown, () => CashCardBalance("CC0000000001"), before);
                // An unknown card is flagged IsNotRegistered rather than InsufficientFunds.
                Assert.True(unknown.IsNotRegistered);
            });
        }

        [Fact]
        public void BiteBucksHoldsAnAuthAndChargesOnlyWhatIsCaptured()
        {
            With(CashCardClient, (s, client) =>
            {
                decimal before = CashCardBalance("CC0000000001");
                // An AUTH of 8.00 puts a hold on the card rather than a finished sale.
                var auth = Stored(s, Sale("CC0000000001", 8.00m, TransactionType.AUTH));
                client.StoredAuth(auth);
                Assert.Equal(CreditHandlerTransactionStatus.OPENAUTH, auth.Status);
                // The returned balance already drops by the hold; e.g. a balance of 50.00 reads
                // 42.00 after the auth.
                Assert.Equal(before - 8.00m, auth.StoredValueInfo.Balance);

                // The same transaction is reused as the capture, with AuthAmount lowered to 5.00;
                // afterwards the server balance must be before minus 5.00 (50.00 gives 45.00), so
                // the other 3.00 of the hold is not charged.
                auth.TransactionType = TransactionType.CAPTURE;
                auth.AuthAmount = 5.00m;
                client.StoredCapture(auth);
                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, auth.Status);
                Assert.Equal("SUCCESS", Row(s, auth));
                // Only the capture records a sale.
                Assert.NotNull(s.Repository.GetSale(auth.TransactionId));
                Assert.Equal(before - 5.00m, CashCardBalance("CC0000000001"));
            });
        }

        [Fact]
        public void BiteBucksReloadRaisesTheBalanceAndIsRecorded()
        {
            With(CashCardClient, (s, client) =>
            {
                decimal before = CashCardBalance("CC0000000001");
                var reload = Reload(s, "CC0000000001", 10.00m);
                // totalAmount is a double here, unlike the decimal amounts elsewhere, and
                // transactionDate is UTC with millisecond precision and a "Z" suffix.
                client.SendReload(reload, new ReloadTwoModelDto
                {
                    id = Guid.NewGuid(),
                    equipmentId = "kiosk1",
                    saleType = "LOAD",
                    fundingUnit = "usd",
                    totalAmount = 10.00,
                    transactionDate = DateTime.UtcNow.ToString("yyyy-MM-ddTHH:mm:ss.fffZ"),
                    load_type = "cash"
                });

                Reloaded(s, reload);
                Assert.Equal(before + 10.00m, CashCardBalance("CC0000000001"));
                Assert.Equal(before + 10.00m, reload.StoredValueInfo.Balance);
            });
        }

        [Fact]
        public void BiteBucksTakesABarcodeOfItsPrefixesAndWithoutTokenizationNoOtherEvenWithAnEmptyPrefix()
        {
            // This build function clears the loyalty prefix and turns tokenization off before
            // constructing the client, which works because With calls build after setting up and
            // starting the services.
            With(s =>
            {
                s.Configuration.SetValue(SettingNames.CREDITHANDLER_USAT_LOYALTY_PREFIX, "");
                s.Configuration.SetValue(SettingNames.CREDITHANDLER_CASHCARD_TOKENIZATION, false);
                return CashCardClient(s);
            }, (s, client) =>
            {
                // Accepted through the "CC" prefix.
                Assert.True(client.IsBarcodePayment("CC0000000001"));
                // Accepted through the magnet prefix set in With.
                Assert.True(client.IsBarcodePayment("6396000000000001"));
                // This number matches no configured prefix and is rejected, even though the
                // loyalty prefix is empty.
                Assert.False(client.IsBarcodePayment("4111111111111111"));
            });
        }

        [Fact]
        public void BiteBucksLooksUpACardsHolderAndAsksToRegisterAnUnknownCard()
        {
            With(CashCardClient, (s, client) =>
            {
                // A barcode balance inquiry for a registered holder; it must succeed and return
                // the holder's first name and current balance.
                var lookup = Stored(s, new TransactionData { TransactionType = TransactionType.BALANCE_INQUIRY, TransactionMethod = TransactionMethod.BARCODE, Barcode = "CC0000000001" });
                client.GetAccountInfo(lookup);
                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, lookup.Status);
                Assert.Equal("SUCCESS", Row(s, lookup));
                Assert.Equal("Ada", lookup.StoredValueInfo.FirstName);
                Assert.Equal(CashCardBalance("CC0000000001"), lookup.StoredValueInfo.Balance);

                var unknown = Stored(s, new TransactionData { TransactionType = TransactionType.BALANCE_INQUIRY, TransactionMethod = TransactionMethod.BARCODE, Barcode = "CC0000009999" });
                client.GetAccountInfo(unknown);
                Assert.Equal(CreditHandlerTransactionStatus.FAILURE, unknown.Status);
                // An unknown card fails, and StoredValueTransactionType is set to REGISTER.
                Assert.Equal(StoredValueTransactionType.REGISTER, unknown.StoredValueInfo.StoredValueTransactionType);
            });
        }

        [Fact]
        public void ALookupOfAHolderWithNewTermsSucceedsOnceTheTermsAreAcceptedWithoutASale()
        {
            With(CashCardClient, (s, client) =>
            {
                // Card "CC0000000002" belongs to a holder with new terms pending, so the first
                // lookup must fail with IsToSRequired and the pending terms listed.
                decimal before = CashCardBalance("CC0000000002");
                var lookup = Stored(s, new TransactionData { TransactionType = TransactionType.BALANCE_INQUIRY, TransactionMethod = TransactionMethod.BARCODE, Barcode = "CC0000000002" });
                client.GetAccountInfo(lookup);
                Assert.Equal(CreditHandlerTransactionStatus.FAILURE, lookup.Status);
                Assert.True(lookup.IsToSRequired);
                Assert.Equal("terms-2", lookup.StoredValueInfo.TermsDTO[0].id);

                // Accepting the terms on the same transaction turns it into a success, updates its
                // stored row and sets REGISTER; the unchanged balance shows no sale was made.
                client.ApprovedTermsOfService(lookup);
                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, lookup.Status);
                Assert.Equal("SUCCESS", Row(s, lookup));
                Assert.Equal(StoredValueTransactionType.REGISTER, lookup.StoredValueInfo.StoredValueTransactionType);
                Assert.Equal(before, CashCardBalance("CC0000000002"));
            });
        }

        #endregion Cash card (BiteBucks)
    }
}
