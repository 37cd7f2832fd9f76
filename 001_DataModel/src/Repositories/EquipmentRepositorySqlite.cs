/*
 * Keeps the equipment's local records in a SQLite database through Entity Framework:
 * advertisements, balances, bills, data files, tokens, languages, messages, planogram slots,
 * products and their images, reloads, sales, settings, transactions, promotions, usage stats and
 * middleware calls. Each query or save runs in a new EfDbContext built from the connection string
 * given to the constructor. That context is disposed before the method returns, so returned
 * entities are detached, and the removal methods that take entities attach them to a fresh context
 * first. Many methods log exceptions through NLog and return null, 0, false or a sentinel date
 * instead of throwing. Some methods call others, such as UpsertMiddleware raising an alert through
 * AddMessage.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using DataModel;
using NLog;
using System.Data.Entity.Migrations;
using System.ComponentModel.DataAnnotations;
using DataModel.Extensions;
using Common;

namespace DataModel.Repositories
{
    /// <summary>
    /// The Entity Framework Sqlite repository for the equipment data
    /// </summary>
    public class EquipmentRepositorySqlite : IEquipmentRepository
    {
        /// <summary>
        /// NLog logger named after this class. Catch blocks across the class pass the caught
        /// exception here, together with CommonValues.UNHANDLED_EXCEPTION_MSG or a method-specific
        /// text.
        /// </summary>
        private Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Set once by the constructor and passed to every EfDbContext the class creates. It is not
        /// checked, so a bad value only shows when a method first opens a context.
        /// </summary>
        private string connectionString = string.Empty;
        /// <summary>
        /// Read only by UpsertMiddleware. When non-empty, it is parsed with Int32.Parse, and an
        /// attempt count above it raises an equipment alert. Null or empty turns the check off, and
        /// a non-numeric value throws inside UpsertMiddleware's try and is logged there.
        /// </summary>
        public string MaxAttempt;
        /// <summary>
        /// Initializes a new instance of the <see cref="EquipmentRepositorySqlite"/> class.
        /// </summary>
        /// <param name="connectionString">The connection string.</param>
        public EquipmentRepositorySqlite(string connectionString)
        {
            // Only stores the string. No connection is opened here, so the instance holds no
            // database resources between calls.
            this.connectionString = connectionString;
        }

        #region Advertising
        /// <summary>
        /// Gets the advertisements stored in the Advertisement Table
        /// </summary>
        /// <returns>List os <see cref="Advertisement"/> </returns>
        public List<Advertisement> GetAdvertisements()
        {
            // Stays null when the query throws, so callers get null on failure but an empty list
            // when the table has no rows.
            List<Advertisement> ads = null;
            try
            {
                using (var conext = new EfDbContext(connectionString))
                {
                    // Include loads each ad's DataFile in the same query, so the navigation
                    // property is already filled when the ads leave the using block and the
                    // context is disposed.
                    ads = conext.Advertisements.Include(x => x.DataFile).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return ads;
        }

        /// <summary>
        /// Removes the advertisements from the Advertisements Table. If an advertisements does not exist the save fails and the caller gets the exception
        /// </summary>
        /// <param name="advertisements">List of <see cref="Advertisement"/></param>
        /// <exception cref="ArgumentNullException">Thrown when advertisements is null</exception>
        public void RemoveAdvertisements(List<Advertisement> advertisements)
        {
            // The check runs before any context is opened, and nothing below sits in a try, so
            // errors from Attach or SaveChanges reach the caller rather than the log.
            if (advertisements == null)
                throw new ArgumentNullException();

            using (var context = new EfDbContext(connectionString))
            {
                foreach (var ad in advertisements)
                {
                    // Ads from a caller come from an earlier, disposed context. Attaching puts
                    // each one into this context as unchanged, so RemoveRange can then mark it
                    // deleted.
                    context.Advertisements.Attach(ad);
                }

                context.Advertisements.RemoveRange(advertisements);
                // One SaveChanges writes all the deletes together. An empty list reaches here and
                // writes nothing.
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Inserts the advertisements into the Advertisements table If it does not exist or if it does update it
        /// </summary>
        /// <param name="advertisements">List of <see cref="Advertisement"/></param>
        /// <exception cref="ArgumentNullException">Thrown when advertisements is null</exception>
        public void UpsertAdvertisement(Advertisement advertisement)
        {
            // Unlike the removal above, the lookup and save sit inside a try, so after the null
            // check any failure is logged and the method returns normally.
            if (advertisement == null)
                throw new ArgumentNullException();

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // The match is on Id. When none is found, a new entity is built with that Id
                    // and then takes the same field copies as a found row, so insert and update
                    // share one path.
                    var ad = context.Advertisements.Where(p => p.Id == advertisement.Id).FirstOrDefault();

                    //We didn't find it, so add it
                    if (ad == null)
                    {
                        // A fresh Advertisement is added rather than the caller's object, so the
                        // caller's instance is not tracked by this context.
                        ad = new Advertisement { Id = advertisement.Id };
                        context.Advertisements.Add(ad);
                    }

                    // Every field from here down is overwritten unconditionally, so null or
                    // default values in the incoming ad replace stored ones. The DataFile
                    // navigation itself is not copied, only DataFileGuid.
                    ad.AdvertisementType = advertisement.AdvertisementType;
                    ad.Title = advertisement.Title;
                    ad.Description = advertisement.Description;
                    ad.StartDate = advertisement.StartDate;
                    ad.EndDate = advertisement.EndDate;
                    ad.ScreenSaver = advertisement.ScreenSaver;
                    ad.HomeScreen = advertisement.HomeScreen;
                    ad.FullScreen = advertisement.FullScreen;
                    ad.ShowTitle = advertisement.ShowTitle;
                    ad.DataFileGuid = advertisement.DataFileGuid;
                    ad.LastUpdatedUtc = advertisement.LastUpdatedUtc;
                    ad.ProductId = advertisement.ProductId;
                    context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }
        #endregion

        #region Balances
        /// <summary>
        /// Inserts the balance into the Balance table If it does not exist or if it does update it
        /// </summary>
        /// <param name="balance">List of <see cref="Balance"/></param>
        /// <exception cref="ArgumentNullException">Thrown when balance is null</exception>
        /// <exception cref="ArgumentException">Thrown when Balance.Hash is empty</exception>
        public void UpsertBalance(Balance balance)
        {
            // Both checks throw before the try, so a null balance or one without a Hash reaches
            // the caller. Hash is the key used to find an existing row.
            if (balance == null)
                throw new ArgumentNullException();

            if (string.IsNullOrEmpty(balance.Hash))
                throw new ArgumentException("Balance.Hash cannot be empty");

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Balances are matched by Hash, not by Id, so two calls with the same Hash
                    // update one row.
                    var dbBalance = context.Balances.Where(b => b.Hash == balance.Hash).FirstOrDefault();
                    if (dbBalance == null)
                    {
                        // For a new Hash the caller's own object is added, so Created and
                        // LastUpdated are written onto the caller's instance as well. The chained
                        // assignment gives both fields the same DateTime.Now reading.
                        dbBalance = balance;
                        dbBalance.Created = dbBalance.LastUpdated = DateTime.Now;
                        context.Balances.Add(balance);
                    }
                    else
                    {
                        // The flag only decides whether LastUpdated moves. SaveChanges runs either
                        // way, and when no property was given a different value, the tracked row
                        // has nothing to write.
                        bool save = false;
                        // Only update these fields when appropriate so as not to trigger the
                        // disk activity counter unnecessarily
                        if (dbBalance.AccountId != balance.AccountId)
                        {
                            dbBalance.AccountId = balance.AccountId;
                            save = true;
                        }
                        if (dbBalance.Amount != balance.Amount)
                        {
                            dbBalance.Amount = balance.Amount;
                            save = true;
                        }
                        // Attributes is also rewritten when the stored value is null or empty,
                        // even if the incoming value matches. For example, stored "" and incoming
                        // "" sets save, so LastUpdated moves although nothing else changed.
                        if (string.IsNullOrEmpty(dbBalance.Attributes) || dbBalance.Attributes != balance.Attributes)
                        {
                            dbBalance.Attributes = balance.Attributes;
                            save = true;
                        }
                        if (save)
                        {
                            // Apart from the empty-Attributes case above, LastUpdated moves only
                            // when AccountId, Amount or Attributes was reassigned, so a repeated
                            // identical upsert leaves it alone.
                            dbBalance.LastUpdated = DateTime.Now;
                        }
                    }
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }

        /// <summary>
        /// Gets a specific balance for for a barcode from the database.
        /// </summary>
        /// <param name="hash"></param>
        /// <returns>Null or a <see cref="Balance"/></returns>
        public Balance GetBalanceByHash(string hash)
        {
            // Null is returned both when no row has this hash and when the query throws. The two
            // cases can be told apart only in the log.
            Balance balance = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    balance = context.Balances.Where(b => b.Hash == hash).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return balance;
        }
        #endregion

        #region Bills
        /// <summary>
        /// Gets the bills in the Bill table
        /// </summary>
        /// <remarks>If the bills table is empty this will return an empty list</remarks>
        /// <returns>List of <see cref="Bill"/></returns>
        public List<Bill> GetBills()
        {
            // Null comes back when the query throws. The remark's empty list is the case with no
            // error and no rows.
            List<Bill> bills = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // AsEnumerable switches to in-memory enumeration, and ToList then materialises
                    // every Bill row in one read.
                    bills = context.Bills.AsEnumerable().ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return bills;
        }

        /// <summary>
        /// Inserts the bill into the Bill table
        /// </summary>
        /// <param name="bills"></param>
        public void UpsertBills(List<Bill> bills)
        {
            // A null list throws before the try. After that, failures are logged, and bills saved
            // before a failure stay saved because each insert is committed on its own.
            if (bills == null)
                throw new ArgumentNullException();

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    foreach (Bill bill in bills)
                    {

                        // A bill counts as a duplicate when a stored row has the same AcceptedDate
                        // and Denomination. Duplicates are skipped with a warning rather than
                        // inserted.
                        if (context.Bills.Where(x => x.AcceptedDate == bill.AcceptedDate && x.Denomination == bill.Denomination).FirstOrDefault() == null)
                        {
                            context.Bills.Add(bill);

                            // Saving inside the loop writes each bill before the next duplicate
                            // check. If one list holds the same bill twice, the second finds the
                            // first in the database and is only logged.
                            context.SaveChanges();
                        }
                        else
                        {
                            logger.Warn($"Duplicate bill - bill { bill.Denomination} { bill.AcceptedDate}");
                        }  
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }

        /// <summary>
        /// Gets the last time the stackers were opened and money removed
        /// </summary>
        /// <returns><see cref="DateTime"/></returns>
        public DateTime GetLastCollection()
        {
            // DateTime.MinValue is the answer when no bill has a CollectionDate or when the query
            // fails.
            DateTime lastCollection = DateTime.MinValue;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Sorting collected bills by CollectionDate, newest first, and taking the
                    // first gives the latest collection time.
                    var bill = context.Bills.Where(b => b.CollectionDate != null).OrderByDescending(b => b.CollectionDate).FirstOrDefault();
                    if (bill != null)
                    {
                        lastCollection = bill.CollectionDate.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return lastCollection;
        }

        /// <summary>
        /// Returns a list of <see cref="Bill"/> that are pending colllection whereby the ProcessedDate is null and the CollectionDate is not null
        /// </summary>
        /// <returns>List of <see cref="Bill"/></returns>
        public List<Bill> GetPendingCollections()
        {
            List<Bill> bills = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // A pending collection is a bill that has a CollectionDate but no
                    // ProcessedDate. MarkPendingCollectionsComplete fills ProcessedDate, which
                    // takes bills out of this set.
                    bills = context.Bills.Where(x => x.ProcessedDate == null && x.CollectionDate != null).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return bills;
        }

        /// <summary>
        /// Updates the existing Bill table marking all with a collection date as collected
        /// </summary>
        public void MarkPendingCollectionsCollected()
        {

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Loads the bills that have no CollectionDate. Each gets the single timestamp
                    // captured below, so a whole batch shares one collection time and then appears
                    // in GetPendingCollections until it is processed.
                    var bills = context.Bills.Where(x => x.CollectionDate == null).ToList();
                    var collectionDate = DateTime.Now;

                    bills.ForEach(x => {
                        if (x.CollectionDate == null)
                        {
                            x.CollectionDate = collectionDate;
                        }
                    });

                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

        }

        /// <summary>
        /// Marks each <see cref="Bill"/> complete in the passed in list by updatig newly records to include the Processed Date.
        /// This should be called after the server has confirmed receipt of each bill
        /// </summary>
        /// <param name="bills">List of <see cref="Bill"/></param>
        public void MarkPendingCollectionsComplete(List<Bill> bills)
        {
            // A null list throws before the try. Bills that already carry a ProcessedDate keep it.
            if (bills == null)
                throw new ArgumentNullException();

            try
            {
                using (var db = new EfDbContext(connectionString))
                {
                    // Each caller bill is attached first and changed after, so the change tracker
                    // sees the new ProcessedDate as a change to an existing row rather than an
                    // insert.
                    bills.ForEach(x => {
                        db.Bills.Attach(x);
                        if (x.ProcessedDate == null)
                            x.ProcessedDate = DateTime.Now;
                    });
                    db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }
        #endregion

        #region DataFile
        /// <summary>
        /// Gets the download list of data file gu ids.
        /// </summary>
        /// <param name="dataFileGuids">The data file guids.</param>
        /// <returns>Nullable List of <see cref="DataFile"/>. If Null then the DataFile hasn't been downloaded</returns>
        public List<string> GetDataFileDownloadList(List<string> dataFileGuids)
        {
            // Null is returned on error. An empty result means every requested id already has a
            // stored row.
            List<string> downloadList = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // A left outer join keeps only the requested ids with no DataFiles row: for
                    // ids "a", "b", "c" with only "b" stored, the result is "a" and "c". The outer
                    // source is the in-memory list, so the join runs as LINQ to Objects and reads
                    // the DataFiles rows to compare against. A null list throws here and is
                    // logged.
                    downloadList = (from g in dataFileGuids
                                    join d in context.DataFiles
                                    on g equals d.Id into gj
                                    from d in gj.DefaultIfEmpty()
                                    where d == null
                                    select g).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return downloadList;
        }

        /// <summary>
        /// Updates of inserts the passed in <see cref="DataFile"/> into the DataFile Table.
        /// probably a safe assumption that if it doesn't exists it should be added, otherwise updated.
        /// but log the information so we can keep track
        /// </summary>
        /// <param name="DataFile">The data file.</param>
        public void UpsertDataFile(DataFile datafile)
        {
            // A null data file throws before the try. A failure later in the method is logged.
            if (datafile == null)
                throw new ArgumentNullException();

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Rows are matched by Id. A missing row is created with that Id and a Created
                    // stamp, while an existing row keeps its Created value.
                    var dataFile = context.DataFiles.Where(x => x.Id == datafile.Id).FirstOrDefault();
                    if (dataFile == null)
                    {
                        dataFile = new DataFile { Id = datafile.Id };
                        dataFile.Created = DateTime.Now;
                        context.DataFiles.Add(dataFile);
                    }

                    // Data and LastAccessed are set on both paths, so each upsert refreshes the
                    // access time even when Data is unchanged.
                    dataFile.Data = datafile.Data;
                    dataFile.LastAccessed = DateTime.Now;

                    context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }

        /// <summary>
        /// Removes the passed in <see cref="DataFile"/>, if it exists
        /// </summary>
        /// <param name="datafile">The datafile.</param>
        public void RemoveDataFile(DataFile datafile)
        {
            // Nothing here sits in a try, so a null argument or a failure from Attach reaches the
            // caller.
            if (datafile == null)
                throw new ArgumentNullException();

            using (var context = new EfDbContext(connectionString))
            {
                // The caller's DataFile is attached as unchanged and then marked deleted, so the
                // delete targets the stored row with the same Id.
                context.DataFiles.Attach(datafile);

                context.DataFiles.Remove(datafile);
                context.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Gets a specific <see cref="DataFile"/> for by the <see cref="DataFile"/> Id
        /// </summary>
        /// <param name="dataFileId">The data file identifier.</param>
        /// <returns>Null or a <see cref="DataFile"/></returns>
        public DataFile GetDataFile(string dataFileId)
        {
            // Null and empty ids both throw ArgumentNullException before any context is opened.
            if (string.IsNullOrEmpty(dataFileId))
                throw new ArgumentNullException();

            DataFile dataFile = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Null comes back when no row has this Id or when the query fails.
                    dataFile = context.DataFiles.Where(x => x.Id == dataFileId).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return dataFile;
        }
        #endregion

        #region Fingerprint
        /// <summary>
        /// Returns a list of Tokens in the Tokens table ordered by Token Id
        /// </summary>
        /// <remarks>
        /// Returns an empty list if no fingeprints are found
        /// </remarks>
        /// <returns>List of <see cref="Token"/></returns>
        public List<Token> GetFingerprints()
        {
            // Null on error. With no rows, ToList gives an empty list.
            List<Token> returnList = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Ordering by Id gives callers the same sequence on each call while the table
                    // is unchanged.
                    returnList =  context.Tokens.OrderBy(x => x.Id) .ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return returnList ;
        }

        /// <summary>
        /// Returns the fingerprint that associated with the given <see cref="Token"/>,if not null
        /// </summary>
        /// <param name="fingerprint">The finger print.</param>
        /// <returns>Null or <see cref="Token"/></returns>
        public Token GetAccountFingerprint(Token fingerprint)
        {
            // A null token throws before the try. Query errors are logged and give null.
            if (fingerprint == null)
                throw new ArgumentNullException();

            Token returnValue = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // A stored token matches when its KeyType equals the search token's, and at
                    // least one non-empty field among the search token's Value, Key and
                    // ExteralData equals the stored field. A search with KeyType FingerPrint and
                    // only ExteralData "42" matches any fingerprint token whose ExteralData is
                    // "42". A search with all three fields empty matches nothing, and with several
                    // matches FirstOrDefault takes one in no set order.
                    returnValue = context.Tokens.Where(fp => ((!string.IsNullOrEmpty(fingerprint.Value) && fp.Value == fingerprint.Value)
                                    || (!string.IsNullOrEmpty(fingerprint.Key) && fp.Key == fingerprint.Key)
                                    || (!string.IsNullOrEmpty(fingerprint.ExteralData) && fp.ExteralData == fingerprint.ExteralData)) && fp.KeyType == fingerprint.KeyType).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return returnValue;
        }

        /// <summary>
        /// Inserts or updates a fingerprint from the <see cref="Token" /> into the database. fingerprint
        /// will be updated if an accountId already exists
        /// </summary>
        /// <param name="fingerprint">Takes a Fingerprint token</param>
        public void UpsertFingerprint(Token fingerprint)
        {
            // Both a null token and an empty Value throw before the try, so Value must be present
            // for any insert or update.
            if (fingerprint == null)
                throw new ArgumentNullException();

            if (string.IsNullOrEmpty(fingerprint.Value))
                throw new ArgumentException();

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // The lookup goes through GetAccountFingerprint, which uses its own context.
                    // The token it returns is detached, which is why the update branch below
                    // attaches it to this context.
                    Token fp = GetAccountFingerprint(fingerprint);

                    // A new row is added when nothing matches, or when a match exists but the
                    // incoming Key is non-empty and differs. For a stored token with Value "v" and
                    // Key "k1", an incoming Value "v" with Key "k2" matches on Value yet adds a
                    // second row.
                    if (fp == null || (fp != null && !string.IsNullOrEmpty(fingerprint.Key) && fp.Key != fingerprint.Key))
                    {
                        // New fp
                        fp = fingerprint;
                        // The caller's object itself is added, so Created and LastAccessed are set
                        // on the caller's instance too.
                        fp.Created = DateTime.Now;
                        fp.LastAccessed = DateTime.Now;
                        context.Tokens.Add(fp);
                    }
                    else
                    {
                        // Attaching the match lets this context record the Key and LastAccessed
                        // changes on it. An incoming token without a Key keeps the stored one.
                        context.Tokens.Attach(fp);
                        if (!string.IsNullOrEmpty(fingerprint.Key))
                            fp.Key = fingerprint.Key;
                        // On the update path, Value and ExteralData of the stored token stay as
                        // stored. LastAccessed is the field that always moves.
                        fp.LastAccessed = DateTime.Now;
                    }
                    context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

        }

        /// <summary>
        /// Removes the fingerprint from the finterprint Table
        /// </summary>
        /// <param name="account">Expects passed in Id of Account</param>
        public void RemoveAccountFingerprint(string accountId)
        {
            // Null and empty account ids throw before any context opens. Errors inside the lookup
            // are logged by GetAccountFingerprint, but this method has no try, so errors from the
            // removal reach the caller.
            if (string.IsNullOrEmpty(accountId))
                throw new ArgumentNullException();

            // The search sets only KeyType and ExteralData, so GetAccountFingerprint matches on
            // the account id among fingerprint tokens. Nothing is removed when no such token
            // exists.
            Token search = new Token() { KeyType = KeyType.FingerPrint.ToString(), ExteralData = accountId };
            if (GetAccountFingerprint(search) != null)
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // This query filters on ExteralData alone, so tokens of any KeyType that carry
                    // the same account id are loaded.
                    var tokens = context.Tokens.Where(fp => fp.ExteralData == accountId).ToList();
                    tokens.ForEach(x => context.Tokens.Attach(x));
                    foreach (var token in tokens)
                    {
                        // Only tokens with a non-null Value are deleted. Tokens whose Value is
                        // null stay in the table.
                        if (token.Value != null)
                            context.Tokens.Remove(token);
                    }

                    context.SaveChangesAsync();
                }
            }
        }
        #endregion

        #region Language

        /// <summary>
        /// Gets the languages.
        /// </summary>
        /// <returns></returns>
        public List<Language> GetAllLanguages()
        {
            // Null on error. An empty table gives an empty list.
            List<Language> returnValue = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    returnValue = context.Languages.ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return returnValue;
        }

        /// <summary>
        /// Adds or Updates the Language table from a list of language
        /// </summary>
        /// <param name="languages"></param>
        public bool AddLanguages(List<Language> languages, bool SavingFromOtherDatabase)
        {
            // Returns false when anything throws and true otherwise. The catch does not log, so
            // failures show only through the return value.
            try
            {
                using (var db = new EfDbContext(connectionString))
                {
                    // Every stored language is read once and matched in memory by Code and Key,
                    // instead of running one query per incoming language.
                    var AllLanguages = db.Languages.ToList();

                    // A null list throws here and is caught, giving false.
                    foreach (var language in languages)
                    {
                        // Code plus Key identifies an entry, so the same Key with two different
                        // Codes is treated as two separate rows.
                        var languageToAdd = AllLanguages.Where(x => x.Code == language.Code && x.Key == language.Key).FirstOrDefault();
                        if (languageToAdd == null)
                        {
                            // skip message when updating from other db, would cause resending of sales that may no longer exist or duplicate sales
                            if (!SavingFromOtherDatabase)
                            {
                                // For a pair not yet stored, the caller's object is added as it
                                // is.
                                languageToAdd = language;
                                db.Languages.Add(languageToAdd);
                            }
                        }
                        else
                        {
                            // Only update these fields when appropriate so aa not to trigger the
                            // disk activity counter unnecessarily
                            if (languageToAdd.Value != language.Value)
                            {
                                // An existing entry is touched only when its Value differs, so
                                // identical input leaves the row unmodified. Code and Key stay as
                                // stored.
                                languageToAdd.Value = language.Value;
                                db.Languages.AddOrUpdate(languageToAdd);
                            }
                        }
                    }
                    db.SaveChangesAsync();
                    return true;
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion

        #region Messages
        /// <summary>
        /// Inserts the message to the database
        /// </summary>
        /// <param name="messageType"></param>
        /// <param name="recipient"></param>
        /// <param name="subject"></param>
        /// <param name="body"></param>
        /// <param name="sale"></param>
        /// <param name="dataFileGuid"></param>
        /// <returns></returns>
        public bool AddMessage(MessageTypes messageType, string recipient, string subject, string body = "", Sale sale = null, string dataFileGuid = "")
        {
            // success turns true only after a Message row has been saved. Any rejected input
            // leaves it false.
            bool success = false;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Each branch checks its inputs before adding a row. A message type not listed
                    // below passes through the switch with nothing added or logged, and the method
                    // returns false.
                    switch (messageType)
                    {
                        case MessageTypes.EQUIPMENTALERT:
                            // The alert path requires a subject but does not check the recipient,
                            // so a null recipient is accepted. UpsertMiddleware passes null here
                            // when it raises alerts.
                            if (!string.IsNullOrEmpty(subject))
                            {
                                var emailToSend = new Message { MessageType = (int)messageType, MessageTime = DateTime.Now, Recipient = recipient, Subject = subject, Body = body };
                                if (!string.IsNullOrEmpty(dataFileGuid))
                                {
                                    // Attachments holds the data file id string as given. An empty
                                    // id leaves Attachments unset.
                                    emailToSend.Attachments = dataFileGuid;
                                }
                                if (sale != null)
                                {
                                    // The sale is stored as the string that ToSaleDTO returns,
                                    // placed in the message's Sale field.
                                    emailToSend.Sale = sale.ToSaleDTO();
                                }
                                context.Messages.Add(emailToSend);
                                context.SaveChanges();
                                success = true;
                            }
                            else
                            {
                                logger.Error(messageType.ToString() + " - CreateNew - Unable to create Email with missing subject");
                            }
                            break;
                        // EMAIL and Information share one block through stacked case labels. The
                        // block matches the alert block: subject required, recipient unchecked,
                        // attachment and sale optional.
                        case MessageTypes.EMAIL:
                        case MessageTypes.Information:
                            if (!string.IsNullOrEmpty(subject))
                            {
                                var emailToSend = new Message { MessageType = (int)messageType, MessageTime = DateTime.Now, Recipient = recipient, Subject = subject, Body = body };
                                if (!string.IsNullOrEmpty(dataFileGuid))
                                {
                                    emailToSend.Attachments = dataFileGuid;
                                }
                                if (sale != null)
                                {
                                    emailToSend.Sale = sale.ToSaleDTO();
                                }
                                context.Messages.Add(emailToSend);
                                context.SaveChanges();
                                success = true;
                            }
                            else
                            {
                                logger.Error(messageType.ToString() + " - CreateNew - Unable to create Email with missing subject");
                            }
                            break;
                        // Receipt emails need a recipient that passes EmailAddressAttribute, as
                        // well as a subject. The body and dataFileGuid parameters are ignored, and
                        // the body is the sale string, or empty when no sale is passed.
                        case MessageTypes.RECEIPTEMAIL:
                            var email = new EmailAddressAttribute();

                            if (!string.IsNullOrEmpty(recipient) && email.IsValid(recipient))
                            {
                                if (!string.IsNullOrEmpty(subject))
                                {
                                    context.Messages.Add(new Message { MessageType = (int)messageType, MessageTime = DateTime.Now, Recipient = recipient, Subject = subject, Body = sale == null ? string.Empty : sale.ToSaleDTO() });
                                    context.SaveChanges();
                                    success = true;
                                }
                                else
                                {
                                    logger.Error(messageType.ToString() + " - CreateNew - Unable to create Email with missing subject");
                                }
                            }
                            else
                            {
                                logger.Error(messageType.ToString() + " - CreateNew - Unable to create Email with missing/invalid receipent");
                            }

                            break;
                        // Receipt SMS follows the email receipt rules, except that PhoneAttribute
                        // validates the recipient.
                        case MessageTypes.RECEIPTSMS:
                            var phone = new PhoneAttribute();
                            if (!string.IsNullOrEmpty(recipient) && phone.IsValid(recipient))
                            {
                                if (!string.IsNullOrEmpty(subject))
                                {
                                    context.Messages.Add(new Message { MessageType = (int)messageType, MessageTime = DateTime.Now, Recipient = recipient, Subject = subject, Body = sale == null ? string.Empty : sale.ToSaleDTO() });
                                    context.SaveChanges();
                                    success = true;
                                }
                                else
                                {
                                    logger.Error(messageType.ToString() + " - CreateNew - Unable to create SMS with missing subject");
                                }
                            }
                            else
                            {
                                logger.Error(messageType.ToString() + " - CreateNew - Unable to create SMS with missing/invalid receipent");
                            }
                            break;
                    }
                    // Returning inside the using still disposes the context before the caller sees
                    // the result.
                    return success;
                }
            }
            catch (Exception ex)
            {
                // Any failure, including one from SaveChanges, is logged with this fixed text and
                // reported as false.
                logger.Error(ex, "Email - CreateNew - An unhandled exception has occurred");
                return false;
            }


        }

        /// <summary>
        /// The messages that have not been sent
        /// </summary>
        /// <returns></returns>
        public List<Message> GetPendingMessages()
        {
            List<Message> emailsToSubmit = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Equipment alerts are left out of this list because GetPendingEvents reads
                    // them separately, so the two lists do not overlap.
                    List<MessageTypes> messageTypes = new List<MessageTypes>() { MessageTypes.EMAIL, MessageTypes.RECEIPTEMAIL, MessageTypes.RECEIPTSMS, MessageTypes.Information };
                    // A message is pending while its ProcessedDate is null.
                    // MarkPendingMessagesComplete sets that date.
                    emailsToSubmit = context.Messages.Where(s => s.ProcessedDate == null && messageTypes.Contains((MessageTypes)s.MessageType)).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return emailsToSubmit;
        }

        /// <summary>
        /// The messages that have not been sent
        /// </summary>
        /// <returns></returns>
        public List<Message> GetPendingEvents()
        {
            List<Message> emailsToSubmit = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Only equipment alerts with no ProcessedDate come back. Null on error.
                    emailsToSubmit = context.Messages.Where(s => s.ProcessedDate == null && (MessageTypes)s.MessageType == MessageTypes.EQUIPMENTALERT).ToList(); ;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return emailsToSubmit;
        }

        /// <summary>
        /// Marks the pending messages that are complete.
        /// </summary>
        /// <param name="messages">The messages.</param>
        public void MarkPendingMessagesComplete(List<Message> messages)
        {
            // A null list throws before the try.
            if (messages == null)
                throw new ArgumentNullException();

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Only the Ids of the caller's messages are used. The rows are reloaded in
                    // this context, so the caller's copies need no attaching, and rows that are
                    // already processed keep their date.
                    var messageIds = messages.Select(m => m.Id).ToList();
                    foreach (var email in context.Messages.Where(x => messageIds.Contains(x.Id) && x.ProcessedDate == null))
                    {
                        email.ProcessedDate = DateTime.Now;
                    }

                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }
        #endregion

        #region Planogram
        /// <summary>
        /// Gets all Planogram Slot Items from the PlanogramSlot Table
        /// </summary>
        /// <param name="active">If not null, it will filter Active = active</param>
        /// <returns>List of <see cref="PlanogramSlot"/> </returns>
        public List<PlanogramSlot> GetPlanogramSlots(bool? active)
        {
            // Null on error.
            List<PlanogramSlot> planogramSlots = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // With a value, only slots whose Active equals it are returned. With null,
                    // every slot is returned.
                    if (active.HasValue)
                    {
                        planogramSlots = context.PlanogramSlots.Where(x => x.Active == active).ToList();
                    }
                    else
                    {
                        planogramSlots = context.PlanogramSlots.ToList();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return planogramSlots;
        }

        /// <summary>
        /// Gets the planogram slot by Active and slot number. If you pass in active = null it will get it regardless of
        /// Planogram active state
        /// </summary>
        /// <param name="slotNum"></param>
        /// <param name="active"></param>
        /// <returns></returns>
        public PlanogramSlot GetPlanogramSlot(int slotNum, bool? active)
        {
            PlanogramSlot planogramSlot = null;
            
            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // When active is null, the first slot with this number is returned whatever
                    // its Active state. There is no ordering, so if an active and an inactive slot
                    // share the number, the database decides which row comes back.
                    if (active.HasValue)
                    {
                        planogramSlot = context.PlanogramSlots.Where(x => x.Active == active && x.SlotNum == slotNum).FirstOrDefault();
                    }
                    else
                    {
                        planogramSlot = context.PlanogramSlots.Where(x => x.SlotNum == slotNum).FirstOrDefault();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return planogramSlot;
        }

        /// <summary>
        /// Inserts or updates a planogram slot
        /// </summary>
        /// <param name="planogramSlot"></param>
        public void UpsertPlanogramSlot(PlanogramSlot planogramSlot)
        {
            // Both checks throw before the try. Slot number 0 is rejected, and slots are looked up
            // by SlotNum together with Active.
            if (planogramSlot == null)
                throw new ArgumentNullException();

            if (planogramSlot.SlotNum == 0)
                throw new ArgumentException();

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // The lookup uses the incoming Active value along with SlotNum. An incoming
                    // slot 5 with Active false therefore does not find a stored active slot 5 and
                    // is added as its own row. GetPlanogramSlot uses its own context, so a found
                    // slot comes back detached.
                    var planogramSlotDto = GetPlanogramSlot(planogramSlot.SlotNum, planogramSlot.Active);

                    if (planogramSlotDto == null)
                    {
                        planogramSlotDto = planogramSlot;
                        // For a new slot the caller's object is added, so Created is written onto
                        // the caller's instance.
                        planogramSlotDto.Created = DateTime.Now;
                        context.PlanogramSlots.Add(planogramSlotDto);
                    }
                    else
                    {
                        // Attaching the detached match before the assignments below lets this
                        // context track those changes as an update.
                        context.PlanogramSlots.Attach(planogramSlotDto);
                    }

                    // On the new-row path these copies assign the object to itself. On the update
                    // path they overwrite Par, Active, FillDate and ProductCode. LastUpdated moves
                    // on both paths.
                    planogramSlotDto.Par = planogramSlot.Par;
                    planogramSlotDto.Active = planogramSlot.Active;
                    planogramSlotDto.FillDate = planogramSlot.FillDate;
                    planogramSlotDto.ProductCode = planogramSlot.ProductCode;

                    planogramSlotDto.LastUpdated = DateTime.Now;

                    context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }

        /// <summary>
        /// Removes PlanogramSlots
        /// </summary>
        /// <param name="RemovePlanogramSlot">The remove Planogram Slot.</param>
        public void RemovePlanogramSlots(List<PlanogramSlot> RemovePlanogramSlot)
        {
            
            // The null check sits inside the try, so a null list is logged rather than thrown to
            // the caller.
            try
            {
                using (var db = new EfDbContext(connectionString))
                {
                    if (RemovePlanogramSlot == null)
                        throw new ArgumentNullException();

                    // Slots from the caller are attached as unchanged, so RemoveRange can mark
                    // them deleted in this context.
                    RemovePlanogramSlot.ForEach(x => db.PlanogramSlots.Attach(x));
                    db.PlanogramSlots.RemoveRange(RemovePlanogramSlot);
                    db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }
        #endregion

        #region Product
        /// <summary>
        /// Gets all products
        /// </summary>
        /// <returns></returns>
        public List<Product> GetProducts()
        {
            // Null on error.
            List<Product> products = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    products = context.Products.ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return products;
        }

        /// <summary>
        /// Gets Product from database context
        /// </summary>
        /// <param name="productCode"></param>
        /// <returns></returns>
        public Product GetProduct(string productCode)
        {
            // Null when no product has this Code or when the query fails.
            Product product = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    product = context.Products.Where(p => p.Code == productCode).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return product;
        }

        /// <summary>
        /// Removes list of products from database context
        /// </summary>
        /// <param name="products"></param>
        public void RemoveProducts(List<Product> products)
        {
            // The null check runs after the context is created but outside any try, so
            // ArgumentNullException and any Attach failure reach the caller.
            using (var db = new EfDbContext(connectionString))
            {
                if (products == null)
                    throw new ArgumentNullException();

                // Products from the caller are attached as unchanged before RemoveRange marks them
                // deleted.
                products.ForEach(x => db.Products.Attach(x));
                db.Products.RemoveRange(products);
                db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Inserts or updates a product specified
        /// </summary>
        /// <param name="product"></param>
        public int UpsertProduct(Product product)
        {
            if (product == null)
                throw new ArgumentNullException();

            // 0 is returned when the upsert fails. Otherwise the stored row's Id is returned.
            int id = 0;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Products are matched by Code. A missing product is created with that Code
                    // and filled in by the comparisons below.
                    var productDto = context.Products.Where(p => p.Code == product.Code).FirstOrDefault();
                    if (productDto == null)
                    {
                        // The caller's Product is never added or attached here, only read, so the
                        // caller's instance stays untracked.
                        productDto = new Product { Code = product.Code };
                        context.Products.Add(productDto);
                    }

                    // Each field from here down is assigned only when it differs, so a product
                    // that arrives unchanged leaves the tracked row with nothing to write.
                    // TempLock is not among the copied fields, so a lock set through
                    // SetTempLockByAreas survives an upsert.
                    if (productDto.Name != product.Name)
                    {
                        productDto.Name = product.Name;
                    }

                    if (productDto.Area != product.Area)
                    {
                        productDto.Area = product.Area;
                    }

                    if (productDto.Cost != product.Cost)
                    {
                        productDto.Cost = product.Cost;
                    }

                    if (productDto.Deposit != product.Deposit)
                    {
                        productDto.Deposit = product.Deposit;
                    }

                    if (productDto.Discount != product.Discount)
                    {
                        productDto.Discount = product.Discount;
                    }

                    if (productDto.Fee != product.Fee)
                    {
                        productDto.Fee = product.Fee;
                    }

                    if (productDto.Price != product.Price)
                    {
                        productDto.Price = product.Price;
                    }

                    if (productDto.TaxRate1 != product.TaxRate1)
                    {
                        productDto.TaxRate1 = product.TaxRate1;
                    }

                    if (productDto.TaxID1 != product.TaxID1)
                    {
                        productDto.TaxID1 = product.TaxID1;
                    }

                    if (productDto.TaxName1 != product.TaxName1)
                    {
                        productDto.TaxName1 = product.TaxName1;
                    }

                    if (productDto.TaxRate2 != product.TaxRate2)
                    {
                        productDto.TaxRate2 = product.TaxRate2;
                    }

                    if (productDto.TaxID2 != product.TaxID2)
                    {
                        productDto.TaxID2 = product.TaxID2;
                    }

                    if (productDto.TaxName2 != product.TaxName2)
                    {
                        productDto.TaxName2 = product.TaxName2;
                    }

                    if (productDto.TaxRate3 != product.TaxRate3)
                    {
                        productDto.TaxRate3 = product.TaxRate3;
                    }

                    if (productDto.TaxID3 != product.TaxID3)
                    {
                        productDto.TaxID3 = product.TaxID3;
                    }

                    if (productDto.TaxName3 != product.TaxName3)
                    {
                        productDto.TaxName3 = product.TaxName3;
                    }

                    if (productDto.TaxRate4 != product.TaxRate4)
                    {
                        productDto.TaxRate4 = product.TaxRate4;
                    }

                    if (productDto.TaxID4 != product.TaxID4)
                    {
                        productDto.TaxID4 = product.TaxID4;
                    }

                    if (productDto.TaxName4 != product.TaxName4)
                    {
                        productDto.TaxName4 = product.TaxName4;
                    }

                    if (productDto.HotButton != product.HotButton)
                    {
                        productDto.HotButton = product.HotButton;
                    }

                    // A null or empty incoming Barcodes value is normalised to an empty string. A
                    // stored null therefore becomes "" on the next upsert, even when the incoming
                    // value is also null.
                    var barcodes = string.Empty;
                    if (product.Barcodes != null && product.Barcodes.Any())
                    {
                        barcodes = string.Join(",", product.Barcodes);
                    }

                    if (productDto.Barcodes != barcodes)
                    {
                        productDto.Barcodes = barcodes;
                    }

                    if (productDto.Category != product.Category)
                    {
                        productDto.Category = product.Category;
                    }

                    if (productDto.CategoryCode != product.CategoryCode)
                    {
                        productDto.CategoryCode = product.CategoryCode;
                    }

                    // Saving before reading Id lets a newly added product report the key it
                    // received on insert.
                    context.SaveChanges();

                    id = productDto.Id;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return id;
        }

        /// <summary>
        /// Clear out any temperature locks set. should be done each time doorop starts
        /// </summary>
        public void ResetTempLocks()
        {
            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Every product with TempLock set is loaded and cleared, so temperature locks
                    // are released in all areas at once.
                    context.Products.Where(x => x.TempLock).ToList().ForEach(x => { x.TempLock = false; });
                    context.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }

        /// <summary>
        /// Sets TempLock to the given value on every product whose Area is in areaNames. Products
        /// in other areas keep their current lock, and failures are logged rather than thrown.
        /// </summary>
        public void SetTempLockByAreas(List<string> areaNames, bool locked)
        {
            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    context.Products.Where(x => areaNames.Contains(x.Area)).ToList().ForEach(x => { x.TempLock = locked; });
                    context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }

        /// <summary>
        /// Reports whether any product in the given areas has TempLock set. A failed query is
        /// logged and reads as false, the same answer as no lock.
        /// </summary>
        public bool IsTempProbeLocked(List<string> areaNames)
        {
            bool locked = false;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    locked = context.Products.Where(x => areaNames.Contains(x.Area) && x.TempLock).Any();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return locked;
        }
        #endregion

        #region ProductImage
        /// <summary>
        /// Gets the product images.
        /// </summary>
        /// <returns>List of <see cref="ProductImage"/></returns>
        public List<ProductImage> GetProductImages()
        {
            // The context is created outside the try, so an exception from the EfDbContext
            // constructor reaches the caller. Query errors are logged and give null.
            List<ProductImage> productImages = null; 

            using (var context = new EfDbContext(connectionString))
            {
                try
                {
                    // Each image's DataFile is loaded in the same query, so it stays readable
                    // after the context closes.
                    productImages = context.ProductImages.Include(x => x.DataFile).ToList();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
                }
            }

            return productImages;
        }


        /// <summary>
        /// Gets the product image by specific file type and product code
        /// </summary>
        /// <param name="productCode"></param>
        /// <param name="imageType"></param>
        /// <returns></returns>
        public ProductImage GetProductImage(string productCode, string imageType)
        {
            // A null or empty product code throws ArgumentException before any context opens.
            if (string.IsNullOrEmpty(productCode))
                throw new ArgumentException();

            ProductImage productImages = null;

            using (var context = new EfDbContext(connectionString))
            {
                try
                {
                    // The image is chosen by ProductCode and ImageType together, with its DataFile
                    // loaded in the same query. Null when nothing matches or on error.
                    productImages = context.ProductImages.Include(x => x.DataFile).Where(x => x.ProductCode == productCode && x.ImageType == imageType.ToString()).FirstOrDefault();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
                }
            }

            return productImages;
        }

        /// <summary>
        /// Updates of inserts the passed in <see cref="ProductImage"/> into the ProductImage Table.
        /// </summary>
        /// <param name="productImages">The product images.</param>
        public void UpsertProductImages(List<ProductImage> productImages)
        {
            // A null list throws before the context opens. Later failures are logged.
            if (productImages == null)
                throw new ArgumentNullException();

            using (var db = new EfDbContext(connectionString))
            {
                // The join below reads every stored image with its DataFile, then left-joins the
                // incoming list in memory on ProductCode and ImageType. Stored images with no
                // incoming partner are stale. For stored (P1, thumb) and (P2, thumb) with only
                // (P1, thumb) incoming, (P2, thumb) and its data file are deleted.
                try
                {
                    // Get all images that are not in the current product list
                    var existingImages = (from images in db.ProductImages.Include(i => i.DataFile).ToList()
                                          join newImage in productImages
                                          on new { images.ProductCode, images.ImageType } equals new { newImage.ProductCode, newImage.ImageType } into joinedTable
                                          from x in joinedTable.DefaultIfEmpty()
                                          where x == null
                                          select images).ToList();

                    if (existingImages.Any())
                    {
                        // Each stale image's data file is loaded with it. Only non-null data
                        // files are passed to RemoveRange.
                        db.DataFiles.RemoveRange(existingImages.Where(x => x.DataFile != null).Select(x => x.DataFile).ToList());
                        existingImages.ForEach(x => db.ProductImages.Attach(x));
                        db.ProductImages.RemoveRange(existingImages);
                        // The deletions are saved on their own before the upsert loop, so they are
                        // written even if a later step fails.
                        db.SaveChanges();
                    }

                    foreach (var importProduct in productImages)
                    {
                        // An image is identified by the ProductCode and ImageType pair. A refreshed
                        // image brings its new DataFileId.
                        var productImage = db.ProductImages.Where(p => p.ProductCode == importProduct.ProductCode && p.ImageType == importProduct.ImageType).FirstOrDefault();
                        if (productImage == null)
                        {
                            // A new image starts with LastUpdated at DateTime.MinValue, so the
                            // check below adopts any later incoming timestamp.
                            productImage = new ProductImage { ProductCode = importProduct.ProductCode, ImageType = importProduct.ImageType, LastUpdated = DateTime.MinValue, DataFileId = importProduct.DataFileId, MimeType = importProduct.MimeType };
                            db.ProductImages.Add(productImage);
                        }

                        // LastUpdated only moves forward. An incoming value older than the stored
                        // one is ignored.
                        if (productImage.LastUpdated < importProduct.LastUpdated)
                            productImage.LastUpdated = importProduct.LastUpdated;

                        if (productImage.MimeType != importProduct.MimeType)
                            productImage.MimeType = importProduct.MimeType;

                        if (productImage.DataFileId != importProduct.DataFileId)
                            productImage.DataFileId = importProduct.DataFileId;
                    }

                    // One save writes every insert and update from the loop.
                    db.SaveChanges();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
                }
            }
        }
        #endregion

        #region Reload
        /// <summary>
        /// Inserts or Updates a <see cref="Reload"/> in the database.
        /// If <see cref="Reload"/> does not exist inserts it
        /// </summary>
        /// <param name="reload">The <see cref="Reload"/></param>
        public int UpsertReload(Reload reload)
        {
            // A null reload throws before the try. 0 is returned when the upsert fails.
            if (reload == null)
                throw new ArgumentNullException();

            int reloadId = 0;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    Reload reloadDto = null;
                    // Id 0 marks a new reload and skips the lookup. A nonzero Id with no matching
                    // row is also treated as new.
                    if (reload.Id != 0)
                        reloadDto = context.Reloads.Where(r => r.Id == reload.Id).FirstOrDefault();

                    if (reloadDto == null)
                    {
                        // The caller's object is added, so on this path the copies below assign
                        // its fields to themselves.
                        reloadDto = reload;
                        context.Reloads.Add(reloadDto);  
                    }

                    reloadDto.TransactionDate = reload.TransactionDate;
                    reloadDto.TransactionId = reload.TransactionId;
                    reloadDto.PaymentTransactionId = reload.PaymentTransactionId;
                    reloadDto.PaymentTypeId = reload.PaymentTypeId;
                    reloadDto.ReloadAmount = reload.ReloadAmount;
                    reloadDto.ProcessedDate = reload.ProcessedDate;
                    context.SaveChanges();

                    // Read after SaveChanges, so a new reload reports its assigned key.
                    reloadId = reloadDto.Id;
                }

            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return reloadId;
        }

        /// <summary>
        /// Returns a list of <see cref="Reload"/> that are pending sent to the middleware
        /// This means any records where the ProcessedDate is null
        /// </summary>
        /// <returns>List of <see cref="Reload"/></returns>
        public List<Reload> GetPendingReloads()
        {
            List<Reload> pendingReloads = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // A reload is pending while it has no ProcessedDate, and
                    // MarkPendingReloadsComplete fills that date. Null on error.
                    pendingReloads = context.Reloads.Where(x => x.ProcessedDate == null).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return pendingReloads;
        }

        /// <summary>
        /// Marks each <see cref="Reload"/> complete in the passed in list by updatig newly records to include the Processed Date.
        /// This should be called after the middleware has confirmed receipt of each sale
        /// </summary>
        /// <param name="bills">List of <see cref="Reload"/></param>
        public void MarkPendingReloadsComplete(List<Reload> reloads)
        {
            // A null list throws before the try.
            if (reloads == null)
                throw new ArgumentNullException();

            try
            {
                using (var db = new EfDbContext(connectionString))
                {
                    // Each reload is attached before the assignment, so the change is tracked as
                    // an update. A reload that already has a ProcessedDate keeps it.
                    reloads.ForEach(x => {
                        db.Reloads.Attach(x);
                        if (x.ProcessedDate == null)
                            x.ProcessedDate = DateTime.Now;
                    });
                    db.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }

        #endregion

        #region Sale
        /// <summary>
        /// Inserts or Updates a <see cref="Sale"/> in the database.
        /// If <see cref="Sale"/> does not exist inserts it
        /// </summary>
        /// <param name="sale">The <see cref="Sale"/></param>
        /// <exception cref="ArgumentNullException">Thrown when sale is null</exception>
        /// <exception cref="ArgumentException">Thrown when sale.SaleItems is null or empty</exception>
        public int UpsertSale(Sale sale)
        {
            int saleId = 0;

            // Both checks throw before the try, so a sale needs at least one item. 0 is returned
            // when the upsert fails.
            if (sale == null)
                throw new ArgumentNullException();

            if (sale.SaleItems == null || sale.SaleItems.Count == 0)
                throw new ArgumentException("Sale.SaleItems cannot be empty");

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    Sale saleDto = null;
                    // Id 0 marks a new sale and skips the lookup. A nonzero Id with no stored row
                    // is also added as new.
                    if (sale.Id != 0)
                        saleDto = context.Sales.Where(s => s.Id == sale.Id).FirstOrDefault();

                    if (saleDto == null)
                    {
                        // For a new sale the caller's object is added. Its SaleItems are then
                        // already in saleDto.SaleItems, so the loop below finds each item and
                        // copies its fields onto itself.
                        saleDto = sale;
                        context.Sales.Add(saleDto);
                    }

                    // Header totals and identifiers are overwritten from the incoming sale on both
                    // paths.
                    saleDto.DepositTotal = sale.DepositTotal;
                    saleDto.DiscountTotal = sale.DiscountTotal;
                    saleDto.ProductTotal = sale.ProductTotal;
                    saleDto.TaxTotal = sale.TaxTotal;
                    saleDto.FeeTotal = sale.FeeTotal;
                    saleDto.GrandTotal = sale.GrandTotal;
                    saleDto.PaymentTypeId = sale.PaymentTypeId;
                    saleDto.TieredPricing = sale.TieredPricing;
                    saleDto.TransactionDate = sale.TransactionDate;
                    saleDto.TransactionId = sale.TransactionId;
                    saleDto.ProcessedDate = sale.ProcessedDate;
                    saleDto.BadgeNum = sale.BadgeNum;

                    foreach (var saleItem in sale.SaleItems)
                    {
                        // Items are matched within the sale by ProductCode and Discount, so one
                        // product sold at two different discounts is kept as two lines.
                        var saleItemDto = saleDto.SaleItems.Where(x => x.ProductCode == saleItem.ProductCode && x.Discount == saleItem.Discount).FirstOrDefault();
                        if (saleItemDto == null)
                        {
                            // A new line starts with only ProductCode. The copies below fill in
                            // the rest, including Discount.
                            saleItemDto = new SaleItem { ProductCode = saleItem.ProductCode };
                            // A new item is added to the stored sale's collection.
                            saleDto.SaleItems.Add(saleItemDto);
                        }

                        saleItemDto.Deposit = saleItem.Deposit;
                        saleItemDto.Discount = saleItem.Discount;
                        saleItemDto.Fee = saleItem.Fee;
                        saleItemDto.Price = saleItem.Price;
                        saleItemDto.ProductName = saleItem.ProductName;
                        saleItemDto.Quantity = saleItem.Quantity;
                        saleItemDto.ScannedBarcode = saleItem.ScannedBarcode;
                        saleItemDto.Tax1 = saleItem.Tax1;
                        saleItemDto.Tax2 = saleItem.Tax2;
                        saleItemDto.Tax3 = saleItem.Tax3;
                        saleItemDto.Tax4 = saleItem.Tax4;
                        saleItemDto.TaxRate1 = saleItem.TaxRate1;
                        saleItemDto.TaxRate2 = saleItem.TaxRate2;
                        saleItemDto.TaxRate3 = saleItem.TaxRate3;
                        saleItemDto.TaxRate4 = saleItem.TaxRate4;
                        saleItemDto.TaxId1 = saleItem.TaxId1;
                        saleItemDto.TaxId2 = saleItem.TaxId2;
                        saleItemDto.TaxId3 = saleItem.TaxId3;
                        saleItemDto.TaxId4 = saleItem.TaxId4;
                    }

                    // One SaveChanges writes the sale and its items together in a single
                    // transaction.
                    context.SaveChanges();

                    // Read after the save, so a new sale reports its assigned key.
                    saleId = saleDto.Id;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return saleId;
        }
        
        /// <summary>
        /// Returns a list of <see cref="Sale"/> that are pending sent to the middleware
        /// This means any records where the ProcessedDate is null
        /// </summary>
        /// <returns>List of <see cref="Sale"/></returns>
        public List<Sale> GetAllPendingSales()
        {
            List<Sale> pendingSales = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Items are loaded with each sale so they stay readable after the context
                    // closes. Null on error.
                    pendingSales = context.Sales.Include(x => x.SaleItems).Where(x => x.ProcessedDate == null).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return pendingSales;
        }

        /// <summary>
        /// Gets a sale by its transaction id
        /// </summary>
        /// <param name="TransactionId"></param>
        /// <returns></returns>
        public Sale GetSale(string TransactionId)
        {
            Sale returnedSale = null;
            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // First throws when no sale has this TransactionId. That exception is caught,
                    // logged as an error and null is returned, so a missing sale also leaves an
                    // error entry in the log.
                    returnedSale = context.Sales.Include(x => x.SaleItems).Where(x => x.TransactionId == TransactionId).First();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
            return returnedSale;
        }

        /// <summary>
        /// Returns the date when the last Sale was posted. Used to 
        /// prevent duplication of settlements and reloads
        /// </summary>
        /// <returns><see cref="DateTime"/> of the last sale</returns>
        public DateTime GetLastSalePostedDate()
        {
            // This MinValue-based sentinel comes back when no sale has been processed or when the
            // query fails.
            DateTime lastSalePosted = DateTime.MinValue.ToUniversalTime();

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Ordering processed sales by ProcessedDate, newest first, gives the latest
                    // posting time.
                    var sale = context.Sales.Where(b => b.ProcessedDate != null).OrderByDescending(b => b.ProcessedDate).FirstOrDefault();
                    if (sale != null)
                    {
                        lastSalePosted = sale.ProcessedDate.Value;
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return lastSalePosted;
        }

        /// <summary>
        /// Marks each <see cref="Sale"/> complete in the passed in list by updatig newly records to include the Processed Date.
        /// This should be called after the middleware has confirmed receipt of each sale
        /// </summary>
        /// <param name="bills">List of <see cref="Sale"/></param>
        public void MarkPendingSalesComplete(List<Sale> sales)
        {
            // A null list throws before the try.
            if (sales == null)
                throw new ArgumentNullException();

            try
            {
                using (var db = new EfDbContext(connectionString))
                {
                    sales.ForEach(x => {
                        // Each sale is attached, then its date is set, so each ProcessedDate is
                        // tracked as an update. SaveChanges here writes the stamps before the
                        // method returns.
                        db.Sales.Attach(x);
                        if (x.ProcessedDate == null)
                            x.ProcessedDate = DateTime.Now;
                    });
                    db.SaveChanges();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }

        /// <summary>
        /// Gets all of the sales that have been accepted in the DoorOp
        /// </summary>
        /// <returns></returns>
        public List<Sale> AllSales()
        {
            List<Sale> sales = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Every sale is returned with its items. Null on error.
                    sales = context.Sales.Include(x => x.SaleItems).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return sales;

        } 
        #endregion

        #region Settings
        /// <summary>
        /// Inserts a <see cref="Setting" /> into the Setting Table or Updates it if it exists
        /// prob good enough to simply update or insert but log the information
        /// </summary>
        /// <param name="setting">The <see cref="Setting"/></param>
        /// <returns>Bool whether properties have changed</returns>
        public bool UpsertSetting(Setting setting)
        {
            // Returns true when a row was added or a stored Value changed. Returns false when the
            // value was equal or the upsert failed.
            bool changed = false;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Settings are matched by Name.
                    var settingToUpdate = context.Settings.Where(x => x.Name == setting.Name).FirstOrDefault();

                    if (settingToUpdate == null)
                    {
                        // A new name adds the caller's object, stamped with LastModified.
                        settingToUpdate = setting;
                        settingToUpdate.LastModified = DateTime.Now;
                        context.Settings.Add(settingToUpdate);
                        changed = true;
                    }
                    else
                    {
                        // An existing setting is touched only when its Value differs, and only
                        // then does LastModified move.
                        if (setting.Value != settingToUpdate.Value)
                        {
                            settingToUpdate.Value = setting.Value;
                            settingToUpdate.LastModified = DateTime.Now;
                            changed = true;
                        }
                    }
                    context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return changed;
        }

        /// <summary>
        /// Deletes this setting in its own context by attaching the caller's object as unchanged
        /// and marking it deleted. A failure, such as no matching row, is logged and not thrown.
        /// </summary>
        public void RemoveSetting(Setting setting)
        {
            using (var context = new EfDbContext(connectionString))
            {
                try
                {
                    context.Settings.Attach(setting);
                    context.Settings.Remove(setting);
                    context.SaveChanges();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
                }
            }
        }

        /// <summary>
        /// Merges a list of settings into the Settings table by Name, adding unknown names and
        /// updating changed values. Special handling keeps the API key stored under the old name
        /// Middleware.ApiKey when the new name Middleware.MiddlewareApiKey arrives. Returns true
        /// once the loop finishes without an exception, and false otherwise. A null list throws
        /// inside the try and gives false.
        /// </summary>
        public bool UpdateSettings(List<Setting> settings)
        {
            bool changed = false;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // All stored settings are read once and matched in memory.
                    var existingSettings = context.Settings.ToList();
                    foreach (var setting in settings)
                    {
                        Setting existingSetting = existingSettings.Where(x => x.Name == setting.Name).FirstOrDefault();

                        // No stored row has this name.
                        if (existingSetting == null)
                        {
                            // For some reason we are stuck with this tweener method of dealing with a name change but key maintaining the same value.
                            if (setting.Name== "Middleware.MiddlewareApiKey")
                            {
                                // An incoming Middleware.MiddlewareApiKey with no row of its own
                                // writes its value into a stored Middleware.ApiKey row when one
                                // exists. Only when neither row exists is the new name added. For
                                // a stored ApiKey of "x" and an incoming MiddlewareApiKey of "y",
                                // the ApiKey row becomes "y" and no MiddlewareApiKey row appears.
                                var settingOld = existingSettings.Where(x => x.Name == "Middleware.ApiKey").FirstOrDefault();
                                if (settingOld != null)
                                {

                                    settingOld.Value = setting.Value;
                                    settingOld.LastModified = DateTime.Now;
                                }
                                else
                                {
                                    existingSetting = setting;
                                    existingSetting.Value = setting.Value;
                                    existingSetting.LastModified = DateTime.Now;
                                    context.Settings.Add(existingSetting);
                                }
                            }
                            else if (setting.Name == "Middleware.ApiKey")
                            {
                                // For an incoming Middleware.ApiKey with no stored row, the
                                // incoming list is searched for the new-name entry. When that
                                // entry is present, its value is stored under the old name.
                                var settingNew = settings.Where(x => x.Name == "Middleware.MiddlewareApiKey").FirstOrDefault();
                                if (settingNew != null)
                                {
                                    // RemoveSetting runs in a separate context with the caller's
                                    // new-name object, and logs rather than throws if that delete
                                    // fails.
                                    RemoveSetting(settingNew);
                                    // A fresh Setting keeps the old name but takes the new-name
                                    // entry's value.
                                    existingSetting = new Setting();
                                    existingSetting.Name = setting.Name;
                                    existingSetting.Value = settingNew.Value;
                                    existingSetting.LastModified = DateTime.Now;
                                    context.Settings.Add(existingSetting);
                                }
                                else
                                {
                                    existingSetting = setting;
                                    existingSetting.LastModified = DateTime.Now;
                                    context.Settings.Add(existingSetting);
                                }
                            }
                            else
                            {
                                // Any other unknown name is added as the caller's object.
                                existingSetting = setting;
                                existingSetting.LastModified = DateTime.Now;
                                context.Settings.Add(existingSetting);
                            }
                        }
                        else if (setting.Value != existingSetting.Value)
                        {
                            // A stored name whose incoming Value differs is updated. For
                            // Middleware.ApiKey, a Middleware.MiddlewareApiKey entry in the same
                            // incoming list wins: incoming ApiKey "a" and MiddlewareApiKey "b"
                            // over a stored "x" store "b".
                            if (setting.Name == "Middleware.ApiKey")
                            {
                                var settingNew = settings.Where(x => x.Name == "Middleware.MiddlewareApiKey").FirstOrDefault();
                                if (settingNew != null)
                                {
                                    existingSetting.Value = settingNew.Value;
                                }
                                else
                                {
                                    existingSetting.Value = setting.Value;
                                }
                            }
                            else
                            {
                                existingSetting.Value = setting.Value;
                            }
                            // LastModified moves only for rows whose value was changed on this
                            // path.
                            existingSetting.LastModified = DateTime.Now;
                        }
                    }
                    // changed is set once the loop completes, whether or not any value differed.
                    changed = true;
                    context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return changed;
        }

        public List<Setting> GetAllSettings()
        {
            List<Setting> settings = null;
            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Null on error.
                    settings = context.Settings.ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return settings;
        } 
        #endregion

        #region Transaction
        /// <summary>
        /// Inserts or Updates a <see cref="Transaction"/> in the database.
        /// If <see cref="Transaction"/> does not exist inserts it
        /// </summary>
        /// <param name="transaction">The <see cref="Transaction"/></param>
        public int UpsertTransaction(Transaction transaction)
        {
            // 0 is returned when the upsert fails. A null transaction throws inside the try and
            // also gives 0.
            int transactionId = 0;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    Transaction transacitonDto = null;

                    // Id 0 marks a new transaction. A nonzero Id that no longer exists is also
                    // inserted.
                    if (transaction.Id != 0)
                        transacitonDto = context.Transactions.Where(x => x.Id == transaction.Id).FirstOrDefault();

                    if (transacitonDto == null)
                    {
                        //New Transaction
                        transacitonDto = transaction;
                        // The caller's object is added, so on this path the comparisons below
                        // compare each field with itself and assign nothing.
                        context.Transactions.Add(transaction);
                    }

                    // Each field is assigned only when it differs, so an unchanged transaction
                    // leaves nothing for SaveChanges to write.
                    if (transacitonDto.TransactionId != transaction.TransactionId)
                    {
                        transacitonDto.TransactionId = transaction.TransactionId;
                    }

                    if (transacitonDto.TransactionId2 != transaction.TransactionId2)
                    {
                        transacitonDto.TransactionId2 = transaction.TransactionId2;
                    }

                    if (transacitonDto.TransactionDate != transaction.TransactionDate)
                    {
                        transacitonDto.TransactionDate = transaction.TransactionDate;
                    }

                    if (transacitonDto.TransactionType != transaction.TransactionType)
                    {
                        transacitonDto.TransactionType = transaction.TransactionType;
                    }

                    if (transacitonDto.TransactionMethod != transaction.TransactionMethod)
                    {
                        transacitonDto.TransactionMethod = transaction.TransactionMethod;
                    }

                    if (transacitonDto.CardSwipeData != transaction.CardSwipeData)
                    {
                        transacitonDto.CardSwipeData = transaction.CardSwipeData;
                    }

                    if (transacitonDto.TransactionData != transaction.TransactionData)
                    {
                        transacitonDto.TransactionData = transaction.TransactionData;
                    }

                    if (transacitonDto.TransactionResult != transaction.TransactionResult)
                    {
                        transacitonDto.TransactionResult = transaction.TransactionResult;
                    }

                    if (transacitonDto.SaleData != transaction.SaleData)
                    {
                        transacitonDto.SaleData = transaction.SaleData;
                    }

                    if (transacitonDto.StoredValueInfo != transaction.StoredValueInfo)
                    {
                        transacitonDto.StoredValueInfo = transaction.StoredValueInfo;
                    }

                    if (transacitonDto.ReloadAmount != transaction.ReloadAmount)
                    {
                        transacitonDto.ReloadAmount = transaction.ReloadAmount;
                    }

                    if (transacitonDto.Barcode != transaction.Barcode)
                    {
                        transacitonDto.Barcode = transaction.Barcode;
                    }

                    if (transacitonDto.Token != transaction.Token)
                    {
                        transacitonDto.Token = transaction.Token;
                    }

                    if (transacitonDto.ReloadTransactionId != transaction.ReloadTransactionId)
                    {
                        transacitonDto.ReloadTransactionId = transaction.ReloadTransactionId;
                    }

                    if (transacitonDto.NumberOfAttempts != transaction.NumberOfAttempts)
                    {
                        transacitonDto.NumberOfAttempts = transaction.NumberOfAttempts;
                    }

                    if (transacitonDto.Offline != transaction.Offline)
                    {
                        transacitonDto.Offline = transaction.Offline;
                    }

                    if (transacitonDto.InsufficientFunds != transaction.InsufficientFunds)
                    {
                        transacitonDto.InsufficientFunds = transaction.InsufficientFunds;
                    }

                    if (transacitonDto.LastAttempt != transaction.LastAttempt)
                    {
                        transacitonDto.LastAttempt = transaction.LastAttempt;
                    }

                    if (transacitonDto.Status != transaction.Status)
                    {
                        transacitonDto.Status = transaction.Status;
                    }

                    if (transacitonDto.BadgeNum != transaction.BadgeNum)
                    {
                        transacitonDto.BadgeNum = transaction.BadgeNum;
                    }

                    if (transacitonDto.Duration != transaction.Duration)
                    {
                        transacitonDto.Duration = transaction.Duration;
                    }

                    if (transacitonDto.AuthAmount != transaction.AuthAmount)
                    {
                        transacitonDto.AuthAmount = transaction.AuthAmount;
                    }

                    context.SaveChanges();

                    //For new Id's
                    if (transaction.Id != transacitonDto.Id)
                        transaction.Id = transacitonDto.Id;

                    // The returned Id is the stored row's key, which SaveChanges fills in for a
                    // new row.
                    transactionId = transacitonDto.Id;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return transactionId;
        }
        /// <summary>
        /// Marks every <see cref="Transaction"/> older than cutoff with status SUBMITTED or PROCESSING as FAILURE and returns them
        /// </summary>
        /// <param name="cutoff"></param>
        /// <returns>List of <see cref="Transaction"/></returns>
        public List<Transaction> MarkAbandonedTransactions(DateTime cutoff)
        {
            // Null on error. An empty list when no transaction qualifies.
            List<Transaction> filteredTransactions = null;

            // Statuses are stored as enum names, so the filter compares strings such as the text
            // of SUBMITTED.
            var retryStatusStrings = new List<string>()
            {
                TransactionStatus.SUBMITTED.ToString(), TransactionStatus.PROCESSING.ToString()
            };

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Only transactions dated strictly before cutoff count. With a cutoff of
                    // 10:00, a PROCESSING transaction dated 09:59 becomes FAILURE, while one dated
                    // exactly 10:00 is left alone.
                    filteredTransactions = context.Transactions.Where(x => retryStatusStrings.Contains(x.Status) && x.TransactionDate < cutoff).ToList();
                    if(filteredTransactions.Any())
                    {
                        // The returned list holds these loaded rows, so callers see FAILURE on
                        // them.
                        filteredTransactions.ForEach(x => { x.Status = TransactionStatus.FAILURE.ToString(); });
                        context.SaveChangesAsync();
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return filteredTransactions;
        }

        /// <summary>
        /// Get all offline CC reload transactions needing to be retried.
        /// </summary>
        /// <returns></returns>
        public List<Transaction> GetOfflineCCReloads()
        {
            // Null on error.
            List<Transaction> filteredTransactions = null;

            var retryStatusStrings = new List<string>() { TransactionStatus.SUBMITTED.ToString(), TransactionStatus.PROCESSING.ToString() };

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Card reloads still in SUBMITTED or PROCESSING. GetOfflineReloads covers
                    // reloads paid any other way.
                    filteredTransactions = context.Transactions.Where(t => t.TransactionType == TransactionType.RELOAD.ToString() 
                        && t.TransactionMethod == TransactionMethod.CARD.ToString()  && retryStatusStrings.Contains(t.Status)).ToList();
                    
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return filteredTransactions;
        }

        /// <summary>
        /// Returns a list of offline <see cref="Transaction"/>
        /// </summary>
        /// <returns></returns>
        public List<Transaction> GetOfflineReloads()
        {
            // Null on error.
            List<Transaction> filteredTransactions = null;

            var retryStatusStrings = new List<string>(){
                TransactionStatus.SUBMITTED.ToString(), TransactionStatus.PROCESSING.ToString()
            };

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Uses the same status filter as GetOfflineCCReloads, with the method test
                    // reversed to exclude CARD.
                    filteredTransactions = context.Transactions.Where(t => t.TransactionType == TransactionType.RELOAD.ToString() 
                        && t.TransactionMethod != TransactionMethod.CARD.ToString() && retryStatusStrings.Contains(t.Status)).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return filteredTransactions;
        }

        /// <summary>
        /// Returns a list of offline <see cref="Transaction"/> Sales
        /// </summary>
        /// <returns></returns>
        public List<Transaction> GetOfflineSales()
        {
            // Null on error.
            List<Transaction> filteredTransactions = null;

            var retryStatusStrings = new List<string>() { TransactionStatus.SUBMITTED.ToString(), TransactionStatus.PROCESSING.ToString() };

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Sales, point claims, reversals and captures count here when still in
                    // SUBMITTED or PROCESSING. Reload types are left to the two reload queries.
                    filteredTransactions = context.Transactions.Where(t => (t.TransactionType == TransactionType.SALE.ToString()
                    || t.TransactionType == TransactionType.CLAIMPOINTS.ToString() || t.TransactionType == TransactionType.REVERSAL.ToString() 
                    || t.TransactionType == TransactionType.CAPTURE.ToString()) && retryStatusStrings.Contains(t.Status)).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return filteredTransactions;
        }

        /// <summary>
        /// Gets the transactions that have the OpenAuth status
        /// </summary>
        /// <returns>List of <see cref="Transaction"/> or empty list</returns>
        public List<Transaction> GetOpenAuthSales()
        {
            List<Transaction> filteredTransactions = null;

            var retryStatusStrings = new List<string>() { TransactionStatus.OPENAUTH.ToString() };

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Only AUTH transactions whose status is OPENAUTH are returned. Null on error.
                    filteredTransactions = context.Transactions.Where(t => t.TransactionType == TransactionType.AUTH.ToString() && retryStatusStrings.Contains(t.Status)).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return filteredTransactions;
        }

        /// <summary>
        /// Gets the reload transaction by transaction id
        /// </summary>
        /// <param name="reloadTransactionId"></param>
        /// <returns></returns>
        public Transaction GetReloadTransaction(int reloadTransactionId)
        {
            // Id 0 is rejected with ArgumentException before the try. The lookup is by primary Id,
            // the same as in GetTransaction.
            if (reloadTransactionId == 0)
                throw new ArgumentException("TransactionId cannot be null");

            Transaction returnTransaction = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    returnTransaction = context.Transactions.Where(t => t.Id == reloadTransactionId).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return returnTransaction;
        }

        /// <summary>
        /// Gets the transactions that belong to a specific Partial Approval
        /// </summary>
        /// <param name="TransactionId"></param>
        /// <returns></returns>
        public List<Transaction> GetSplitTransaction(string TransactionId)
        {
            // Null is rejected before the try. An empty string is allowed and matches rows whose
            // TransactionId2 is empty.
            if (TransactionId == null)
                throw new ArgumentException("TransactionId cannot be null");
            List<Transaction> returnTransactions = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Every transaction sharing this TransactionId2 comes back. Null on error.
                    returnTransactions = context.Transactions.Where(t => t.TransactionId2 == TransactionId).ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return returnTransactions;
        }
        /// <summary>
        /// Gets a transaction using the Id
        /// </summary>
        /// <param name="Id"></param>
        /// <returns></returns>
        public Transaction GetTransaction(int Id)
        {
            // Id 0 throws before the try. A missing row or a failed query gives null.
            if (Id == 0)
                throw new ArgumentException("Id cannot be null");

            Transaction transaction = null;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    transaction = context.Transactions.Where(t => t.Id == Id).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return transaction;
        }
        #endregion

        #region Utilities
        /// <summary>
        /// Cleans the sqlite database
        /// </summary>
        public void ClearContent()
        {
            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // The script empties nine tables and then compacts the file with VACUUM. The
                    // tables for sales, bills, transactions, settings, messages and tokens are not
                    // named here and keep their rows.
                    string sql =
                        "DELETE FROM Advertisements; " +
                        "DELETE FROM DataFiles; " +
                        "DELETE FROM Products; " +
                        "DELETE FROM Stats; " +
                        "DELETE FROM ProductImages ; " +
                        "DELETE FROM PlanogramSlots ;  " +
                        "DELETE FROM Promotions ; " +
                        "DELETE FROM PromotionProducts ;  " +
                        "DELETE FROM Middlewares; " +
                        "VACUUM;";

                    // VACUUM cannot run inside a transaction, so EF must not open one.
                    context.Database.ExecuteSqlCommand(TransactionalBehavior.DoNotEnsureTransaction, sql);
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        } 
        #endregion

        #region Promotions
        /// <summary>
        /// Gets the latest promos table
        /// </summary>
        /// <returns></returns>
        public List<Promotion> GetPromos()
        {
            // Null on error. Each promotion comes back with its PromotionProducts loaded.
            List<Promotion> childPromotions = null;

            try
            {
                //-- get latest promos table
                using (var context = new EfDbContext(connectionString))
                {
                    //-- this call will execute the sql to get results at this point
                    childPromotions = context.Promotions.Include("PromotionProducts").ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return childPromotions;
        }
                
        /// <summary>
        /// Removes the passed promotions from the promotion table
        /// </summary>
        /// <param name="promos"></param>
        public void RemovePromos(List<Promotion> promos)
        {
            // The null check and the removal both sit inside the try, so a null list or a failed
            // attach is logged rather than thrown.
            using (var db = new EfDbContext(connectionString))
            {
                try
                {
                    if (promos == null)
                        throw new ArgumentNullException();

                    // Promotions from the caller are attached as unchanged so RemoveRange can mark
                    // them deleted.
                    promos.ForEach(x => db.Promotions.Attach(x));
                    db.Promotions.RemoveRange(promos);
                    db.SaveChangesAsync();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
                }
            }
        }

        /// <summary>
        /// Updates the promotion
        /// </summary>
        /// <param name="promotion"></param>
        public int UpsertPromos(Promotion promotion)
        {
            if (promotion == null)
                throw new ArgumentNullException();

            // 0 is returned when the upsert fails.
            int id = 0;

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Promotions are matched by PromotionCode. A missing one is created with only
                    // that code and filled in by the comparisons below, so the caller's object
                    // stays untracked.
                    var promoDto = context.Promotions.Where(p => p.PromotionCode == promotion.PromotionCode).FirstOrDefault();
                    if (promoDto == null)
                    {
                        promoDto = new Promotion { PromotionCode = promotion.PromotionCode };
                        context.Promotions.Add(promoDto);
                    }

                    // Each header field is assigned only when it differs, so an unchanged
                    // promotion gives the row nothing to write.
                    if (promoDto.PromotionTypeId != promotion.PromotionTypeId)
                    {
                        promoDto.PromotionTypeId = promotion.PromotionTypeId;
                    }

                    if (promoDto.Title != promotion.Title)
                    {
                        promoDto.Title = promotion.Title;
                    }

                    if (promoDto.Adjustment != promotion.Adjustment)
                    {
                        promoDto.Adjustment = promotion.Adjustment;
                    }

                    if (promoDto.Days != promotion.Days)
                    {
                        promoDto.Days = promotion.Days;
                    }

                    if (promoDto.StartTime != promotion.StartTime)
                    {
                        promoDto.StartTime = promotion.StartTime;
                    }

                    if (promoDto.EndTime != promotion.EndTime)
                    {
                        promoDto.EndTime = promotion.EndTime;
                    }

                    if (promoDto.StartDate != promotion.StartDate)
                    {
                        promoDto.StartDate = promotion.StartDate;
                    }

                    if (promoDto.EndDate != promotion.EndDate)
                    {
                        promoDto.EndDate = promotion.EndDate;
                    }

                    if (promoDto.LastUpdated != promotion.LastUpdated)
                    {
                        promoDto.LastUpdated = promotion.LastUpdated;
                    }

                    if (promoDto.Categories != promotion.Categories)
                    {
                        promoDto.Categories = promotion.Categories;
                    }

                    if (promoDto.AdjustmentType != promotion.AdjustmentType)
                    {
                        promoDto.AdjustmentType = promotion.AdjustmentType;
                    }

                    // Promotion products are only added here. An existing pair keeps its stored
                    // Adjust, and stored products missing from the incoming list are not removed.
                    if (promotion.PromotionProducts != null)
                    {
                        foreach (var item in promotion.PromotionProducts)
                        {
                            // The existing-pair lookup uses the incoming item's PromotionId
                            // together with its ProductCode.
                            var pPRoduct = context.PromotionProducts.Where(p => p.PromotionId == item.PromotionId && p.ProductCode == item.ProductCode).FirstOrDefault();
                            if (pPRoduct == null)
                            {
                                //-- only add the product if it doesn't exist already.
                                pPRoduct = new PromotionProduct { ProductCode = item.ProductCode, PromotionId = promoDto.Id, Adjust = item.Adjust };
                                // The new row's PromotionId comes from promoDto, which is still 0
                                // for a promotion added in this call.
                                context.PromotionProducts.Add(pPRoduct);
                                // for Local AddRange
                                if (promoDto.PromotionProducts == null)
                                    promoDto.PromotionProducts = new List<PromotionProduct>();
                                // Adding the row to the promotion's collection as well links the
                                // two through the relationship. EF can then set PromotionId from
                                // the promotion's key when both are inserted in the same save.
                                promoDto.PromotionProducts.Add(pPRoduct);
                            }
                        }
                    }

                    context.SaveChanges();

                    // Read after SaveChanges, so a new promotion reports its key.
                    id = promoDto.Id;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return id;
        }

        /// <summary>
        /// Deletes promotion products whose PromotionId matches no stored promotion. With
        /// promotions 1 and 2 and products linked to 1 and 3, the product linked to 3 is removed.
        /// This method has no try, so if either read returns null after an error, the join throws
        /// and the exception reaches the caller.
        /// </summary>
        public void CheckRemovePromotions()
        {
            List<PromotionProduct> PromoProduct = GetPromotionProducts();
            List<Promotion> PromoPromotion = GetPromos();
            List<PromotionProduct> removePromotionProducts = (from ppx in PromoProduct
                                                              join lpp in PromoPromotion
                                                              on ppx.PromotionId equals lpp.Id into JoinedTable
                                                              from x in JoinedTable.DefaultIfEmpty()
                                                              where x == null
                                                              select ppx).ToList();
            RemovePromotionProducts(removePromotionProducts);
        }

        /// <summary>
        /// Deletes the given promotion products by attaching them to a new context and marking them
        /// deleted. There is no try, so a null list or an attach failure reaches the caller. An
        /// empty list removes nothing.
        /// </summary>
        public void RemovePromotionProducts(List<PromotionProduct> PromotionProducts)
        {
            using (var db = new EfDbContext(connectionString))
            {
                if (PromotionProducts == null)
                    throw new ArgumentNullException();

                PromotionProducts.ForEach(x => db.PromotionProducts.Attach(x));
                db.PromotionProducts.RemoveRange(PromotionProducts);
                db.SaveChangesAsync();
            }
        }

        /// <summary>
        /// Gets the current Promotion Products
        /// </summary>
        /// <returns></returns>
        public List<PromotionProduct> GetPromotionProducts()
        {
            List<PromotionProduct> promotionProducts = null;
            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Null on error.
                    promotionProducts = context.PromotionProducts.ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return promotionProducts;
        }
        #endregion

        #region Statistics
        /// <summary>
        /// Obtains network usage from database
        /// </summary>
        /// <param name="createdDate"></param>
        /// <param name="createdBefore"></param>
        /// <param name="createdIsNull"></param>
        /// <param name="keyContains"></param>
        /// <param name="timeframe"></param>
        /// <returns></returns>
        public List<Stats> GetNetworkUsage(DateTime? createdDate = null, DateTime? createdBefore = null, bool? createdIsNull = null, string keyContains = null, TimeframeTypes? timeframe = null)
        {
            // Starts as an empty list, so unlike the other list-returning reads, a failed query
            // returns empty rather than null. The filters below combine with AND, and leaving
            // every argument null returns all Stats rows.
            List<Stats> networkUsageList = new List<Stats>();
            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    IQueryable<Stats> result = context.Stats.AsQueryable();
                    if (createdDate.HasValue)
                    {
                        // createdDate selects its whole calendar day: a value at 15:30 becomes a
                        // range from that day's midnight up to, but not including, the next
                        // midnight.
                        DateTime start = createdDate.Value.Date;
                        DateTime end = start.AddDays(1);
                        result = result.Where(x => x.Created >= start && x.Created < end);
                    }

                    if (createdBefore.HasValue)
                    {
                        result = result.Where(x => x.Created < createdBefore.Value);
                    }
                    // Only true adds the null-Created filter. False and null both leave it out.
                    if (createdIsNull == true)
                    {
                        result = result.Where(x => x.Created == null);
                    }
                    if (!string.IsNullOrEmpty(keyContains))
                    {
                        // Key must contain the given text as a substring.
                        result = result.Where(x => x.Key.Contains(keyContains));
                    }
                    if (timeframe.HasValue)
                    {
                        result = result.Where(x => x.Timeframe == timeframe.Value);
                    }
                    networkUsageList = result.ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
            return networkUsageList;
        }

        /// <summary>
        /// Removes networkUsage from the Stats Table. If an networkUsage does not exist it will be ignored
        /// </summary>
        /// <param name="networkUsage">List of <see cref="Stats"/></param>
        /// <exception cref="ArgumentNullException">Thrown when networkUsage is null</exception>
        public void RemoveNetworkUsage(List<Stats> networkUsage)
        {
            // A null list throws before the context opens. Later failures are logged.
            if (networkUsage == null)
                throw new ArgumentNullException();

            using (var context = new EfDbContext(connectionString))
            {
                try
                {
                    foreach (var usage in networkUsage)
                    {
                        // Rows from the caller are attached as unchanged so RemoveRange can mark
                        // them deleted.
                        context.Stats.Attach(usage);
                    }
                    context.Stats.RemoveRange(networkUsage);
                    context.SaveChangesAsync();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
                }
            }
        }

        /// <summary>
        /// Inserts the network usage into the Stats table
        /// </summary>
        /// <param name="networkUsage">List of <see cref="Stats"/></param>
        /// <exception cref="ArgumentNullException">Thrown when networkUsage is null</exception>
        public void UpsertNetworkUsage(List<Stats> networkUsage)
        {
            // A null list throws before the try.
            if (networkUsage == null)
                throw new ArgumentNullException();

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Each entry is added as a new row with no lookup, so stats are inserted here
                    // and not matched against stored ones.
                    foreach (var usage in networkUsage)
                    {
                        context.Stats.Add(usage);
                    }
                    context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }
        #endregion

        #region Middleware
        /// <summary>
        /// Inserts or Updates a <see cref="Middleware"/> in the database.
        /// If <see cref="Middleware"/> does not exist inserts it
        /// </summary>
        /// <param name="middleware">The <see cref="Middleware"/></param>
        public void UpsertMiddleware(Middleware middleware)
        {
            // A null record throws before the try. Everything after that, including a MaxAttempt
            // that does not parse, is logged.
            if (middleware == null)
                throw new ArgumentNullException();
            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // The stored record is found by ReferenceId through GetMiddleware, which uses
                    // its own context. A null ReferenceId makes that call throw, and the exception
                    // is caught and logged here.
                    Middleware middlewareDTO = GetMiddleware(middleware.ReferenceId);
                    if (middlewareDTO != null)
                    {
                        // Duration and Response are combined with +, stored value first, so each
                        // call builds on the earlier attempts.
                        middleware.Duration = middlewareDTO.Duration + middleware.Duration;
                        middleware.Response = middlewareDTO.Response + middleware.Response;
                        // The attempt count is the stored count plus one.
                        middleware.NumAttempts = middlewareDTO.NumAttempts + 1;
                        // The incoming object takes the stored Id and Created. Setting its state
                        // to Modified makes SaveChanges write every column from it, so each stored
                        // column is replaced by the incoming object's value.
                        middleware.Id = middlewareDTO.Id;
                        middleware.Created = middlewareDTO.Created;
                        context.Entry(middleware).State = EntityState.Modified;
                        context.SaveChanges();
                    }
                    else
                    {
                        // The first call for a ReferenceId starts the count at 1 and stamps
                        // Created.
                        middleware.NumAttempts = 1;
                        middleware.Created = DateTime.Now;
                        context.Middlewares.Add(middleware);
                        context.SaveChanges();
                    }

                    // With MaxAttempt "3", the fourth call for a ReferenceId has NumAttempts 4 and
                    // raises an alert titled MaxAttempts-4-Middleware- followed by the Type. Each
                    // later call alerts again with its own count.
                    if (!string.IsNullOrEmpty(MaxAttempt))
                    {
                        int maxAttempt = Int32.Parse(MaxAttempt);
                        if (middleware.NumAttempts > maxAttempt)
                        {
                            // AddMessage opens its own context and accepts the null recipient,
                            // because the equipment-alert path checks only the subject.
                            AddMessage(MessageTypes.EQUIPMENTALERT, null, $"MaxAttempts-{middleware.NumAttempts}-Middleware-{middleware.Type}", "");
                        }
                    }

                    context.SaveChangesAsync();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
        }

        /// <summary>
        /// Obtains middleware item from database by reference ID
        /// </summary>
        /// <param name="ReferenceId"></param>
        /// <returns></returns>
        public Middleware GetMiddleware(string ReferenceId)
        {
            Middleware middleware = null;
            // A null ReferenceId throws before the try. A missing row or a failed query gives
            // null.
            if (ReferenceId == null)
            {
                throw new ArgumentNullException();
            }

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    middleware = context.Middlewares.Where(x => x.ReferenceId == ReferenceId).FirstOrDefault();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
            return middleware;
        }

        /// <summary>
        /// Removes middleware from the Middleware Table. If an middleware does not exist it will be ignored
        /// </summary>
        /// <param name="middlewares">List of <see cref="Middleware"/></param>
        /// <exception cref="ArgumentNullException">Thrown when middleware is null</exception>
        public void RemoveMiddleware(List<Middleware> middlewares)
        {
            // A null list throws before the context opens. Later failures are logged.
            if (middlewares == null)
                throw new ArgumentNullException();

            using (var context = new EfDbContext(connectionString))
            {
                try
                {
                    foreach (var middleware in middlewares)
                    {
                        // Each caller record is attached as unchanged so RemoveRange can mark it
                        // deleted.
                        context.Middlewares.Attach(middleware);
                    }
                    context.Middlewares.RemoveRange(middlewares);
                    context.SaveChangesAsync();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
                }
            }
        }

        /// <summary>
        /// Obtains middleware item from database
        /// </summary>
        /// <param name="createdBefore"></param>
        /// <returns></returns>
        public List<Middleware> GetMiddleware(DateTime? createdBefore = null)
        {
            List<Middleware> middlewares = null;
            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    // Without createdBefore, every middleware row is returned. With it, only rows
                    // created strictly earlier are returned. Null on error.
                    IQueryable<Middleware> result = context.Middlewares.AsQueryable();
                    if (createdBefore.HasValue)
                    {
                        result = result.Where(x => x.Created < createdBefore.Value);
                    }

                    middlewares = result.ToList();
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }
            return middlewares;
        }
        #endregion
        /// <summary>
        /// Works out how many items have left a planogram slot since its last fill by adding up the
        /// quantities of sale items scanned from that slot. It flags the slot as out of stock once
        /// that count reaches Par, and also returns the slot's product. A null slot gives the
        /// defaults, and an error gives whatever was counted before the failure.
        /// </summary>
        public PARInventoryStatus CheckInventory(PlanogramSlot pogItem, bool preSale = false)
        {
            // preSale starts the count at 1 instead of 0. With Par 5 and 4 units sold since the
            // fill, a pre-sale check reaches 5 and reports out of stock, while a plain check stops
            // at 4.
            PARInventoryStatus status = new PARInventoryStatus
            {
                OutOfStock = false,
                ToFillValue = preSale ? 1 : 0,
                POGSlotProduct = null
            };

            try
            {
                using (var context = new EfDbContext(connectionString))
                {
                    if (pogItem != null)
                    {
                        // POGSlotProduct is the product whose Code matches the slot's ProductCode,
                        // or null when there is none.
                        status.POGSlotProduct = context.Products.Where(x => x.Code == pogItem.ProductCode).FirstOrDefault();
                        // FillDate is converted with ToUniversalTime before the comparison, and
                        // only sales with a TransactionDate strictly after it are counted.
                        var logDate = pogItem.FillDate.ToUniversalTime();
                        // Every later sale is loaded with its items into memory, because the slot
                        // match parses barcodes in C# rather than in the query.
                        var sales = context.Sales.Include("SaleItems").Where(x => x.TransactionDate > logDate).ToList();
                        if (sales.Any())
                        {
                            foreach (var sale in sales)
                            {
                                foreach (var saleItem in sale.SaleItems)
                                {
                                    // Items without a scanned barcode cannot be tied to a slot and
                                    // are skipped.
                                    if (saleItem.ScannedBarcode != null)
                                    {
                                        // A sale item counts toward this slot when the number in
                                        // its scanned barcode is the slot number. For slot 12, an
                                        // item scanned as "A12" with quantity 2 adds 2 to the fill
                                        // value; "A1" and "A112" do not count.
                                        if (int.TryParse(new string(saleItem.ScannedBarcode.Where(char.IsDigit).ToArray()), out int slotNum) && slotNum == pogItem.SlotNum)
                                            status.ToFillValue += saleItem.Quantity;
                                    }
                                }
                            }
                        }
                        // A count equal to Par already counts as out of stock.
                        if (status.ToFillValue >= pogItem.Par)
                            status.OutOfStock = true;
                    }
                }
            }
            catch (Exception ex)
            {
                // On failure, the status built so far is returned after logging.
                logger.Error(ex, $"An exception was thrown while attempting to get PAR fill value");
            }

            return status;
        }
    }
}
