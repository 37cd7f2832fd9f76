using System;

namespace DataModel
{
    /// <summary>
    /// A bill taken by the bill validator. CollectionDate is stamped when the cash box is
    /// collected; ProcessedDate stays null until the collection is handed on.
    /// </summary>
    public class Bill
    {
        public int Id { get; set; }
        public DateTime AcceptedDate { get; set; }
        public int Denomination { get; set; }
        public DateTime? CollectionDate { get; set; }
        public DateTime? ProcessedDate { get; set; }
    }
}
