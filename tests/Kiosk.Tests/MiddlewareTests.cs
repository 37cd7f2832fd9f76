/*
 * Runs the kiosk's back-office sync services against the stub back-office server, with a fresh
 * server and a fresh temporary database for each test. Run writes the server's URL, key and name
 * into the configuration and sets every worker interval to 0. It then calls the test's before
 * hook, starts the services, runs the test body and always stops the services. The hook must do
 * its work before Start so that the first worker pass sees its settings and rows. Tests check two
 * sides: the local repository, and what the server recorded, read through its /stub/ control
 * endpoints. Until polls each condition for up to ten seconds.
 */
using DataModel;
using DataModel.Repositories;
using Microsoft.AspNetCore.Builder;
using Newtonsoft.Json.Linq;
using Service.Configuration.Enums;
using Stubs.Devices;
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
    /// The back-office sync (006) as the program's start builds and starts it, against the
    /// back-office stand-in (stubs/Servers) on a free port of 127.0.0.1, one stand-in and one new
    /// database a test. Every worker is off but those a test switches on.
    /// </summary>
    public class MiddlewareTests
    {
        /// <summary>
        /// Key and Name are the values the stub server is created with. Run configures Key unless a
        /// test passes another key, and the provisioning test expects both values to be saved once
        /// provisioning succeeds.
        /// </summary>
        private const string Key = Stubs.Servers.BackOfficeServer.DefaultApiKey;
        private const string Name = Stubs.Servers.BackOfficeServer.DefaultName;
        /// <summary>
        /// One client is shared by every BackOffice instance and every test, and is used only for
        /// the stub's control endpoints.
        /// </summary>
        private static readonly HttpClient http = new HttpClient();

        /// <summary>
        /// The settings of the workers that an interval of 0 switches off.
        /// </summary>
        private static readonly string[] Workers =
        {
            SettingNames.MIDDLEWARE_PROVISIONING, SettingNames.MIDDLEWARE_SENDHEARTBEAT, SettingNames.MIDDLEWARE_UPDATEPRODUCTS,
            SettingNames.MIDDLEWARE_UPDATELOCATION, SettingNames.MIDDLEWARE_SENDSALES, SettingNames.MIDDLEWARE_SENDCOLLECTIONS,
            SettingNames.MIDDLEWARE_SENDMESSAGES, SettingNames.MIDDLEWARE_UPDATEADVERTISEMENTS, SettingNames.MIDDLEWARE_SENDRELOADS,
            SettingNames.MIDDLEWARE_UPDATEPROMOTIONS, SettingNames.MIDDLEWARE_UPDATENETWORKUSAGE
        };

        #region Helpers

        /// <summary>
        /// The back-office stand-in on a free port, with its control endpoints.
        /// </summary>
        private sealed class BackOffice : IDisposable
        {
            /// <summary>
            /// The running server is kept so that Dispose can stop it.
            /// </summary>
            private readonly WebApplication app;

            public string Url { get; }

            public BackOffice()
            {
                // StandIn.Start returns the running app and the port it bound. Run writes the URL
                // built from that port into MIDDLEWARE_URI.
                app = StandIn.Start(x => Stubs.Servers.BackOfficeServer.Create(x), out int port);
                Url = "http://127.0.0.1:" + port;
            }

            /// <summary>
            /// Control paths are relative to Url and sent with an empty body. The call blocks on
            /// .Result and throws on any non-success status, so a control call the stub rejects
            /// fails the test at once.
            /// </summary>
            public void Post(string control)
            {
                http.PostAsync(Url + control, null).Result.EnsureSuccessStatusCode();
            }

            public JsonNode Get(string control)
            {
                // Parses the whole response as JSON. The tests use it for /stub/state (failCount)
                // and /stub/catalogue.
                return JsonNode.Parse(http.GetStringAsync(Url + control).Result);
            }

            /// <summary>
            /// The bodies the kiosk sent of one kind (sales, reloads, collections, ...).
            /// </summary>
            public List<JsonNode> Received(string kind)
            {
                // Each recorded entry is an object whose "body" member holds what the kiosk sent.
                // The provisioning test reads ["request"] inside that body. The result is an empty
                // list when nothing of that kind was received.
                return Get("/stub/received/" + kind).AsArray().Select(x => x["body"]).ToList();
            }

            public void Dispose()
            {
                // Stops the server synchronously. Run disposes the database first, because the
                // using blocks unwind inner to outer.
                app.StopAsync().GetAwaiter().GetResult();
            }
        }

        /// <summary>
        /// Points the services of a new database at a new stand-in with the given key, switches
        /// every worker off, lets the test set more before the start, starts the services, runs
        /// the test and stops them whatever the outcome.
        /// </summary>
        private static void Run(Action<Services, BackOffice> before, Action<Services, BackOffice> test, string apiKey = Key)
        {
            // The server is created before the database so that its URL can be written into the
            // new database's configuration.
            using (var backOffice = new BackOffice())
            using (var db = new TempDatabase())
            {
                var services = db.Services;
                var config = services.Configuration;
                config.SetValue(SettingNames.MIDDLEWARE_URI, backOffice.Url + "/");
                config.SetValue(SettingNames.MIDDLEWARE_APIKEY, apiKey);
                config.SetValue(SettingNames.NAME, Name);
                // The pause and reboot settings default to 0 here. Only the error tests raise the
                // pause duration or the error count to check their effect.
                config.SetValue(SettingNames.MIDDLEWARE_THREADPAUSEDURATION, 0);
                config.SetValue(SettingNames.MIDDLEWARE_ERRORCOUNTTOREBOOT, 0);
                config.SetValue(SettingNames.MIDDLEWARE_TIMEOUTREBOOT, 0);
                foreach (var worker in Workers)
                {
                    // Every listed worker gets an interval of 0, so a test only sees the workers
                    // its before hook sets to a non-zero interval.
                    config.SetValue(worker, 0);
                }
                // The hook runs after the defaults and before Start, so its values override them,
                // and any rows it inserts exist by the first pass.
                before(services, backOffice);
                services.Start();
                try
                {
                    // Start must have created the middleware, because every test body reads
                    // s.Middleware.
                    Assert.NotNull(services.Middleware);
                    test(services, backOffice);
                }
                finally
                {
                    // Runs in finally, so a failed assertion still stops the services before the
                    // database and the server are disposed.
                    services.Stop();
                    // The worker loops end at their next wait.
                    Thread.Sleep(300);
                }
            }
        }

        /// <summary>
        /// Run with the sensor board read through a pseudo-terminal from its stand-in, probe 1 at
        /// 4 degrees.
        /// </summary>
        private static void RunWithBoard(Action<Services> before, Action<Services, BackOffice, SensorBoardDevice> test)
        {
            using (var pty = new PtyPair())
            {
                var board = new SensorBoardDevice(pty.DeviceEnd);
                // Probe 1 starts at 4 degrees. The metadata test expects this reading, and the
                // lockout test expects it to stay below the maximum of 8.
                board.SetTemperature(1, 4m);
                board.Start();
                try
                {
                    Run((s, b) =>
                    {
                        // The board settings are written first, so the test's hook can still
                        // override them.
                        s.Configuration.SetValue(SettingNames.DEVICES_SENSORBOARD, sensorBoardTypes.VE1015234);
                        s.Configuration.SetValue(SettingNames.DEVICES_SENSORBOARDPORT, pty.KioskEnd);
                        // The hook only gets the services, because the back-office server needs no
                        // setup in board tests.
                        before(s);
                    }, (s, b) => test(s, b, board));
                }
                finally
                {
                    // Runs after Run has returned, so the services are already stopped. The
                    // PtyPair is disposed after this.
                    board.Stop();
                }
            }
        }

        /// <summary>
        /// A pending item inserted before the start is posted by its worker, reaches the stand-in
        /// and is marked processed.
        /// </summary>
        private static void Posts(string interval, Action<EquipmentRepositorySqlite> insert, Func<EquipmentRepositorySqlite, int> pending, Func<BackOffice, bool> received)
        {
            Run((s, b) =>
            {
                // An interval of 1 makes the worker pass about once a second, as the comment in
                // the 500 test relies on.
                s.Configuration.SetValue(interval, 1);
                insert(s.Repository);
                // Checks that the insert really queued something, so the later wait for zero
                // pending items cannot pass on an empty queue.
                Assert.NotEqual(0, pending(s.Repository));
            }, (s, b) =>
            {
                // The item is first awaited as processed locally, and only then is the server's
                // record checked.
                Until(() => pending(s.Repository) == 0, "marked processed");
                Assert.True(received(b));
            });
        }

        private static void Until(Func<bool> condition, string what)
        {
            // SpinUntil returns false once 10000 ms pass without the condition holding, and the
            // message names what was awaited.
            Assert.True(SpinWait.SpinUntil(condition, 10000), "timed out waiting: " + what);
        }

        private static string Setting(Services services, string name)
        {
            // Reads the stored row straight from the repository. The result is null when no
            // setting of that name is stored, which the provisioning test uses to tell that no key
            // has been saved yet.
            return services.Repository.GetAllSettings().FirstOrDefault(x => x.Name == name)?.Value;
        }

        private static string Locked(Services services)
        {
            // Gives the sorted, comma-joined codes of the temp-locked products, e.g.
            // "P1001,P1002". An empty string means nothing is locked.
            return string.Join(",", services.Repository.GetProducts().Where(x => x.TempLock).Select(x => x.Code).OrderBy(x => x));
        }

        private static Sale NewSale(string transactionId)
        {
            // One item of product P1001 at 1.5, matching GrandTotal. The post tests look for the
            // TransactionId and the first item's ProductCode.
            return new Sale
            {
                TransactionId = transactionId,
                TransactionDate = DateTime.Now,
                PaymentTypeId = PaymentTypes.CASH,
                GrandTotal = 1.5m,
                SaleItems = new List<SaleItem> { new SaleItem { ProductCode = "P1001", ProductName = "Spring water 500 ml", Quantity = 1, Price = 1.5m } }
            };
        }

        #endregion

        #region Jobs

        [Fact]
        public void WithoutAKeyItProvisionsSavesTheKeyAndNameAndAsksForASoftReboot()
        {
            Run((s, b) =>
            {
                // Provisioning is the only worker switched on. The name is cleared here, and the
                // empty key is passed to Run below.
                s.Configuration.SetValue(SettingNames.MIDDLEWARE_PROVISIONING, 1);
                s.Configuration.SetValue(SettingNames.NAME, "");
                // The hold is set before Start, so the very first provisioning reply carries no
                // key.
                b.Post("/stub/provision/hold");
            }, (s, b) =>
            {
                bool softReboot = false;
                // The handler is attached after Start. The held provisioning cannot raise
                // SoftReboot before the release.
                s.SoftReboot += (o, e) => softReboot = true;

                // A reply without a key gives the activation code only.
                Until(() => s.Middleware.ActivationCode != null, "the activation code");
                Assert.False(softReboot);
                Assert.Null(Setting(s, SettingNames.MIDDLEWARE_APIKEY));

                // After the release the next reply carries the key and the name, which are saved
                // before SoftReboot is raised.
                b.Post("/stub/provision/release");
                Until(() => softReboot, "SoftReboot");
                Assert.Equal(Key, Setting(s, SettingNames.MIDDLEWARE_APIKEY));
                Assert.Equal(Name, Setting(s, SettingNames.NAME));
                // The request body the server recorded must carry the kiosk's equipment type.
                Assert.Equal(Services.EquipmentTypeId, (int)b.Received("provisions")[0]["request"]["equipmentTypeId"]);
            }, apiKey: "");
        }

        [Fact]
        public void OnePassOfTheProductWorkerStoresTheProductsAndThePendingPlanogram()
        {
            // An interval of 3600 gives exactly one pass during the test. LastProductUpdate leaves
            // MinValue once that pass has run.
            Run((s, b) => s.Configuration.SetValue(SettingNames.MIDDLEWARE_UPDATEPRODUCTS, 3600), (s, b) =>
            {
                Until(() => s.Middleware.LastProductUpdate != DateTime.MinValue, "the product pass");
                var products = s.Repository.GetProducts();
                // The stub's catalogue holds eight products and eight planogram slots.
                Assert.Equal(8, products.Count);
                var iceCream = products.Single(x => x.Code == "P3001");
                Assert.Equal(3.25m, iceCream.Price);
                Assert.Equal(1.2m, iceCream.Cost);
                Assert.Equal(0.07m, iceCream.TaxRate1);
                Assert.Equal("Freezer", iceCream.Area);
                Assert.Equal("2000000000060", iceCream.Barcodes);

                // The server's slots wait as inactive rows until they are applied.
                var slots = s.Repository.GetPlanogramSlots(false);
                Assert.Equal(8, slots.Count);
                Assert.Equal("P3001", slots.Single(x => x.SlotNum == 6).ProductCode);
                Assert.Equal(10, slots.Single(x => x.SlotNum == 6).Par);
                // Two product images come with their data files stored.
                Assert.Equal(2, s.Repository.GetProductImages().Count(x => x.DataFile != null));

                // A newer image on the server is fetched once, not again on every pass.
                string before = s.Repository.GetProductImage("P2001", "Thumbnail").DataFileId;
                // The test relies on the first ProductImages entry of the catalogue being the
                // P2001 thumbnail. It gives that entry a later LastUpdated and puts the list back.
                var images = b.Get("/stub/catalogue")["ProductImages"];
                images[0]["LastUpdated"] = "2025-01-01T00:00:00";
                http.PutAsync(b.Url + "/stub/catalogue/ProductImages", new StringContent(images.ToJsonString())).Result.EnsureSuccessStatusCode();
                // Called directly on the test thread, because the 3600 interval will not bring
                // another pass in time.
                s.Middleware.UpdateProductImages();
                string fetched = s.Repository.GetProductImage("P2001", "Thumbnail").DataFileId;
                Assert.NotEqual(before, fetched);
                // A second call finds no newer date, so the stored DataFileId stays the one
                // fetched above.
                s.Middleware.UpdateProductImages();
                Assert.Equal(fetched, s.Repository.GetProductImage("P2001", "Thumbnail").DataFileId);
            });
        }

        [Fact]
        public void ThePromotionWorkerStoresThePromotionsWithTheirProducts()
        {
            Run((s, b) => s.Configuration.SetValue(SettingNames.MIDDLEWARE_UPDATEPROMOTIONS, 1), (s, b) =>
            {
                // An interval of 1, so the sleep below spans at least one more pass over the same
                // four promotions.
                Until(() => s.Repository.GetPromos().Count == 4, "the promotions");
                // A second pass changes nothing.
                Thread.Sleep(1500);
                var promotions = s.Repository.GetPromos();
                Assert.Equal(4, promotions.Count);
                // The four promotions link to five products in all.
                Assert.Equal(5, s.Repository.GetPromotionProducts().Count);
                var lunch = promotions.Single(x => x.PromotionCode == 103);
                Assert.Equal(PromotionTypes.DiscountedBundle, lunch.PromotionTypeId);
                Assert.Equal(8m, lunch.Adjustment);
                Assert.Equal("Amount", lunch.AdjustmentType);
                // Promotion 103 links three products, sorted here by code.
                Assert.Equal(new[] { "P1001", "P2001", "P4001" }, lunch.PromotionProducts.Select(x => x.ProductCode).OrderBy(x => x));
                // Categories are stored as a JSON array string.
                Assert.Equal("[\"Frozen\"]", promotions.Single(x => x.PromotionCode == 104).Categories);
            });
        }

        [Fact]
        public void TheAdvertisementWorkerStoresTheAdvertisementsWithTheirFiles()
        {
            Run((s, b) => s.Configuration.SetValue(SettingNames.MIDDLEWARE_UPDATEADVERTISEMENTS, 3600), (s, b) =>
            {
                // Waits until all three advertisements have their data file attached, not just
                // their rows.
                Until(() => s.Repository.GetAdvertisements().Count(x => x.DataFile != null) == 3, "the advertisements and their files");
                var ads = s.Repository.GetAdvertisements();
                Assert.Equal(AdvertisementTypes.Screensaver, ads.Single(x => x.Id == 2).AdvertisementType);
                foreach (var file in b.Get("/stub/catalogue")["DataFiles"].AsArray())
                {
                    // For each catalogue file, its base64 Data decoded must equal the bytes stored
                    // on the one advertisement with that DataFileGuid.
                    Assert.Equal(Convert.FromBase64String((string)file["Data"]), ads.Single(x => x.DataFileGuid == (string)file["DataFileGuid"]).DataFile.Data);
                }
            });
        }

        [Fact]
        public void APendingSaleIsPostedAndMarkedProcessed()
        {
            // The server's copy must keep the TransactionId and the sale's items.
            Posts(SettingNames.MIDDLEWARE_SENDSALES, r => r.UpsertSale(NewSale("T-1")), r => r.GetAllPendingSales().Count,
                b => b.Received("sales").Any(x => (string)x["TransactionId"] == "T-1" && (string)x["SaleItems"][0]["ProductCode"] == "P1001"));
        }

        [Fact]
        public void APendingReloadIsPostedAndMarkedProcessed()
        {
            // A credit-card reload of 10 is posted, and the decimal amount is checked on the
            // server's side.
            Posts(SettingNames.MIDDLEWARE_SENDRELOADS,
                r => r.UpsertReload(new Reload { TransactionId = "R-1", TransactionDate = DateTime.Now, ReloadAmount = 10m, PaymentTypeId = PaymentTypes.CREDIT_CARD, PaymentTransactionId = "PT-1" }),
                r => r.GetPendingReloads().Count,
                b => b.Received("reloads").Any(x => (string)x["TransactionId"] == "R-1" && (decimal)x["ReloadAmount"] == 10m));
        }

        [Fact]
        public void ACashCollectionIsPostedWithItsDenominationsAndMarkedProcessed()
        {
            // The collection date is five minutes ago, and each bill was accepted one or two hours
            // before it.
            var collected = DateTime.Now.AddMinutes(-5);
            // Two bills of 5 and one of 1 must come out as a Denominations entry with Denomination
            // 5 and Quantity 2.
            Posts(SettingNames.MIDDLEWARE_SENDCOLLECTIONS,
                r => r.UpsertBills(new List<Bill>
                {
                    new Bill { AcceptedDate = collected.AddHours(-2), Denomination = 5, CollectionDate = collected },
                    new Bill { AcceptedDate = collected.AddHours(-1), Denomination = 5, CollectionDate = collected },
                    new Bill { AcceptedDate = collected.AddHours(-1), Denomination = 1, CollectionDate = collected }
                }),
                r => r.GetPendingCollections().Count,
                b => b.Received("collections").Any(x => x["Denominations"].AsArray().Any(d => (int)d["Denomination"] == 5 && (int)d["Quantity"] == 2)));
        }

        [Fact]
        public void AMessageAndAnAlertArePostedAndMarkedProcessed()
        {
            // The EMAIL lands in the message queue and the EQUIPMENTALERT in the event queue. The
            // pending count adds both, and the server records them under "messages" and "events".
            Posts(SettingNames.MIDDLEWARE_SENDMESSAGES,
                r =>
                {
                    r.AddMessage(MessageTypes.EMAIL, "ops@example.com", "Low stock", "Slot 6 is low");
                    r.AddMessage(MessageTypes.EQUIPMENTALERT, null, "Door open", "The door is open");
                },
                r => r.GetPendingMessages().Count + r.GetPendingEvents().Count,
                b => b.Received("messages").Any(x => (string)x["Subject"] == "Low stock") && b.Received("events").Any(x => (string)x["Subject"] == "Door open"));
        }

        [Fact]
        public void ADeviceAlertIsPostedAsAnEvent()
        {
            Run((s, b) =>
            {
                s.Configuration.SetValue(SettingNames.MIDDLEWARE_SENDMESSAGES, 1);
                // The UCB port is a path that does not exist, so its initialisation fails and the
                // alert is posted through the message worker.
                s.Configuration.SetValue(SettingNames.DEVICES_UCBPORT, "/nonexistent/ucb");
            }, (s, b) => Until(() => b.Received("events").Any(x => (string)x["Body"] == "UCB failed to initialize"), "the UCB alert"));
        }

        [Fact]
        public void HeartbeatCommandsRunADataSyncAndAskForASoftRebootOrAReboot()
        {
            // Commands queued on the stub reach the kiosk through the heartbeat reply. The
            // interval of 1 sends a heartbeat about once a second.
            Run((s, b) => s.Configuration.SetValue(SettingNames.MIDDLEWARE_SENDHEARTBEAT, 1), (s, b) =>
            {
                bool softReboot = false, reboot = false;
                s.SoftReboot += (o, e) => softReboot = true;
                s.Reboot += (o, e) => reboot = true;

                // DataSync fills both the products and the advertisements, even though their own
                // workers are off.
                b.Post("/stub/command/DataSync");
                Until(() => s.Repository.GetProducts().Count == 8 && s.Repository.GetAdvertisements().Count == 3, "the DataSync");
                // Weather is read by its Location member. A null Weather becomes an empty object,
                // so the condition stays false until it arrives.
                Until(() => (string)JObject.FromObject(s.Middleware.Weather ?? new object())["Location"] == "Springfield", "the weather");
                Assert.False(softReboot || reboot);

                // A SoftReboot command must raise only SoftReboot, and HardReboot then raises
                // Reboot.
                b.Post("/stub/command/SoftReboot");
                Until(() => softReboot, "SoftReboot");
                Assert.False(reboot);

                b.Post("/stub/command/HardReboot");
                Until(() => reboot, "Reboot");
            });
        }

        [Fact]
        public void AProbeAboveItsMaxLocksItsAreaAndBackDownUnlocksIt()
        {
            RunWithBoard(s =>
            {
                // Probe 1 watches the Cooler area with a maximum of 8. Temperatures are logged
                // every interval of 1, and the shutdown setting is 0.
                s.Configuration.SetValue(SettingNames.MIDDLEWARE_UPDATEPRODUCTS, 3600);
                s.Configuration.SetValue(SettingNames.TEMPMONITOR_1_AREAS, "Cooler");
                s.Configuration.SetValue(SettingNames.TEMPMONITOR_1_MAX, 8);
                s.Configuration.SetValue(SettingNames.TEMPMONITOR_1_SHUTDOWN, 0);
                s.Configuration.SetValue(SettingNames.TEMPERATURELOGINTERVAL, 1);
            }, (s, b, board) =>
            {
                // The product pass starts the lockout watcher.
                Until(() => s.Middleware.LastProductUpdate != DateTime.MinValue, "the product pass");
                Assert.Equal("", Locked(s));

                board.SetTemperature(1, 12m);
                // 12 is above the maximum of 8, so the five Cooler products are locked.
                Until(() => Locked(s) == "P1001,P1002,P1003,P2001,P2002", "the cooler's products locked");

                // 5 is at or below 8 again, so the lock is lifted.
                board.SetTemperature(1, 5m);
                Until(() => Locked(s) == "", "the cooler's products unlocked");
            });
        }

        [Fact]
        public void TheMetadataCarriesTheSensorBoardTemperatures()
        {
            RunWithBoard(s => { }, (s, b, board) =>
            {
                board.SetTemperature(2, -1.5m);
                // The metadata is sent only after the monitor has read the new value, or probe 2
                // might still show an older reading.
                Until(() => s.TemperatureMonitor.GetTemperatures()[2] == -1.5m, "the board's reading");
                Assert.True(s.Middleware.UpdateMetadata());
                // Temperatures arrive as a JSON string keyed by probe number. It is parsed again
                // to read probes 1 and 2.
                var temperatures = JsonNode.Parse((string)b.Received("metadata").Last()["Temperatures"]);
                Assert.Equal(4m, (decimal)temperatures["1"]);
                Assert.Equal(-1.5m, (decimal)temperatures["2"]);
            });
        }

        #endregion

        #region Errors

        [Fact]
        public void AWrongKeyStopsTheWorkers()
        {
            Run((s, b) => s.Configuration.SetValue(SettingNames.MIDDLEWARE_SENDHEARTBEAT, 1), (s, b) =>
            {
                // With the wrong key the server refuses the calls, and Middleware.Unauthorized
                // becomes true.
                Until(() => s.Middleware.Unauthorized, "Unauthorized");
                // The refused heartbeat's log entry is written after Unauthorized is set.
                Thread.Sleep(500);
                // Heartbeat log rows are counted, and after 2.5 s they must not have grown, even
                // though the interval of 1 would otherwise add more.
                int heartbeats = s.Repository.GetMiddleware().Count(x => x.Type == "Heartbeat");
                Thread.Sleep(2500);
                Assert.Equal(heartbeats, s.Repository.GetMiddleware().Count(x => x.Type == "Heartbeat"));
            }, apiKey: "wrong-key");
        }

        [Fact]
        public void A500PausesThePostForThreadPauseDurationMinutes()
        {
            Run((s, b) =>
            {
                s.Configuration.SetValue(SettingNames.MIDDLEWARE_SENDSALES, 1);
                // A pause of 1 is expected to hold the post for a minute. The stub answers the
                // next api/sales call with a 500.
                s.Configuration.SetValue(SettingNames.MIDDLEWARE_THREADPAUSEDURATION, 1);
                s.Repository.UpsertSale(NewSale("T-500"));
                b.Post("/stub/fail/1?path=api/sales");
            }, (s, b) =>
            {
                // failCount falls to 0 once the stub has served the failure.
                Until(() => (int)b.Get("/stub/state")["failCount"] == 0, "the 500");
                // Without the pause, the next pass a second later would post it.
                Thread.Sleep(2500);
                // The sale is still pending and nothing has reached the server.
                Assert.Single(s.Repository.GetAllPendingSales());
                Assert.Empty(b.Received("sales"));
            });
        }

        [Fact]
        public void AnErrorCountReachingErrorCountToRebootAsksForAReboot()
        {
            Run((s, b) =>
            {
                s.Configuration.SetValue(SettingNames.MIDDLEWARE_SENDSALES, 1);
                // With an error count of 1, the single 500 is enough to raise Reboot. The pause
                // stays 0 from Run, so a later pass can post the sale.
                s.Configuration.SetValue(SettingNames.MIDDLEWARE_ERRORCOUNTTOREBOOT, 1);
                s.Repository.UpsertSale(NewSale("T-500"));
                b.Post("/stub/fail/1?path=api/sales");
            }, (s, b) =>
            {
                bool reboot = false;
                s.Reboot += (o, e) => reboot = true;
                Until(() => reboot, "Reboot");
                // The call that asks for the reboot is still made.
                Until(() => s.Repository.GetAllPendingSales().Count == 0, "the sale posted");
            });
        }

        [Fact]
        public void A500OnPromotionsKeepsTheStoredPromotions()
        {
            Run((s, b) => s.Configuration.SetValue(SettingNames.MIDDLEWARE_UPDATEPROMOTIONS, 1), (s, b) =>
            {
                Until(() => s.Repository.GetPromos().Count == 4, "the promotions");
                // After the stored promotions exist, the next Promotions call fails. One second
                // later the four rows must still be there.
                b.Post("/stub/fail/1?path=api/Promotions");
                Until(() => (int)b.Get("/stub/state")["failCount"] == 0, "the 500");
                Thread.Sleep(1000);
                Assert.Equal(4, s.Repository.GetPromos().Count);
            });
        }

        #endregion
    }
}
