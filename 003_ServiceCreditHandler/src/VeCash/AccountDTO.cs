namespace Service.CreditHandler.VeCash
{
    /// <summary>
    /// One account of an account holder, with the tokens (cards) that pay from it.
    /// </summary>
    public class AccountDTO
    {
        public string Id { get; set; }
        public string Token { get; set; }
        public VeCashCardAccountTokenDTO[] AccountTokens { get; set; }
        public double CurrentBalance { get; set; }
    }

    /// <summary>
    /// A client of an account holder; no member is read.
    /// </summary>
    public class ClientDTO
    {
    }

    /// <summary>
    /// A token with its validation text: the answer of GET /Tokens/validate and the body of
    /// POST /Tokens/{token}/claim.
    /// </summary>
    public class VECashTokenValidate
    {
        public string AccountHolderId { get; set; }
        public string AccountId { get; set; }
        public string Token { get; set; }
        public string Password { get; set; }
        public string ValidationText { get; set; }
    }

    /// <summary>
    /// Body of POST /AccountHolders/{id}/merge: the card (token) to move into the holder's
    /// account, with the PINs of both.
    /// </summary>
    public class MergeVECashAccounts
    {
        public string token { get; set; }
        public string equipmentName { get; set; }
        public string sourcePassword { get; set; }
        public string targetPassword { get; set; }
        public string validationText { get; set; }
    }
}
