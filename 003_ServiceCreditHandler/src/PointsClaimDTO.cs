/*
 * Property-only data with no behavior: ids, an optional sale Guid, token, contact fields,
 * equipment name, amount and creation time.
 */
using System;

namespace Service.CreditHandler
{
    public class PointsClaimDTO
    {
        public Guid Id { get; set; }

        public Guid? SaleId { get; set; }

        public string Token { get; set; }

        public string Email { get; set; }

        public string Phone { get; set; }

        public string EquipmentName { get; set; }

        public decimal Amount { get; set; }

        public DateTime CreatedAt { get; set; }
    }
}
