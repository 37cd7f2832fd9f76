namespace Service.CreditHandler
{
    /// <summary>
    /// The ePort Connect terminal whose credentials and address a call uses.
    /// </summary>
    public enum USATTerminalType
    {
        /// <summary>
        /// The card reader terminal (CreditHandler.USAT.CARDSWIPE_PROXIMITY.*).
        /// </summary>
        CARDSWIPE_PROXIMITY = 0,
        /// <summary>
        /// The online terminal (CreditHandler.USAT.ECOMMERCE.*).
        /// </summary>
        ECOMMERCE = 1
    }

    /// <summary>
    /// ePort Connect return codes. Success differs by operation: a card lookup or a batch gives
    /// SUCCESS, a charge CHARGE_SUCCEEDED, a replenish REPLENISH_SUCCEEDED, processUpdates 5. The
    /// names that share a value are the same code as the operations name it; the enum is only
    /// compared as a number and logged.
    /// </summary>
    public enum USATReturnCodeType
    {
        EC2_ATTEMPT_FAILED = 0,
        AUTH_FAILED = 0,
        SUCCESS = 1,
        CHARGE_SUCCEEDED = 2,
        REPLENISH_SUCCEEDED = 2
    }

    /// <summary>
    /// What an ePort Connect answer asks the terminal to do next.
    /// </summary>
    public enum USATActionType
    {
        /// <summary>
        /// The transaction id was used: send the call again under the answer's newTranId.
        /// </summary>
        DO_RETRY_NEW_TRANID = 1
    }
}
