using System.Collections.Generic;
using Service.Device;

namespace Service.CreditHandler
{
    /// <summary>
    /// A card or stored-value gateway client. The credit handler service hands it the queued
    /// transactions; it reports back through the service's SaveToDB, SaveSalesToDB and the other
    /// persistence calls.
    /// </summary>
    public interface ICreditHandlerClient
    {
        /// <summary>
        /// The name shown for the client's stored value.
        /// </summary>
        string StoredValueName { get; }

        /// <summary>
        /// Routes a queued transaction by its type and leaves it SUCCESS, FAILURE, OPENAUTH, or
        /// SUBMITTED for a retry.
        /// </summary>
        void ProcessTransaction(TransactionData transaction);

        /// <summary>
        /// Sets the card type of a swipe.
        /// </summary>
        void GetCardDataType(CardData cardData);

        /// <summary>
        /// True when the barcode is a payment credential of this client.
        /// </summary>
        bool IsBarcodePayment(string barcode);

        /// <summary>
        /// Captures the open authorisations among the transactions.
        /// </summary>
        void BatchTransactions(List<TransactionData> transactions);

        /// <summary>
        /// Charges a card.
        /// </summary>
        void CreditSale(TransactionData transaction);

        /// <summary>
        /// Authorises a card without capture.
        /// </summary>
        void CreditAuth(TransactionData transaction);

        /// <summary>
        /// Reverses a card payment.
        /// </summary>
        void CreditReversal(TransactionData transaction);

        /// <summary>
        /// Reverses a stored-value payment by the amount to refund.
        /// </summary>
        void StoredAuth(TransactionData transaction, decimal AmountRefund);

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
        /// True when the client can process stored card transactions later.
        /// </summary>
        bool HasOfflineCC();

        /// <summary>
        /// True when the client takes NFC payments.
        /// </summary>
        bool HasNFC();

        /// <summary>
        /// True when a payment device drives the transaction.
        /// </summary>
        bool DeviceDriven();

        /// <summary>
        /// True when the client manages stored-value accounts.
        /// </summary>
        bool HasAccountManagement();

        /// <summary>
        /// True when the client takes authorisations for later capture.
        /// </summary>
        bool HasAuth();
    }
}
