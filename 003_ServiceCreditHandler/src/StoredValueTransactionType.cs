namespace Service.CreditHandler
{
    /// <summary>
    /// What a stored-value account call last did, kept on AccountInfo.
    /// </summary>
    public enum StoredValueTransactionType
    {
        NONE,
        ACCOUNTINFO,
        DEBIT,
        RELOAD,
        REGISTER,
        EXISTINGACCOUNT,
        PASSKIT
    }
}
