/*
 * Holds one stored-value account as a transaction carries it: the account and holder identifiers,
 * contact details and balance, PINs and pass data, the flags and items for terms of service,
 * gift-card data and loyalty status, along with two small terms DTOs.
 */
using System.Collections.Generic;

namespace Service.CreditHandler
{
    public class AccountInfo
    {
        public string AccountHolderId { get; set; }
        public string AccountId { get; set; }
        public string Barcode { get; set; }
        public StoredValueTransactionType StoredValueTransactionType { get; set; }
        public decimal Balance { get; set; }
        public string Email { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string PhoneNumber { get; set; }
        public string PinNumber { get; set; }
        public string PinNumberMergingAccount { get; set; }
        /// <summary>
        /// A public field, not a property; Newtonsoft.Json still writes and reads it, so it
        /// survives the JSON round trip in LoadFromData.
        /// </summary>
        public string ResultMessage;
        public string SearchEntry { get; set; }
        /// <summary>
        /// Starts as an empty dictionary, so a new instance takes attributes without a null check.
        /// </summary>
        public Dictionary<string,string> Attributes { get; set; } = new Dictionary<string, string>();
        public string PasskitUri { get; set; }
        public int PasskitStatus { get; set; }
        public string CardID { get; set; }

        //veCash
        public bool isEmailChecked { get; set; }
        public bool isSMSChecked { get; set; }
        public bool NewTerms { get; set; }
        public AccountHolderTermsDTO AccountHolderTermsDTO { get; set; }
        public TermsDTO[] TermsDTO { get; set; }
        /// <summary>
        /// A gift card (cash card): no holder; a sale over its balance is answered with what it
        /// still holds.
        /// </summary>
        public bool GiftCard { get; set; }
        public string GiftCardName { get; set; }
        public VeCash.LoyaltyStatusDTO LoyaltyStatus { get; set; }
    }

    public class AccountHolderTermsDTO
	{
        public string termsId { get; set; }
        public string token { get; set; }
    }

    public class TermsDTO
    {
        public string id { get; set; }
        public string termsOfService { get; set; }
    }
}
