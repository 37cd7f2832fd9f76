namespace Service.Middleware
{
    /// <summary>
    /// The number of bills of one value in a cash collection.
    /// </summary>
    public class CollectionDenominationDTO
    {
        public int Denomination { get; set; }
        public int Quantity { get; set; }
    }
}
