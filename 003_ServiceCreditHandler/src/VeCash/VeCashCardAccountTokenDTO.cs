/*
 * Represents a card token record. It ties a token and password to optional account, holder,
 * client, organization and import ids, and adds balance, loyalty and timestamp fields.
 */
using System;
using static Service.CreditHandler.TalveNo;

namespace Service.CreditHandler.VeCash
{

    public class VeCashCardAccountTokenDTO
    {
        public Guid Id { get; set; }
        public Guid? AccountId { get; set; }
        public Guid? AccountHolderId { get; set; }
        public Guid? ClientId { get; set; }
        public Guid? OrganizationId { get; set; }
        public Guid? ImportId { get; set; }
        /// <summary>
        /// Token and Password start as empty strings rather than null.
        /// </summary>
        public string Token { get; set; } = string.Empty;
        public string Password { get; set; } = string.Empty;

        public string? PassKitId { get; set; }

        public string? GiftCardName { get; set; }

        public string? ValidationText { get; set; }

        public string? ExternalReference { get; set; }

        /// <summary>
        /// Set to the current UTC time when the object is constructed, so an instance filled
        /// without this value keeps its creation time.
        /// </summary>
        public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
        public AccountDTO? Account { get; set; }

        public AccountHolderDTO? AccountHolder { get; set; }
        public decimal? CurrentBalance { get; set; }


        public DateTime? UpdatedAt { get; set; }
        public DateTime? DeletedAt { get; set; }

        public DateTime? ClaimedAt { get; set; }

        public LoyaltyStatusDTO? LoyaltyStatus { get; set; }
        public bool NewTerms { get; set; }
        public bool IsGiftCard { get; set; }
    }
}
