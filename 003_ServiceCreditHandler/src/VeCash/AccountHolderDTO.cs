/*
 * Represents an account holder: contact details, credentials, balance, loyalty status, and the
 * linked accounts, clients and terms.
 */
using System;
using static Service.CreditHandler.TalveNo;

namespace Service.CreditHandler.VeCash
{
    public class AccountHolderDTO
    {
        public string? Id { get; set; }
        public string? FirstName { get; set; }
        public string? LastName { get; set; }
        public string? Email { get; set; }
        public string? PhoneNumber { get; set; }
        public string? Password { get; set; }
        public string? Token { get; set; }

        public string? ValidationText { get; set; }
        public string? PasskitUri { get; set; }
        public bool UseEmail { get; set; }
        public bool UsePhone { get; set; }
        public bool Active { get; set; }
        public bool isGiftCard { get; set; }
        /// <summary>
        /// A double here, while VeCashCardAccountTokenDTO holds CurrentBalance as decimal?, so
        /// copying a balance between the two needs a conversion.
        /// </summary>
        public double CurrentBalance { get; set; }
        public int? PasskitStatus { get; set; }
        public bool NewTerms { get; set; }
        public DateTime? CreatedAt { get; set; }
        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }

        /// <summary>
        /// The collections start as empty arrays, so a new instance can be iterated without a null
        /// check unless null is assigned later.
        /// </summary>
        public AccountDTO[] Accounts { get; set; } = Array.Empty<AccountDTO>();

        public ClientDTO[] Clients { get; set; } = Array.Empty<ClientDTO>();
        
        public LoyaltyStatusDTO? LoyaltyStatus { get; set; }
        public TermsDTO[] Terms { get; set; } = Array.Empty<TermsDTO>();

    }
}
