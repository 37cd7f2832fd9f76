using System;
using System.IO;
using System.IO.Ports;
using NLog;

namespace Service.Device
{
    /// <summary>
    /// The serial transport the Marshall framework runs the VPOS link over. The framework opens it
    /// with the configured port and baud rate (8 data bits, no parity, 1 stop bit), writes its
    /// packets and reads the terminal's bytes one at a time.
    /// </summary>
    public class lowlevel_serial : com.bitmick.marshall.protocol.vmc_lowlevel_t
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private readonly object portLock = new object();
        private volatile SerialPort port;

        /// <summary>
        /// Opens the port, closing one opened before.
        /// </summary>
        /// <param name="portName">Serial port, for example "COM5" or "/dev/ttyUSB0"</param>
        /// <param name="baud">Baud rate</param>
        /// <returns>True when the port is open</returns>
        public override bool open(string portName, int baud)
        {
            lock (portLock)
            {
                CloseLocked();
                try
                {
                    port = new SerialPort(portName, baud, Parity.None, 8, StopBits.One)
                    {
                        Handshake = Handshake.None,
                        WriteTimeout = 1000,
                    };
                    port.Open();
                    logger.Info($"Nayax VPOS serial link opened on {portName} at {baud}");
                    return true;
                }
                catch (Exception e)
                {
                    logger.Error(e, $"Unable to open the Nayax VPOS serial link on {portName}");
                    port?.Dispose();
                    port = null;
                    return false;
                }
            }
        }

        /// <summary>
        /// Closes the port; nothing happens when it is not open.
        /// </summary>
        public override void close()
        {
            lock (portLock)
            {
                CloseLocked();
            }
        }

        /// <summary>
        /// True while the port is open.
        /// </summary>
        public override bool is_open()
        {
            var current = port;
            return current != null && current.IsOpen;
        }

        /// <summary>
        /// Writes length bytes of data from offset.
        /// </summary>
        /// <returns>False when the port is not open or the write fails</returns>
        public override bool write(byte[] data, int offset, int length)
        {
            var current = port;
            if (current == null || !current.IsOpen)
            {
                return false;
            }

            try
            {
                current.Write(data, offset, length);
                return true;
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException || e is TimeoutException)
            {
                logger.Error(e, "Nayax VPOS serial link write failed");
                return false;
            }
        }

        /// <summary>
        /// Reads the next byte.
        /// </summary>
        /// <param name="timeout_ms">How long to wait for it</param>
        /// <returns>The byte (0-255), or -1 when none came in time or the port is closed</returns>
        public override int read_byte(int timeout_ms)
        {
            var current = port;
            if (current == null || !current.IsOpen)
            {
                return -1;
            }

            try
            {
                current.ReadTimeout = timeout_ms;
                return current.ReadByte();
            }
            catch (TimeoutException)
            {
                return -1;
            }
            catch (Exception e) when (e is IOException || e is InvalidOperationException)
            {
                // The port was closed or lost while waiting.
                return -1;
            }
        }

        private void CloseLocked()
        {
            if (port == null)
            {
                return;
            }

            try
            {
                if (port.IsOpen)
                {
                    port.Close();
                    logger.Info($"Nayax VPOS serial link closed on {port.PortName}");
                }
            }
            catch (Exception e)
            {
                logger.Error(e, "An error occurred closing the Nayax VPOS serial link");
            }
            finally
            {
                port.Dispose();
                port = null;
            }
        }
    }
}
