/*
 * Exercises the repository directly against a fresh temporary database in each test, with no
 * workers started. Most tests follow one pattern: write rows, read them back through the
 * repository's queries, and check what marking, replacing or clearing leaves behind. The queues
 * (sales, messages and events, reloads, collections) hold rows as pending until the matching Mark
 * call receives the rows read back. Other tests check upsert keys (hash, fingerprint value, server
 * id, reference id), ClearContent, product-image replacement and slot inventory.
 */
using DataModel;
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using Xunit;

namespace Kiosk.Tests
{
    public class RepositoryTests
    {
        /// <summary>
        /// Each item has price 1.75 and tax id T1, and the product code doubles as its name.
        /// GrandTotal stays 3.5 however many codes are given.
        /// </summary>
        private static Sale NewSale(string id, params string[] productCodes)
        {
            return new Sale
            {
                TransactionId = id,
                TransactionDate = DateTime.Now,
                GrandTotal = 3.5m,
                PaymentTypeId = PaymentTypes.CREDIT_CARD,
                SaleItems = productCodes.Select(p => new SaleItem { ProductCode = p, ProductName = p, Quantity = 1, Price = 1.75m, TaxId1 = "T1" }).ToList()
            };
        }

        [Fact]
        public void SalesQueueUntilMarkedCompleteAndAStoredSaleTakesANewLine()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                var sale = NewSale("S1", "P1");
                // UpsertSale returns the new row's id, which is never 0.
                int id = repository.UpsertSale(sale);
                Assert.NotEqual(0, id);

                var update = NewSale("S1", "P1", "P2");
                update.Id = id;
                // An upsert carrying that Id returns the same id. The single pending sale then
                // holds P1 and P2, each once.
                Assert.Equal(id, repository.UpsertSale(update));

                var pending = repository.GetAllPendingSales();
                Assert.Equal(new[] { "P1", "P2" }, pending.Single().SaleItems.Select(x => x.ProductCode).OrderBy(x => x));
                // Takes the list that was read back, and nothing is left pending afterwards.
                repository.MarkPendingSalesComplete(pending);
                Assert.Empty(repository.GetAllPendingSales());
            }
        }

        [Fact]
        public void MessagesAndEventsQueueApartAndCarryTheSaleAsSaleDTO()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                // A receipt email with a sale is queued. The same type with a recipient that is
                // not an email address is refused with false.
                Assert.True(repository.AddMessage(MessageTypes.RECEIPTEMAIL, "someone@example.com", "Receipt", sale: NewSale("S2", "P1")));
                Assert.False(repository.AddMessage(MessageTypes.RECEIPTEMAIL, "not an address", "Receipt"));
                // An equipment alert needs no recipient and carries its sale in the event's Sale
                // field.
                Assert.True(repository.AddMessage(MessageTypes.EQUIPMENTALERT, null, "Door open", "body", NewSale("S3", "P9")));

                var messages = repository.GetPendingMessages();
                // For messages the sale goes into Body as JSON. Here CREDIT_CARD comes out as
                // PaymentTypeId 2, and the tax key is spelled TaxID1.
                var body = JObject.Parse(messages.Single().Body);
                Assert.Equal("S2", (string)body["TransactionId"]);
                Assert.Equal(2, (int)body["PaymentTypeId"]);
                Assert.Equal("T1", (string)body["SaleItems"][0]["TaxID1"]);

                var events = repository.GetPendingEvents();
                Assert.Equal("P9", (string)JObject.Parse(events.Single().Sale)["SaleItems"][0]["ProductCode"]);
                // One call marks both lists, messages and events together.
                repository.MarkPendingMessagesComplete(messages.Concat(events).ToList());
                Assert.Empty(repository.GetPendingMessages());
                Assert.Empty(repository.GetPendingEvents());
            }
        }

        [Fact]
        public void ReloadsAndCollectionsQueueUntilMarkedComplete()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                repository.UpsertReload(new Reload { TransactionId = "R1", TransactionDate = DateTime.Now, ReloadAmount = 5, PaymentTypeId = PaymentTypes.CASH });
                var reloads = repository.GetPendingReloads();
                Assert.Equal(5, reloads.Single().ReloadAmount);
                repository.MarkPendingReloadsComplete(reloads);
                Assert.Empty(repository.GetPendingReloads());

                // Bills without a CollectionDate are not pending collections.
                repository.UpsertBills(new List<Bill> { new Bill { AcceptedDate = DateTime.Now, Denomination = 5 }, new Bill { AcceptedDate = DateTime.Now.AddSeconds(1), Denomination = 10 } });
                Assert.Empty(repository.GetPendingCollections());
                // Stamps all of them with one shared CollectionDate, after which both are pending:
                // 5 + 10 = 15.
                repository.MarkPendingCollectionsCollected();
                var collections = repository.GetPendingCollections();
                Assert.Equal(15, collections.Sum(x => x.Denomination));
                Assert.Single(collections.Select(x => x.CollectionDate).Distinct());
                repository.MarkPendingCollectionsComplete(collections);
                Assert.Empty(repository.GetPendingCollections());
            }
        }

        [Fact]
        public void OfflineTransactionsAreFoundByTypeAndMethodAndAbandonedOnesFail()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                var sale = new Transaction { TransactionType = "SALE", Status = "SUBMITTED", TransactionDate = DateTime.Now.AddHours(-2) };
                // UpsertTransaction writes the new Id back onto the object passed in.
                repository.UpsertTransaction(sale);
                Assert.NotEqual(0, sale.Id);
                repository.UpsertTransaction(new Transaction { TransactionType = "RELOAD", TransactionMethod = "CARD", Status = "PROCESSING", TransactionDate = DateTime.Now });
                repository.UpsertTransaction(new Transaction { TransactionType = "RELOAD", TransactionMethod = "CASH", Status = "SUBMITTED", TransactionDate = DateTime.Now });
                repository.UpsertTransaction(new Transaction { TransactionType = "SALE", Status = "SUCCESS", TransactionDate = DateTime.Now });

                // In this data, the offline sale is the SUBMITTED SALE, the card reload the
                // PROCESSING one, and the cash reload the SUBMITTED one. The SUCCESS sale is not
                // counted.
                Assert.Equal(sale.Id, repository.GetOfflineSales().Single().Id);
                Assert.Equal("CARD", repository.GetOfflineCCReloads().Single().TransactionMethod);
                Assert.Equal("CASH", repository.GetOfflineReloads().Single().TransactionMethod);

                // With a cutoff one hour back, only the sale dated two hours ago is returned. It
                // is set to FAILURE and leaves the offline list.
                Assert.Equal(sale.Id, repository.MarkAbandonedTransactions(DateTime.Now.AddHours(-1)).Single().Id);
                Assert.Equal("FAILURE", repository.GetTransaction(sale.Id).Status);
                Assert.Empty(repository.GetOfflineSales());
            }
        }

        [Fact]
        public void BalancesAreKeptByHash()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                // The same hash updates the one row, so 10 becomes 7.5. An unknown hash gives
                // null.
                repository.UpsertBalance(new Balance { Hash = "h", AccountId = "A", Amount = 10 });
                repository.UpsertBalance(new Balance { Hash = "h", AccountId = "A", Amount = 7.5m, Attributes = "{}" });
                Assert.Equal(7.5m, repository.GetBalanceByHash("h").Amount);
                Assert.Null(repository.GetBalanceByHash("other"));
            }
        }

        [Fact]
        public void AFingerprintSentAgainWithoutItsKeyKeepsTheKey()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                repository.UpsertFingerprint(new Token { Value = "v", Key = "k", KeyType = "FingerPrint" });
                // The second upsert has no Key, yet the stored key "k" is kept.
                repository.UpsertFingerprint(new Token { Value = "v", KeyType = "FingerPrint" });
                Assert.Equal("k", repository.GetAccountFingerprint(new Token { Value = "v", KeyType = "FingerPrint" }).Key);
            }
        }

        [Fact]
        public void ClearContentEmptiesTheCatalogueAndKeepsTheSales()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                repository.UpsertProduct(new Product { Code = "P1", Name = "Cola", Price = 1 });
                repository.UpsertDataFile(new DataFile { Id = Guid.NewGuid().ToString(), Data = new byte[] { 1 } });
                repository.UpsertSale(NewSale("S1", "P1"));

                // ClearContent removes the products. The pending sale survives.
                repository.ClearContent();
                Assert.Empty(repository.GetProducts());
                Assert.Single(repository.GetAllPendingSales());
            }
        }

        [Fact]
        public void ProductImagesFollowTheListWithTheirDataFiles()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                string first = Guid.NewGuid().ToString(), second = Guid.NewGuid().ToString(), refreshed = Guid.NewGuid().ToString();
                repository.UpsertDataFile(new DataFile { Id = first, Data = new byte[] { 1 } });
                repository.UpsertDataFile(new DataFile { Id = second, Data = new byte[] { 2 } });
                repository.UpsertProductImages(new List<ProductImage>
                {
                    new ProductImage { ProductCode = "P1", ImageType = "Thumbnail", DataFileId = first, LastUpdated = DateTime.Now },
                    new ProductImage { ProductCode = "P2", ImageType = "Thumbnail", DataFileId = second, LastUpdated = DateTime.Now },
                });

                repository.UpsertDataFile(new DataFile { Id = refreshed, Data = new byte[] { 3 } });
                // The second list replaces the first. P2 is dropped, P1 takes the refreshed file
                // and P3 is added.
                repository.UpsertProductImages(new List<ProductImage>
                {
                    new ProductImage { ProductCode = "P1", ImageType = "Thumbnail", DataFileId = refreshed, LastUpdated = DateTime.Now.AddMinutes(1) },
                    new ProductImage { ProductCode = "P3", ImageType = "Thumbnail", DataFileId = second, LastUpdated = DateTime.Now },
                });

                var images = repository.GetProductImages().OrderBy(x => x.ProductCode).ToList();
                Assert.Equal(new[] { "P1", "P3" }, images.Select(x => x.ProductCode));
                Assert.Equal(refreshed, images[0].DataFileId);
                // After the replacement, GetDataFile returns null for the second file.
                Assert.Null(repository.GetDataFile(second));
            }
        }

        [Fact]
        public void MiddlewareLogEntriesWithOneReferenceAddUp()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                repository.UpsertMiddleware(new Middleware { ReferenceId = "R", Type = "GetProduct", Response = "a", Duration = 120 });
                // Both rows share ReferenceId "R" and merge: durations 120 + 80 = 200, responses
                // "a" + "b" = "ab", two attempts.
                repository.UpsertMiddleware(new Middleware { ReferenceId = "R", Type = "GetProduct", Response = "b", Duration = 80 });

                var entry = repository.GetMiddleware("R");
                Assert.Equal(200, entry.Duration);
                Assert.Equal("ab", entry.Response);
                Assert.Equal(2, entry.NumAttempts);
                // A null date returns the single merged entry.
                Assert.Single(repository.GetMiddleware((DateTime?)null));
            }
        }

        [Fact]
        public void AdvertisementsKeepTheServersIdAndBringTheirDataFile()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                string file = Guid.NewGuid().ToString();
                repository.UpsertDataFile(new DataFile { Id = file, Data = new byte[] { 9 } });
                repository.UpsertAdvertisement(new Advertisement { Id = 42, Title = "Ad", DataFileGuid = file, AdvertisementType = AdvertisementTypes.CarouselImage });
                // Id 42 comes from the caller and is kept, so the second upsert updates the title
                // of the same row.
                repository.UpsertAdvertisement(new Advertisement { Id = 42, Title = "Ad 2", DataFileGuid = file, AdvertisementType = AdvertisementTypes.CarouselImage });

                var ad = repository.GetAdvertisements().Single();
                Assert.Equal(42, ad.Id);
                Assert.Equal("Ad 2", ad.Title);
                Assert.Equal(new byte[] { 9 }, ad.DataFile.Data);

                // Removing an advertisement that is not stored fails to the caller.
                Assert.Throws<System.Data.Entity.Infrastructure.DbUpdateConcurrencyException>(() => repository.RemoveAdvertisements(new List<Advertisement> { new Advertisement { Id = 7 } }));
                repository.RemoveAdvertisements(new List<Advertisement> { ad });
                Assert.Empty(repository.GetAdvertisements());
            }
        }

        [Fact]
        public void InventoryCountsOnlyTheSalesOfItsSlot()
        {
            using (var db = new TempDatabase())
            {
                var repository = db.Services.Repository;
                var sale = NewSale("S1", "P1", "P2");
                // The barcodes A1 and A12 share the A1 prefix.
                sale.SaleItems[0].ScannedBarcode = "A1";
                sale.SaleItems[1].ScannedBarcode = "A12";
                repository.UpsertSale(sale);

                // With Par 2, the expected ToFillValue of 1 counts one sale for slot 1 since the
                // fill date a day ago, and the slot is not out of stock.
                var status = repository.CheckInventory(new PlanogramSlot { SlotNum = 1, Par = 2, ProductCode = "P1", FillDate = DateTime.Now.AddDays(-1) });
                Assert.Equal(1, status.ToFillValue);
                Assert.False(status.OutOfStock);
            }
        }
    }
}
