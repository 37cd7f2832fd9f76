using System;
using DataModel;
using Service.Device;

namespace Service.CreditHandler
{
    /// <summary>
    /// The credit handler service: it queues transactions, hands them to the credit handler client
    /// on its worker loops, keeps the offline balances and saves the transactions, sales and
    /// reloads that the clients report.
    /// </summary>
    public interface ICreditHandlerService
    {
        #region Events

        /// <summary>
        /// Raised through OnClientFailure when a client reports a failure of its own.
        /// </summary>
        event EventHandler<string> ClientFailure;

        /// <summary>
        /// Raised for each transaction that leaves the queue as FAILURE.
        /// </summary>
        event EventHandler<string> TransactionFailure;

        /// <summary>
        /// Raised through ReverseTransaction with the client's audit text of a reversal.
        /// </summary>
        event EventHandler<string> TransactionReversed;

        /// <summary>
        /// Raised by the batch loop while offline transactions are pending.
        /// </summary>
        event EventHandler<string> PendingOfflineTransactions;

        /// <summary>
        /// Raised through OnAuthorizationFailure when a client cannot authorise with its gateway.
        /// </summary>
        event EventHandler<string> AuthorizationFailure;

        /// <summary>
        /// Raised at the end of Start.
        /// </summary>
        event EventHandler ServiceStarted;

        /// <summary>
        /// Raised through OnSoftReboot.
        /// </summary>
        event EventHandler SoftReboot;

        #endregion Events

        #region Properties

        /// <summary>
        /// The client set by SetCreditHandlerClient; null until then.
        /// </summary>
        ICreditHandlerClient Client { get; }

        #endregion Properties

        #region Lifecycle

        /// <summary>
        /// Re-queues the stored offline work and starts the worker loops. The client must be set
        /// first.
        /// </summary>
        void Start();

        /// <summary>
        /// Cancels the worker loops.
        /// </summary>
        void Stop();

        /// <summary>
        /// Sets the client that processes the queued transactions.
        /// </summary>
        void SetCreditHandlerClient(ICreditHandlerClient client);

        #endregion Lifecycle

        #region Queue

        /// <summary>
        /// Marks the transaction SUBMITTED, saves it (its Id becomes the row id) and queues it.
        /// </summary>
        void SubmitTransaction(TransactionData transaction);

        /// <summary>
        /// The number of transactions due for processing.
        /// </summary>
        int GetPendingTransactionsCount();

        #endregion Queue

        #region Offline

        /// <summary>
        /// True when the transaction may be stored and processed later.
        /// </summary>
        bool CanRunOffline(TransactionData transaction);

        /// <summary>
        /// Debits the local balance of the transaction's stored-value card.
        /// </summary>
        bool PurchaseOffline(TransactionData transaction);

        /// <summary>
        /// Credits the local balance of the transaction's stored-value card.
        /// </summary>
        bool ReloadOffline(TransactionData transaction);

        /// <summary>
        /// The local balance of a card number, or null.
        /// </summary>
        Balance GetOfflineBalance(string credential);

        /// <summary>
        /// The sum of the stored offline card reloads and offline sales.
        /// </summary>
        decimal GetTotalOfflineCCSales();

        #endregion Offline

        #region Client Capabilities

        /// <summary>
        /// The client's stored-value name.
        /// </summary>
        string GetStoredValueName();

        /// <summary>
        /// True when the client takes the barcode as a payment.
        /// </summary>
        bool IsBarcodePayment(string barcode);

        /// <summary>
        /// True when the client takes barcode payments.
        /// </summary>
        bool HasBarcodePayment();

        /// <summary>
        /// True when the client takes promotion codes.
        /// </summary>
        bool HasPromotionCodes();

        /// <summary>
        /// True when the client takes fingerprints.
        /// </summary>
        bool HasFingerprint();

        /// <summary>
        /// True when the client takes NFC payments.
        /// </summary>
        bool HasNFC();

        /// <summary>
        /// Lets the client set the card type of a swipe.
        /// </summary>
        void GetCardDataType(CardData cardData);

        #endregion Client Capabilities

        #region Persistence

        /// <summary>
        /// Saves the transaction and returns its row id, or 0 when saving fails.
        /// </summary>
        int SaveToDB(TransactionData transaction);

        /// <summary>
        /// Marks the transaction PROCESSING, counts the attempt and saves it.
        /// </summary>
        void NewAttempt(TransactionData transaction);

        /// <summary>
        /// Saves the transaction's sale under its transaction id.
        /// </summary>
        void SaveSalesToDB(TransactionData transaction);

        /// <summary>
        /// Saves the transaction as a reload.
        /// </summary>
        void SaveReloadToDB(TransactionData transaction);

        #endregion Persistence

        #region Notifications

        /// <summary>
        /// Raises AuthorizationFailure and returns the message.
        /// </summary>
        string OnAuthorizationFailure(string errorMessage);

        /// <summary>
        /// Raises ClientFailure and returns the message.
        /// </summary>
        string OnClientFailure(string errorMessage);

        /// <summary>
        /// Raises PendingOfflineTransactions and returns its message.
        /// </summary>
        string OnPendingOfflineTransactions(int pendingProcessingCount);

        /// <summary>
        /// Raises SoftReboot.
        /// </summary>
        void OnSoftReboot();

        /// <summary>
        /// Raises TransactionReversed with the message.
        /// </summary>
        void ReverseTransaction(string message);

        #endregion Notifications
    }
}
