/*
 * Property-only reload data with no logic. Volante.SendReload takes it as a parameter but does not
 * read it. Amounts come as double totalAmount and currentBalance, plus a decimal amount.
 */
using System;

namespace Service.CreditHandler
{
    public class ReloadTwoModelDto
    {
        public Guid id { get; set; }

        public string accountToken { get; set; }

        public string equipmentId { get; set; }

        public string saleType { get; set; }

        public string fundingUnit { get; set; }

        public double totalAmount { get; set; }

        public string transactionDate { get; set; }

        public double currentBalance { get; set; }

        public string load_type { get; set; }

        public string card_number { get; set; }

        public string device_serial_number { get; set; }

        public string external_reference_id { get; set; }

        public decimal amount { get; set; }
    }
}
