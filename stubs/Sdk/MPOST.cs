// Stand-in for the MEI MPOST bill acceptor SDK: only the members the kiosk's bill validator
// classes (AE281U5M, PTI, MockBillValidator) use. No acceptor answers this stand-in: Open does
// nothing, Connected stays false and no event is raised.
using System;

namespace MPOST
{
    /// <summary>
    /// The kind of document the acceptor last handled.
    /// </summary>
    public enum DocumentType
    {
        None,
        Bill,
    }

    /// <summary>
    /// A bill the acceptor knows; Value is its face value (1.00, 5.00, ...).
    /// </summary>
    public class Bill
    {
        public Bill(double value)
        {
            Value = value;
        }

        public double Value { get; }
    }

    /// <summary>
    /// Raised when the acceptor reports that its cash box needs cleaning.
    /// </summary>
    public class CashBoxCleanlinessEventArgs : EventArgs
    {
    }

    /// <summary>
    /// A bill acceptor on a serial port. Open starts the connection; the acceptor reports it
    /// through OnConnected.
    /// </summary>
    public class Acceptor
    {
        #region Events

        public event EventHandler OnConnected;
        public event EventHandler OnDisconnected;
        public event EventHandler OnCashBoxRemoved;
        public event EventHandler OnCashBoxAttached;
        public event EventHandler<CashBoxCleanlinessEventArgs> OnCashBoxCleanlinessDetected;
        public event EventHandler OnFailureDetected;
        public event EventHandler OnFailureCleared;
        public event EventHandler OnCheated;
        public event EventHandler OnJamDetected;
        public event EventHandler OnJamCleared;
        public event EventHandler OnStackerFull;
        public event EventHandler OnStackerFullCleared;
        public event EventHandler OnRejected;
        public event EventHandler OnReturned;
        public event EventHandler OnStackedWithDocInfo;

        #endregion

        #region Properties

        /// <summary>
        /// Stack each accepted bill without waiting for a stack command.
        /// </summary>
        public bool AutoStack { get; set; }

        public string DeviceSerialNumber { get; private set; } = string.Empty;

        /// <summary>
        /// True once the acceptor has answered on the opened port.
        /// </summary>
        public bool Connected { get; private set; }

        /// <summary>
        /// The kind of the last document stacked.
        /// </summary>
        public DocumentType DocType { get; private set; } = DocumentType.None;

        /// <summary>
        /// The last bill stacked.
        /// </summary>
        public Bill Bill { get; private set; }

        /// <summary>
        /// The bills the acceptor knows, in the order of SetBillValueEnables' mask.
        /// </summary>
        public Bill[] BillValues { get; private set; } = new Bill[0];

        public bool EnableAcceptance { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Opens the acceptor on the port (for example "COM3").
        /// </summary>
        public void Open(string port)
        {
            // Nothing answers here, so OnConnected never follows.
        }

        public void Close()
        {
            Connected = false;
        }

        /// <summary>
        /// Enables the bills of BillValues whose entry in the mask is true.
        /// </summary>
        public void SetBillValueEnables(ref bool[] values)
        {
        }

        #endregion
    }
}
