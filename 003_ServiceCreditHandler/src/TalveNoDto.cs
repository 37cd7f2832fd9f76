namespace Service.CreditHandler
{
    /// <summary>
    /// The request and response bodies of the TalveNo "migrate" server, nested in the client that
    /// sends them. Their property names are the JSON names.
    /// </summary>
    public partial class TalveNo
    {
        #region Purchase

        /// <summary>
        /// One line of a purchase.
        /// </summary>
        public class ItemDto
        {
            public string barcode { get; set; }
            public decimal price { get; set; }
            public decimal deposit { get; set; }
            public string description { get; set; }
            public decimal tax { get; set; }
            public int quantity { get; set; }
        }

        /// <summary>
        /// Body of migrate/purchase: the card goes in account_info or card_number.
        /// </summary>
        public class PurchaseDto
        {
            public string device_serial_number { get; set; }
            public string external_reference_id { get; set; }
            public ItemDto[] items { get; set; }
            public string account_info { get; set; }
            public string card_number { get; set; }
        }

        /// <summary>
        /// Answer of migrate/purchase and migrate/load.
        /// </summary>
        public class PurchaseResponseDto
        {
            public string account_id { get; set; }
            public decimal new_available_balance { get; set; }
            public decimal new_points_balance { get; set; }
            public string transaction_id { get; set; }
        }

        /// <summary>
        /// Error body of every call.
        /// </summary>
        public class DeclinedResponseDto
        {
            public string code { get; set; }
            public string message { get; set; }
        }

        #endregion Purchase

        #region Reversal

        /// <summary>
        /// Body of migrate/reversal.
        /// </summary>
        public class ReversalDto
        {
            public string external_reference_id { get; set; }
            public string original_external_reference_id { get; set; }
            public string original_transaction_type { get; set; }
            public string device_serial_number { get; set; }
        }

        /// <summary>
        /// Answer of migrate/reversal.
        /// </summary>
        public class ReversalResponseDto
        {
            public string transaction_id { get; set; }
            public decimal net_transaction_amount { get; set; }
            public decimal new_available_balance { get; set; }
        }

        #endregion Reversal

        #region Account and promotions

        /// <summary>
        /// Answer of migrate/account/{card}.
        /// </summary>
        public class AccountDetailsDto
        {
            public string account_Id { get; set; }
            public decimal available_balance { get; set; }
            public bool active { get; set; }
            public decimal points_balance { get; set; }
            public decimal current_balance { get; set; }
        }

        /// <summary>
        /// Body of migrate/redeem/promotion: the card in card or its barcode in oan.
        /// </summary>
        public class RedeemPromoCodeDto
        {
            public string promo_code { get; set; }
            public string card { get; set; }
            public string oan { get; set; }
        }

        /// <summary>
        /// Answer of migrate/redeem/promotion.
        /// </summary>
        public class RedeemPromoCodeResponseDto
        {
            public string redeemed_code { get; set; }
            public decimal redeemed_credit { get; set; }
            public decimal new_balance { get; set; }
            public string transaction_id { get; set; }
        }

        #endregion Account and promotions
    }
}
