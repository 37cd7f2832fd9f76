using DataModel;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.CreditHandler;
using Service.Device;
using Service.Session;
using Stubs.Devices;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Xunit;

namespace Kiosk.Tests
{
    /// <summary>
    /// The Swipe credit client (SwipeVeCash with a VeCashCard) on the UPT1000 terminal, built as
    /// the start builds it for CreditHandler.Client = Swipe, with the terminal on a pseudo-terminal
    /// to the stand-in terminal (stubs/Devices) and the cash card on its stand-in server. One
    /// class in the credit handler's collection: the service keeps its cancellation source in a
    /// static field, so two services in one process must not run at once.
    /// </summary>
    [Collection("CreditHandler")]
    public class SwipeTests : IClassFixture<StoredValueStandIns>
    {
        private const string ApprovedCard = "4111111111111111";
        private const string DeclinedCard = "4000000000000002";
        private const string StoredValueCard = "CC0000000001";
        private const string AdaId = "a1000000-0000-0000-0000-000000000001";
        private static readonly string[] Open = { "SUBMITTED", "PROCESSING" };
        private readonly StoredValueStandIns standIns;

        public SwipeTests(StoredValueStandIns standIns)
        {
            this.standIns = standIns;
        }

        #region Helpers

        /// <summary>
        /// What a test works with: the stand-in terminal, the kiosk's terminal, the client and its
        /// credit handler service on a new database, and the swipes the client raised.
        /// </summary>
        private class Rig
        {
            public Upt1000Device StandIn;
            public ICastlesTerminal Terminal;
            public SwipeVeCash Swipe;
            public CreditHandlerService Service;
            public Services Services;
            public BlockingCollection<CardData> Swipes = new BlockingCollection<CardData>();

            /// <summary>
            /// Swipes a card at the stand-in terminal and returns the card the client raised.
            /// </summary>
            public CardData SwipeCard(string number)
            {
                StandIn.Swipe(number);
                Assert.True(Swipes.TryTake(out CardData card, 10000), "no CardSwiped");
                return card;
            }
        }

        /// <summary>
        /// Runs a test on a started credit handler service whose client is made as the start makes
        /// it for CreditHandler.Client = Swipe, over a UPT1000 on a pty to a new stand-in terminal;
        /// stops them whatever the outcome.
        /// </summary>
        private void WithTerminal(Action<Rig> test, Action<ServiceConfiguration> settings = null)
        {
            using (var db = new TempDatabase())
            using (var pty = new PtyPair())
            {
                var kiosk = new Rig { StandIn = new Upt1000Device(pty.DeviceEnd) { HeartbeatMs = 300 }, Services = db.Services };
                kiosk.StandIn.Start();
                var config = db.Services.Configuration;
                config.SetValue(SettingNames.NAME, "kiosk1");
                config.SetValue(SettingNames.CREDITHANDLER_CLIENT, creditHandlerClientTypes.Swipe);
                config.SetValue(SettingNames.DEVICES_CASTLESTERMINAL, castlesTerminalTypes.UPT1000);
                config.SetValue(SettingNames.DEVICES_UPT1000PORT, pty.KioskEnd);
                config.SetValue(SettingNames.CREDITHANDLER_CASHCARD_URI, standIns.CashCardUrl);
                config.SetValue(SettingNames.STOREDVALUECARD_WEBTOKEN, "kiosk-cashcard-token");
                config.SetValue(SettingNames.CREDITHANDLER_CASHCARD_PREFIX, "CC,GC");
                settings?.Invoke(config);
                var devices = new DeviceService();
                devices.AddDevice(new MockMagneticStripeReader());
                devices.AddDevice(new UPT1000(config.GetValue(SettingNames.DEVICES_UPT1000PORT)));
                devices.StartAll();
                var msr = devices.GetDevice<IMagneticStripeReader>();
                kiosk.Terminal = devices.GetDevice<ICastlesTerminal>();
                kiosk.Service = new CreditHandlerService(devices, config, db.Services.Repository);
                var heartland = new Heartland(msr, kiosk.Service, config);
                var veCashCard = new VeCashCard(kiosk.Service, heartland, new USAT(msr, kiosk.Service, config, heartland), config);
                kiosk.Swipe = new SwipeVeCash(kiosk.Terminal, kiosk.Service, config, new SessionService(), veCashCard);
                kiosk.Swipe.CardSwiped += (s, card) => kiosk.Swipes.Add(card);
                kiosk.Service.SetCreditHandlerClient(kiosk.Swipe);
                kiosk.Service.Start();
                try
                {
                    test(kiosk);
                }
                finally
                {
                    kiosk.Service.Stop();
                    devices.StopAll();
                    kiosk.StandIn.Stop();
                    // The worker loops end at their next wait; let them go before the next service.
                    Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// A sale of one item at the given price, paid with the card the terminal raised, submitted
        /// to the credit handler service as the kiosk submits it.
        /// </summary>
        private static TransactionData Sell(Rig kiosk, CardData card, decimal price)
        {
            var transaction = new TransactionData
            {
                TransactionType = TransactionType.SALE,
                TransactionMethod = TransactionMethod.CARD,
                CardSwipes = { card },
                Sale = new Sale
                {
                    TransactionDate = DateTime.Now,
                    PaymentTypeId = card.CardType == CardType.STORED_VALUE ? PaymentTypes.STORED_VALUE : PaymentTypes.CREDIT_CARD,
                    GrandTotal = price,
                    SaleItems = new List<SaleItem> { new SaleItem { ProductCode = "P1", ProductName = "Water", Quantity = 1, Price = price } }
                }
            };
            kiosk.Service.SubmitTransaction(transaction);
            return transaction;
        }

        /// <summary>
        /// The stored row once the transaction has left SUBMITTED and PROCESSING, or after 20 s.
        /// </summary>
        private static Transaction Outcome(Rig kiosk, TransactionData transaction)
        {
            var deadline = DateTime.Now.AddSeconds(20);
            Transaction row = kiosk.Services.Repository.GetTransaction(transaction.Id);
            while (Open.Contains(row.Status) && DateTime.Now < deadline)
            {
                Thread.Sleep(100);
                row = kiosk.Services.Repository.GetTransaction(transaction.Id);
            }
            return row;
        }

        /// <summary>
        /// The settings as the database holds them, as the next start reads them.
        /// </summary>
        private static ServiceConfiguration Stored(Rig kiosk)
        {
            var stored = new ServiceConfiguration(kiosk.Services.Repository);
            stored.LoadFromDB();
            return stored;
        }

        #endregion Helpers

        #region The terminal

        [Fact]
        public void TheTerminalsSerialNumberIsReadAndTheTimeoutsRaisedToTheSwipeMinimum()
        {
            WithTerminal(kiosk =>
            {
                Assert.True(SpinWait.SpinUntil(() => Stored(kiosk).GetValue(SettingNames.SESSIONTIMEOUT, 0) == 120, 10000));
                Assert.Equal("12345", kiosk.Terminal.SerialNumber);
                Assert.Equal("1.0.0", kiosk.Terminal.Version);
                Assert.Equal(120, Stored(kiosk).GetValue(SettingNames.CREDITHANDLER_TRANSACTIONTIMEOUTSECONDS, 0));
            });
        }

        [Fact]
        public void ACardSwipedAtTheTerminalRaisesCardSwipedAsABankOrAStoredValueCard()
        {
            WithTerminal(kiosk =>
            {
                var bank = kiosk.SwipeCard(ApprovedCard);
                Assert.Equal(CardType.CREDIT, bank.CardType);
                Assert.Equal("Credit", bank.Track2Masked);

                var storedValue = kiosk.SwipeCard(StoredValueCard);
                Assert.Equal(CardType.STORED_VALUE, storedValue.CardType);
                Assert.Equal(StoredValueCard, storedValue.Track2);
            });
        }

        [Fact]
        public void AHeartbeatCopiesTheTerminalsLimitsIntoTheCartsSettings()
        {
            WithTerminal(kiosk =>
            {
                kiosk.StandIn.MaxVends = 7;
                kiosk.StandIn.MaxAmount = 3250;
                Assert.True(SpinWait.SpinUntil(() => Stored(kiosk).GetValue(SettingNames.SHOPPINGCART_MAXQUANTITY, 0) == 7, 10000));
                Assert.Equal(32.50m, Stored(kiosk).GetValue(SettingNames.SHOPPINGCART_MAXAMOUNT, 0m));
            });
        }

        [Fact]
        public void ATerminalConnectedWithTheAciIsOnlineAndOneThatLostItOffline()
        {
            WithTerminal(kiosk =>
            {
                kiosk.StandIn.AciConnected = false;
                Assert.True(SpinWait.SpinUntil(() => kiosk.Terminal.Offline, 10000));
                Assert.False(kiosk.Terminal.Status());

                kiosk.StandIn.AciConnected = true;
                Assert.True(SpinWait.SpinUntil(() => !kiosk.Terminal.Offline, 10000));
                Assert.True(kiosk.Terminal.Status());
            });
        }

        #endregion The terminal

        #region Sales

        [Fact]
        public void ABankCardSaleApprovedAtTheTerminalIsStoredAsSuccessAndADeclinedOneAsFailure()
        {
            WithTerminal(kiosk =>
            {
                var sale = Sell(kiosk, kiosk.SwipeCard(ApprovedCard), 12.50m);
                var row = Outcome(kiosk, sale);
                Assert.Equal("SUCCESS", row.Status);
                Assert.Contains("CARD TYPE:VISA", row.TransactionResult);
                Assert.Contains("CARD(LAST4):1111", row.TransactionResult);
                Assert.Equal(12.50m, kiosk.Services.Repository.GetSale(sale.TransactionId).GrandTotal);

                var declined = Sell(kiosk, kiosk.SwipeCard(DeclinedCard), 12.50m);
                row = Outcome(kiosk, declined);
                Assert.Equal("FAILURE", row.Status);
                Assert.StartsWith("FAILURE DECLINED", row.TransactionResult);
            });
        }

        [Fact]
        public void AStoredValueSaleSwipedAtTheTerminalLowersTheBalanceAtTheCashCardServer()
        {
            WithTerminal(kiosk =>
            {
                decimal before = standIns.Balance(standIns.CashCardUrl, "token", StoredValueCard);
                var sale = Sell(kiosk, kiosk.SwipeCard(StoredValueCard), 2.50m);
                Assert.Equal("SUCCESS", Outcome(kiosk, sale).Status);
                Assert.Equal(before - 2.50m, standIns.Balance(standIns.CashCardUrl, "token", StoredValueCard));
                Assert.Equal(before - 2.50m, sale.StoredValueInfo.Balance);
                Assert.NotNull(kiosk.Services.Repository.GetSale(sale.TransactionId));
            });
        }

        [Fact]
        public void AReloadThatCannotBeSentFailsAndIsSavedAsFailed()
        {
            WithTerminal(kiosk =>
            {
                // A cash reload whose account was never looked up: its load cannot be built.
                var reload = new TransactionData { TransactionType = TransactionType.RELOAD, TransactionMethod = TransactionMethod.CASH, ReloadAmount = 5.00m };
                kiosk.Service.SubmitTransaction(reload);
                Assert.Equal("FAILURE", Outcome(kiosk, reload).Status);

                // A cash reload that the cash-card service cannot be reached for.
                var unsent = new TransactionData { TransactionType = TransactionType.RELOAD, TransactionMethod = TransactionMethod.CASH, ReloadAmount = 5.00m, StoredValueInfo = new AccountInfo { Barcode = "CC0000000001" } };
                kiosk.Service.SubmitTransaction(unsent);
                Assert.Equal("FAILURE", Outcome(kiosk, unsent).Status);
            }, config => config.SetValue(SettingNames.CREDITHANDLER_CASHCARD_URI, "http://127.0.0.1:1/"));
        }

        #endregion Sales

        #region Slips

        [Fact]
        public void ADemoCardOf6396IsAStoredValuePaymentWithoutTokenization()
        {
            WithTerminal(kiosk =>
            {
                Assert.True(kiosk.Service.IsBarcodePayment("6396990000000001"));
            }, config => config.SetValue(SettingNames.CREDITHANDLER_CASHCARD_TOKENIZATION, false));
        }

        [Fact]
        public void ASearchFindingAHolderWithNoAccountsLeftSucceeds()
        {
            WithTerminal(kiosk =>
            {
                // Bob's only card moves into Ada's accounts.
                var merge = new TransactionData { Barcode = "CC0000000002", StoredValueInfo = new AccountInfo { AccountHolderId = AdaId, PinNumber = "1234", PinNumberMergingAccount = "4321" } };
                kiosk.Swipe.StoredValueAddNewCardToAccount(merge);
                Assert.True(kiosk.Swipe.isNewCardAddedToAccount);

                var search = new TransactionData { TransactionType = TransactionType.BALANCE_INQUIRY, StoredValueInfo = new AccountInfo { SearchEntry = "bob@example.com", PinNumber = "4321" } };
                search.Id = kiosk.Service.SaveToDB(search);
                kiosk.Swipe.StoredValueSearchAccount(search);
                Assert.Equal(CreditHandlerTransactionStatus.SUCCESS, search.Status);
                Assert.Equal("SUCCESS", kiosk.Services.Repository.GetTransaction(search.Id).Status);
                Assert.Equal("Bob", search.StoredValueInfo.FirstName);
            });
        }

        #endregion Slips
    }
}
