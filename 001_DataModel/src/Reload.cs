/*
 * Records one stored-value reload: amount, payment type and both transaction ids. ProcessedDate is
 * nullable and stays null until set, unlike TransactionDate.
 */
using System;
using System.ComponentModel.DataAnnotations;

namespace DataModel
{
    public class Reload
    {
        public int Id { get; set; }
        public string TransactionId { get; set; }
        public DateTime TransactionDate { get; set; }
        public decimal ReloadAmount { get; set; }
        public PaymentTypes PaymentTypeId { get; set; }
        public string PaymentTransactionId { get; set; }
        public DateTime? ProcessedDate { get; set; }
    }
}
