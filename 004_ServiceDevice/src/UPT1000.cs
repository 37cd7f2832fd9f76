/*
 * Drives a payment terminal over one serial port, fixed at 115200 baud, 8 data bits, no parity and
 * one stop bit. The constructor checks the port name and builds the port and its command runner.
 * Start opens the port and then starts the runner, and Stop undoes both in reverse order.
 * Commands, runner commands and the command delay are handed straight to the runner. The state
 * properties have public setters and are not set here; of them, only Offline feeds Status.
 */
using NLog;
using Service.Device.Helpers;
using System;
using System.IO.Ports;
using System.Linq;

namespace Service.Device
{
    /// <summary>
    /// The Castles UPT1000 payment terminal on a serial port. Its commands are submitted through a
    /// SerialCommandRunner, as for the UCB; the credit handler's Swipe client fills the terminal's
    /// state (serial number, version, offline, pending transactions) from their results.
    /// </summary>
    public class UPT1000 : DeviceAbstract, ICastlesTerminal
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const string deviceName = "Castles UPT1000";

        public const int DefaultBaudRate = 115200;
        public const int DefaultDataBits = 8;
        public const Parity DefaultParity = Parity.None;
        public const StopBits DefaultStopBits = StopBits.One;

        private readonly SerialPort sp;
        private readonly string serialPort;
        private SerialCommandRunner serialCommandRunner;

        public string SerialNumber { get; set; }
        public string Version { get; set; }
        public bool Offline { get; set; }
        public int PendingTransactions { get; set; }
        public int CellularReception { get; set; }
        public string IpAddress { get; set; }

        public UPT1000(string serialPort)
        {
            // The name is accepted when the system lists it in upper case, so "com3" matches
            // "COM3", or when a file of that path exists, as a device node such as /dev/ttyUSB0
            // does. Anything else, null or empty included, throws, so an instance always has a
            // port and a runner.
            if (!string.IsNullOrEmpty(serialPort) && (SerialPort.GetPortNames().Contains(serialPort.ToUpper()) || System.IO.File.Exists(serialPort)))
            {
                this.serialPort = serialPort;
                logger.Info($"{deviceName} configured on port: {serialPort}, awaiting Start");
                sp = new SerialPort(serialPort, DefaultBaudRate, DefaultParity, DefaultDataBits, DefaultStopBits);
                serialCommandRunner = new SerialCommandRunner(sp);
            }
            else
            {
                throw new Exception($"{deviceName} - Port not recognized as valid system COM port");
            }
        }

        public override void Start()
        {
            // Start does nothing while the port is open, so a second call neither reopens it nor
            // restarts the runner. A failure to open the port is only logged, and Status then
            // reports false.
            if (!sp.IsOpen)
            {
                try
                {
                    sp.Open();
                    serialCommandRunner.Start();
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"An unhandled exception has occurred while attempting to Start the {deviceName} on port: {serialPort}");
                }
            }
        }

        public override void Stop()
        {
            if (sp.IsOpen)
            {
                try
                {
                    // The runner is stopped before the port closes, the reverse of Start.
                    serialCommandRunner.Stop();
                    sp.Close();
                    logger.Info($"The {deviceName} was successfully stopped");
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"An unhandled exception has occurred while attempting to Stop the {deviceName}");
                }
            }
        }

        public override bool Status()
        {
            // Reports false when the port is closed, and also when Offline has been set while the
            // port is still open.
            return sp.IsOpen && !Offline;
        }

        public void SubmitCommand(iSerialCommand command)
        {
            serialCommandRunner.SubmitCommand(command);
        }

        public void AddRunnerCommand(string name, RunnerCommand command)
        {
            serialCommandRunner.AddRunnerCommand(name, command);
        }

        public void setCommandDelay(int commandDelayMs)
        {
            serialCommandRunner.setCommandDelay(commandDelayMs);
        }
    }
}
