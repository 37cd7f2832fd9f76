/*
 * Runs the credit handler end to end against a fresh temporary database for each test. The handler
 * is pointed either at the in-process TradeShow client or at a local HTTP gateway server that the
 * class fixture shares across the whole class. Run writes every gateway setting before Start and
 * stops the services in a finally block, so no worker loop outlives its test. Transactions are
 * built by Card or StoredValue, sent through Submit, and judged by Outcome, which polls the stored
 * row until it leaves SUBMITTED and PROCESSING. Several tests open a second Services on the same
 * database file to check what a restart replays, captures or fails.
 */
using DataModel;
using Microsoft.AspNetCore.Builder;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler;
using Service.Device;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The Apriva stand-in (stubs/Servers) on a free port of 127.0.0.1, for the whole class.
    /// </summary>
    public sealed class AprivaStandIn : IDisposable
    {
        /// <summary>
        /// The running host, kept so Dispose can stop it.
        /// </summary>
        private readonly WebApplication app;

        public string Url { get; }

        public AprivaStandIn()
        {
            // StandIn.Start reports the port it bound through the out parameter. Url joins that
            // port to the loopback address, and Run builds every gateway setting from Url.
            app = StandIn.Start(Stubs.Servers.AprivaServer.Create, out int port);
            Url = "http://127.0.0.1:" + port;
        }

        public void Dispose()
        {
            // Blocks until the host has stopped because Dispose is synchronous. xUnit calls it
            // once, after the last test of the class.
            app.StopAsync().GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// The credit handler service with its client, built and started as the program's start builds
    /// them. The credit tests live in this one class, so they run one after another.
    /// </summary>
    [Collection("CreditHandler")]
    public class CreditHandlerTests : IClassFixture<AprivaStandIn>
    {
        /// <summary>
        /// Card numbers the gateway answers differently: the tests expect approval for ApprovedCard
        /// and a DECLINED result for DeclinedCard.
        /// </summary>
        private const string ApprovedCard = "4055011111111111";
        private const string DeclinedCard = "4055010000000002";
        /// <summary>
        /// Statuses of a transaction still in the queue. Outcome keeps waiting while the stored row
        /// shows either of them.
        /// </summary>
        private static readonly string[] Open = { "SUBMITTED", "PROCESSING" };
        /// <summary>
        /// The one gateway fixture xUnit builds for this class and passes to every test instance.
        /// </summary>
        private readonly AprivaStandIn gateway;

        public CreditHandlerTests(AprivaStandIn gateway)
        {
            this.gateway = gateway;
        }

        #region Helpers

        /// <summary>
        /// Runs a test on the services of a new database, started with the given client, and
        /// stops them whatever the outcome.
        /// </summary>
        private void WithServices(creditHandlerClientTypes client, Action<Services> test, Action<ServiceConfiguration> settings = null)
        {
            // Each test gets its own database, so no queued rows carry over. It is disposed only
            // after Run has stopped the services.
            using (var db = new TempDatabase())
            {
                Run(db.Services, client, test, settings);
            }
        }

        /// <summary>
        /// Sets the client type and every gateway setting, all based on the fixture's Url. The
        /// settings callback then runs and may override any of these before Start; the token test
        /// relies on that order to start with a wrong secret.
        /// </summary>
        private void Run(Services services, creditHandlerClientTypes client, Action<Services> test, Action<ServiceConfiguration> settings = null)
        {
            var config = services.Configuration;
            config.SetValue(SettingNames.CREDITHANDLER_CLIENT, client);
            config.SetValue(SettingNames.CREDITHANDLER_APRIVA_TOKENURL, gateway.Url);
            config.SetValue(SettingNames.CREDITHANDLER_APRIVA_URL, gateway.Url);
            config.SetValue(SettingNames.CREDITHANDLER_APRIVA_ACCESSURI, gateway.Url + "/pay/v2");
            config.SetValue(SettingNames.CREDITHANDLER_APRIVA_PRODUCTID, "kiosk");
            config.SetValue(SettingNames.CREDITHANDLER_APRIVA_CLIENTID, "kiosk");
            config.SetValue(SettingNames.CREDITHANDLER_APRIVA_CLIENTSECRET, "kiosk-secret");
            config.SetValue(SettingNames.CREDITHANDLER_APRIVA_SCOPE, "payments");
            config.SetValue(SettingNames.CREDITHANDLER_APRIVA_PLATFORMKEY, "kiosk-platform-key");
            settings?.Invoke(config);
            services.Start();
            try
            {
                test(services);
            }
            finally
            {
                // Stop sits in finally so a failing assertion still ends the worker loops before
                // the database is disposed or reopened by the next Run.
                services.Stop();
                // The worker loops end at their next wait.
                Thread.Sleep(300);
            }
        }

        /// <summary>
        /// One item with quantity 1, so the sale totals the given price; the gateway test reads
        /// back a GrandTotal of 12.34 for a price of 12.34.
        /// </summary>
        private static Sale NewSale(decimal price)
        {
            return new Sale
            {
                TransactionDate = DateTime.Now,
                PaymentTypeId = PaymentTypes.CREDIT_CARD,
                SaleItems = new List<SaleItem> { new SaleItem { ProductCode = "P1", ProductName = "Water", Quantity = 1, Price = price } }
            };
        }

        /// <summary>
        /// A card sale or auth of one item at the given price, swiped with the given card number.
        /// </summary>
        private static TransactionData Card(TransactionType type, decimal price, string pan = ApprovedCard)
        {
            // Track2Masked keeps the first six characters and everything from index 12 on. For a
            // 16-digit number that is six digits, six asterisks and the last four. Every swipe
            // carries the same key serial number.
            return new TransactionData
            {
                TransactionType = type,
                TransactionMethod = TransactionMethod.CARD,
                CardSwipes =
                {
                    new CardData
                    {
                        Track1 = "%B" + pan + "^TEST/CARD^18121010000000000000?",
                        Track2 = ";" + pan + "=18121010000000000000?",
                        Track2Masked = ";" + pan.Substring(0, 6) + "******" + pan.Substring(12) + "=1812****?",
                        KeySerialNumber = "FFFF9876543210E00001"
                    }
                },
                Sale = NewSale(price)
            };
        }

        /// <summary>
        /// A stored-value sale (price) or cash reload (reload) on a barcode card.
        /// </summary>
        private static TransactionData StoredValue(string barcode, decimal price = 0, decimal reload = 0)
        {
            // A reload above zero gives a cash RELOAD with no Sale; zero or less gives a BARCODE
            // SALE of one item at price. So StoredValue("SV-1", reload: 5m) is a reload and
            // StoredValue("SV-1", 2m) is a sale.
            return new TransactionData
            {
                TransactionType = reload > 0 ? TransactionType.RELOAD : TransactionType.SALE,
                TransactionMethod = reload > 0 ? TransactionMethod.CASH : TransactionMethod.BARCODE,
                Barcode = barcode,
                ReloadAmount = reload,
                Sale = reload > 0 ? null : NewSale(price)
            };
        }

        /// <summary>
        /// Each swipe goes through GetCardDataType before SubmitTransaction. Tests that call
        /// SaveToDB directly take the same step first.
        /// </summary>
        private static TransactionData Submit(Services services, TransactionData transaction)
        {
            transaction.CardSwipes.ForEach(services.CreditHandler.GetCardDataType);
            services.CreditHandler.SubmitTransaction(transaction);
            // A nonzero Id shows the row was stored. Outcome and WaitFor look the row up by this
            // Id.
            Assert.NotEqual(0, transaction.Id);
            return transaction;
        }

        /// <summary>
        /// The stored row once it meets the condition, or as it is after 20 s.
        /// </summary>
        internal static Transaction WaitFor(Services services, int id, Func<Transaction, bool> until)
        {
            // Polls every 100 ms for at most 20 s. When time runs out, the last row read is
            // returned rather than an error, so the caller's assertion fails on the actual status.
            var deadline = DateTime.Now.AddSeconds(20);
            Transaction row = services.Repository.GetTransaction(id);
            while (!until(row) && DateTime.Now < deadline)
            {
                Thread.Sleep(100);
                row = services.Repository.GetTransaction(id);
            }
            return row;
        }

        /// <summary>
        /// The stored status once the transaction has left SUBMITTED and PROCESSING.
        /// </summary>
        internal static string Outcome(Services services, TransactionData transaction)
        {
            // Any status outside Open, such as SUCCESS, FAILURE or OPENAUTH, ends the wait and is
            // returned as stored.
            return WaitFor(services, transaction.Id, x => !Open.Contains(x.Status)).Status;
        }

        /// <summary>
        /// Polls like WaitFor, but on a condition over collected event messages or stored balances
        /// instead of one row.
        /// </summary>
        private static bool WaitUntil(Func<bool> condition)
        {
            var deadline = DateTime.Now.AddSeconds(20);
            while (!condition() && DateTime.Now < deadline)
            {
                Thread.Sleep(100);
            }
            // The condition is checked once more, so the result matches the state at return,
            // including a change that arrives right at the deadline.
            return condition();
        }

        /// <summary>
        /// The key of a local balance: the lowercase hex SHA-256 of the card number.
        /// </summary>
        private static string Hash(string card)
        {
            // The UTF-8 bytes of the card string are hashed. SHA-256 yields 32 bytes and "x2"
            // writes each as two lowercase hex digits, so every key is 64 characters.
            return string.Concat(SHA256.HashData(Encoding.UTF8.GetBytes(card)).Select(x => x.ToString("x2")));
        }

        #endregion Helpers

        #region Jobs through each client

        /// <summary>
        /// The TradeShow client is a MockCreditHandlerClient whose output status can be changed
        /// between jobs. The first sale keeps the default and ends SUCCESS; OPENAUTH and then
        /// FAILURE are forced for the following submissions.
        /// </summary>
        [Fact]
        public void TheTradeShowClientEndsASaleOrAnAuthAsItsOutcomeIsSetAndReportsAFailure()
        {
            WithServices(creditHandlerClientTypes.TradeShow, s =>
            {
                var mock = Assert.IsType<MockCreditHandlerClient>(s.CreditHandler.Client);
                var failures = new ConcurrentQueue<string>();
                // The failure message is awaited with WaitUntil instead of being checked right
                // after Outcome. That way the test does not depend on whether the event comes
                // before or after the status is stored.
                s.CreditHandler.TransactionFailure += (o, e) => failures.Enqueue(e);

                Assert.Equal("SUCCESS", Outcome(s, Submit(s, Card(TransactionType.SALE, 12.34m))));

                mock.SetTransactionOutputStatus(CreditHandlerTransactionStatus.OPENAUTH);
                Assert.Equal("OPENAUTH", Outcome(s, Submit(s, Card(TransactionType.AUTH, 5.00m))));

                mock.SetTransactionOutputStatus(CreditHandlerTransactionStatus.FAILURE);
                var failed = Submit(s, Card(TransactionType.SALE, 1.00m));
                Assert.Equal("FAILURE", Outcome(s, failed));
                // The message must start with the failed job's stored Id and type, for example
                // "Transaction ID: 7 SALE Failed" for Id 7.
                Assert.True(WaitUntil(() => failures.Any(x => x.StartsWith($"Transaction ID: {failed.Id} SALE Failed"))));
            });
        }

        /// <summary>
        /// With the gateway client, an approved sale gets a processor TransactionId starting with
        /// "H", one recorded attempt, and a stored sale. A declined card ends FAILURE with DECLINED
        /// in its result and has no sale stored under its TransactionId.
        /// </summary>
        [Fact]
        public void AprivaApprovesASaleAndRecordsItDeclinesACardAndSendsASaleQueuedOffline()
        {
            WithServices(creditHandlerClientTypes.Apriva, s =>
            {
                Assert.IsType<Apriva>(s.CreditHandler.Client);

                var sale = Submit(s, Card(TransactionType.SALE, 12.34m));
                Assert.Equal("SUCCESS", Outcome(s, sale));
                var row = s.Repository.GetTransaction(sale.Id);
                Assert.StartsWith("H", row.TransactionId);
                Assert.Equal(1, row.NumberOfAttempts);
                Assert.Equal(12.34m, s.Repository.GetSale(row.TransactionId).GrandTotal);

                var declined = Submit(s, Card(TransactionType.SALE, 12.35m, DeclinedCard));
                Assert.Equal("FAILURE", Outcome(s, declined));
                Assert.Contains("DECLINED", s.Repository.GetTransaction(declined.Id).TransactionResult);
                Assert.Null(s.Repository.GetSale(declined.TransactionId));

                // Apriva keeps offline card sales, so a credit sale queued offline is still sent.
                var offline = Card(TransactionType.SALE, 12.36m);
                offline.Offline = true;
                Assert.Equal("SUCCESS", Outcome(s, Submit(s, offline)));
            });
        }

        /// <summary>
        /// The settings callback starts the client with a wrong client secret. The gateway then
        /// refuses a token, and the sale stays SUBMITTED while its attempt count grows.
        /// </summary>
        [Fact]
        public void AnAprivaSaleRefusedATokenStaysQueuedAndGoesThroughOnceTheSettingsAreMended()
        {
            WithServices(creditHandlerClientTypes.Apriva, s =>
            {
                var sale = Submit(s, Card(TransactionType.SALE, 14.00m));
                // Waits for at least one recorded attempt so the refusal has happened before the
                // setting changes. Without this, the sale could go through on its first try and
                // prove nothing.
                var row = WaitFor(s, sale.Id, x => x.NumberOfAttempts >= 1 && x.Status == "SUBMITTED");
                Assert.Equal("SUBMITTED", row.Status);
                Assert.True(row.NumberOfAttempts >= 1);

                // Restores the secret Run sets and saves the configuration. The next retry
                // succeeds, with more attempts recorded than when the setting was changed.
                s.Configuration.SetValue(SettingNames.CREDITHANDLER_APRIVA_CLIENTSECRET, "kiosk-secret");
                s.Configuration.SaveToDB();
                Assert.Equal("SUCCESS", Outcome(s, sale));
                Assert.True(s.Repository.GetTransaction(sale.Id).NumberOfAttempts > row.NumberOfAttempts);
            }, c => c.SetValue(SettingNames.CREDITHANDLER_APRIVA_CLIENTSECRET, "wrong-secret"));
        }

        /// <summary>
        /// An approved auth ends OPENAUTH and already has its sale stored; a declined auth ends
        /// FAILURE.
        /// </summary>
        [Fact]
        public void AnAprivaAuthHoldsTheAmountAndTheBatchCapturesOnlyOpenAuths()
        {
            WithServices(creditHandlerClientTypes.Apriva, s =>
            {
                var auth = Submit(s, Card(TransactionType.AUTH, 20.00m));
                Assert.Equal("OPENAUTH", Outcome(s, auth));
                Assert.NotNull(s.Repository.GetSale(auth.TransactionId));
                Assert.Equal("FAILURE", Outcome(s, Submit(s, Card(TransactionType.AUTH, 21.00m, DeclinedCard))));

                var sale = Submit(s, Card(TransactionType.SALE, 22.00m));
                Assert.Equal("SUCCESS", Outcome(s, sale));
                string saleResult = s.Repository.GetTransaction(sale.Id).TransactionResult;

                // An open auth the gateway does not know (its hold gone) fails at capture.
                var lost = Card(TransactionType.AUTH, 23.00m);
                // The lost auth is saved straight to the database as OPENAUTH with TransactionId
                // H0, which the gateway does not know. Skipping Submit keeps it from ever being
                // sent.
                lost.Status = CreditHandlerTransactionStatus.OPENAUTH;
                lost.TransactionId = "H0";
                lost.CardSwipes.ForEach(s.CreditHandler.GetCardDataType);
                lost.Id = s.CreditHandler.SaveToDB(lost);

                // BatchTransactions is called directly and the rows are read right after it, so
                // the batch has written every status before it returns.
                s.CreditHandler.Client.BatchTransactions(new List<TransactionData> { auth, sale, lost });
                Assert.Equal("SUCCESS", s.Repository.GetTransaction(auth.Id).Status);
                Assert.Contains("CAPTURED", s.Repository.GetTransaction(auth.Id).TransactionResult);
                Assert.Equal("FAILURE", s.Repository.GetTransaction(lost.Id).Status);
                // The sale's stored result is unchanged, which shows the batch captures only rows
                // in OPENAUTH.
                Assert.Equal(saleResult, s.Repository.GetTransaction(sale.Id).TransactionResult);
            });
        }

        /// <summary>
        /// Both reversals name the sale by its processor TransactionId. TransactionReversed fires
        /// on each attempt: the first message holds "Success: " plus that id, and the second, on
        /// the already reversed sale, holds NOT REVERSIBLE with a FAILURE status.
        /// </summary>
        [Fact]
        public void AnAprivaReversalUndoesASaleOnceAndReportsEachAttempt()
        {
            WithServices(creditHandlerClientTypes.Apriva, s =>
            {
                var reversed = new ConcurrentQueue<string>();
                s.CreditHandler.TransactionReversed += (o, e) => reversed.Enqueue(e);
                var sale = Submit(s, Card(TransactionType.SALE, 30.00m));
                Assert.Equal("SUCCESS", Outcome(s, sale));

                var reversal = Submit(s, new TransactionData { TransactionType = TransactionType.REVERSAL, TransactionMethod = TransactionMethod.CARD, TransactionId = sale.TransactionId });
                Assert.Equal("SUCCESS", Outcome(s, reversal));
                // The count is awaited first at 1 and then at 2, so each message is matched to its
                // own reversal.
                Assert.True(WaitUntil(() => reversed.Count == 1));
                Assert.Contains("Success: " + sale.TransactionId, reversed.Single());

                var again = Submit(s, new TransactionData { TransactionType = TransactionType.REVERSAL, TransactionMethod = TransactionMethod.CARD, TransactionId = sale.TransactionId });
                Assert.Equal("FAILURE", Outcome(s, again));
                Assert.True(WaitUntil(() => reversed.Count == 2));
                Assert.Contains("NOT REVERSIBLE", reversed.Last());
            });
        }

        #endregion Jobs through each client

        #region Queue rules

        /// <summary>
        /// The callback sets the attempt limit to 3. A row already at 3 attempts is still sent and
        /// succeeds, one at 4 fails unsent, and a sale dated 31 days back fails as past its
        /// lifetime.
        /// </summary>
        [Fact]
        public void AQueuedTransactionPastItsLifetimeOrItsAttemptsFailsUnsentAndZeroLiftsEachLimit()
        {
            WithServices(creditHandlerClientTypes.TradeShow, s =>
            {
                var atLimit = Card(TransactionType.SALE, 1.00m);
                atLimit.NumberOfAttempts = 3;
                var overLimit = Card(TransactionType.SALE, 2.00m);
                overLimit.NumberOfAttempts = 4;
                var expired = Card(TransactionType.SALE, 3.00m);
                expired.TransactionDate = DateTime.Now.AddDays(-31);
                new[] { atLimit, overLimit, expired }.ToList().ForEach(x => Submit(s, x));

                Assert.Equal("SUCCESS", Outcome(s, atLimit));
                Assert.Equal("FAILURE", Outcome(s, overLimit));
                Assert.Equal("FAILURE", Outcome(s, expired));

                // Both limits are set to 0 while the services run. A sale with 50 attempts dated
                // 400 days back then succeeds, so the queue reads these settings when it handles
                // each row.
                s.Configuration.SetValue(SettingNames.CREDITHANDLER_MAXNUMBEROFATTEMPTS, 0);
                s.Configuration.SetValue(SettingNames.CREDITHANDLER_MAXLIFETIME, 0);
                var unlimited = Card(TransactionType.SALE, 4.00m);
                unlimited.NumberOfAttempts = 50;
                unlimited.TransactionDate = DateTime.Now.AddDays(-400);
                Assert.Equal("SUCCESS", Outcome(s, Submit(s, unlimited)));
            }, c => c.SetValue(SettingNames.CREDITHANDLER_MAXNUMBEROFATTEMPTS, 3));
        }

        /// <summary>
        /// The online sale with 3 attempts and LastAttempt now waits 3 × 1 s = 3 s. The offline
        /// reload waits the 3 s retry interval set by the callback. At 1.5 s both are still
        /// SUBMITTED, and both end SUCCESS more than 2.5 s after submission.
        /// </summary>
        [Fact]
        public void ARetryWaitsASecondPerAttemptOnlineAndTheRetryIntervalOffline()
        {
            WithServices(creditHandlerClientTypes.TradeShow, s =>
            {
                var online = Card(TransactionType.SALE, 1.00m);
                online.NumberOfAttempts = 3;
                online.LastAttempt = DateTime.Now;
                var offline = StoredValue("SV-1", reload: 5.00m);
                offline.Offline = true;
                offline.LastAttempt = DateTime.Now;
                var started = DateTime.Now;
                Submit(s, online);
                Submit(s, offline);

                Thread.Sleep(1500);
                Assert.Equal("SUBMITTED", s.Repository.GetTransaction(online.Id).Status);
                Assert.Equal("SUBMITTED", s.Repository.GetTransaction(offline.Id).Status);
                Assert.Equal("SUCCESS", Outcome(s, online));
                Assert.Equal("SUCCESS", Outcome(s, offline));
                Assert.True(DateTime.Now - started > TimeSpan.FromSeconds(2.5));
            }, c => c.SetValue(SettingNames.CREDITHANDLER_RETRYINTERVALSECONDS, 3));
        }

        /// <summary>
        /// Offline, the balance inquiry and the card sale end FAILURE. SV-2's sale has no reload
        /// ahead of it and succeeds. SV-1's sale waits behind SV-1's reload, whose LastAttempt of
        /// now delays it, so both are still SUBMITTED a second later.
        /// </summary>
        [Fact]
        public void OfflineTheQueueDropsInquiriesAndCardSalesItCannotKeepAndHoldsASaleBehindItsCardsReload()
        {
            WithServices(creditHandlerClientTypes.TradeShow, s =>
            {
                var free = StoredValue("SV-2", 1.00m);
                var held = StoredValue("SV-1", 2.00m);
                var reload = StoredValue("SV-1", reload: 10.00m);
                reload.LastAttempt = DateTime.Now;
                var inquiry = new TransactionData { TransactionType = TransactionType.BALANCE_INQUIRY, TransactionMethod = TransactionMethod.BARCODE, Barcode = "SV-1" };
                var card = Card(TransactionType.SALE, 3.00m);
                var all = new[] { free, held, reload, inquiry, card };
                // The queue takes the last submitted first: the free sale goes last.
                foreach (var x in all)
                {
                    x.Offline = true;
                    Submit(s, x);
                }

                Assert.Equal("FAILURE", Outcome(s, inquiry));
                Assert.Equal("FAILURE", Outcome(s, card));
                Assert.Equal("SUCCESS", Outcome(s, free));
                Thread.Sleep(1000);
                Assert.Equal("SUBMITTED", s.Repository.GetTransaction(held.Id).Status);
                Assert.Equal("SUBMITTED", s.Repository.GetTransaction(reload.Id).Status);
            });
        }

        /// <summary>
        /// Three offline sales are queued. done has LastAttempt MinValue and is due at once; the
        /// two held ones have LastAttempt now and keep waiting. After done succeeds and the handler
        /// restarts, the only report so far must count the 2 still pending.
        /// </summary>
        [Fact]
        public void TheBatchLoopReportsTheOfflineWorkStillPendingNotWhatWasLastDue()
        {
            WithServices(creditHandlerClientTypes.TradeShow, s =>
            {
                var reports = new ConcurrentQueue<string>();
                s.CreditHandler.PendingOfflineTransactions += (o, e) => reports.Enqueue(e);
                var done = StoredValue("SV-P", 1.00m);
                var held = new[] { StoredValue("SV-Q", 2.00m), StoredValue("SV-R", 3.00m) };
                foreach (var x in held.Append(done))
                {
                    x.Offline = true;
                    x.LastAttempt = x == done ? DateTime.MinValue : DateTime.Now;
                    Submit(s, x);
                }
                Assert.Equal("SUCCESS", Outcome(s, done));
                Thread.Sleep(1000);

                // Started again, the batch loop reports at once the count the transaction loop left.
                s.CreditHandler.Stop();
                // Gives the stopped loops time to end, as Run's finally does, before Start
                // launches new ones.
                Thread.Sleep(300);
                s.CreditHandler.Start();
                Assert.True(WaitUntil(() => reports.Any()));
                Assert.Equal("There are 2 offline transactions pending", reports.Single());
            });
        }

        #endregion Queue rules

        #region Offline balance

        [Fact]
        public void OfflineSalesAndReloadsMoveTheLocalBalanceThatAnApprovedTransactionResets()
        {
            WithServices(creditHandlerClientTypes.TradeShow, s =>
            {
                var handler = s.CreditHandler;
                var repository = s.Repository;

                // An unseen card gets the default balance, stored under its key.
                Assert.Equal(5.00m, handler.GetOfflineBalance("SV-NEW").Amount);
                Assert.Equal(5.00m, repository.GetBalanceByHash(Hash("SV-NEW")).Amount);

                // Worked example: 20.00 − 12.34 = 7.66. The result is written both to the sale's
                // StoredValueInfo and to the stored balance under the card's hash.
                repository.UpsertBalance(new Balance { Hash = Hash("SV-A"), AccountId = "ACC-A", Amount = 20.00m });
                var sale = StoredValue("SV-A", 12.34m);
                Assert.True(handler.CanRunOffline(sale));
                Assert.False(sale.InsufficientFunds);
                Assert.True(handler.PurchaseOffline(sale));
                Assert.Equal(7.66m, sale.StoredValueInfo.Balance);
                Assert.Equal("ACC-A", sale.StoredValueInfo.AccountId);
                Assert.Equal(7.66m, repository.GetBalanceByHash(Hash("SV-A")).Amount);

                // Too little left: the sale may still run offline, flagged.
                var next = StoredValue("SV-A", 12.34m);
                // 12.34 is more than the 7.66 left, so the sale may still run offline but is
                // flagged.
                Assert.True(handler.CanRunOffline(next));
                Assert.True(next.InsufficientFunds);

                // 7.66 + 10.00 = 17.66, which covers 12.34. A new CanRunOffline check on the same
                // sale therefore clears InsufficientFunds.
                var reload = StoredValue("SV-A", reload: 10.00m);
                Assert.True(handler.CanRunOffline(reload));
                Assert.True(handler.ReloadOffline(reload));
                Assert.Equal(17.66m, reload.StoredValueInfo.Balance);
                Assert.Equal(17.66m, repository.GetBalanceByHash(Hash("SV-A")).Amount);
                Assert.True(handler.CanRunOffline(next));
                Assert.False(next.InsufficientFunds);

                // An approved transaction carrying the processor's balance replaces the local one.
                var online = StoredValue("SV-A", 1.00m);
                online.StoredValueInfo = new AccountInfo { AccountId = "ACC-A", Balance = 42.50m, Attributes = { { "tier", "gold" } } };
                Assert.Equal("SUCCESS", Outcome(s, Submit(s, online)));
                // The new balance is awaited because it may be written after the SUCCESS status
                // that Outcome already saw.
                Assert.True(WaitUntil(() => repository.GetBalanceByHash(Hash("SV-A")).Amount == 42.50m));
                Assert.Equal(42.50m, handler.GetOfflineBalance("SV-A").Amount);

                // A declined one leaves it, whatever balance it carries.
                var failures = new ConcurrentQueue<string>();
                handler.TransactionFailure += (o, e) => failures.Enqueue(e);
                ((MockCreditHandlerClient)handler.Client).SetTransactionOutputStatus(CreditHandlerTransactionStatus.FAILURE);
                var declined = StoredValue("SV-A", 30.00m);
                declined.StoredValueInfo = new AccountInfo { AccountId = "ACC-A" };
                Submit(s, declined);
                Assert.True(WaitUntil(() => failures.Any()));
                Assert.Equal(42.50m, repository.GetBalanceByHash(Hash("SV-A")).Amount);

                // A negative default seeds nothing; with offline sales off there is no balance.
                s.Configuration.SetValue(SettingNames.CREDITHANDLER_OFFLINESALESDEFAULTBALANCE, -1m);
                Assert.Null(handler.GetOfflineBalance("SV-NONE"));
                // With offline sales off, even a card with a stored balance gets none,
                // PurchaseOffline refuses, and the stored amount is left unchanged.
                s.Configuration.SetValue(SettingNames.CREDITHANDLER_OFFLINESALES, false);
                Assert.Null(handler.GetOfflineBalance("SV-A"));
                Assert.False(handler.PurchaseOffline(StoredValue("SV-A", 1.00m)));
                Assert.Equal(42.50m, repository.GetBalanceByHash(Hash("SV-A")).Amount);
            }, c =>
            {
                // Offline sales on, with a default balance of 5.00 for unseen cards.
                c.SetValue(SettingNames.CREDITHANDLER_OFFLINESALES, true);
                c.SetValue(SettingNames.CREDITHANDLER_OFFLINESALESDEFAULTBALANCE, 5.00m);
            });
        }

        #endregion Offline balance

        #region Storage

        /// <summary>
        /// While the row is open, its swipe data holds the full card number and Barcode and Token
        /// are stored as given. Once saved as SUCCESS, FAILURE or CLOSEBATCH, the &lt;CardData&gt;
        /// element and the last four digits are gone and both fields read ***REDACTED***.
        /// </summary>
        [Fact]
        public void AStoredTransactionKeepsItsCardDataOnlyWhileItIsOpen()
        {
            WithServices(creditHandlerClientTypes.TradeShow, s =>
            {
                var transaction = Card(TransactionType.SALE, 1.00m);
                transaction.CardSwipes.ForEach(s.CreditHandler.GetCardDataType);
                transaction.Barcode = "BC-1";
                transaction.Token = "TK-1";
                // SaveToDB is called directly, without Submit, and returns the Id of the new row.
                transaction.Id = s.CreditHandler.SaveToDB(transaction);
                var row = s.Repository.GetTransaction(transaction.Id);
                Assert.Contains(ApprovedCard, row.CardSwipeData);
                Assert.Equal("BC-1", row.Barcode);
                Assert.Equal("TK-1", row.Token);

                foreach (var status in new[] { CreditHandlerTransactionStatus.SUCCESS, CreditHandlerTransactionStatus.FAILURE, CreditHandlerTransactionStatus.CLOSEBATCH })
                {
                    transaction.Status = status;
                    s.CreditHandler.SaveToDB(transaction);
                    row = s.Repository.GetTransaction(transaction.Id);
                    Assert.Equal(status.ToString(), row.Status);
                    Assert.DoesNotContain("<CardData>", row.CardSwipeData);
                    // Substring(12) of the 16-digit number is its last four digits.
                    Assert.DoesNotContain(ApprovedCard.Substring(12), row.CardSwipeData);
                    Assert.Equal("***REDACTED***", row.Barcode);
                    Assert.Equal("***REDACTED***", row.Token);
                }
            });
        }

        /// <summary>
        /// The first Run stores rows of every kind. The second builds new Services on the same file
        /// and checks what its start replays, fails or leaves alone.
        /// </summary>
        [Fact]
        public void TheStartReplaysAPendingReloadWithItsStoredFieldsAndFailsAbandonedWork()
        {
            using (var db = new TempDatabase())
            {
                // The sub-second ticks of the current time are taken off before the date is
                // stored, because it is later compared with Assert.Equal against the row read
                // back.
                var date = DateTime.Now.AddDays(-2).AddTicks(-(DateTime.Now.Ticks % TimeSpan.TicksPerSecond));
                var lastAttempt = date.AddHours(1);
                // Declared outside both lambdas so the second Run can read the Ids and values the
                // first one set.
                TransactionData pending = null, stale = null, oldSale = null, sale = null, funding = null, unreadable = null, unfunded = null;
                Run(db.Services, creditHandlerClientTypes.TradeShow, s =>
                {
                    funding = Card(TransactionType.SALE, 5.00m);
                    funding.CardSwipes.ForEach(s.CreditHandler.GetCardDataType);
                    funding.Status = CreditHandlerTransactionStatus.SUCCESS;
                    funding.Id = s.CreditHandler.SaveToDB(funding);

                    pending = StoredValue("SV-R", reload: 5.00m);
                    // Links the reload to the successful card sale saved just above it.
                    pending.ReloadTransactionId = funding.Id;
                    pending.BadgeNum = "B-42";
                    pending.TransactionDate = date;
                    pending.LastAttempt = lastAttempt;
                    pending.NumberOfAttempts = 2;
                    pending.TransactionRequest = "request text";
                    pending.TransactionResult = "result text";
                    stale = StoredValue("SV-S", reload: 5.00m);
                    stale.TransactionDate = DateTime.Now.AddDays(-40);
                    oldSale = StoredValue("SV-T", 1.00m);
                    oldSale.TransactionDate = DateTime.Now.AddDays(-40);
                    sale = StoredValue("SV-U", 1.00m);
                    foreach (var x in new[] { pending, stale, oldSale, sale })
                    {
                        x.Id = s.CreditHandler.SaveToDB(x);
                    }

                    // The loyalty client saves its reload itself: one row, finished, not replayed.
                    var loyalty = StoredValue("SV-L", reload: 5.00m);
                    // The callback makes the loyalty handler's client TradeShow for this first
                    // run.
                    s.LoyaltyHandler.SendReload(loyalty, null);
                    // GetOfflineReloads returns only the two reloads saved through the credit
                    // handler, in save order, and leaves out the loyalty reload.
                    Assert.Equal(new[] { pending.Id, stale.Id }, s.Repository.GetOfflineReloads().Select(x => x.Id));
                    Assert.Equal("SUCCESS", s.Repository.GetTransaction(loyalty.Id).Status);

                    // A reload row whose stored-value data cannot be read.
                    unreadable = StoredValue("SV-X", reload: 5.00m);
                    unreadable.Id = s.CreditHandler.SaveToDB(unreadable);
                    var broken = s.Repository.GetTransaction(unreadable.Id);
                    // Clearing StoredValueInfo on the stored row leaves a reload whose
                    // stored-value data cannot be read back.
                    broken.StoredValueInfo = null;
                    s.Repository.UpsertTransaction(broken);

                    // A card reload whose funding sale cannot be read.
                    var card = Card(TransactionType.SALE, 5.00m);
                    card.CardSwipes.ForEach(s.CreditHandler.GetCardDataType);
                    card.Status = CreditHandlerTransactionStatus.SUCCESS;
                    var unreadableFunding = s.Repository.GetTransaction(s.CreditHandler.SaveToDB(card));
                    // Clearing SaveData on the funding row leaves the next reload's funding sale
                    // unreadable.
                    unreadableFunding.SaleData = null;
                    s.Repository.UpsertTransaction(unreadableFunding);
                    unfunded = StoredValue("SV-Y", reload: 5.00m);
                    unfunded.ReloadTransactionId = unreadableFunding.Id;
                    unfunded.Id = s.CreditHandler.SaveToDB(unfunded);
                }, c => c.SetValue(SettingNames.LOYALTYHANDLER_CLIENT, loyaltyClientTypes.TradeShow));

                // The program starts again on the same file.
                Run(new Services(db.File), creditHandlerClientTypes.TradeShow, s =>
                {
                    // The replayed reload keeps every stored field: Offline, both dates to the
                    // second, its funding link, badge, request text (read back as
                    // TransactionData), result and attempt count of 2.
                    Assert.Equal("SUCCESS", Outcome(s, pending));
                    var row = s.Repository.GetTransaction(pending.Id);
                    Assert.True(row.Offline);
                    Assert.Equal(date, row.TransactionDate);
                    Assert.Equal(lastAttempt, row.LastAttempt);
                    Assert.Equal(funding.Id, row.ReloadTransactionId);
                    Assert.Equal("B-42", row.BadgeNum);
                    Assert.Equal("request text", row.TransactionData);
                    Assert.Equal("result text", row.TransactionResult);
                    Assert.Equal(2, row.NumberOfAttempts);

                    // Rows dated 40 days back are past the 30-day lifetime and fail.
                    Assert.Equal("FAILURE", Outcome(s, stale));
                    Assert.Equal("FAILURE", Outcome(s, oldSale));
                    // With offline sales off, a pending sale is not replayed.
                    Assert.Equal("SUBMITTED", s.Repository.GetTransaction(sale.Id).Status);
                    // The unreadable row is left as it is, not replayed half read as another type.
                    Assert.Equal("RELOAD", s.Repository.GetTransaction(unreadable.Id).TransactionType);
                    // The reload whose funding sale lost its SaleData ends FAILURE.
                    Assert.Equal("FAILURE", Outcome(s, unfunded));
                }, c => c.SetValue(SettingNames.CREDITHANDLER_MAXLIFETIME, 30));
            }
        }

        /// <summary>
        /// An auth left OPENAUTH by one run is captured once the next run starts. A stored-value
        /// auth saved OPENAUTH through SaveToDB keeps its status.
        /// </summary>
        [Fact]
        public void AnOpenAprivaAuthIsCapturedAfterTheProgramStartsAgain()
        {
            using (var db = new TempDatabase())
            {
                // loyalty starts as a stored-value sale of 3.00 and is turned into an open auth
                // before it is saved.
                TransactionData auth = null, loyalty = StoredValue("SV-O", 3.00m);
                Run(db.Services, creditHandlerClientTypes.Apriva, s =>
                {
                    Assert.Equal("OPENAUTH", Outcome(s, auth = Submit(s, Card(TransactionType.AUTH, 24.00m))));
                    // A loyalty client's stored-value auth, left open: not the credit client's to capture.
                    loyalty.TransactionType = TransactionType.AUTH;
                    loyalty.Status = CreditHandlerTransactionStatus.OPENAUTH;
                    loyalty.Id = s.CreditHandler.SaveToDB(loyalty);
                });
                Run(new Services(db.File), creditHandlerClientTypes.Apriva, s =>
                {
                    // Waits for SUCCESS, then requires CAPTURED in the result written by the
                    // capture.
                    Assert.Contains("CAPTURED", WaitFor(s, auth.Id, x => x.Status == "SUCCESS").TransactionResult);
                    Assert.Equal("OPENAUTH", s.Repository.GetTransaction(loyalty.Id).Status);
                });
            }
        }

        [Fact]
        public void AfterASoftRebootTheStoppedServiceSendsNothingMore()
        {
            using (var db = new TempDatabase())
            {
                TransactionData late = null;
                Run(db.Services, creditHandlerClientTypes.TradeShow, s =>
                {
                    // Six sales fall due together and keep the worker in one pass of about 3 s, past
                    // the stop and the new start; the late sale falls due after that.
                    var busy = Enumerable.Range(1, 6).Select(i => Card(TransactionType.SALE, i)).ToList();
                    late = Card(TransactionType.SALE, 9.00m);
                    foreach (var x in busy.Append(late))
                    {
                        // With 8 attempts, late falls due 8 s after LastAttempt under the
                        // one-second-per-attempt wait, while the 3-attempt sales fall due after 3
                        // s.
                        x.NumberOfAttempts = x == late ? 8 : 3;
                        x.LastAttempt = DateTime.Now;
                        Submit(s, x);
                    }
                    // Waiting until the first busy sale has left SUBMITTED puts the worker inside
                    // its pass when Run stops the services.
                    Assert.NotEqual("SUBMITTED", WaitFor(s, busy[0].Id, x => x.Status != "SUBMITTED").Status);
                });

                // The soft reboot: the services stopped, then built and started again.
                Run(new Services(db.File), creditHandlerClientTypes.TradeShow, s =>
                {
                    // Sleeps until 10 s after late's LastAttempt, past its 8 s wait; Math.Max
                    // keeps the span from going negative if that time has already passed. The row
                    // must still be SUBMITTED then.
                    Thread.Sleep(TimeSpan.FromSeconds(Math.Max(0, (late.LastAttempt.AddSeconds(10) - DateTime.Now).TotalSeconds)));
                    Assert.Equal("SUBMITTED", s.Repository.GetTransaction(late.Id).Status);
                });
            }
        }

        /// <summary>
        /// The source is a card payment whose swipe is not a stored-value one. The copy gets no
        /// swipe at all and reports no stored-value card number.
        /// </summary>
        [Fact]
        public void CopyingACardPaymentWithoutAStoredValueSwipeAddsNoEmptySwipe()
        {
            var copy = new TransactionData();
            copy.CopyStoredValue(Card(TransactionType.SALE, 1.00m));
            Assert.Empty(copy.CardSwipes);
            Assert.Equal(string.Empty, copy.GetStoredValueCardNumber());
        }

        #endregion Storage
    }
}
