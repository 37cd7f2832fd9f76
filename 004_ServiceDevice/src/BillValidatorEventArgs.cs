using System;

namespace Service.Device
{
    /// <summary>
    /// Delegate method for the BillValidator OnBillInserted event
    /// </summary>
    public class BillValidatorEventArgs : EventArgs
    {
        /// <summary>
        /// Type of document being inserted
        /// </summary>
        public string DocumentType { get; set; }
        /// <summary>
        /// Bill Denomination
        /// </summary>
        public int Denomination { get; set; }
    }
}
