/*
 * Carries the result that CheckInventory returns for one planogram slot.
 */
namespace DataModel.Repositories
{
    public class PARInventoryStatus
    {
        public bool OutOfStock { get; set; }
        public int ToFillValue { get; set; }
        public Product POGSlotProduct { get; set; }        
    }
}
