/*
 * Holds a parsed reply: the main status, the credit in whole currency units, and a secondary
 * status that is set only when the reply carries one.
 */
namespace Service.Device
{
    public class SellResult : IUcbResponse
    {
        public string Response { get; set; }
        public UcbMachineStatus Status { get; set; }
        public decimal Credit { get; set; }
        public UcbMachineStatus SecondaryStatus { get; set; }
    }
}
