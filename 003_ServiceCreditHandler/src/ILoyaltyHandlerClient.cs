/*
 * Declares the operations a loyalty or stored-value handler offers the service, covering sales,
 * account lookups, tokens, cards, reloads and promotion codes. Most operations take a
 * TransactionData and return void. Their results can therefore reach the caller only through that
 * object, the handler's own state or exceptions. The parameterless bool and string queries take no
 * transaction, so they can answer only from state the handler keeps.
 */
using Newtonsoft.Json;
using Service.Configuration;

namespace Service.CreditHandler
{
    public interface ILoyaltyHandlerClient
    {
        /// <summary>
        /// If credit handler supports stored value features, then a valid value must be returned here.
        ///  Additionally, this function should be overriden in VeConnect® Data Collect.
        /// </summary>
        string StoredValueName
        { get; }

        /// <summary>
        /// Callers can set these three flags as well as the handler, so they are state that both
        /// sides share.
        /// </summary>
        bool isBAC { get; set; }
        bool is400Error { get; set; }
        bool isConvertingBarcode { get; set; }
        void StoredValueSale(TransactionData transaction);
        void GetAccountInfo(TransactionData transaction);
        void RegisterToken(TransactionData transaction);
        void UnregisterToken(TransactionData transaction);
        bool IsBarcodePayment(string barcode);
        bool HasBarcodePayment();
        bool HasPromotionCodes();
        bool HasFingerprint();
        bool LoginCheckout();
        bool ISNewCardAddedToAccount();
        /// <summary>
        /// Takes no argument, so the message it returns must come from state the handler kept from
        /// an earlier call.
        /// </summary>
        string TransationErrorMessage();
        void StoredValueConvertCard(TransactionData transaction);
        void CheckCardID(TransactionData transaction);
        void StoredValueVECardCreateAccount(TransactionData transaction);
        void StoredValueVECardAccountInfoDetails(TransactionData transaction);
        void MoreCardRegistation(TransactionData transaction);
        void ApprovedTermsOfService(TransactionData transaction);
        void StoredValueVECardUpdateInfo(TransactionData transaction);
        /// <summary>
        /// The only stored-value call with a second argument, the bool isAddingNewCard.
        /// </summary>
        void StoredValueSearchAccount(TransactionData transaction, bool isAddingNewCard);
        void StoredValuePinRecover(TransactionData transaction);
        void StoredValueAddNewCardToAccount(TransactionData transaction);
        void SendReload(TransactionData transaction, ReloadTwoModelDto reload);
        bool HasAccountManagement();
        void StoredAuth(TransactionData transaction);
        void ClaimPoints(TransactionData transaction);
        void StoredReversal(TransactionData transaction);
        void StoredCapture(TransactionData transaction);
        void StoredValueRedeemPromoCode(TransactionData transaction);
        
        
    }
}
