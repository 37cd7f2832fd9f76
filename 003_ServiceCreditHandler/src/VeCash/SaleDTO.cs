using System;
using System.Collections.Generic;

namespace Service.CreditHandler.VeCash
{
    /// <summary>
    /// Body of POST /sales for a sale: saleType SALE, AUTH, CAPTURE or VOID; a capture or void
    /// names the earlier auth in authId.
    /// </summary>
    public class PurchaseVECashDto
    {
        public Guid id { get; set; }
        public string accountToken { get; set; }
        public string equipmentId { get; set; }
        public string saleType { get; set; }
        public decimal totalAmount { get; set; }
        /// <summary>
        /// UTC, "yyyy-MM-ddTHH:mm:ss.fffZ".
        /// </summary>
        public string transactionDate { get; set; }
        public string authId { get; set; }
    }

    /// <summary>
    /// Body of POST /sales for a reload: saleType LOAD, with how it was paid.
    /// </summary>
    public class ReloadCashCardDto
    {
        public Guid id { get; set; }
        public string accountToken { get; set; }
        public string equipmentId { get; set; }
        public string saleType { get; set; }
        public string fundingUnit { get; set; }
        public double totalAmount { get; set; }
        public string transactionDate { get; set; }
        public double currentBalance { get; set; }
        public List<SalePaymentTypes> salePaymentTypes { get; set; }
        /// <summary>
        /// VeCashCard's reloads: "cash" or "card", and the redacted card number.
        /// </summary>
        public string load_type { get; set; }
        public string card_number { get; set; }
    }

    /// <summary>
    /// Answer of POST /sales, for a sale and for a reload (which answers only id and
    /// currentBalance).
    /// </summary>
    public class PurchaseResponseVECASHDto
    {
        public string id { get; set; }
        public string accountToken { get; set; }
        /// <summary>
        /// The account's balance after the sale or reload.
        /// </summary>
        public double currentBalance { get; set; }
        /// <summary>
        /// The amount charged; below the sale's total when a loyalty discount applied.
        /// </summary>
        public decimal totalAmount { get; set; }
        public List<SaleDetailsDTO> SaleDetails { get; set; }
        public LoyaltyStatusDTO LoyaltyStatus { get; set; }
        public int? PointsEarned { get; set; }
        public string GiftCardName { get; set; }
        public VeCashCardAccountTokenDTO accountTokenDTO { get; set; }
        /// <summary>
        /// The holder's contact fields, as VeCashCard reads them.
        /// </summary>
        public AccountHolderDTO accountHolder { get; set; }
    }
}
