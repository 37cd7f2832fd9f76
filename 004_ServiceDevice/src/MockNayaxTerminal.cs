using System;
using NLog;

namespace Service.Device
{
    /// <summary>
    /// MockNayaxTerminal mock class for testing the Nayax terminal interface
    /// </summary>
    public class MockNayaxTerminal : DeviceAbstract, INayaxTerminal, IDevice
    {
        // Events
        public event EventHandler<bool> SaleTransactionCompleted;
        /// <summary>
        /// None of these events is raised by the mock, so a sale started here never reports
        /// completion, a card read or a session begin.
        /// </summary>
        public event EventHandler<string> CardRead;
        public event EventHandler SessionBegin;
        public event EventHandler SoftReboot;

        /// <summary>
        /// Retrieves the Serial Number of the Nayax terminal device
        /// </summary>
        /// <returns>The serial number of the nayax terminal device</returns>
        public string GetSerialNumber()
        {
            // Returns empty rather than null. VPOS returns null until its link reports ready.
            return string.Empty;
        }

        /// <summary>
        /// Starts the Nayax VPOS
        /// </summary>
        public override void Start()
        {
        }

        /// <summary>
        /// Starts a sale for a given amount
        /// </summary>
        /// <param name="amount">Amount to be purchased</param>
        public void SaleSession(decimal amount)
        { }

        /// <summary>
        /// Starts a session for info request
        /// </summary>
        public void InfoSession() { }

        /// <summary>
        /// Returns if the VPOS is running or not
        /// </summary>
        /// <returns></returns>
        public override bool Status()
        {
            // Always reports running, so status checks always see a working terminal.
            return true;
        }

        /// <summary>
        /// Stops the Nayax VPOS
        /// </summary>
        public override void Stop()
        { }

        /// <summary>
        /// Cancels the current sale transaction
        /// </summary>
        public void CancelSession()
        { }
        /// <summary>
        /// No-op counterparts of the VPOS socket methods.
        /// </summary>
        public void OpenSocket()
        { }

        public void Transmit(byte[] data)
        { }
    }
}
