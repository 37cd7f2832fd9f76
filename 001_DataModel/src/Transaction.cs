/*
 * Records one payment attempt for a sale or reload: identifiers, amounts, card swipe and result
 * text, a status string, and flags for offline handling and insufficient funds. NumberOfAttempts,
 * LastAttempt and Duration are kept beside the payment data itself.
 */
using System;
using System.Xml.Serialization;
using NLog;
using System.ComponentModel.DataAnnotations;

namespace DataModel
{
    public class Transaction
    {
        public int Id { get; set; }
        public int Duration { get; set; }
        public int NumberOfAttempts { get; set; }
        public int ReloadTransactionId { get; set; }
        public decimal AuthAmount { get; set; }
        public string TransactionId { get; set; }
        public string TransactionId2 { get; set; } 
        public string TransactionType { get; set; } //sale, reload
        public string TransactionMethod { get; set; } //cash, card
        public string CardSwipeData { get; set; }
        public string TransactionData { get; set; }
        public string TransactionResult { get; set; }
        public string SaleData { get; set; }
        public string StoredValueInfo { get; set; }
        public decimal ReloadAmount { get; set; }
        public string Barcode { get; set; }
        public string Token { get; set; }
        public string BadgeNum { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// Offline is a plain flag; the repository's GetOffline queries return lists of this class.
        /// </summary>
        public bool Offline { get; set; }
        public bool InsufficientFunds { get; set; }
        public DateTime LastAttempt { get; set; }
        public DateTime TransactionDate { get; set; }
    }
}
