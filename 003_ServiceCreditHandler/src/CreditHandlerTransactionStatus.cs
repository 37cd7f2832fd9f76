namespace Service.CreditHandler
{
    /// <summary>
    /// The status of a queued transaction. The names and values are those of
    /// DataModel.TransactionStatus, because the status is stored by name and the repository
    /// filters on those names.
    /// </summary>
    public enum CreditHandlerTransactionStatus
    {
        SUBMITTED,
        PROCESSING,
        OPENAUTH,
        CLOSEBATCH,
        SUCCESS,
        FAILURE
    }
}
