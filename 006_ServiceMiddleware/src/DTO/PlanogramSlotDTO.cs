namespace Service.Middleware
{
    /// <summary>
    /// A slot of the equipment's planogram, as GET api/planogram/{name} lists them.
    /// </summary>
    public class PlanogramSlotDTO
    {
        /// <summary>
        /// The slot number; never 0.
        /// </summary>
        public int SlotNum { get; set; }
        public int Par { get; set; }
        public string ProductCode { get; set; }
    }
}
