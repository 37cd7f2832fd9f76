namespace Service.CreditHandler
{
    /// <summary>
    /// The card registration carried by a transaction. No member of it is used yet.
    /// </summary>
    public class CardRegistration
    {
    }
}
