/*
 * Carries the raw reply text and the two amounts parsed from it.
 */
namespace Service.Device
{
    public class FundsResult : IUcbResponse
    {
        public string Response { get; set; }
        public decimal Cash { get; set; }
        public decimal Cashless { get; set; }
    }
}
