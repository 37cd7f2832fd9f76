namespace Service.CreditHandler.VeCash
{
    /// <summary>
    /// An account holder as VeCashCard sends and reads it (GET /Accounts/{token}/AccountHolder,
    /// create, update, claim, search and merge): the same fields as AccountHolderDTO.
    /// </summary>
    public class VECashAccountDetailsDto : AccountHolderDTO
    {
    }
}
