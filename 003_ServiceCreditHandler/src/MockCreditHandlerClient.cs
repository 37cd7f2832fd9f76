/*
 * Simulates both a credit and a loyalty payment client without contacting any processor: card data
 * is always typed as credit, barcodes are never payments, and each loyalty operation runs one
 * shared processing path. That path marks the transaction PROCESSING, saves it through the credit
 * handler service, blocks for half a second, then applies the chosen output status and saves
 * again. The output status starts as SUCCESS and is changed only by SetTransactionOutputStatus, so
 * calling that first decides how later transactions end. Of the Has-style capability checks, only
 * HasAccountManagement returns true.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using Service.Device;

namespace Service.CreditHandler
{
    /// <summary>
    /// One instance implements both interfaces, so credit and loyalty calls on it share the same
    /// output status.
    /// </summary>
    public class MockCreditHandlerClient : ICreditHandlerClient, ILoyaltyHandlerClient
	{
        /// <summary>
        /// Set once in the constructor; the private setter keeps outside code from changing it.
        /// </summary>
        public string StoredValueName { get; private set; }
        /// <summary>
        /// Final status that ProcessTransaction writes after its delay; defaults to SUCCESS.
        /// </summary>
        private CreditHandlerTransactionStatus outputStatus;
        private IMagneticStripeReader msr;
        /// <summary>
        /// Receives two saves per processed transaction: one PROCESSING, one final.
        /// </summary>
        private ICreditHandlerService creditHandlerService;
        public MockCreditHandlerClient(IMagneticStripeReader msr, ICreditHandlerService creditHandlerService)
		{
            StoredValueName = "Mock Stored Value";
            outputStatus = CreditHandlerTransactionStatus.SUCCESS;
            this.msr = msr;
            this.creditHandlerService = creditHandlerService;
        }
        /// <summary>
        /// For example, passing a failure status here makes the next StoredValueSale save
        /// PROCESSING, then that failure status.
        /// </summary>
        public void SetTransactionOutputStatus(CreditHandlerTransactionStatus outputStatus)
        {
            this.outputStatus = outputStatus;
        }

        #region ICreditHandlerClient
        /// <summary>
        /// Runs synchronously: the caller gets control back only after both saves and the delay,
        /// with transaction.Status already final.
        /// </summary>
        public void ProcessTransaction(TransactionData transaction)
        {
            // The record is saved while PROCESSING, and again with the final status, so a finished
            // transaction is not loaded again at the next start.
            transaction.Status = CreditHandlerTransactionStatus.PROCESSING;
            creditHandlerService.SaveToDB(transaction);
            // Blocks the calling thread for about 500 ms. The output status is read only after
            // this wait, so a SetTransactionOutputStatus call during it decides this transaction's
            // result.
            Task.Delay(500).Wait();
            transaction.Status = outputStatus;
            creditHandlerService.SaveToDB(transaction);
        }

        /// <summary>
        /// Overwrites any card type already set, whatever the card holds.
        /// </summary>
        public void GetCardDataType(CardData cardData)
        {
            cardData.CardType = CardType.CREDIT;
        }

        /// <summary>
        /// Returning false means no barcode is ever handled as a payment here.
        /// </summary>
        public bool IsBarcodePayment(string barcode)
        {
            return false;
        }

        /// <summary>
        /// These credit operations leave the transaction as it is and save nothing.
        /// </summary>
        public void BatchTransactions(List<TransactionData> transactions)
        {

        }
        public void CreditReversal(TransactionData transaction)
        {

        }
        public void CreditSale(TransactionData transaction)
        {

        }
        #endregion
        #region ILoyaltyHandlerClient
        // As the trade-show loyalty client, every operation ends the transaction as a card payment
        // does here, with the outcome set by SetTransactionOutputStatus.

        public bool isBAC { get; set; }

        public bool is400Error { get; set; }

        public bool isConvertingBarcode { get; set; }

        /// <summary>
        /// Each of these three reports a fixed result: false, false and null, with no error text.
        /// </summary>
        public bool LoginCheckout()
        {
            return false;
        }

        public bool ISNewCardAddedToAccount()
        {
            return false;
        }

        public string TransationErrorMessage()
        {
            return null;
        }

        /// <summary>
        /// isAddingNewCard does not change the outcome; the transaction is processed like every
        /// other loyalty call.
        /// </summary>
        public void StoredValueSearchAccount(TransactionData transaction, bool isAddingNewCard)
        {
            ProcessTransaction(transaction);
        }

        /// <summary>
        /// The reload details are not read; only the transaction's status is set and saved.
        /// </summary>
        public void SendReload(TransactionData transaction, ReloadTwoModelDto reload)
        {
            ProcessTransaction(transaction);
        }

        public void StoredValueSale(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void GetAccountInfo(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void RegisterToken(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void UnregisterToken(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void StoredValueConvertCard(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void CheckCardID(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void StoredValueVECardCreateAccount(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void StoredValueVECardAccountInfoDetails(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void MoreCardRegistation(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void ApprovedTermsOfService(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void StoredValueVECardUpdateInfo(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void StoredValuePinRecover(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void StoredValueAddNewCardToAccount(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        /// <summary>
        /// Unlike the two-argument StoredAuth overload below, this one processes and saves the
        /// transaction.
        /// </summary>
        public void StoredAuth(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void ClaimPoints(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void StoredReversal(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void StoredCapture(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }

        public void StoredValueRedeemPromoCode(TransactionData transaction)
        {
            ProcessTransaction(transaction);
        }
        #endregion
        #region old code
        /// <summary>
        /// Fixed capability answers; among these checks only HasAccountManagement reports true.
        /// </summary>
        public bool HasBarcodePayment()
        {
            return false;
        }

        public bool HasPromotionCodes()
        {
            return false;
        }

        public bool HasFingerprint()
        {
            return false;
        }

        public bool HasOfflineCC()
        {
            return false;
        }

        public bool HasNFC()
        {
            return false;
        }

        public bool DeviceDriven()
        {
            return false;
        }

        public bool HasAccountManagement()
        {
            return true;
        }

        public bool HasAuth()
        {
            return false;
        }

        /// <summary>
        /// Does nothing: the transaction's status is unchanged and nothing is saved.
        /// </summary>
        public void CreditAuth(TransactionData transaction)
        {
            
        }

        /// <summary>
        /// This overload ignores AmountRefund and does nothing, so it neither sets a status nor
        /// saves.
        /// </summary>
        public void StoredAuth(TransactionData transaction, decimal AmountRefund)
        {
            
        }



        #endregion

    }
}
