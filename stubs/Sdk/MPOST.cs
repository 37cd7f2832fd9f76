// Stand-in for the MEI MPOST bill acceptor SDK: only the members the kiosk's bill validator
// classes (AE281U5M, PTI, MockBillValidator) use. Its acceptor takes the bills inserted into it
// from the port Open is given: a plain file (only the lines written after Open count), a FIFO or
// a pseudo-terminal, one bill a line, by its face value ("5", "20"). Open connects at once
// (OnConnected). With acceptance enabled, a bill of a known and enabled value is stacked
// (OnStackedWithDocInfo, DocType and Bill set), any other is rejected (OnRejected); with
// acceptance disabled a bill is not taken and no event is raised.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Threading;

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

        #region Fields

        /// <summary>
        /// The denominations the acceptor knows, as BillValues after Open.
        /// </summary>
        private static readonly double[] knownValues = { 1, 2, 5, 10, 20, 50, 100 };

        /// <summary>
        /// The enable mask of BillValues; all enabled until SetBillValueEnables.
        /// </summary>
        private bool[] enables = new bool[0];

        /// <summary>
        /// Stops the reading of the port opened last.
        /// </summary>
        private CancellationTokenSource reading;

        #endregion

        #region Methods

        /// <summary>
        /// Opens the acceptor on the port: here the path of the file, FIFO or terminal its bills
        /// are read from.
        /// </summary>
        public void Open(string port)
        {
            var info = new FileInfo(port);
            if (!info.Exists)
            {
                throw new IOException($"No acceptor on port {port}");
            }
            // A plain file is read from its present end; a FIFO or a terminal has no length.
            long start = info.Length;
            reading = new CancellationTokenSource();
            var token = reading.Token;
            BillValues = knownValues.Select(value => new Bill(value)).ToArray();
            enables = BillValues.Select(bill => true).ToArray();
            Connected = true;
            OnConnected?.Invoke(this, EventArgs.Empty);
            new Thread(() => Read(port, start, token)) { IsBackground = true }.Start();
        }

        public void Close()
        {
            reading?.Cancel();
            Connected = false;
        }

        /// <summary>
        /// Enables the bills of BillValues whose entry in the mask is true.
        /// </summary>
        public void SetBillValueEnables(ref bool[] values)
        {
            enables = (bool[])values.Clone();
        }

        /// <summary>
        /// Takes the port's lines as inserted bills until Close; a port that fails disconnects.
        /// </summary>
        private void Read(string port, long start, CancellationToken token)
        {
            try
            {
                using (var stream = new FileStream(port, FileMode.Open, FileAccess.Read, FileShare.ReadWrite, 1))
                {
                    if (stream.CanSeek)
                    {
                        stream.Seek(start, SeekOrigin.Begin);
                    }
                    var line = new StringBuilder();
                    var buffer = new byte[64];
                    while (!token.IsCancellationRequested)
                    {
                        int count = stream.Read(buffer, 0, buffer.Length);
                        if (count == 0)
                        {
                            Thread.Sleep(20);
                        }
                        for (int index = 0; index < count; index++)
                        {
                            if (buffer[index] != '\n')
                            {
                                line.Append((char)buffer[index]);
                            }
                            else if (!token.IsCancellationRequested)
                            {
                                Insert(line.ToString().Trim());
                                line.Clear();
                            }
                        }
                    }
                }
            }
            catch (IOException)
            {
                Connected = false;
                OnDisconnected?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Stacks or rejects one inserted bill, given by its face value.
        /// </summary>
        private void Insert(string text)
        {
            if (text.Length == 0 || !EnableAcceptance)
            {
                return;
            }
            double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out double value);
            int index = Array.FindIndex(BillValues, bill => bill.Value == value);
            if (index < 0 || index >= enables.Length || !enables[index])
            {
                OnRejected?.Invoke(this, EventArgs.Empty);
                return;
            }
            DocType = DocumentType.Bill;
            Bill = BillValues[index];
            OnStackedWithDocInfo?.Invoke(this, EventArgs.Empty);
        }

        #endregion
    }
}
