// Stand-in for the Nayax Marshall VMC framework (com.bitmick.marshall), for tests and trials:
// only the members the kiosk's VPOS class uses, plus the transport type (vmc_lowlevel_t) through
// which the framework talks to the terminal and which the kiosk's lowlevel_serial implements.
// In place of the vendor's packets it speaks a line protocol of its own (ASCII, one line ending
// in LF each) with the stand-in terminal at the other end of the port (stubs/Nayax/terminal.sh):
//   framework: HELLO (each second until READY), SESSION <0 sale|1 info>, VEND <price cents>,
//              VENDED <1|0> (what onVendApproved returned), CANCEL
//   terminal:  READY <serial> (link and vend onReady), BEGIN <funds cents> (onSessionBegin),
//              APPROVED <card uid hex> (onTransactionInfo, then onVendApproved), DENIED
//              (onVendDenied), INFO <card uid hex> (onTransactionInfo), SETTLED <1|0> (onSettlement)
// The callbacks are called on the framework's reader thread. The socket calls do nothing: the
// stand-in never dials the address it is given.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text;
using System.Threading;

namespace com.bitmick.marshall.models
{
    /// <summary>
    /// The framework's settings, given to vmc_framework.configure.
    /// </summary>
    public class vmc_configuration
    {
        /// <summary>Serial port of the terminal, for example "COM5".</summary>
        public string port_vpos;
        public int port_vpos_baud;
        public string model;
        public string serial;
        public string sw_ver;
        public bool multi_session_support;
        public bool price_not_final_support;
        public bool reader_always_on;
        public bool always_idle;
        public int vend_denied_policy;
        public bool mag_card_approved_by_vmc_support;
        public bool mifare_approved_by_vmc_support;
        public bool debug;
        public int dump_packets_level;
    }
}

namespace com.bitmick.marshall.protocol
{
    using com.bitmick.marshall.models;

    /// <summary>
    /// The byte transport under the link: the framework opens it with port_vpos and
    /// port_vpos_baud, writes packets to it and reads the terminal's bytes one at a time.
    /// </summary>
    public abstract class vmc_lowlevel_t
    {
        /// <summary>
        /// Opens the port; false when it cannot be opened.
        /// </summary>
        public abstract bool open(string port, int baud);

        public abstract void close();

        public abstract bool is_open();

        /// <summary>
        /// Writes length bytes of data from offset; false when the port is not open or the write
        /// fails.
        /// </summary>
        public abstract bool write(byte[] data, int offset, int length);

        /// <summary>
        /// The next byte received (0-255), or -1 when none came within timeout_ms or the port is
        /// closed.
        /// </summary>
        public abstract int read_byte(int timeout_ms);
    }

    /// <summary>
    /// The serial link to the terminal.
    /// </summary>
    public class vmc_link
    {
        /// <summary>
        /// The link's notifications.
        /// </summary>
        public interface vmc_link_events_t
        {
            void onCommError();
            void onReady(vpos_config_t config);
        }

        /// <summary>
        /// What the terminal reports when the link is ready.
        /// </summary>
        public class vpos_config_t
        {
            /// <summary>The terminal's serial number, ASCII, last character first.</summary>
            public byte[] vpos_serial = new byte[0];
        }

        public vmc_link_events_t events { get; set; }

        /// <summary>
        /// The transport set by set_lowlevel.
        /// </summary>
        internal vmc_lowlevel_t transport;

        /// <summary>
        /// Sets the transport the link runs over.
        /// </summary>
        public void set_lowlevel(vmc_lowlevel_t lowlevel)
        {
            transport = lowlevel;
        }

        /// <summary>
        /// Writes one line to the terminal; false when it could not be written.
        /// </summary>
        internal bool send(string line)
        {
            byte[] data = Encoding.ASCII.GetBytes(line + "\n");
            return transport != null && transport.write(data, 0, data.Length);
        }
    }

    /// <summary>
    /// Vend sessions.
    /// </summary>
    public class vmc_vend_t
    {
        /// <summary>
        /// One product of a vend request.
        /// </summary>
        public class vend_session_t
        {
            public int product_id;
            public int product_qty;
            public int product_unit;
            /// <summary>Price in cents.</summary>
            public int product_price;

            public vend_session_t(int product_id, int product_qty, int product_unit, int product_price)
            {
                this.product_id = product_id;
                this.product_qty = product_qty;
                this.product_unit = product_unit;
                this.product_price = product_price;
            }
        }

        /// <summary>
        /// Card information of an info session.
        /// </summary>
        public class vend_session_data_t
        {
            /// <summary>The card's UID as hex text.</summary>
            public string prop_card_uid;
        }

        /// <summary>
        /// The vend notifications; the machine overrides those it handles.
        /// </summary>
        public abstract class vend_callbacks_t
        {
            public virtual void onReady(vend_session_t session)
            {
            }

            public virtual void onSessionBegin(int funds_avail)
            {
            }

            public virtual void onSettlement(bool success)
            {
            }

            /// <summary>
            /// Returns true when the machine vends the product.
            /// </summary>
            public virtual bool onVendApproved(vend_session_t session)
            {
                return false;
            }

            public virtual void onVendDenied(vend_session_t session)
            {
            }

            public virtual void onTransactionInfo(vend_session_data_t data)
            {
            }
        }

        private readonly vmc_link link;
        private vend_callbacks_t callbacks;
        private vend_session_t session;

        internal vmc_vend_t(vmc_link link)
        {
            this.link = link;
        }

        public void register_callbacks(vend_callbacks_t callbacks)
        {
            this.callbacks = callbacks;
        }

        /// <summary>
        /// Starts a session: 0 for a sale, 1 for card information.
        /// </summary>
        public void session_start(int type)
        {
            link.send("SESSION " + type);
        }

        public void session_cancel()
        {
            link.send("CANCEL");
        }

        /// <summary>
        /// Asks the terminal to approve the product of the session that began.
        /// </summary>
        public void vend_request(vend_session_t session)
        {
            this.session = session;
            link.send("VEND " + session.product_price);
        }

        /// <summary>
        /// Hands a line of the terminal to the vend callback it stands for.
        /// </summary>
        internal void received(string word, string argument)
        {
            switch (word)
            {
                case "READY":
                    callbacks?.onReady(session);
                    break;
                case "BEGIN":
                    callbacks?.onSessionBegin(int.Parse(argument, CultureInfo.InvariantCulture));
                    break;
                case "APPROVED":
                    callbacks?.onTransactionInfo(new vend_session_data_t { prop_card_uid = argument });
                    link.send("VENDED " + (callbacks != null && callbacks.onVendApproved(session) ? 1 : 0));
                    break;
                case "DENIED":
                    callbacks?.onVendDenied(session);
                    break;
                case "INFO":
                    callbacks?.onTransactionInfo(new vend_session_data_t { prop_card_uid = argument });
                    break;
                case "SETTLED":
                    callbacks?.onSettlement(argument == "1");
                    break;
            }
        }
    }

    /// <summary>
    /// A socket the terminal opens on the machine's behalf.
    /// </summary>
    public class vmc_socket_t
    {
        /// <summary>
        /// The socket notifications; the machine overrides those it handles.
        /// </summary>
        public abstract class socket_callbacks_t
        {
            public virtual void onReady()
            {
            }

            public virtual void onSocketOpened()
            {
            }

            public virtual void onSocketClosed()
            {
            }

            public virtual void onSocketError()
            {
            }

            public virtual void onTimerTick(long ms)
            {
            }

            public virtual void onTransmitDone(bool success)
            {
            }
        }

        private socket_callbacks_t callbacks;

        public void register_callbacks(socket_callbacks_t callbacks)
        {
            this.callbacks = callbacks;
        }

        public void open_socket(int type, string host, int port)
        {
        }

        public void transmit(byte[] data, int offset, int length)
        {
        }

        public void close_socket()
        {
        }
    }

    /// <summary>
    /// General notifications.
    /// </summary>
    public class vmc_general_t
    {
        public interface GeneralEvents
        {
            void onTimeUpdate(byte year, byte month, byte day, byte hours, byte minutes, byte seconds);
        }

        private GeneralEvents callbacks;

        public void register_callbacks(GeneralEvents callbacks)
        {
            this.callbacks = callbacks;
        }
    }

    /// <summary>
    /// The framework: one instance per process.
    /// </summary>
    public class vmc_framework
    {
        private static readonly object instanceLock = new object();
        private static vmc_framework instance;
        private vmc_configuration configuration;
        private Thread reader;
        private volatile bool running;

        public vmc_link link { get; } = new vmc_link();
        public vmc_vend_t vend { get; }
        public vmc_socket_t socket { get; } = new vmc_socket_t();
        public vmc_general_t general { get; } = new vmc_general_t();

        private vmc_framework()
        {
            vend = new vmc_vend_t(link);
        }

        public static vmc_framework getInstance()
        {
            lock (instanceLock)
            {
                if (instance == null)
                {
                    instance = new vmc_framework();
                }
                return instance;
            }
        }

        public void configure(vmc_configuration configuration)
        {
            this.configuration = configuration;
        }

        /// <summary>
        /// Opens the transport on port_vpos at port_vpos_baud and starts the reader; nothing
        /// happens when it is running or the port cannot be opened.
        /// </summary>
        public void start()
        {
            if (running || link.transport == null || configuration == null)
            {
                return;
            }

            if (!link.transport.is_open() && !link.transport.open(configuration.port_vpos, configuration.port_vpos_baud))
            {
                return;
            }

            running = true;
            reader = new Thread(read) { IsBackground = true, Name = "vmc_framework" };
            reader.Start();
        }

        /// <summary>
        /// Stops the reader and closes the transport.
        /// </summary>
        public void stop()
        {
            running = false;
            link.transport?.close();
            if (reader != null && reader != Thread.CurrentThread)
            {
                reader.Join(2000);
            }
            reader = null;
        }

        /// <summary>
        /// Says HELLO each second until the terminal is READY and hands each line it sends to the
        /// callbacks.
        /// </summary>
        private void read()
        {
            var line = new StringBuilder();
            bool ready = false;
            link.send("HELLO");
            while (running)
            {
                int b = link.transport.read_byte(1000);
                if (b < 0)
                {
                    if (!ready && running)
                    {
                        link.send("HELLO");
                    }
                    continue;
                }

                if (b != '\n')
                {
                    line.Append((char)b);
                    continue;
                }

                string text = line.ToString().Trim();
                string[] words = text.Split(' ', 2, StringSplitOptions.TrimEntries);
                line.Clear();
                string argument = words.Length > 1 ? words[1] : string.Empty;
                try
                {
                    if (words[0] == "READY")
                    {
                        ready = true;
                        byte[] serial = Encoding.ASCII.GetBytes(argument);
                        Array.Reverse(serial);
                        link.events?.onReady(new vmc_link.vpos_config_t { vpos_serial = serial });
                    }
                    vend.received(words[0], argument);
                }
                catch (Exception e)
                {
                    Trace.TraceError("vmc_framework: " + text + ": " + e.Message);
                }
            }
        }
    }
}
