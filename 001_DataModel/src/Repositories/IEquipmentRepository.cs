using System;
using System.Collections.Generic;

namespace DataModel.Repositories
{
    /// <summary>
    /// Equipment Repository interface.
    /// </summary>
    public interface IEquipmentRepository
    {
        #region Advertisement
        /// <summary>
        /// Gets all advertisement
        /// </summary>
        /// <returns></returns>
        List<Advertisement> GetAdvertisements();

        /// <summary>
        /// Creates/updates an advertisement row.
        /// </summary>
        /// <param name="advertisement"></param>
        void UpsertAdvertisement(Advertisement advertisement);

        /// <summary>
        /// Remove an advertisement rows.
        /// </summary>
        /// <param name="advertisements"></param>
        void RemoveAdvertisements(List<Advertisement> advertisements);
        #endregion

        #region Balance
        /// <summary>
        /// Gets a balance by token hash.
        /// </summary>
        /// <param name="hash"></param>
        /// <returns></returns>
        Balance GetBalanceByHash(string hash);

        /// <summary>
        /// Creates/updates a balance row.
        /// </summary>
        /// <param name="balance"></param>
        void UpsertBalance(Balance balance);
        #endregion

        #region Bill
        /// <summary>
        /// Updates/create collected bills.
        /// </summary>
        /// <param name="bills"></param>
        void UpsertBills(List<Bill> bills);

        /// <summary>
        /// Last collected date.
        /// </summary>
        /// <returns></returns>
        DateTime GetLastCollection();

        /// <summary>
        /// Gets pending collected bills.
        /// </summary>
        /// <returns></returns>
        List<Bill> GetPendingCollections();

        /// <summary>
        /// Marks all the collections in the state of upload
        /// </summary>        
        void MarkPendingCollectionsCollected();

        /// <summary>
        /// Marks pending collected bills complete.
        /// </summary>
        /// <param name="bills"></param>
        void MarkPendingCollectionsComplete(List<Bill> bills);
        #endregion

        #region DataFile
        /// <summary>
        /// Gets datafile download list
        /// </summary>
        /// <param name="dataFileGuids"></param>
        /// <returns></returns>
        List<string> GetDataFileDownloadList(List<string> dataFileGuids);

        /// <summary>
        /// Creates/updates a datafile row. 
        /// </summary>
        /// <param name="datafile"></param>
        void UpsertDataFile(DataFile datafile);

        /// <summary>
        /// Removes a datafile row.
        /// </summary>
        /// <param name="datafile"></param>
        void RemoveDataFile(DataFile datafile);

        /// <summary>
        /// Get Datafile by reference key
        /// </summary>
        /// <param name="dataFileId"></param>
        /// <returns></returns>
        DataFile GetDataFile(string dataFileId);
        #endregion

        #region Fingerprint
        /// <summary>
        /// Retrieves all fingerprint records.
        /// </summary>
        /// <returns></returns>
        List<Token> GetFingerprints();

        /// <summary>
        /// Retrieves associated fingerprint record.
        /// </summary>
        /// <returns></returns>
        Token GetAccountFingerprint(Token fingerprint);

        /// <summary>
        /// Creates/updates a fingerprint record.
        /// </summary>
        /// <param name="fingerprint"></param>
        void UpsertFingerprint(Token fingerprint);

        /// <summary>
        /// Removes an account's fingerprint record
        /// </summary>
        /// <param name="accountId"></param>
        void RemoveAccountFingerprint(string accountId);
        #endregion

        #region Language

        /// <summary>
        /// Gets all language translation rows.
        /// </summary>
        /// <returns></returns>
        List<Language> GetAllLanguages();

        /// <summary>
        /// Adds translations
        /// </summary>
        /// <param name="languages"></param>
        /// <returns></returns>
        bool AddLanguages(List<Language> languages, bool SavingFromOtherDatabase);
        #endregion

        #region Message
        /// <summary>
        /// Creates a message (logs).
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="recipient"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="sale"></param>
        /// <returns></returns>
        bool AddMessage(MessageTypes messageType, string recipient, string subject, string body = "", Sale sale = null, string dataFileGuid = "");
        /// <summary>
        /// Gets pending message that needs to be sent.
        /// </summary>
        /// <returns></returns>
        List<Message> GetPendingMessages();
        /// <summary>
        /// This returns the same Message type as GetPendingMessages, but it is a separate query.
        /// The shown contract does not say which rows count as events.
        /// </summary>
        List<Message> GetPendingEvents();

        /// <summary>
        /// Marks pending messages as complete.
        /// </summary>
        /// <param name="messages"></param>
        void MarkPendingMessagesComplete(List<Message> messages);
        #endregion

        #region PlanogramSlot
        /// <summary>
        /// Gets all planogram slot rows.
        /// </summary>
        /// <param name="active">True returns active slots, no means inactive, and null means both.</param>
        /// <returns></returns>
        List<PlanogramSlot> GetPlanogramSlots(bool? active);

        /// <summary>
        /// Gets a Planogram slot.
        /// </summary>
        /// <param name="slotNum"></param>
        /// <param name="active">True returns active slots, no means inactive, and null means both.</param>
        /// <returns></returns>
        PlanogramSlot GetPlanogramSlot(int slotNum, bool? active);

        /// <summary>
        /// Creates/updates a Planogram slot row.
        /// </summary>
        /// <param name="planogramSlot"></param>
        void UpsertPlanogramSlot(PlanogramSlot planogramSlot);
        /// <summary>
        /// Removes a list of Planogram slots.
        /// </summary>
        /// <param name="RemovePlanogramSlot"></param>
        void RemovePlanogramSlots(List<PlanogramSlot> RemovePlanogramSlot);
        #endregion

        #region Product
        /// <summary>
        /// Gets all product rows.
        /// </summary>
        /// <returns></returns>
        List<Product> GetProducts();

        /// <summary>
        /// Gets a product row.
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        Product GetProduct(string productCode);

        /// <summary>
        /// Remove a product row.
        /// </summary>
        /// <param name="products"></param>
        void RemoveProducts(List<Product> products);
        /// <summary>
        /// Unlike the other product members, this returns an int. UpsertSale, UpsertReload,
        /// UpsertTransaction and UpsertPromos do the same, while most other upserts return void.
        /// </summary>
        int UpsertProduct(Product product);
        #endregion

        #region Product Temp Lock
        /// <summary>
        /// Reset all temp locks
        /// </summary>
        void ResetTempLocks();
        /// <summary>
        /// Set temp lock by areas
        /// </summary>
        /// <param name="areaNames"></param>
        void SetTempLockByAreas(List<string> areaNames, bool locked);
        /// <summary>
        /// Check if the probe is locked
        /// </summary>
        /// <param name="areaNames"></param>
        /// <returns></returns>
        bool IsTempProbeLocked(List<string> areaNames);
        #endregion

        #region ProductImage
        /// <summary>
        /// Gets all product image rows.
        /// </summary>
        /// <returns></returns>
        List<ProductImage> GetProductImages();

        /// <summary>
        /// Gets a product image.
        /// </summary>
        /// <param name="productCode"></param>
        /// <param name="imageType"></param>
        /// <returns></returns>
        ProductImage GetProductImage(string productCode, string imageType);

        /// <summary>
        /// Updates/creates product images.
        /// </summary>
        /// <param name="productImages"></param>
        void UpsertProductImages(List<ProductImage> productImages);
        #endregion

        #region Reload
        /// <summary>
        /// Creates/updates a reload row.  
        /// For the mobile app, each reload adds "x" days, reloadValue and quarantinedValue.
        /// The mobile app, can also keep a running balance locally.
        /// </summary>
        /// <param name="reload"></param>
        /// <returns></returns>
        int UpsertReload(Reload reload);

        /// <summary>
        /// Gets pending reloads that still need to be sent.
        /// </summary>
        /// <returns></returns>
        List<Reload> GetPendingReloads();

        /// <summary>
        /// Marks pending reloads complete.
        /// </summary>
        /// <param name="reloads"></param>
        void MarkPendingReloadsComplete(List<Reload> reloads);
        #endregion

        #region Sale
        /// <summary>
        /// Retrieves the date of the last record from the sales table.
        /// </summary>
        /// <returns></returns>
        DateTime GetLastSalePostedDate();

        /// <summary>
        /// Retrieves the pending collected sale records.
        /// </summary>
        /// <returns></returns>
        List<Sale> GetAllPendingSales();

        /// <summary>
        /// Marks the corresponding sale records as collected.
        /// </summary>
        /// <param name="sales"></param>
        void MarkPendingSalesComplete(List<Sale> sales);

        /// <summary>
        /// Creates/updates a sale record.  The mobile app, will always do a create, with its array of sale records.
        /// </summary>
        /// <param name="sale"></param>
        /// <returns></returns>
        int UpsertSale(Sale sale);

        /// <summary>
        /// Retrieves all sale records.
        /// </summary>
        /// <returns></returns>
        List<Sale> AllSales();

        /// <summary>
        /// Retrieves a sale record by transaction id.
        /// </summary>
        /// <param name="TransactionId"></param>
        /// <returns></returns>
        Sale GetSale(string TransactionId);
        #endregion

        #region Settings
        /// <summary>
        /// Gets equipment settings. Updates equipment settings if needed.
        /// </summary>
        /// <returns></returns>
        List<Setting> GetAllSettings();

        /// <summary>
        /// Creates/updates as single setting.
        /// </summary>
        /// <param name="setting"></param>
        /// <returns>bool</returns>
        bool UpsertSetting(Setting setting);

        /// <summary>
        /// Updates group of settings
        /// </summary>
        /// <param name="settings"></param>
        /// <returns></returns>
        bool UpdateSettings(List<Setting> settings);
        #endregion

        #region Transaction
        /// <summary>
        /// Creates/updates a transaction row.
        /// </summary>
        /// <param name="transaction"></param>
        /// <returns></returns>
        int UpsertTransaction(Transaction transaction);
        /// <summary>
        /// Get all transactions that have been abandoned. Will also mark all retrieved as abandoned and error=2
        /// </summary>
        /// <returns></returns>
        List<Transaction> MarkAbandonedTransactions(DateTime cutoff);
        /// <summary>
        /// Retrieves offline cc reload transactions.
        /// </summary>
        /// <returns></returns>
        List<Transaction> GetOfflineCCReloads();

        /// <summary>
        /// Retrieves offline reload transactions.
        /// </summary>
        /// <returns></returns>
        List<Transaction> GetOfflineReloads();
        /// <summary>
        /// Get Offline Sales (all payment types). 
        /// </summary>
        /// <returns></returns>
        List<Transaction> GetOfflineSales();
        /// <summary>
        /// Retrieves all open auth transactions.
        /// </summary>
        /// <returns></returns>
        List<Transaction> GetOpenAuthSales();
        /// <summary>
        /// Gets an offline cc reload details by transaction id.
        /// </summary>
        /// <param name="reloadTransactionId"></param>
        /// <returns></returns>
        Transaction GetReloadTransaction(int reloadTransactionId);

        /// <summary>
        /// Gets split transaction details.
        /// </summary>
        /// <param name="TransactionId"></param>
        /// <returns></returns>
        List<Transaction> GetSplitTransaction(string TransactionId);
        /// <summary>
        /// Retrieves a transaction.
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        Transaction GetTransaction(int Id);
        #endregion

        #region Equipment Application Methods
        /// <summary>
        /// Returns inventory information for a specified planogram slot pogitem.
        /// </summary>
        /// <param name="pogItem"></param>
        /// <param name="preSale"></param>
        /// <returns></returns>
        PARInventoryStatus CheckInventory(PlanogramSlot pogItem, bool preSale = false);
        /// <summary>
        /// Deletes rows from sales, messages, and balance tables.
        /// </summary>
        void ClearContent();
        #endregion

        #region Promos
        /// <summary>
        /// Gets all of the local Promotion rows.
        /// </summary>
        /// <returns></returns>
        List<Promotion> GetPromos();

        /// <summary>
        /// Gets all of the local PromoProduct rows.
        /// </summary>
        /// <returns></returns>
        List<PromotionProduct> GetPromotionProducts();

        /// <summary>
        /// Removes the requested local Promotion rows.
        /// </summary>
        /// <param name="promos">Local Promotion rows to remove.</param>
        void RemovePromos(List<Promotion> promos);

        /// <summary>
        /// Adds and updates the local Promotion rows.
        /// </summary>
        /// <param name="promotion">Local Promotion row to add or update.</param>
        /// <returns></returns>
        int UpsertPromos(Promotion promotion);
        /// <summary>
        /// This is the counterpart to RemovePromos for the rows returned by GetPromotionProducts.
        /// </summary>
        void RemovePromotionProducts(List<PromotionProduct> PromotionProducts);
        #endregion

        #region Network Usage
        /// <summary>
        /// Retrieves network usage.
        /// </summary>
        /// <param name="createdDate"></param>
        /// <returns></returns>
        List<Stats> GetNetworkUsage(DateTime? createdDate = null, DateTime? createdBefore = null, bool? createdIsNull = null, string keyContains = null, TimeframeTypes? timeframe = null);
        /// <summary>
        /// Removes the supplied network usage.
        /// </summary>
        /// <param name="networkUsage"></param>
        void RemoveNetworkUsage(List<Stats> networkUsage);
        /// <summary>
        /// Updates or creates network usage.
        /// </summary>
        /// <param name="networkUsage"></param>
        void UpsertNetworkUsage(List<Stats> networkUsage);
        #endregion

        #region Middleware
        /// <summary>
        /// This takes one record, while RemoveMiddleware takes a list.
        /// </summary>
        void UpsertMiddleware(Middleware middleware);
        /// <summary>
        /// This finds a single record by its reference id. A call passing a literal null is
        /// ambiguous with the overload below, because null converts to both string and DateTime?,
        /// so it will not compile. Cast the null to the intended parameter type.
        /// </summary>
        Middleware GetMiddleware(string ReferenceId);
        void RemoveMiddleware(List<Middleware> middlewares);
        /// <summary>
        /// Because every parameter is optional, GetMiddleware() with no arguments binds here and
        /// leaves createdBefore null. Pass a cutoff date to restrict the result to records created
        /// before that date.
        /// </summary>
        List<Middleware> GetMiddleware(DateTime? createdBefore = null);
        #endregion

    }
}
