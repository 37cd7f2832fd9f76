namespace Service.Device
{
    /// <summary>
    /// The coffee machine's answer to an order.
    /// </summary>
    public class CoffeeOrderResponse
    {
    }
}
