using System;

namespace DataModel
{
    /// <summary>
    /// A slot of the planogram; each SlotNum has an active row and may have a pending one.
    /// </summary>
    public class PlanogramSlot
    {
        public int Id { get; set; }
        public int SlotNum { get; set; }
        public bool Active { get; set; }
        public int Par { get; set; }
        public DateTime FillDate { get; set; }
        public string ProductCode { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastUpdated { get; set; }
    }
}
