using System;
using NLog;

namespace Service.Device
{
    /// <summary>
    /// MockRfidReader implementation of the IRFIDReader interface (Vendmate OEM Interface).
    /// </summary>
    public class MockRfidReader : DeviceAbstract, IRfidReader, IDevice
    {
        /// <summary>
        /// NLog Logger for File Operations
        /// </summary>
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        #region DeviceDefaults

        /// <summary>
        /// default badge scanned event
        /// </summary>
        public event EventHandler<string> BadgeScanned;

        /// <summary>
        /// default device alert event
        /// </summary>
        public override event EventHandler<DeviceAlertArgs> DeviceAlert;

        /// <summary>
        /// Start listening for devices.
        /// </summary>
        public override void Start()
        {
        }

        /// <summary>
        /// Stop listening for devices.
        /// </summary>
        public override void Stop()
        {
        }

        /// <summary>
        /// Check for status.
        /// </summary>
        /// <returns>true if device connected</returns>
        public override bool Status()
        {
            // Always reports connected. Start and Stop do nothing, DeviceAlert is never raised,
            // and badges arrive only through ScanRFID.
            return true;
        }

        #endregion DeviceDefaults

        /// <summary>
        /// Simulate RFID Scan for the Mock Client
        /// </summary>
        /// <param name="rfidEntry">data from the scan</param>
        public void ScanRFID(string rfidEntry)
        {
            // A null or empty entry is logged and dropped, and no event fires.
            if (!string.IsNullOrEmpty(rfidEntry))  
            {
                logger.Info("Manual RFID scan: " + rfidEntry);
                BadgeScanned?.Invoke(this, rfidEntry);
            }
            else
            {
                logger.Info("Error - Manual RFID Scan - Empty UPC");
            }
        }
    }
}
