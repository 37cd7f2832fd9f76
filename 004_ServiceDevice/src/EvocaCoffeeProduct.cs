namespace Service.Device
{
    /// <summary>
    /// A coffee drink ordered from the coffee machine; EvocaCoffeeCode is the machine's code.
    /// </summary>
    public class EvocaCoffeeProduct
    {
        public string EvocaCoffeeCode { get; set; }
    }
}
