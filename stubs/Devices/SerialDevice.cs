// Stand-in serial devices, for tests and trials: the part they share. It opens the device end of
// a pseudo-terminal pair (made by socat) and hands every byte that arrives to the device.
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;

namespace Stubs.Devices
{
    /// <summary>
    /// Base of the stand-in devices. The pty end is opened as a SerialPort whose PortName is the
    /// path; System.IO.Ports puts the tty into raw mode itself, and its read timeout lets Stop end
    /// the reader. A failed read closes the port and opens it again a second later, so a socat
    /// that was restarted is picked up.
    /// </summary>
    public abstract class SerialDevice
    {
        private readonly object writeLock = new object();
        private readonly int dataBits;
        private SerialPort port;
        private Thread reader;
        private volatile bool running;

        /// <summary>
        /// Signalled by Stop; a device waits on it where it waits on purpose (a vend).
        /// </summary>
        protected readonly ManualResetEvent Stopping = new ManualResetEvent(false);

        /// <summary>
        /// Creates the device for the given pty path (e.g. /tmp/kiosk-ucb-device); nothing is
        /// opened until Start.
        /// </summary>
        protected SerialDevice(string path, int dataBits)
        {
            if (string.IsNullOrEmpty(path))
            {
                throw new ArgumentException("A device path is required", nameof(path));
            }

            Path = path;
            this.dataBits = dataBits;
        }

        /// <summary>
        /// The device end of the pty pair.
        /// </summary>
        public string Path { get; }

        /// <summary>
        /// True between Start and Stop.
        /// </summary>
        public bool IsRunning => running;

        /// <summary>
        /// Raised after each answer with one printable line: the request, then what was sent back
        /// (control bytes written as &lt;STX&gt;, &lt;CR&gt;, ...).
        /// </summary>
        public event EventHandler<string> RequestAnswered;

        /// <summary>
        /// Raised when the port cannot be read or opened.
        /// </summary>
        public event EventHandler<string> Error;

        /// <summary>
        /// Opens the pty end (throws when it cannot) and answers on a background thread.
        /// </summary>
        public void Start()
        {
            if (running)
            {
                return;
            }

            Stopping.Reset();
            Open();
            running = true;
            reader = new Thread(ReadLoop) { IsBackground = true, Name = GetType().Name };
            reader.Start();
        }

        /// <summary>
        /// Stops answering and closes the pty end.
        /// </summary>
        public void Stop()
        {
            if (!running)
            {
                return;
            }

            running = false;
            Stopping.Set();
            reader?.Join(2000);
            Close();
        }

        /// <summary>
        /// Called on the reader thread with each chunk that arrives.
        /// </summary>
        protected abstract void Received(byte[] data, int count);

        /// <summary>
        /// Writes a reply in one write, so it reaches the kiosk as one chunk, and reports it.
        /// </summary>
        protected void Reply(string request, byte[] reply)
        {
            lock (writeLock)
            {
                port.Write(reply, 0, reply.Length);
            }

            RequestAnswered?.Invoke(this, $"{request} => {Printable(reply)}");
        }

        /// <summary>
        /// Bytes as text, with control bytes named: 02 41 0D gives "&lt;STX&gt;A&lt;CR&gt;".
        /// </summary>
        public static string Printable(byte[] bytes)
        {
            var text = new StringBuilder();
            foreach (var b in bytes)
            {
                switch (b)
                {
                    case 0x02: text.Append("<STX>"); break;
                    case 0x03: text.Append("<ETX>"); break;
                    case 0x0D: text.Append("<CR>"); break;
                    case 0x0A: text.Append("<LF>"); break;
                    default:
                        if (b >= 0x20 && b < 0x7F)
                        {
                            text.Append((char)b);
                        }
                        else
                        {
                            text.Append($"<{b:x2}>");
                        }
                        break;
                }
            }
            return text.ToString();
        }

        private void Open()
        {
            port = new SerialPort(Path, 9600, Parity.None, dataBits, StopBits.One)
            {
                ReadTimeout = 200,
                WriteTimeout = 2000,
                Handshake = Handshake.None
            };
            port.Open();
        }

        private void Close()
        {
            try
            {
                port?.Close();
            }
            catch (Exception)
            {
                // The pty may already be gone.
            }
        }

        private void ReadLoop()
        {
            var buffer = new byte[256];
            while (running)
            {
                try
                {
                    if (!port.IsOpen)
                    {
                        Open();
                    }

                    int count = port.Read(buffer, 0, buffer.Length);
                    if (count > 0)
                    {
                        Received(buffer, count);
                    }
                }
                catch (TimeoutException)
                {
                    // Nothing arrived; look at running again.
                }
                catch (Exception ex)
                {
                    if (!running)
                    {
                        break;
                    }

                    Error?.Invoke(this, $"{Path}: {ex.Message}");
                    Close();
                    Stopping.WaitOne(1000);
                }
            }
        }
    }
}
