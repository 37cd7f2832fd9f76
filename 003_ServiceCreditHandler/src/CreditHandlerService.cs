/*
 * Queues payment work (sales, reloads, balance inquiries and open card authorisations), stores
 * each item through the equipment repository, and hands it to a pluggable client on background
 * loops. Start first calls InitTransactions, which reloads stored work and resubmits it. It then
 * starts a supervisor loop that keeps a transaction loop and a batch loop alive. SubmitTransaction
 * saves an item and pushes it onto an inbound stack; the transaction loop moves items into a
 * shared list, clears out finished ones, and passes items picked by GetPendingTransactions to the
 * client. A local balance table, keyed by a SHA-256 hex hash of the stored-value card number, lets
 * stored-value sales and reloads go ahead offline.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Design;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Xml;
using System.Xml.Serialization;
using Common;
using DataModel;
using DataModel.Repositories;
using Newtonsoft.Json;
using NLog;
using Service.CreditHandler.Helpers;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.Device;

namespace Service.CreditHandler
{
    public class CreditHandlerService : ICreditHandlerService
    {
        #region Private Fields

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        /// <summary>
        /// Created anew by each Start and cancelled by Stop. The supervisor and both worker loops
        /// check this same source and wait on its handle, so a cancel ends all three at their next
        /// check.
        /// </summary>
        private CancellationTokenSource cts;
        /// <summary>
        /// The default thread-pool scheduler. LongRunning at each StartNew asks it for a dedicated
        /// thread, since every loop runs until cancelled.
        /// </summary>
        private static TaskScheduler scheduler = TaskScheduler.Default;
        /// <summary>
        /// Built once and shared, because building an XmlSerializer is costly. SaveToDB uses it to
        /// turn the Sale into the XML text that GetTotalOfflineCCSales later reads with a regex.
        /// </summary>
        private static XmlSerializer xs = new XmlSerializer(typeof(Sale));
        /// <summary>
        /// Serialises the card swipe list for storage. SaveToDB also uses it to write an empty list
        /// in place of the swipes once a transaction is finished.
        /// </summary>
        private static XmlSerializer xcs = new XmlSerializer(typeof(List<CardData>));
        /// <summary>
        /// Written by the transaction loop on each pass and read by the batch loop without a lock,
        /// so the batch loop may report a count up to one pass old.
        /// </summary>
        private int pendingProcessingCount;
        private const string SERVICE_NAME = "Credit Handler Service";
        private IDeviceService deviceService;
        private IConfigurationService configurationService;
        private IEquipmentRepository repository;
        /// <summary>
        /// The working set shared by both loops. Inside the loops, items are added and removed
        /// under a lock on this list. Items leave it only when they reach SUCCESS or FAILURE.
        /// </summary>
        private List<TransactionData> transactions;
        /// <summary>
        /// A stack, so the most recent submission is moved first. The transaction loop moves one
        /// item per 250 ms pass, but GetPendingTransactions still orders by TransactionDate before
        /// processing.
        /// </summary>
        private Stack<TransactionData> inboundTransactions;

        #endregion Private Fields

        #region Public Events

        /// <summary>
        /// The transaction loop raises TransactionFailure and the batch loop raises
        /// PendingOfflineTransactions, so those handlers run on background threads. Start raises
        /// ServiceStarted. The On... methods and ReverseTransaction below raise the rest, and
        /// PendingOfflineTransactions is also raised there.
        /// </summary>
        public event EventHandler<string> ClientFailure;

        public event EventHandler<string> TransactionFailure;

        public event EventHandler<string> TransactionReversed;

        public event EventHandler<string> PendingOfflineTransactions;

        public event EventHandler<string> AuthorizationFailure;

        public event EventHandler ServiceStarted;

        public event EventHandler SoftReboot;

        #endregion Public Events

        #region Public Constructors

        /// <summary>
        /// Only stores the dependencies and creates empty queues. No work starts and no client is
        /// set until SetCreditHandlerClient and Start are called.
        /// </summary>
        public CreditHandlerService(IDeviceService deviceService, IConfigurationService configurationService,
            IEquipmentRepository repository)
        {
            this.deviceService = deviceService;
            this.configurationService = configurationService;
            this.repository = repository;

            transactions = new List<TransactionData>();
            inboundTransactions = new Stack<TransactionData>();
        }

        #endregion Public Constructors

        #region Public Properties

        /// <summary>
        /// Both loops and the forwarding methods call this without a null check. It must therefore
        /// be set before any of them reach it.
        /// </summary>
        public ICreditHandlerClient Client { get; private set; }

        #endregion Public Properties
        #region Public Methods

        public void Start()
        {
            // Runs on the caller's thread before the loops exist, so all stored work is already on
            // the inbound stack when the first pass starts.
            InitTransactions();

            cts = new CancellationTokenSource();

            Task.Factory.StartNew(DoWork, cts.Token,
                TaskCreationOptions.LongRunning, scheduler);
            // Raised as soon as the supervisor is scheduled, not once the worker loops are
            // running.
            ServiceStarted?.Invoke(this, EventArgs.Empty);
        }
        public void Stop()
        {
            // Only signals the token and does not wait. Each loop exits at its next check, and the
            // waits inside them return at once.
            cts.Cancel();
        }
        public void SetCreditHandlerClient(ICreditHandlerClient client)
        {
            // The loops read Client on every call, so a replacement takes effect on their next
            // call.
            Client = client;
        }



        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// The transaction loop calls this for each finished transaction when offline sales are
        /// enabled. The processor's reported balance replaces the local one only for a SUCCESS that
        /// carries StoredValueInfo; failures and plain card sales leave the table untouched.
        /// </summary>
        private void UpdateOfflineBalance(TransactionData transaction)
        {
            try
            {
                // Update offline balance
                if (!string.IsNullOrEmpty(transaction.GetStoredValueCardNumber()))
                {
                    using (var sha = System.Security.Cryptography.SHA256.Create())
                    {
                        StringBuilder sb = new StringBuilder();
                        System.Text.Encoding enc = System.Text.Encoding.UTF8;
                        // Each hash byte becomes two lowercase hex digits (a byte of 10 gives
                        // "0a"), so the key is 64 characters. GetOfflineBalance builds its key the
                        // same way, so both methods find the same row.
                        sha.ComputeHash(enc.GetBytes(transaction.GetStoredValueCardNumber())).ToList().
                            ForEach(x => { sb.Append(x.ToString("x2")); });
                        string hash = sb.ToString();

                        // The local balance is overwritten only when the processor approved the
                        // transaction, taking its reported balance as the new local figure.
                        if (transaction.Status == CreditHandlerTransactionStatus.SUCCESS && transaction.StoredValueInfo != null)
                        {
                            // The attribute collection is stored as JSON text in the balance row.
                            string attributes = JsonConvert.SerializeObject(transaction.StoredValueInfo.Attributes);

                            Balance balance = new Balance()
                            {
                                Hash = hash,
                                AccountId = transaction.StoredValueInfo.AccountId,
                                Amount = transaction.StoredValueInfo.Balance,
                                Attributes = attributes
                            };
                            repository.UpsertBalance(balance);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                // The error is logged and swallowed, so one bad record cannot stop the transaction
                // loop from clearing the rest of the finished batch.
                logger.Error(e, "An unhandled exception has occurred while attempting to record offline balance");
            }
        }

        /// <summary>
        /// Returns false whenever GetOfflineBalance returns null. That happens when offline sales
        /// are off, the card number is empty, no row exists and the default balance is negative, or
        /// the lookup throws. For example, a local 12.50 plus a 20.00 reload stores 32.50 and sets
        /// StoredValueInfo.Balance to 32.50.
        /// </summary>
        public bool ReloadOffline(TransactionData transaction)
        {
            bool result = false;
            try
            {
                Balance balance = GetOfflineBalance(transaction.GetStoredValueCardNumber());
                if (balance != null)
                {
                    // The reload amount is added to the local balance and also copied into the
                    // transaction's StoredValueInfo (made from the local balance when the
                    // transaction has none), so both stay in step. If no local balance exists,
                    // nothing changes and false is returned.
                    decimal newAmount = balance.Amount + transaction.ReloadAmount;
                    logger.Info("Local Account Balance - Incrementing Existing - " +
                                balance.Amount.ToString("c") + " + " + transaction.ReloadAmount.ToString("c") + " = " + newAmount.ToString("c"));
                    balance.Amount = newAmount;
                    // An existing StoredValueInfo is kept, with its account id, and only its
                    // Balance is replaced on the next line.
                    transaction.StoredValueInfo ??= balance.ToAccountInfo();
                    transaction.StoredValueInfo.Balance = newAmount;
                    repository.UpsertBalance(balance);
                    result = true;
                }
                else
                {
                    logger.Error("Local Account Balance - Not Found");
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Unhandled exception has occurred while attempting to update offline balance from reload");
            }
            return result;
        }

        /// <summary>
        /// Returns null for an empty credential, when offline sales are off, or when a lookup or
        /// save throws. When no row exists and the default is zero or more, a new row with an empty
        /// AccountId and the default amount is saved and returned, so later lookups find it. For
        /// example, a default of 0.00 gives a first-time card a stored 0.00 balance.
        /// </summary>
        public Balance GetOfflineBalance(string credential)
        {
            Balance balance = null;
            try
            {
                if (!string.IsNullOrEmpty(credential))
                {
                    var offlineOption = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINESALES, false);
                    // Read even when offline sales are off, but only used below when no row is
                    // found.
                    var balanceOption = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINESALESDEFAULTBALANCE, 0.00M);
                    if (offlineOption)
                    {
                        using (var sha = System.Security.Cryptography.SHA256.Create())
                        {
                            StringBuilder sb = new StringBuilder();
                            System.Text.Encoding enc = System.Text.Encoding.UTF8;
                            sha.ComputeHash(enc.GetBytes(credential)).ToList().
                                ForEach(x => { sb.Append(x.ToString("x2")); });
                            string hash = sb.ToString();

                            // Only the hash reaches the repository; the card number itself is
                            // never passed in.
                            balance = repository.GetBalanceByHash(hash);
                            if (balance == null)
                            {
                                // A negative default turns off the creation of a temporary
                                // balance, and null is returned.
                                if (balanceOption >= 0)
                                {
                                    logger.Info("Offline Balance not found, Setting temp balance to " + balanceOption.ToString("c"));
                                    balance = new Balance { AccountId = string.Empty, Hash = hash, Amount = balanceOption };
                                    repository.UpsertBalance(balance);
                                }
                                else
                                {
                                    logger.Error("Offline Balance not found, Temp balance = 0");
                                }
                            }
                            else
                            {
                                logger.Info("Offline Balance found, current balance is " + balance.Amount.ToString("c"));
                            }
                        }

                    }
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred while Retreiving Offline Balance");
            }

            return balance;
        }

        /// <summary>
        /// Subtracts the grand total without comparing it to the balance, so the stored amount can
        /// drop below zero. For example, 5.00 minus 7.25 stores -2.25. CanRunOffline is where a
        /// shortfall gets flagged. It returns false only when no balance is available or something
        /// throws.
        /// </summary>
        public bool PurchaseOffline(TransactionData transaction)
        {
            bool result = false;
            try
            {
                // Check balance
                Balance balance = GetOfflineBalance(transaction.GetStoredValueCardNumber());
                if (balance != null)
                {
                    var purchaseTotal = transaction.GetGrandTotal();
                    logger.Info("Reducing offline balance for this purchase " + balance.Amount.ToString("c") + " - " + purchaseTotal.ToString("c") + " = " + (balance.Amount - purchaseTotal).ToString("c"));
                    balance.Amount = balance.Amount - transaction.GetGrandTotal();

                    balance.LastUpdated = DateTime.Now;
                    repository.UpsertBalance(balance);
                    // Unlike ReloadOffline, this replaces StoredValueInfo outright with a copy
                    // built from the updated local balance.
                    transaction.StoredValueInfo = balance.ToAccountInfo();
                    result = true;
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "Unhandled exception has occurred while attempting to update offline balance from purchase");
            }

            return result;
        }

        /// <summary>
        /// At startup, stored offline work is re-queued. First, transactions past their maximum
        /// lifetime are marked abandoned. Then card reloads, if offline card sales are enabled,
        /// cash reloads, and, if offline sales are enabled, offline sales are loaded and flagged
        /// Offline. Open auths go back into the list as they are, for the batch loop.
        /// </summary>
        private void InitTransactions()
        {
            var reloads = new List<Transaction>();
            // With the setting absent this defaults to 0, so nothing is marked at startup.
            // GetPendingTransactions falls back to 30 days for the same setting.
            var maxLifetime = configurationService.GetValue(SettingNames.CREDITHANDLER_MAXLIFETIME, 0);
            if (maxLifetime > 0)
            {
                // With maxLifetime 30, every stored transaction dated before now minus 30 days is
                // handed to the repository to be marked.
                var marked = repository.MarkAbandonedTransactions(DateTime.Now.AddDays(-maxLifetime));
                if (marked != null && marked.Any())
                {
                    logger.Info(string.Format("Marking {0} transactions as Failed that have exceeded Max Lifetime", marked.Count));
                }
            }

            if (configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false))
            {
                //offline credit card reloads
                var ccReloads = repository.GetOfflineCCReloads();
                if (ccReloads != null && ccReloads.Any())
                {
                    logger.Info(
                        string.Format(
                            "CreditHandlerService InitTransactions - There are {0} OfflineReloads (CARD) retrieved from DB for processing",
                            ccReloads.Count));
                    reloads.AddRange(ccReloads);
                }
            }

            //offline cash reloads
            var cashReloads = repository.GetOfflineReloads();
            if (cashReloads != null && cashReloads.Any())
            {
                logger.Info(string.Format("CreditHandlerService InitTransactions - There are {0} OfflineReloads (CASH) retrieved from DB for processing", cashReloads.Count));
                reloads.AddRange(cashReloads);
            }

            //offline sales
            if (configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINESALES, false))
            {
                var offlineReloads = repository.GetOfflineSales();
                if (offlineReloads != null && offlineReloads.Any())
                {
                    logger.Info(string.Format("CreditHandlerService InitTransactions - There are {0} OfflineReloads (CASH) retrieved from DB for processing", offlineReloads.Count));
                    reloads.AddRange(offlineReloads);
                }
            }

            //open card auths, back as OPENAUTH for the batch loop; a stored-value auth is the loyalty client's, and those still held are not added twice
            transactions.AddRange(TransactionDataExtensions.LoadFromData(repository.GetOpenAuthSales())
                .Where(x => !x.IsStoredValue() && !transactions.Any(y => y.Id == x.Id)).ToList());

            if (reloads.Any())
            {
                // The flag is set on the stored records before conversion, so every resubmitted
                // reload and sale is handled by the offline rules in GetPendingTransactions.
                reloads.ForEach(x => x.Offline = true);

                var tranToProcess = TransactionDataExtensions.LoadFromData(reloads);

                //Load Credit Card Transaction Dependencies
                foreach (var reload in tranToProcess.Where(x => x.TransactionType == TransactionType.RELOAD && x.ReloadTransactionId != 0).ToList())
                {
                    TransactionData dependentTransaction = tranToProcess.Where(x => x.Id == reload.ReloadTransactionId).FirstOrDefault();
                    if (dependentTransaction == null)
                    {
                        Transaction transactionData = repository.GetReloadTransaction(reload.ReloadTransactionId);
                        dependentTransaction = transactionData?.LoadFromData();
                        if (dependentTransaction != null)
                        {
                            reload.ReloadTransaction = dependentTransaction;
                        }
                        else
                        {
                            logger.Error(string.Format("InitTransactions - ID:{0} Credit Card reload missing dependent transaction - cannot continue", reload.Id));
                            reload.Status = CreditHandlerTransactionStatus.FAILURE;
                            SaveToDB(reload);
                            tranToProcess.Remove(reload);
                        }
                    }
                    else
                    {
                        reload.ReloadTransaction = dependentTransaction;
                    }
                }

                // Each item is set to SUBMITTED, saved again, and pushed onto the inbound stack.
                // Whatever status it had in storage is therefore replaced.
                tranToProcess.ForEach(x => SubmitTransaction(x));
            }
        }

        /// <summary>
        /// Supervises the worker loops. Every 30 seconds it checks each task, and one that is
        /// missing or not Running or WaitingToRun (for example Faulted or RanToCompletion) is
        /// started again. The transaction loop has no catch of its own, so an exception in it
        /// faults the task and a new one starts within about 30 seconds.
        /// </summary>
        private void DoWork()
        {
            Task transProcessingTask = null;
            Task batchProcessingTask = null;
            var acceptableStates = new List<TaskStatus>() { TaskStatus.Running, TaskStatus.WaitingToRun };


            while (!cts.IsCancellationRequested)
            {
                if (transProcessingTask == null || !acceptableStates.Contains(transProcessingTask.Status))
                {
                    if (transProcessingTask != null)
                    {
                        logger.Warn("CreditHandler RunTransactions Task is not running, Status:" + 
                            (transProcessingTask == null ? "NULL" :transProcessingTask.Status.ToString()) + 
                            ", Restarting Task...");
                    }
                    transProcessingTask = Task.Factory.StartNew(TransactionProcessor, cts.Token,
                        TaskCreationOptions.LongRunning, scheduler);
                    logger.Info("CreditHandler RunTransactions Task started");
                }

                if (batchProcessingTask == null || !acceptableStates.Contains(batchProcessingTask.Status))
                {
                    if (batchProcessingTask != null)
                    {
                        logger.Warn("CreditHandler CloseBatch Task is not running, Status:" +
                            (transProcessingTask == null ? "NULL" : batchProcessingTask.Status.ToString()) +
                            ", Restarting Task...");
                    }
                    batchProcessingTask = Task.Factory.StartNew(BatchProcessor, cts.Token,
                        TaskCreationOptions.LongRunning, scheduler);
                    logger.Info("CreditHandler RunTransactions Task started");
                }
                // Sleeps up to 30 seconds but returns at once when the token is cancelled.
                cts.Token.WaitHandle.WaitOne(new TimeSpan(0, 0, 30));
            }

        }

        /// <summary>
        /// Every 10 minutes, sends all OPENAUTH items to the client for batching. The list is
        /// copied under the lock and the client is called outside it, so a slow batch call does not
        /// block the transaction loop. An item still OPENAUTH after the call is included again on
        /// the next pass.
        /// </summary>
        private void BatchProcessor()
        {
            var openBatches = new List<TransactionData>();
            while (!cts.IsCancellationRequested)
            {
                try
                {
                    lock (transactions)
                    {
                        openBatches = transactions.Where(x => x != null && (x.Status == CreditHandlerTransactionStatus.OPENAUTH)).ToList();
                    }
                    if (openBatches.Any())
                    {
                        Client.BatchTransactions(openBatches);
                        logger.Info(string.Format("CreditHandler - BatchProcesses - Processed {0} batches", openBatches.Count()));
                    }

                    // Reuses the count the transaction loop last stored, so this warning repeats
                    // every 10 minutes while offline work remains.
                    if (pendingProcessingCount > 0)
                    {
                        PendingOfflineTransactions?.Invoke(this, string.Format("There are {0} offline transactions pending", pendingProcessingCount));
                    }
                    // A throwing batch call skips this wait, and the catch waits the same
                    // 10 minutes before retrying.
                    cts.Token.WaitHandle.WaitOne(TimeSpan.FromMinutes(10));
                }
                catch (Exception e)
                {
                    logger.Error(e, "Close Batches - An unhandled exception has occurred");
                    cts.Token.WaitHandle.WaitOne(TimeSpan.FromMinutes(10));
                }
            }
        }

        /// <summary>
        /// Each 250 ms pass runs these steps in order: move at most one inbound item into the list;
        /// update balances for finished items, raise failure events and remove them; recount
        /// offline items; hand eligible SUBMITTED items to the client. Only SUCCESS and FAILURE
        /// count as finished, so OPENAUTH, SUBMITTED and PROCESSING items stay in the list. It is
        /// started by DoWork and calls the client synchronously, so a slow ProcessTransaction
        /// delays the next pass.
        /// </summary>
        public void TransactionProcessor()
        {
            var pendingTransactions = new List<TransactionData>();
            var completedStatuses = new List<CreditHandlerTransactionStatus>()
                {
                    CreditHandlerTransactionStatus.FAILURE,
                    CreditHandlerTransactionStatus.SUCCESS
                };
            while (!cts.IsCancellationRequested)
            {
                //Pickup any inbound transactions
                lock (inboundTransactions)
                {
                    // The locks are taken in the order stack then list. No other method here holds
                    // both, so the nesting cannot deadlock against them. Since one item moves per
                    // pass, five submissions made together take about 1.25 seconds to reach the
                    // list.
                    if (inboundTransactions.Count() > 0)
                    {
                        lock (transactions)
                        {
                            transactions.Add(inboundTransactions.Pop());
                        }
                    }
                }

                if (transactions.Any())
                {
                    var finishedTrans = transactions.Where(x => x != null && (completedStatuses.Contains(x.Status))).ToList();
                    if (finishedTrans.Any())
                    {
                        logger.Info(string.Format("{0} - TransactionProcessor - There are {1} finished transactions that are being removed", SERVICE_NAME, finishedTrans.Count));
                        finishedTrans.ForEach(x => logger.Info(string.Format("{0} - Transaction Id: {1} Type: {2}", SERVICE_NAME, x.Id, x.TransactionType.ToString())));

                        //update balance if offline is enabled
                        if (configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINESALES, false))
                        {
                            // Called for every finished item, but UpdateOfflineBalance writes only
                            // for SUCCESS results carrying StoredValueInfo.
                            finishedTrans.ForEach(x => UpdateOfflineBalance(x));
                        }

                        var failures = finishedTrans.Where(x => x.Status.Equals(CreditHandlerTransactionStatus.FAILURE)).ToList();
                        if (failures.Any())
                        {
                            failures.ForEach(x => TransactionFailure?.Invoke(this,
                                string.Format("Transaction ID: {0} {1} Failed, Attempts: {2}, Offline: {3}, PaymentType: {4}, AccountId: {5}, Insufficient Funds: {6}, Detail: {7}",
                                x.Id, x.TransactionType.ToString(), x.NumberOfAttempts, x.Offline ? "Yes" : "No", x.TransactionMethod.ToString(), x.StoredValueInfo?.AccountId, x.InsufficientFunds ? "Yes" : "No", x.TransactionResult)));
                        }

                        lock (transactions)
                        {
                            // Removed by reference under the lock. Failures that
                            // GetPendingTransactions marks later in this pass are removed on the
                            // next pass.
                            finishedTrans.ForEach(x => transactions.Remove(x));
                        }
                    }

                    // The offline transactions still in the list are counted at each pass, for the
                    // batch loop to report.
                    pendingProcessingCount = transactions.Where(x => x.Offline).Count();
                    // This call can also mark items FAILURE and save them, as a side effect, while
                    // it picks the ones to send.
                    pendingTransactions = GetPendingTransactions();
                    if (pendingTransactions.Any())
                    {
                        logger.Info(string.Format("{0} - TransactionProcessor - There are {1} submitted transactions that are pending processing", SERVICE_NAME, transactions.Count));
                        pendingTransactions.ForEach(x => logger.Info(string.Format("{0} - Transaction Id: {1} Type: {2}", SERVICE_NAME, x.Id, x.TransactionType.ToString())));
                        // Items the client leaves SUBMITTED are picked again once their wait has
                        // passed.
                        pendingTransactions.ForEach(x => Client.ProcessTransaction(x));
                    }
                }
                cts.Token.WaitHandle.WaitOne(TimeSpan.FromMilliseconds(250));
            }

        }



        /// <summary>
        /// Runs on the caller's thread. The status is set before saving so the stored row shows
        /// SUBMITTED. If the save throws, SaveToDB returns 0 and the Id becomes 0.
        /// </summary>
        public void SubmitTransaction(TransactionData transaction)
        {
            transaction.Status = CreditHandlerTransactionStatus.SUBMITTED;
            transaction.Id = SaveToDB(transaction);
            lock (inboundTransactions)
            {
                inboundTransactions.Push(transaction);
            }
        }

        /// <summary>
        /// This and the following Has..., Is... and GetCardDataType methods forward straight to the
        /// current client.
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            return Client.IsBarcodePayment(barcode);
        }

        public bool HasBarcodePayment()
        {
            return Client.HasBarcodePayment();
        }

        public bool HasPromotionCodes()
        {
            return Client.HasPromotionCodes();
        }

        public bool HasFingerprint()
        {
            return Client.HasFingerprint();
        }

        public bool HasNFC()
        {
            return Client.HasNFC();
        }

        public void GetCardDataType(CardData cardData)
        {
            Client.GetCardDataType(cardData);
        }

        /// <summary>
        /// The fallback path is not read-only. GetPendingTransactions can fail and save expired or
        /// over-retried items, just as the transaction loop does.
        /// </summary>
        public int GetPendingTransactionsCount()
        {
            // A Castles-terminal client reports its pending count from the terminal device, not
            // from the in-memory list.
            if (Client is iCreditHandlerSwipe)
            {
               return deviceService.GetDevice<ICastlesTerminal>().PendingTransactions;
            }
            return GetPendingTransactions().Count;
        }

        /// <summary>
        /// Scans SUBMITTED items oldest first and returns those due for another attempt, failing
        /// and saving the ones that can no longer run. A max retry setting of 0 removes the attempt
        /// cap; a max lifetime of 0 or less removes the age limit.
        /// </summary>
        private List<TransactionData> GetPendingTransactions()
        {
            List<TransactionData> pendingTransactions = new List<TransactionData>();
            int maxRetries = configurationService.GetValue(SettingNames.CREDITHANDLER_MAXNUMBEROFATTEMPTS, 3000);
            int maxLifetime = configurationService.GetValue(SettingNames.CREDITHANDLER_MAXLIFETIME, 30);
            int retryInterval = configurationService.GetValue(SettingNames.CREDITHANDLER_RETRYINTERVALSECONDS, 300); //default retry interval is 5 minutes

            // This lock has no braces and covers the whole foreach, so status changes and saves
            // below happen while both loops are held off the list.
            lock (transactions)
            foreach (TransactionData transaction in transactions.Where(x => x.Status == CreditHandlerTransactionStatus.SUBMITTED).OrderBy(x => x.TransactionDate))
            {
                // The test uses <=, so with maxRetries 3 items that have made 0 to 3 attempts go
                // on, and the fourth attempt's item is failed here.
                if (maxRetries == 0  || transaction.NumberOfAttempts <= maxRetries)
                {
                    if (maxLifetime > 0)
                    {
                        // With maxLifetime 30, an item dated more than 30 days before now is
                        // failed and skipped, whatever its attempt count.
                        if (transaction.TransactionDate < DateTime.Now.AddDays(-maxLifetime))
                        {
                            logger.Error(string.Format("{0} - Transaction Id: {1} has exceeded MaxLifetime and is not eligible to be attempted again {2}", SERVICE_NAME, transaction.Id, transaction.Offline));
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            SaveToDB(transaction);
                            continue;
                        }
                    }

                    if (transaction.Offline == false)
                    {
                        // An online item waits one second per attempt made. Five attempts with
                        // LastAttempt 10:00:00 means it becomes due after 10:00:05.
                        if (transaction.LastAttempt.AddSeconds(transaction.NumberOfAttempts) < DateTime.Now)
                        {
                            pendingTransactions.Add(transaction);
                        }
                    }
                    else if (transaction.Offline == true)
                    {
                        // There is no continue after this, but a balance inquiry is neither RELOAD
                        // nor SALE, so the checks below never add it.
                        if (transaction.TransactionType == TransactionType.BALANCE_INQUIRY) //For Offline we can drop balance inquiries they are not needed
                        {
                            transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                            SaveToDB(transaction);
                            logger.Info("Credit Handler Service - Transaction Processor - Removing Offline Balance Inquiry");
                        }
                            // Offline items wait the fixed retry interval instead of backing off.
                            // With the default of 300, an item last tried at 10:00:00 becomes due
                            // after 10:05:00.
                            if (transaction.LastAttempt.AddSeconds(retryInterval) < DateTime.Now)
                            {
                            if (transaction.TransactionType == TransactionType.RELOAD)
                            {
                                pendingTransactions.Add(transaction);
                            }
                            else if (transaction.TransactionType == TransactionType.SALE)
                            {
                                if (!string.IsNullOrEmpty(transaction.GetStoredValueCardNumber()))
                                {
                                    // An offline stored-value sale waits while any RELOAD for the
                                    // same card is still in the list. The only exception is the
                                    // reload that this sale itself paid for, matched through
                                    // ReloadTransactionId equal to this sale's Id.
                                    if (!transactions.Where(x => x.TransactionType == TransactionType.RELOAD
                                        && x.ReloadTransactionId != transaction.Id
                                        && x.GetStoredValueCardNumber() == transaction.GetStoredValueCardNumber()).ToList().Any())
                                    {
                                        logger.Warn(string.Format("{0} - Transaction Id: {1} - no pending reloads in queue, safe to add", SERVICE_NAME, transaction.Id));

                                        pendingTransactions.Add(transaction);
                                    }
                                }
                                else if (Client.HasOfflineCC())
                                {
                                    logger.Info(string.Format("{0} - Transaction Id: {1} - offline credit card transaction processing is enabled, safe to add", SERVICE_NAME, transaction.Id));
                                    pendingTransactions.Add(transaction);
                                }
                                else
                                {
                                    logger.Info("Credit Handler Service - Transaction Processor - Removing Credit transaction marked as offline");
                                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                                    SaveToDB(transaction);
                                }
                            }
                        }
                    }
                    else
                    {

                        logger.Error(string.Format("{0} - Transaction Id: {1} is not eligible to be attempted again Offline: {2}",
                            SERVICE_NAME, transaction.Id, transaction.Offline));
                        transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                        SaveToDB(transaction);
                    }
                }
                else
                {
                    logger.Error(string.Format("{0} - Transaction Id: {1} has exceeded max number of retries. (Num# {2} Max# {3})"
                        , SERVICE_NAME, transaction.Id, transaction.NumberOfAttempts, maxRetries));
                    transaction.Status = CreditHandlerTransactionStatus.FAILURE;
                    SaveToDB(transaction);
                }
            }

            return pendingTransactions;
        }
        /// <summary>
        /// Decides whether a transaction may go ahead without the processor. InsufficientFunds is
        /// cleared first and may be set again below. A stored-value SALE with offline sales on
        /// always returns true; a shortfall is only flagged, so a 10.00 balance against a 12.50
        /// total gives true with InsufficientFunds set. A cash RELOAD returns true even when
        /// offline sales are off.
        /// </summary>
        public bool CanRunOffline(TransactionData transaction)
        {
            bool result = false;
            transaction.InsufficientFunds = false;
            var isOfflineSales = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINESALES, false);
            var offlineCCSales = configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINECREDITCARDSALES, false);

            // Transactions with no CREDIT card swipe are treated as stored-value or cash. Those
            // with a CREDIT swipe take the offline credit card branch below.
            if (transaction.CardSwipes.Where(x => x.CardType == Service.Device.CardType.CREDIT).Any() == false)
            {
                if (transaction.TransactionType == TransactionType.SALE && isOfflineSales)
                {
                    // When no row exists this may create and save a temporary balance, through
                    // GetOfflineBalance, as a side effect.
                    var balance = GetOfflineBalance(transaction.GetStoredValueCardNumber());
                    if ((balance == null) || (balance.Amount < transaction.GetGrandTotal()))
                    {
                        transaction.InsufficientFunds = true;
                    }
                    result = true;
                }
                else if (transaction.TransactionType == TransactionType.RELOAD && transaction.TransactionMethod == TransactionMethod.CASH)
                {
                    result = true;
                }
            }
            else // SVC purse
            {
                if (Client.HasOfflineCC() && offlineCCSales)
                {
                    // decimal.Parse throws when the setting is missing or not a number, and
                    // nothing here catches it, so the exception reaches the caller.
                    var maxAmount = decimal.Parse(configurationService.GetValue(SettingNames.CREDITHANDLER_OFFLINESALES_MAXAMOUNT));
                    var currentBalance = GetTotalOfflineCCSales();
                    // The comparison is strict and leaves out this transaction's own amount. With
                    // a cap of 500, a stored total of 499.99 still allows a sale of any size,
                    // while a total of 500 refuses it.
                    if (maxAmount > currentBalance)
                    {
                        if (transaction.TransactionType == TransactionType.SALE)
                        {
                            result = true;
                        }
                        else if (transaction.TransactionType == TransactionType.RELOAD && transaction.TransactionMethod == TransactionMethod.CARD)
                        {
                            result = true;
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Adds up the grand totals of every record returned by both repository queries, read from
        /// the stored Sale XML. For example, a sale holding
        /// &lt;GrandTotal&gt;12.50&lt;/GrandTotal&gt; and a reload holding
        /// &lt;GrandTotal&gt;20.00&lt;/GrandTotal&gt; give 32.50. A record without that element
        /// yields an empty group, decimal.Parse throws, and the exception reaches the caller.
        /// </summary>
        public decimal GetTotalOfflineCCSales()
        {
            var reloads = repository.GetOfflineCCReloads();
            var sales = repository.GetOfflineSales();

            //total sales
            var regex = new System.Text.RegularExpressions.Regex(@"<GrandTotal>(.*)</GrandTotal>");
            var salesBalance = sales.Sum(x => decimal.Parse(regex.Match(x.SaleData).Groups[1].ToString()));

            //total reloads
            var reloadBalance = reloads.Sum(x => decimal.Parse(regex.Match(x.SaleData).Groups[1].ToString()));

            return reloadBalance + salesBalance;
        }

        public string GetStoredValueName()
        {
            return Client.StoredValueName;
        }

        /// <summary>
        /// Returns its argument unchanged, so the caller can raise the event and use the message in
        /// one expression. OnClientFailure below works the same way.
        /// </summary>
        public string OnAuthorizationFailure(string errorMessage)
        {
            AuthorizationFailure?.Invoke(this, errorMessage);
            return errorMessage;
        }



        public string OnClientFailure(string errorMessage)
        {
            ClientFailure?.Invoke(this, errorMessage);
            return errorMessage;
        }

        /// <summary>
        /// Builds the same text the batch loop raises, but from the count passed in rather than
        /// from the stored one.
        /// </summary>
        public string OnPendingOfflineTransactions(int pendingProcessingCount)
        {
            var errorMessage = string.Format("There are {0} offline transactions pending", pendingProcessingCount);
            PendingOfflineTransactions?.Invoke(this, errorMessage);
            return errorMessage;
        }

        public void OnSoftReboot()
        {
            SoftReboot?.Invoke(this, EventArgs.Empty);
        }

        /// <summary>
        /// Only raises TransactionReversed with the given text; no stored transaction is changed
        /// here.
        /// </summary>
        public void ReverseTransaction(string message)
        {
            TransactionReversed?.Invoke(this, message);
        }

        /// <summary>
        /// This returns the id from the repository upsert, or 0 if serialising or saving throws,
        /// since the exception is logged and swallowed. The id is kept on the transaction, so its
        /// later saves update the same row.
        /// </summary>
        public int SaveToDB(TransactionData transaction)
        {
            int result = 0;
            try
            {
                StringWriter salesXml = new StringWriter();
                XmlWriterSettings settings = new XmlWriterSettings();
                settings.OmitXmlDeclaration = true;
                using (XmlWriter writer = XmlWriter.Create(salesXml, settings))
                {
                    // The XML declaration is left out, so the stored text starts directly with the
                    // Sale element.
                    xs.Serialize(writer, transaction.Sale);
                }

                string saleData = salesXml.ToString();
                string balanceXml = string.Empty;
                if (transaction.StoredValueInfo != null)
                {
                    // StoredValueInfo is stored as JSON text, or as an empty string when the
                    // transaction has none.
                    balanceXml = JsonConvert.SerializeObject(transaction.StoredValueInfo);
                }

                StringWriter cardSwipesXml = new StringWriter();
                using (XmlWriter writer = XmlWriter.Create(cardSwipesXml, settings))
                {
                    xcs.Serialize(writer, transaction.CardSwipes.ToList());
                }

                string cardData = cardSwipesXml.ToString();
                string barcode = transaction.Barcode;
                string token = transaction.Token;
                List<CreditHandlerTransactionStatus> redactedStatuses = new List<CreditHandlerTransactionStatus>() {
                    CreditHandlerTransactionStatus.SUCCESS,
                    CreditHandlerTransactionStatus.FAILURE,
                    CreditHandlerTransactionStatus.CLOSEBATCH
                };
                // For SUCCESS, FAILURE and CLOSEBATCH only the saved copy is redacted: the swipes
                // become an empty list, and a barcode or token that is present is masked. The
                // in-memory transaction keeps its swipes, barcode and token. Items that may still
                // be retried are saved with theirs intact.
                if (redactedStatuses.Contains(transaction.Status))
                {
                    cardSwipesXml = new StringWriter();
                    using (XmlWriter writer = XmlWriter.Create(cardSwipesXml, settings))
                    {
                        xcs.Serialize(writer, new List<CardData>());
                    }
                    cardData = cardSwipesXml.ToString();
                    if (!string.IsNullOrEmpty(barcode))
                    {
                        barcode = "***REDACTED***";
                    }
                    if (!string.IsNullOrEmpty(token))
                    {
                        token = "***REDACTED***";
                    }
                }

                Transaction data = new Transaction
                {
                    Id = transaction.Id,
                    TransactionId = transaction.TransactionId,
                    TransactionId2 = transaction.TransactionId2,
                    NumberOfAttempts = transaction.NumberOfAttempts,
                    ReloadAmount = transaction.ReloadAmount,
                    ReloadTransactionId = transaction.ReloadTransactionId,
                    TransactionDate = transaction.TransactionDate,
                    TransactionMethod = transaction.TransactionMethod.ToString(),
                    TransactionType = transaction.TransactionType.ToString(),
                    Status = transaction.Status.ToString(),
                    SaleData = saleData,
                    CardSwipeData = cardData,
                    StoredValueInfo = balanceXml,
                    Barcode = barcode,
                    Token = token,
                    TransactionData = transaction.TransactionRequest,
                    TransactionResult = transaction.TransactionResult,
                    Offline = transaction.Offline,
                    InsufficientFunds = transaction.InsufficientFunds,
                    LastAttempt = transaction.LastAttempt,
                    BadgeNum = transaction.BadgeNum,
                    Duration = transaction.Duration
                };

                result = repository.UpsertTransaction(data);
                transaction.Id = result;
            }
            catch (Exception e)
            {
                logger.Error(e, CommonValues.UNHANDLED_EXCEPTION_MSG);
            }

            return result;
        }

        /// <summary>
        /// Marks the start of an attempt. PROCESSING is neither SUBMITTED nor finished, so the item
        /// stays in the list but GetPendingTransactions skips it until its status changes. The
        /// count and timestamp set here drive the retry waits; for example, if the third attempt
        /// starts at 10:00:00 and the item returns online to SUBMITTED, it is due again after
        /// 10:00:03.
        /// </summary>
        public void NewAttempt(TransactionData transaction)
        {
            transaction.Status = CreditHandlerTransactionStatus.PROCESSING;
            transaction.NumberOfAttempts++;
            transaction.LastAttempt = DateTime.Now;
            SaveToDB(transaction);
        }

        /// <summary>
        /// Copies the processor's TransactionId, and the badge number when one is set, onto the
        /// Sale before saving, so the stored sale carries them. A missing Sale only logs a warning,
        /// and errors are logged and swallowed.
        /// </summary>
        public void SaveSalesToDB(TransactionData transaction)
        {
            try
            {
                if (transaction.Sale != null)
                {
                    if (transaction.Sale.TransactionId != transaction.TransactionId)
                    {
                        transaction.Sale.TransactionId = transaction.TransactionId;
                    }

                    if (transaction.BadgeNum != null)
                    {
                        transaction.Sale.BadgeNum = transaction.BadgeNum;
                    }

                    repository.UpsertSale(transaction.Sale);
                    logger.Info(string.Format("SaveSalesToDB - SaleID#: {0} TransID#: {1} saved to DB", transaction.Sale.Id, transaction.TransactionId));
                }
                else
                {
                    logger.Warn("SaveSalesToDB - TransID#: " + transaction.TransactionId + " does not have a Sales record entered to save");
                }

            }
            catch (Exception e)
            {
                logger.Error(e, "SaveSalesToDB - An unhandled exception has occurred");
            }
        }

        /// <summary>
        /// Writes a reload row. Any method other than CASH counts as a credit card. For card
        /// reloads, the paying transaction is found through ReloadTransactionId;
        /// PaymentTransactionId takes its TransactionId, or its Status text when that is null, and
        /// stays unset when no payment is found.
        /// </summary>
        public void SaveReloadToDB(TransactionData transaction)
        {
            try
            {
                Reload reload = new Reload
                {
                    TransactionId = transaction.TransactionId,
                    TransactionDate = transaction.TransactionDate,
                    ReloadAmount = transaction.ReloadAmount,
                    PaymentTypeId = transaction.TransactionMethod == TransactionMethod.CASH ? PaymentTypes.CASH : PaymentTypes.CREDIT_CARD
                };
                if (reload.PaymentTypeId == PaymentTypes.CREDIT_CARD)
                {
                    var payment = repository.GetReloadTransaction(transaction.ReloadTransactionId);
                    if(payment != null)
                    reload.PaymentTransactionId = payment.TransactionId ?? payment.Status.ToString();
                }
                repository.UpsertReload(reload);
                logger.Info("SaveReloadToDB - SaleID#: " + transaction.TransactionId + " TransID#: " + transaction.TransactionId + " saved to DB");
            }
            catch (Exception e)
            {
                logger.Error(e, "SaveReloadToDB - An unhandled exception has occurred");
            }
        }

        #endregion Private Methods
    }
}
