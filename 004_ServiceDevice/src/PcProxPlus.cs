using NLog;
using System;
using System.Collections;
using System.Threading;
using System.Threading.Tasks;

namespace Service.Device
{
    /// <summary>
    /// PcProxPlus 
    /// https://www.rfideas.com/
    /// </summary>
    public class PcProxPlus : DeviceAbstract, IRfidReader, IDevice
    {
        #region Members

        /// <summary>
        /// NLog Logger for File Operations
        /// </summary>
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Cancellation object for the RFPlus task object
        /// </summary>
        private CancellationTokenSource cts;

        /// <summary>
        /// Task Scheduler used for creating the RFPlus task object
        /// </summary>
        private TaskScheduler scheduler;

        /// <summary>
        /// The last badge number reported, reset to 0 while no card is present. A badge is reported
        /// once per presentation, not on every poll.
        /// </summary>
        private ulong lastCard;

        /// <summary>
        /// The number of low bits of the 7-byte ID that form the badge number, read on every poll.
        /// Zero always gives 0. Values above 56 make each poll throw and raise an alert.
        /// </summary>
        public int CartBits;

        #endregion Members

        #region Events

        /// <summary>
        /// default badge scanned event
        /// </summary>
        public event EventHandler<string> BadgeScanned;

        /// <summary>
        /// default device alert event
        /// </summary>
        public override event EventHandler<DeviceAlertArgs> DeviceAlert;

        #endregion Events

        #region Device
        /// <summary>
        /// default constructor
        /// </summary>
        public PcProxPlus()
        {
            lastCard = 0;
        }

        /// <summary>
        /// Start listening for devices.
        /// </summary>
        public override void Start()
        {
            logger.Info("RfidReader PcProxPlus - Starting PcProxPlus");
            // Drops any earlier worker and connection first, so repeated Start calls begin with a
            // fresh connection.
            cts?.Cancel();
            USBDisconnect();

            // The poll runs only when usbConnect returns 1. Otherwise no worker runs, yet Status
            // still reports true.
            if (usbConnect() == 1)
            {
                cts = new CancellationTokenSource();
                scheduler = TaskScheduler.Default;
                // LongRunning gives the loop its own thread because it polls without any delay.
                CancellationToken token = cts.Token;
                Task.Factory.StartNew(() => { Worker(token); }, token, TaskCreationOptions.LongRunning, scheduler);
            }
            else
            {
                logger.Error("RfidReader PcProxPlus - Reader Not found on system");
            }
        }

        /// <summary>
        /// USB Background worker
        /// </summary>
        private void Worker(CancellationToken token)
        {
            // A single beep signals that polling has started.
            BeepNow(1, 1);

            // Cancellation is checked only between polls.
            while (!token.IsCancellationRequested)
            {
                try
                {
                    // A positive result is treated as a card being present. 63 is the wBufMaxSz
                    // passed to the API.
                    if (getActiveID(63) > 0)
                    {
                        ulong CardNumber = 0;
                        byte[] tb_temp = new byte[7];
                        for (int i = 0; i < 7; i++)
                        {
                            // Only the first 7 bytes are read, which limits the badge to at most
                            // 56 bits.
                            tb_temp[i] = getActiveID_byte((short)i);
                        }

                        // Create an result BitArray from the returned byte[]
                        BitArray arrResult = new BitArray(tb_temp);

                        // Get the configured number of bits list of bool returned from device API
                        // convert the BitArray into a 64-bit unsigned int value
                        BitArray arrFCBits = new BitArray(CartBits);
                        // A BitArray built from bytes is least significant bit first, so badge bit
                        // i is bit i%8 of byte i/8. For example, bytes 05 01 with CartBits 16 give
                        // 5 + 256 = 261.
                        for (int i = 0; i < arrFCBits.Length; i++)
                        {
                            arrFCBits[i] = arrResult[i];
                        }

                        for (int bit = 0; bit < arrFCBits.Length; bit++)
                        {
                            if (arrFCBits[bit])
                            {
                                CardNumber |= 1UL << bit;
                            }
                        }

                        // Add Debounce
                        if (CardNumber != lastCard)
                        {
                            lastCard = CardNumber;

                            logger.Info($"RfidReader PcProxPlus - Read badge # {CardNumber}");
                            // Raised on the polling thread, and the next read waits until the
                            // handlers return.
                            BadgeScanned?.Invoke(this, CardNumber.ToString());
                        }
                    }
                    else
                    {
                        // A poll with no card resets the debounce, so the same badge presented
                        // again is reported again.
                        lastCard = 0;
                    }
                }
                catch (Exception e)
                {
                    // Errors are reported per poll and the loop continues, so a persistent failure
                    // raises an alert on every iteration.
                    logger.Error(e, "RfidReader PcProxPlus - Error reading RFID badge");
                    DeviceAlert?.Invoke(this, new DeviceAlertArgs("DeviceAlert", "RfidReader PcProxPlus - Error reading RFID badge: " + e.Message));
                }
            }
        }

        /// <summary>
        /// Simulate Badge Scan for the Mock Client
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

        /// <summary>
        /// Check for status.
        /// </summary>
        /// <returns>true if device connected</returns>
        public override bool Status()
        {
            // Reports true even when no reader was found or the worker has stopped.
            return true;
        }

        /// <summary>
        /// Stop listening for devices.
        /// </summary>
        public override void Stop()
        {
            logger.Info("RfidReader PcProxPlus - Stopping PcProxPlus");
            // cts is null if Start never found a reader.
            cts?.Cancel();
        }
        #endregion Device


        /// <summary>
        /// pcProxAPI.dll is resolved on first call. If it cannot be loaded, Start throws, because
        /// these calls are not wrapped.
        /// </summary>
        [System.Runtime.InteropServices.DllImport("pcProxAPI.dll")]
        static extern ushort USBDisconnect();

        [System.Runtime.InteropServices.DllImport("pcProxAPI.dll")]
        static extern ushort usbConnect();

        [System.Runtime.InteropServices.DllImport("pcProxAPI.dll")]
        static extern Int16 getActiveID(Int16 wBufMaxSz);

        [System.Runtime.InteropServices.DllImport("pcProxAPI.dll")]
        static extern byte getActiveID_byte(Int16 index);

        [System.Runtime.InteropServices.DllImport("pcProxAPI.dll")]
        public static extern UInt16 BeepNow(byte count, UInt16 Int32Beep);
    }
}
