/*
 * Names five payment kinds with explicit integer values, and NONE is zero, the enum's default.
 */
namespace Service.CreditHandler.VeCash
{
    public enum PaymentType
    {
        NONE = 0,
        LOYALTY = 1,
        CREDIT_CARD = 2,
        CASH = 3,
        BADGE = 4,
    }
}
