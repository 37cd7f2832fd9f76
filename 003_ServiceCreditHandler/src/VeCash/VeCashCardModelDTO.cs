/*
 * Defines loyalty tier settings and a holder's loyalty status. All status values are nullable, so
 * points that were never set read as null rather than zero.
 */
using System;

namespace Service.CreditHandler.VeCash
{
    public class TierDTO
    {
       public Guid Id { get; set; }
       public string Name { get; set; } = string.Empty; 
       /// <summary>
       /// Defaults to the UTC time at construction, and Name starts empty rather than null.
       /// </summary>
       public DateTime CreatedAt { get; set; } = DateTime.UtcNow;
       public DateTime? UpdatedAt { get; set; }
       public DateTime? DeletedAt { get; set; }
       public Guid ProgramId { get; set; }
       public decimal? GlobalDiscount { get; set; }
       public decimal? Minimum_points { get; set; }
       /// <summary>
       /// The eligibility and grace periods are plain ints with no range checks.
       /// </summary>
       public int EligibilityPeriodicity { get; set; }
       public int EligibilityPeriodQuantity { get; set; }
       public int GracePeriodQuantity { get; set; }
       public int GracePeriodicity { get; set; }
       public decimal? EarningRatio { get; set; }
       public decimal? RedemptionRatio { get; set; }
    }

}
namespace Service.CreditHandler.VeCash
{
    public class LoyaltyStatusDTO
    {
        public string? CurrentTierName { get; set; }
        public string? NextTierName { get; set; }
        public int? CurrentPoints { get; set; }
        public int? NextPoints { get; set; }
        public int? EarnedPoints { get; set; }

    }
}
