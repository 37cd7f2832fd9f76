/*
 * Drives a Nayax vPOS terminal through the com.bitmick.marshall vmc_framework library over a
 * serial port. The constructor configures the framework instance and registers callback objects:
 * vend events come back into VPOS itself, while link, socket and general events go to the three
 * helper classes, which call back into VPOS when needed. Start runs the framework on a background
 * task and waits up to one minute for onReady, sharing the timedOut flag and nayaxOnReady event
 * with it. A sale runs SaleSession, then onSessionBegin issues the vend request, then
 * onVendApproved or onVendDenied raises SaleTransactionCompleted. Card info requests surface
 * through onTransactionInfo as CardRead.
 */
using NLog;
using Service.Configuration.Enums;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace Service.Device
{
    /// <summary>
    /// Socket callbacks that only log, except onTransmitDone, which closes the socket through the
    /// owning VPOS.
    /// </summary>
    public class socket_callbacks_t : com.bitmick.marshall.protocol.vmc_socket_t.socket_callbacks_t
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private VPOS context;
        public socket_callbacks_t(VPOS context)
        {
            this.context = context;
        }

        public override void onReady()
        {
            logger.Info("Socket Ready");
        }

        public override void onSocketClosed()
        {
            logger.Info("Socket Closed");
        }

        public override void onSocketError()
        {
            logger.Error("Socket Error");
        }

        public override void onSocketOpened()
        {
            logger.Info("Socket Opened");
        }

        public override void onTimerTick(long ms)
        {
        }

        /// <summary>
        /// The socket is closed as soon as the current transmission finishes, whether or not it
        /// succeeded.
        /// </summary>
        public override void onTransmitDone(bool success)
        {
            logger.Info("Transmit Done");
            context.CloseSocket();
        }
    }

    /// <summary>
    /// Link-level callbacks: a communication error restarts the terminal, and readiness captures
    /// the terminal serial number into the owning VPOS.
    /// </summary>
    public class vmc_link_callback : com.bitmick.marshall.protocol.vmc_link.vmc_link_events_t
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private VPOS context;

        public vmc_link_callback(VPOS context)
        {
            this.context = context;
        }
        public void onCommError()
        {
            string logMessage = "Nayax VPOS onCommError";
            logger.Error(logMessage);
            context.CreateDeviceAlert("DeviceAlert", logMessage);
            // Stop then Start re-arms the one-minute ready wait; if onReady does not follow,
            // Start's task raises SoftReboot.
            context.Stop();
            context.Start();
        }

        public void onReady(com.bitmick.marshall.protocol.vmc_link.vpos_config_t config)
        {
            // The serial bytes are read as ASCII and stored in reverse character order, so
            // received characters "ABC" are stored as "CBA".
            context.SerialNumber = reverse(System.Text.Encoding.ASCII.GetString(config.vpos_serial, 0, config.vpos_serial.Length));
            logger.Info("Nayax VPOS onCommReady: " + context.SerialNumber);
        }

        /// <summary>
        /// Reverses the characters of s; a null s throws from ToCharArray.
        /// </summary>
        public static string reverse(string s)
        {
            char[] charArray = s.ToCharArray();
            Array.Reverse(charArray);
            return new string(charArray);
        }
    }

    /// <summary>
    /// Only logs the time reported by the terminal, printed in day/month/year order from the raw
    /// byte values.
    /// </summary>
    public class time_update_callback : com.bitmick.marshall.protocol.vmc_general_t.GeneralEvents
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public void onTimeUpdate(byte year, byte month, byte day, byte hours, byte minutes, byte seconds)
        {
            logger.Debug(string.Format("receveid time: {0}/{1}/{2} {3}:{4}:{5}", day, month, year, hours, minutes, seconds));
        }
    }

    /// <summary>
    /// VPOS this is a C# implementation of the Nayax vPOS communication protocol
    /// </summary>
    public class VPOS : com.bitmick.marshall.protocol.vmc_vend_t.vend_callbacks_t, INayaxTerminal, IDevice
    { 
        private readonly Logger logger = LogManager.GetCurrentClassLogger();

        private string serialPort;
        private com.bitmick.marshall.protocol.vmc_framework vmc_instance;
        private com.bitmick.marshall.protocol.vmc_vend_t.vend_session_t session;
        private socket_callbacks_t socket;
        /// <summary>
        /// Created unsignaled; onReady sets it to release the task started by Start.
        /// </summary>
        private AutoResetEvent nayaxOnReady;
        /// <summary>
        /// True from Start until onReady arrives; Status returns its inverse. It defaults to false,
        /// so Status reports true before Start is ever called.
        /// </summary>
        private bool timedOut;
        /// <summary>
        /// Set by SaleSession and read later in onSessionBegin to price the vend request.
        /// </summary>
        private decimal amount;

        // Events
        public event EventHandler<bool> SaleTransactionCompleted;
        public event EventHandler<DeviceAlertArgs> DeviceAlert;
        public event EventHandler<string> CardRead;
        public event EventHandler SessionBegin;
        public event EventHandler SoftReboot;

        public string SerialNumber { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="Service.Device.VPOS"/> class.
        /// </summary>
        /// <param name="serialPort">COM Port of the Nayax VPOS</param>
        /// <param name="machineName">Name of the machine</param>
        public VPOS(string serialPort, string machineName)
        {
            this.serialPort = serialPort;
            nayaxOnReady = new AutoResetEvent(false);

            // Initialize VPOS Library
            vmc_instance = com.bitmick.marshall.protocol.vmc_framework.getInstance();

            // Setup test configuration
            com.bitmick.marshall.models.vmc_configuration vmc_Configuration = new com.bitmick.marshall.models.vmc_configuration();
            vmc_Configuration.port_vpos = serialPort;
            // Baud rate of the serial link to the terminal.
            vmc_Configuration.port_vpos_baud = 115200;
            vmc_Configuration.model = "VE Kiosk";
            vmc_Configuration.serial = machineName;
            vmc_Configuration.sw_ver = "2.0";
            vmc_Configuration.multi_session_support = false;
            vmc_Configuration.price_not_final_support = false;
            vmc_Configuration.reader_always_on = false;
            vmc_Configuration.always_idle = false;
            vmc_Configuration.vend_denied_policy = 0;
            vmc_Configuration.mag_card_approved_by_vmc_support = false;
            vmc_Configuration.mifare_approved_by_vmc_support = false;

            vmc_Configuration.debug = true;
            vmc_Configuration.dump_packets_level = 2;
            // The serial transport is installed on the link before configure applies the
            // configuration.
            vmc_instance.link.set_lowlevel(new lowlevel_serial());
            vmc_instance.configure(vmc_Configuration);

            // Register class handlers for VPOS Library Events
            vmc_instance.link.events = new vmc_link_callback(this);
            // VPOS derives from vend_callbacks_t, so it receives the vend session events itself.
            vmc_instance.vend.register_callbacks(this);
            vmc_instance.socket.register_callbacks(new socket_callbacks_t(this));
            vmc_instance.general.register_callbacks(new time_update_callback());
        }

        /// <summary>
        /// Send Device Alert to DeviceService that signals a FleetClient upload.
        /// </summary>
        /// <param name="subject">Subject of the event</param>
        /// <param name="body">Body of the event</param>
        public void CreateDeviceAlert(string subject, string body)
        {
            // With no subscribers this does nothing.
            DeviceAlert?.Invoke(this, new DeviceAlertArgs(subject, body));
        }

        /// <summary>
        /// Retrieves the Serial Number of the Nayax terminal device
        /// </summary>
        /// <returns>The serial number of the nayax terminal device</returns>
        public string GetSerialNumber()
        {
            return SerialNumber;
        }

        /// <summary>
        /// Signals only when a Start wait is pending (timedOut true); later onReady calls with
        /// timedOut already false do nothing.
        /// </summary>
        public override void onReady(com.bitmick.marshall.protocol.vmc_vend_t.vend_session_t session)
        {
            logger.Info("Nayax VPOS onReady");
            if (timedOut)
            {
                // Cleared before the release, so the woken task does not read it as a timeout.
                timedOut = false;
                nayaxOnReady.Set();
            }
        }

        public override void onSessionBegin(int funds_avail)
        {
            logger.Info("Nayax VPOS onSessionBegin");

            // Create session based on the amount...
            int integerCurrency = ToIntegerCurrency(this.amount);
            // The price is passed in integer hundredths from ToIntegerCurrency; an amount of 2.50
            // becomes 250.
            session = new com.bitmick.marshall.protocol.vmc_vend_t.vend_session_t(0x01, 1, 0x00, integerCurrency);
            vmc_instance.vend.vend_request(session);
            SessionBegin?.Invoke(this, EventArgs.Empty);
        }

        public override void onSettlement(bool success)
        {
            logger.Info("Nayax VPOS onSettlement");
        }

        public override bool onVendApproved(com.bitmick.marshall.protocol.vmc_vend_t.vend_session_t session)
        {
            logger.Info("Nayax VPOS onVendApproved");
            // Raised with true before reporting approval back to the library.
            SaleTransactionCompleted?.Invoke(this, true);
            return true;
        }

        public override void onVendDenied(com.bitmick.marshall.protocol.vmc_vend_t.vend_session_t session)
        {
            logger.Info("Nayax VPOS onVendDenied");
            SaleTransactionCompleted?.Invoke(this, false);
        }

        /// <summary>
        /// timedOut is set and the event is reset before the task starts, so a leftover signal from
        /// an earlier run cannot release the new wait.
        /// </summary>
        public void Start()
        {
            timedOut = true;
            nayaxOnReady.Reset();

            // Create a new task
            Task.Factory.StartNew(() =>
            {
                // Start VPOS
                vmc_instance.start();
                // Waits at most one minute; the wait's return value is ignored and timedOut alone
                // decides the outcome.
                nayaxOnReady.WaitOne(new TimeSpan(0, 1, 0));
                // Still true means onReady never arrived, so an alert is raised and SoftReboot
                // asks subscribers to recover; Status now returns false.
                if (timedOut)
                {
                    string logMessage = "Timeout starting Nayax VPOS on " + (serialPort) + " exiting";
                    logger.Error(logMessage);
                    DeviceAlert?.Invoke(this, new DeviceAlertArgs("DeviceAlert", logMessage));
                    SoftReboot?.Invoke(this, EventArgs.Empty);
                }
            });
        }

        public void SaleSession(decimal amount)
        {
            // Logs the amount with the current culture's currency format.
            logger.Info("Nayax VPOS SaleTransaction " + amount.ToString("c"));
            // Stored for onSessionBegin, which reads it when the terminal begins the session.
            this.amount = amount;
            // Sale sessions pass 0 to session_start, while InfoSession passes 1.
            vmc_instance.vend.session_start(0);
        }

        public void InfoSession()
        {
            logger.Info("Nayax VPOS InfoTransaction");
            vmc_instance.vend.session_start(1);
        }

        public void CancelSession()
        {
            logger.Info("Nayax VPOS CancelSaleTransaction");
            vmc_instance.vend.session_cancel();
        }

        public void OpenSocket()
        {
            vmc_instance.socket.open_socket(0, "203.0.113.10", 11000);
        }

        public void Transmit(byte[] data)
        {
            data = new byte[] { 0x48, 0x65, 0x6C, 0x6C, 0x6F, 0x20, 0x57, 0x6F, 0x72, 0x6C, 0x64, 0x21 };
            // Validate  ... 
            if (data == null || data.Length == 0)
            {
                return;
            }

            // Issue the Transmit Command
            vmc_instance.socket.transmit(data, 0, data.Length);
        }

        public void CloseSocket()
        {
            vmc_instance.socket.close_socket();
        }

        public bool Status()
        {
            return !timedOut;
        }

        public void Stop()
        {
            // Does not touch timedOut, so Status keeps its last value after stopping.
            vmc_instance.stop();
        }

        /// <summary>
        /// Sent when the VPOS receives a card or tag info request
        /// </summary>
        /// <param name="data">Data.</param>
        public override void onTransactionInfo(com.bitmick.marshall.protocol.vmc_vend_t.vend_session_data_t data)
        {
            logger.Info("Nayax VPOS onTransactionInfo");

            // An empty UID raises no CardRead event.
            if (data.prop_card_uid != null && !string.IsNullOrEmpty(data.prop_card_uid))
            {
                string cardUID = ConvertHexNumeric(data.prop_card_uid);
                logger.Info("Transaction Info Card UID: " + cardUID);
                CardRead?.Invoke(this, cardUID);
            }
        }

        // .NET library returned as hex, convert to a  8 digit number
        private string ConvertHexNumeric(string hexString)
        {
            try
            {
                string numeric = string.Empty;
                // Walks the string two hex digits at a time, turns each pair into a character code
                // and keeps only letters and digits. For "313241", the pairs 31, 32 and 41 give
                // '1', '2' and 'A', so the result is "12A"; a pair giving ':' would be dropped.
                for (int i = 0; i < hexString.Length; i = i + 2)
                {
                    string hs = string.Empty;

                    // With an odd-length string, the last single digit makes Substring throw, and
                    // the whole result becomes empty.
                    hs = hexString.Substring(i, 2);
                    UInt64 decval = Convert.ToUInt64(hs, 16);
                    char character = Convert.ToChar(Convert.ToInt64(hs, 16));

                    if (char.IsLetterOrDigit(character))
                    {
                        numeric += character;
                    }
                }
                return numeric;
            }
            catch (Exception exception)
            {
                // Any parse failure is written to the console instead of the log, and an empty
                // string is returned.
                Console.WriteLine(exception.Message);
            }
            return string.Empty;
        }

        /// <summary>
        /// Converts a decimal value to it's integer representation.
        /// Value is rounded to the nearest integer
        /// eg 12.34 -> 1234  (can be used for USD -> cents)
        /// eg 0.5 -> 50  (can be used for EUR -> cents)
        /// sometimes used for JPY -> sen
        /// </summary>
        /// <param name="value">Decimal value to convert</param>
        /// <returns>integer value</returns>
        public static int ToIntegerCurrency(decimal value)
        {
            // Multiplies by 100 and rounds halves away from zero: 12.345 gives 1234.5, then 1235,
            // and -0.005 gives -1. Results outside the int range throw OverflowException from the
            // cast.
            return (int)Math.Round(100m * value, MidpointRounding.AwayFromZero);
        }
    }
}
