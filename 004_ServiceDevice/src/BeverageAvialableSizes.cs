namespace Service.Device
{
    /// <summary>
    /// The sizes in which the coffee machine offers a drink.
    /// </summary>
    public class BeverageAvialableSizes
    {
    }
}
