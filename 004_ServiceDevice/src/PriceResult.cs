/*
 * Holds a parsed reply: the raw text, three money values already divided by 100, and a machine
 * status.
 */
namespace Service.Device
{
    public class PriceResult : IUcbResponse
    {
        public string Response { get; set; }
        public decimal Amount { get; set; }
        public decimal Discounted { get; set; }
        public UcbMachineStatus Status { get; set; }
        public decimal Credit { get; set; }
    }
}
