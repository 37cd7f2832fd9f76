using DataModel;
using Microsoft.AspNetCore.Builder;
using Service.Configuration.Enums;
using Service.CreditHandler;
using Service.Device;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The Heartland stand-in (stubs/Servers) on a free port of 127.0.0.1, for the whole class.
    /// </summary>
    public sealed class HeartlandStandIn : IDisposable
    {
        private readonly WebApplication app;

        public string Url { get; }

        public HeartlandStandIn()
        {
            app = StandIn.Start(Stubs.Servers.HeartlandServer.Create, out int port);
            Url = "http://127.0.0.1:" + port + Stubs.Servers.HeartlandServer.Path;
        }

        public void Dispose()
        {
            app.StopAsync().GetAwaiter().GetResult();
        }
    }

    /// <summary>
    /// The credit handler service with the Heartland client, or with USAT over a Heartland, built
    /// and started as the start builds them, against the Heartland stand-in and a new USAT
    /// stand-in. The service keeps its cancellation source in a static field, so the credit test
    /// classes share one collection and never run at once.
    /// </summary>
    [Collection("CreditHandler")]
    public class HeartlandTests : IClassFixture<HeartlandStandIn>, IClassFixture<UsatCertificate>
    {
        private const string ApprovedCard = "4055011111111111";
        private const string DeclinedCard = "4055010000000002";
        private const string StoredValueCard = "6396210000000001";
        private readonly HeartlandStandIn gateway;

        public HeartlandTests(HeartlandStandIn gateway)
        {
            this.gateway = gateway;
        }

        #region Helpers

        /// <summary>
        /// Runs a test on a credit handler service of a new database whose client is made as the
        /// start makes it for CreditHandler.Client (Heartland, or USAT over a Heartland with a new
        /// USAT stand-in), and stops the service whatever the outcome.
        /// </summary>
        private void WithService(creditHandlerClientTypes client, Action<CreditHandlerService, Services> test)
        {
            int port = 0;
            WebApplication usat = client == creditHandlerClientTypes.USAT ? StandIn.Start(x => Stubs.Servers.UsatServer.Create(x), out port) : null;
            try
            {
                using (var db = new TempDatabase())
                {
                    var config = db.Services.Configuration;
                    config.SetValue(SettingNames.CREDITHANDLER_HEARTLAND_URI, gateway.Url);
                    config.SetValue(SettingNames.CREDITHANDLER_HEARTLAND_USERNAME, Stubs.Servers.HeartlandServer.UserName);
                    config.SetValue(SettingNames.CREDITHANDLER_HEARTLAND_PASSWORD, Stubs.Servers.HeartlandServer.Password);
                    config.SetValue(SettingNames.CREDITHANDLER_HEARTLAND_LICENSEID, Stubs.Servers.HeartlandServer.LicenseId);
                    config.SetValue(SettingNames.CREDITHANDLER_HEARTLAND_SITEID, Stubs.Servers.HeartlandServer.SiteId);
                    config.SetValue(SettingNames.CREDITHANDLER_HEARTLAND_DEVICEID, Stubs.Servers.HeartlandServer.DeviceId);
                    // The USAT settings are written for both clients; USAT is reached over https
                    // and starts with an empty token.
                    config.SetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_URI, "https://127.0.0.1:" + port + Stubs.Servers.UsatServer.Path);
                    config.SetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_USERNAME, Stubs.Servers.UsatServer.Username);
                    config.SetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_PASSWORD, Stubs.Servers.UsatServer.Password);
                    config.SetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_SERIALNUMBER, Stubs.Servers.UsatServer.SerialNumber);
                    config.SetValue(SettingNames.CREDITHANDLER_USAT_CARDSWIPE_PROXIMITY_TOKEN, string.Empty);
                    // The mock reader is added to the device service and taken back out, so the
                    // service and both clients share the same instance.
                    var devices = new DeviceService();
                    devices.AddDevice(new MockMagneticStripeReader());
                    var msr = devices.GetDevice<IMagneticStripeReader>();
                    var service = new CreditHandlerService(devices, config, db.Services.Repository);
                    // The Heartland client is built first and handed to USAT; the reload test
                    // relies on this, since it expects the bank card to be charged with an id
                    // issued by Heartland.
                    var heartland = new Heartland(msr, service, config);
                    service.SetCreditHandlerClient(client == creditHandlerClientTypes.USAT ? new USAT(msr, service, config, heartland) : heartland);
                    service.Start();
                    try
                    {
                        // The test receives the running service and the database's services, to
                        // read rows back from the repository.
                        test(service, db.Services);
                    }
                    finally
                    {
                        service.Stop();
                        // The worker loops end at their next wait; let them go before the next service.
                        Thread.Sleep(300);
                    }
                }
            }
            finally
            {
                usat?.StopAsync().GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Builds a track-2 swipe around the card number and a masked copy that keeps its first six
        /// and last four digits, e.g. 4055011111111111 becomes 405501******1111. The masked copy
        /// assumes a sixteen-digit number.
        /// </summary>
        private static CardData Swipe(string pan)
        {
            return new CardData
            {
                Track2 = ";" + pan + "=18121010000000000000?",
                Track2Masked = ";" + pan.Substring(0, 6) + "******" + pan.Substring(12) + "=1812****?",
                KeySerialNumber = "FFFF9876543210E00001"
            };
        }

        /// <summary>
        /// A transaction of one item at the given price, paid with the given card (a bank card by
        /// default).
        /// </summary>
        private static TransactionData Card(TransactionType type, decimal price, string pan = ApprovedCard)
        {
            // Builds one item at the given price, so the stored sale's GrandTotal is expected to
            // equal that price.
            return new TransactionData
            {
                TransactionType = type,
                TransactionMethod = TransactionMethod.CARD,
                CardSwipes = { Swipe(pan) },
                Sale = new Sale
                {
                    TransactionDate = DateTime.Now,
                    PaymentTypeId = PaymentTypes.CREDIT_CARD,
                    SaleItems = new List<SaleItem> { new SaleItem { ProductCode = "P1", ProductName = "Water", Quantity = 1, Price = price } }
                }
            };
        }

        /// <summary>
        /// Each swipe goes through GetCardDataType before the transaction is submitted. The same
        /// object is returned so callers can read the Id, TransactionId, token and account data the
        /// service wrote onto it.
        /// </summary>
        private static TransactionData Submit(CreditHandlerService service, TransactionData transaction)
        {
            transaction.CardSwipes.ForEach(service.GetCardDataType);
            service.SubmitTransaction(transaction);
            return transaction;
        }


        /// <summary>
        /// The stored-value card's account as a balance inquiry through the service gives it; the
        /// inquiry must succeed.
        /// </summary>
        private static AccountInfo LookUp(CreditHandlerService service, Services services)
        {
            // A zero-priced balance inquiry on the stored-value card. It has to succeed before its
            // StoredValueInfo can be read.
            var inquiry = Submit(service, Card(TransactionType.BALANCE_INQUIRY, 0m, StoredValueCard));
            Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(services, inquiry));
            return inquiry.StoredValueInfo;
        }

        #endregion Helpers

        #region Bank cards through Heartland and through USAT

        /// <summary>
        /// Runs once with each client; under USAT the bank card still has to come back with
        /// Heartland's id and response code.
        /// </summary>
        [Theory]
        [InlineData(creditHandlerClientTypes.Heartland)]
        [InlineData(creditHandlerClientTypes.USAT)]
        public void ABankCardSaleEndsWithTheGatewaysIdAndCodeAndADeclinedCardFails(creditHandlerClientTypes client)
        {
            WithService(client, (service, s) =>
            {
                var sale = Submit(service, Card(TransactionType.SALE, 12.34m));
                Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(s, sale));
                var row = s.Repository.GetTransaction(sale.Id);
                // The asserts expect the gateway id above 1000000, an authorization code of A and
                // five digits, and a stored request that does not hold the full card number.
                Assert.True(long.Parse(row.TransactionId) > 1000000);
                Assert.Matches("^A[0-9]{5}$", sale.AuthorizationCode);
                Assert.Contains("<RspCode>00</RspCode>", row.TransactionResult);
                Assert.DoesNotContain(ApprovedCard, row.TransactionData);
                Assert.Equal(12.34m, s.Repository.GetSale(row.TransactionId).GrandTotal);

                // A different price is used for the declined sale; it must leave a FAILURE row
                // whose result holds DECLINE, and no sale.
                var declined = Submit(service, Card(TransactionType.SALE, 12.35m, DeclinedCard));
                Assert.Equal("FAILURE", CreditHandlerTests.Outcome(s, declined));
                Assert.Contains("DECLINE", s.Repository.GetTransaction(declined.Id).TransactionResult);
                Assert.Null(s.Repository.GetSale(declined.TransactionId));
            });
        }

        [Theory]
        [InlineData(creditHandlerClientTypes.Heartland)]
        [InlineData(creditHandlerClientTypes.USAT)]
        public void ABankCardAuthStaysOpenUntilTheBatchLoopCapturesItAtHeartland(creditHandlerClientTypes client)
        {
            WithService(client, (service, s) =>
            {
                // A successful auth is left as OPENAUTH until the batch loop captures it.
                var auth = Submit(service, Card(TransactionType.AUTH, 20.00m));
                Assert.Equal("OPENAUTH", CreditHandlerTests.Outcome(s, auth));

                // The batch loop takes the open auths on its first pass after a start.
                service.Stop();
                // The pause gives the old worker loops time to end before Start begins new ones.
                Thread.Sleep(500);
                service.Start();
                // WaitFor keeps reading the row until its status leaves OPENAUTH; the capture is
                // expected to succeed with CreditAddToBatch in the result.
                var row = CreditHandlerTests.WaitFor(s, auth.Id, x => x.Status != "OPENAUTH");
                Assert.Equal("SUCCESS", row.Status);
                Assert.Contains("CreditAddToBatch", row.TransactionResult);

                // An open auth whose id the gateway did not give fails at capture.
                var lost = Card(TransactionType.AUTH, 21.00m);
                lost.Status = CreditHandlerTransactionStatus.OPENAUTH;
                lost.TransactionId = "1";
                lost.CardSwipes.ForEach(service.GetCardDataType);
                lost.Id = service.SaveToDB(lost);
                service.Client.BatchTransactions(new List<TransactionData> { lost });
                Assert.Equal("FAILURE", s.Repository.GetTransaction(lost.Id).Status);
            });
        }

        [Fact]
        public void AHeartlandReversalUndoesASaleOnceAndReportsEachAttempt()
        {
            WithService(creditHandlerClientTypes.Heartland, (service, s) =>
            {
                var reversed = new ConcurrentQueue<string>();
                service.TransactionReversed += (o, e) => reversed.Enqueue(e);
                var sale = Submit(service, Card(TransactionType.SALE, 30.00m));
                Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(s, sale));

                // A reversal names the sale only by its gateway id; it carries no swipe.
                var reversal = Submit(service, new TransactionData { TransactionType = TransactionType.REVERSAL, TransactionMethod = TransactionMethod.CARD, TransactionId = sale.TransactionId });
                Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(s, reversal));
                // The first reversal must raise one event naming the sale id; a second reversal of
                // the same sale is expected to fail and report that the sale is reversed.
                Assert.Contains("Success: " + sale.TransactionId, reversed.Single());

                var again = Submit(service, new TransactionData { TransactionType = TransactionType.REVERSAL, TransactionMethod = TransactionMethod.CARD, TransactionId = sale.TransactionId });
                Assert.Equal("FAILURE", CreditHandlerTests.Outcome(s, again));
                Assert.Contains("is reversed", reversed.Last());
            });
        }

        [Fact]
        public void USATRefusesAReversalWithoutSendingIt()
        {
            WithService(creditHandlerClientTypes.USAT, (service, s) =>
            {
                var reversed = new ConcurrentQueue<string>();
                service.TransactionReversed += (o, e) => reversed.Enqueue(e);
                var sale = Submit(service, Card(TransactionType.SALE, 30.00m));
                Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(s, sale));

                // Under USAT the reversal is expected to fail as unsupported and to raise no
                // TransactionReversed event.
                var reversal = Submit(service, new TransactionData { TransactionType = TransactionType.REVERSAL, TransactionMethod = TransactionMethod.CARD, TransactionId = sale.TransactionId });
                Assert.Equal("FAILURE", CreditHandlerTests.Outcome(s, reversal));
                Assert.Contains("is unsupported", s.Repository.GetTransaction(reversal.Id).TransactionResult);
                Assert.Empty(reversed);
            });
        }

        [Fact]
        public void AHeartlandTokenIsMadeFromTheCardAndDeletedOnce()
        {
            WithService(creditHandlerClientTypes.Heartland, (service, s) =>
            {
                // Registering a bank card is expected to give a token starting with TK.
                // Unregistering it succeeds once, and a second unregister of the same token fails.
                var register = Submit(service, Card(TransactionType.REGISTER_TOKEN, 0m));
                Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(s, register));
                Assert.StartsWith("TK", register.Token);

                var unregister = Submit(service, new TransactionData { TransactionType = TransactionType.UNREGISTER_TOKEN, TransactionMethod = TransactionMethod.TOKEN, Token = register.Token });
                Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(s, unregister));
                var again = Submit(service, new TransactionData { TransactionType = TransactionType.UNREGISTER_TOKEN, TransactionMethod = TransactionMethod.TOKEN, Token = register.Token });
                Assert.Equal("FAILURE", CreditHandlerTests.Outcome(s, again));
            });
        }

        [Fact]
        public void USATRegistersTheStoredValueCardsTrackAsItsTokenOnceTheAccountIsKnown()
        {
            WithService(creditHandlerClientTypes.USAT, (service, s) =>
            {
                // USAT needs the account from a lookup before it registers the card; the token it
                // stores is then the card's raw track 2.
                var register = Card(TransactionType.REGISTER_TOKEN, 0m, StoredValueCard);
                register.StoredValueInfo = LookUp(service, s);
                Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(s, Submit(service, register)));
                Assert.Equal(register.CardSwipes[0].Track2, register.Token);
            });
        }

        #endregion Bank cards through Heartland and through USAT

        #region Stored value through USAT

        [Fact]
        public void AUSATStoredValueSaleLowersTheBalanceAtUSATAndARetryUnderANewIdChargesOnce()
        {
            WithService(creditHandlerClientTypes.USAT, (service, s) =>
            {
                Assert.Equal(25.00m, LookUp(service, s).Balance);

                var sale = Submit(service, Card(TransactionType.SALE, 4.50m, StoredValueCard));
                Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(s, sale));
                Assert.Equal(20.50m, sale.StoredValueInfo.Balance);
                Assert.Equal(4.50m, s.Repository.GetSale(sale.TransactionId).GrandTotal);
                Assert.Equal(20.50m, LookUp(service, s).Balance);

                // USAT asks for the sale again under a new id when its id is used.
                var retried = Card(TransactionType.SALE, 1.00m, StoredValueCard);
                // The sale's used id is given again; the retry is expected to get a new id and to
                // charge once: 20.50 - 1.00 = 19.50.
                retried.TransactionId = sale.TransactionId;
                Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(s, Submit(service, retried)));
                Assert.NotEqual(sale.TransactionId, retried.TransactionId);
                Assert.Equal(19.50m, LookUp(service, s).Balance);
            });
        }

        [Fact]
        public void AUSATCardFundedReloadChargesTheBankCardAtHeartlandThenReloadsAtUSAT()
        {
            WithService(creditHandlerClientTypes.USAT, (service, s) =>
            {
                // The first swipe is the stored-value card and the second is the bank card that
                // pays. The 10.00 is expected to be charged at Heartland and then reloaded at
                // USAT: 25.00 + 10.00 = 35.00.
                var reload = new TransactionData
                {
                    TransactionType = TransactionType.RELOAD,
                    TransactionMethod = TransactionMethod.CARD,
                    ReloadAmount = 10.00m,
                    CardSwipes = { Swipe(StoredValueCard), Swipe(ApprovedCard) },
                    StoredValueInfo = LookUp(service, s)
                };
                Assert.Equal("SUCCESS", CreditHandlerTests.Outcome(s, Submit(service, reload)));

                // The payment row is expected to be a Heartland success, and the pending reload
                // row is expected to record the credit-card payment type and that payment's id.
                var payment = s.Repository.GetTransaction(reload.ReloadTransactionId);
                Assert.Equal("SUCCESS", payment.Status);
                Assert.True(long.Parse(payment.TransactionId) > 1000000);
                Reload saved = s.Repository.GetPendingReloads().Single(x => x.TransactionId == reload.TransactionId);
                Assert.Equal(PaymentTypes.CREDIT_CARD, saved.PaymentTypeId);
                Assert.Equal(payment.TransactionId, saved.PaymentTransactionId);
                Assert.Equal(35.00m, LookUp(service, s).Balance);
            });
        }

        #endregion Stored value through USAT
    }
}
