/*
 * Carries sale details and the amount paid per payment type as plain properties with no behaviour.
 */
using System;

namespace Service.CreditHandler.VeCash
{
	public class SaleDetailsDTO
	{
		public int id { get; set; }
		public string accountId { get; set; }
		public string saleId { get; set; }
		public string fundingPlanId { get; set; }
	}
	public class SalePaymentTypes
	{
		public Guid id { get; set; }
		/// <summary>
		/// A plain int rather than an enum, so any integer is accepted.
		/// </summary>
		public int PaymentType { get; set; }
		public double Amount { get; set; }
	}
}
