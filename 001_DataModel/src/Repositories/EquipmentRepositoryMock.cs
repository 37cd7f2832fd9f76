/*
 * Stands in for IEquipmentRepository with no storage behind it: the constructor sets up nothing
 * and no field holds state, so every instance behaves the same. Every method that returns a value,
 * including the bool and int upserts, throws NotImplementedException, so any read, lookup or
 * id-returning write fails at the call. The void write, mark and remove methods return at once
 * without effect, letting code that only records or clears data run to completion.
 * RemoveMiddleware, RemovePlanogramSlots and UpsertMiddleware are the void exceptions and throw
 * too. No call order matters, since nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using DataModel;
using System.Xml.Serialization;
using System.Data.Entity;

namespace DataModel.Repositories
{
    /// <summary>
    /// Fits wherever an IEquipmentRepository is expected; code run against it must avoid every path
    /// that reads from the repository.
    /// </summary>
    public class EquipmentRepositoryMock : IEquipmentRepository
    {

        /// <summary>
        /// Takes no dependencies and opens no database, so it can be created anywhere, including
        /// where no Entity Framework context exists.
        /// </summary>
        public EquipmentRepositoryMock()
        {
        }
        /// <summary>
        /// Throws whatever SavingFromOtherDatabase is; no bool result is ever produced.
        /// </summary>
        public bool AddLanguages(List<Language> languages, bool SavingFromOtherDatabase)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before using any argument. A call made through IEquipmentRepository takes its
        /// optional-parameter defaults from the interface's declaration, not from the empty strings
        /// and null given here.
        /// </summary>
        public bool AddMessage(MessageTypes messageType, string recipient, string subject, string body = "", Sale sale = null, string dataFileGuid = "")
        {
            throw new NotImplementedException();
        }

        public List<Sale> AllSales()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws for both preSale values, so no inventory status can be obtained from this class.
        /// </summary>
        public PARInventoryStatus CheckInventory(PlanogramSlot pogItem, bool preSale = false)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Returns without effect; with nothing stored there is no content to clear.
        /// </summary>
        public void ClearContent()
        {
        }

        public Token GetAccountFingerprint(Token accountId)
        {
            throw new NotImplementedException();
        }

        public List<Advertisement> GetAdvertisements()
        {
            throw new NotImplementedException();
        }

        public List<Language> GetAllLanguages()
        {
            throw new NotImplementedException();
        }

        public List<Sale> GetAllPendingSales()
        {
            throw new NotImplementedException();
        }

        public List<Setting> GetAllSettings()
        {
            throw new NotImplementedException();
        }

        public Balance GetBalanceByHash(string hash)
        {
            throw new NotImplementedException();
        }

        public DataFile GetDataFile(string dataFileId)
        {
            throw new NotImplementedException();
        }

        public List<string> GetDataFileDownloadList(List<string> dataFileGuids)
        {
            throw new NotImplementedException();
        }

        public List<Token> GetFingerprints()
        {
            throw new NotImplementedException();
        }

        public DateTime GetLastCollection()
        {
            throw new NotImplementedException();
        }

        public DateTime GetLastSalePostedDate()
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Overloaded: a string argument picks this version, while GetMiddleware() with no argument
        /// picks the DateTime? version below; both throw.
        /// </summary>
        public Middleware GetMiddleware(string ReferenceId)
        {
            throw new NotImplementedException();
        }

        public List<Middleware> GetMiddleware(DateTime? createdBefore = null)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// All five filters are optional and ignored, as the call throws before reading them.
        /// </summary>
        public List<Stats> GetNetworkUsage(DateTime? createdDate = null, DateTime? createdBefore = null, bool? createdIsNull = null, string keyContains = null, TimeframeTypes? timeframe = null)
        {
            throw new NotImplementedException();
        }

        public List<Transaction> GetOfflineCCReloads()
        {
            throw new NotImplementedException();
        }

        public List<Transaction> GetOfflineReloads()
        {
            throw new NotImplementedException();
        }

        public List<Transaction> GetOfflineSales()
        {
            throw new NotImplementedException();
        }

        public List<Transaction> GetOpenAuthSales()
        {
            throw new NotImplementedException();
        }

        public List<Bill> GetPendingCollections()
        {
            throw new NotImplementedException();
        }

        public List<Message> GetPendingEvents()
        {
            throw new NotImplementedException();
        }

        public List<Message> GetPendingMessages()
        {
            throw new NotImplementedException();
        }

        public List<Reload> GetPendingReloads()
        {
            throw new NotImplementedException();
        }

        public PlanogramSlot GetPlanogramSlot(int slotNum, bool? active)
        {
            throw new NotImplementedException();
        }

        public List<PlanogramSlot> GetPlanogramSlots(bool? active)
        {
            throw new NotImplementedException();
        }

        public Product GetProduct(string productCode)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Overloaded on the image type, as an ImageTypes value or as a string; both versions
        /// throw.
        /// </summary>
        public ProductImage GetProductImage(string productCode, ImageTypes imageType)
        {
            throw new NotImplementedException();
        }

        public ProductImage GetProductImage(string productCode, string imageType)
        {
            throw new NotImplementedException();
        }

        public List<ProductImage> GetProductImages()
        {
            throw new NotImplementedException();
        }

        public List<Product> GetProducts()
        {
            throw new NotImplementedException();
        }

        public List<Promotion> GetPromos()
        {
            throw new NotImplementedException();
        }

        public List<PromotionProduct> GetPromotionProducts()
        {
            throw new NotImplementedException();
        }

        public Transaction GetReloadTransaction(int reloadTransactionId)
        {
            throw new NotImplementedException();
        }

        public Sale GetSale(string TransactionId)
        {
            throw new NotImplementedException();
        }

        public List<Transaction> GetSplitTransaction(string TransactionId)
        {
            throw new NotImplementedException();
        }

        public Transaction GetTransaction(int Id)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws, so no lock state can be read back even after SetTempLockByAreas or
        /// ResetTempLocks, which keep nothing.
        /// </summary>
        public bool IsTempProbeLocked(List<string> areaNames)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// Throws before using cutoff; no transactions are returned or changed.
        /// </summary>
        public List<Transaction> MarkAbandonedTransactions(DateTime cutoff)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The MarkPending methods return at once and change nothing, so a caller's later
        /// GetPending call still throws rather than returning an empty list.
        /// </summary>
        public void MarkPendingCollectionsCollected()
        {
        }

        public void MarkPendingCollectionsComplete(List<Bill> bills)
        {
        }

        public void MarkPendingMessagesComplete(List<Message> messages)
        {
        }

        public void MarkPendingReloadsComplete(List<Reload> reloads)
        {
        }

        public void MarkPendingSalesComplete(List<Sale> sales)
        {
        }

        /// <summary>
        /// The empty Remove methods accept any argument, null or empty included, and ignore it
        /// without throwing.
        /// </summary>
        public void RemoveAccountFingerprint(string accountId)
        {
        }

        public void RemoveAdvertisements(List<Advertisement> advertisements)
        {
        }

        public void RemoveDataFile(DataFile datafile)
        {
        }

        /// <summary>
        /// Unlike the neighbouring Remove methods, this one throws instead of doing nothing.
        /// </summary>
        public void RemoveMiddleware(List<Middleware> middlewares)
        {
            throw new NotImplementedException();
        }

        public void RemoveNetworkUsage(List<Stats> networkUsage)
        {
        }

        /// <summary>
        /// Throws as well, so removing planogram slots fails while UpsertPlanogramSlot below
        /// returns quietly.
        /// </summary>
        public void RemovePlanogramSlots(List<PlanogramSlot> RemovePlanogramSlot)
        {
            throw new NotImplementedException();
        }

        public void RemoveProducts(List<Product> products)
        {
        }

        public void RemovePromos(List<Promotion> promos)
        {
        }

        public void RemovePromotionProducts(List<PromotionProduct> PromotionProducts)
        {
        }

        public void ResetTempLocks()
        {
        }

        /// <summary>
        /// Ignores areaNames and locked, so IsTempProbeLocked still throws afterwards.
        /// </summary>
        public void SetTempLockByAreas(List<string> areaNames, bool locked)
        {
        }

        /// <summary>
        /// Both settings writes return bool and so throw, unlike the void upserts around them.
        /// </summary>
        public bool UpdateSettings(List<Setting> settings)
        {
            throw new NotImplementedException();
        }

        /// <summary>
        /// The empty void Upsert methods discard their argument; nothing written through them can
        /// be read back.
        /// </summary>
        public void UpsertAdvertisement(Advertisement advertisement)
        {
        }

        public void UpsertBalance(Balance balance)
        {
        }

        public void UpsertBills(List<Bill> bills)
        {
        }

        public void UpsertDataFile(DataFile datafile)
        {
        }

        public void UpsertDisplayograms(List<Displayogram> displayograms)
        {
        }

        public void UpsertFingerprint(Token token)
        {
        }

        /// <summary>
        /// The only void Upsert here that throws, so middleware can be neither written nor removed.
        /// </summary>
        public void UpsertMiddleware(Middleware middleware)
        {
            throw new NotImplementedException();
        }

        public void UpsertNetworkUsage(List<Stats> networkUsage)
        {
        }

        public void UpsertPlanogramSlot(PlanogramSlot planogramSlot)
        {
        }

        /// <summary>
        /// Throws rather than returning an id, so code that needs the stored row's number cannot
        /// run against this class; the other int upserts below do the same.
        /// </summary>
        public int UpsertProduct(Product product)
        {
            throw new NotImplementedException();
        }

        public void UpsertProductImages(List<ProductImage> productImages)
        {
        }

        public int UpsertPromos(Promotion promotion)
        {
            throw new NotImplementedException();
        }

        public int UpsertReload(Reload reload)
        {
            throw new NotImplementedException();
        }

        public int UpsertSale(Sale sale)
        {
            throw new NotImplementedException();
        }

        public bool UpsertSetting(Setting setting)
        {
            throw new NotImplementedException();
        }

        public int UpsertTransaction(Transaction transaction)
        {
            throw new NotImplementedException();
        }
    }

}
