/*
 * Drives a serial scale. A command runner polls a weight-reading command at a set interval, and
 * the class raises events as the weight moves and once it settles. Each successful reading that
 * differs from the stored weight updates the shared weight field and raises WeightChange. A
 * separate long-running loop watches that field and raises WeightReading once the weight has held
 * a positive value for the reading delay. Start must run before Stop, because Stop uses the
 * cancellation source and runner that Start creates.
 */
using NLog;
using Service.Configuration;
using Service.Configuration.Enums;
using Service.Device.Extensions.MettlerToledo;
using Service.Device.Helpers;
using System;
using System.IO.Ports;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Service.Device
{
    public class MettlerToledo : DeviceAbstract, IScale
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();
        private const string deviceName = "Mettler Toledo";
        private SerialPort sp;
        private string comPort;
        private const int DefaultBaudRate = 9600;
        private const int DefaultDataBits = 7;
        private const Parity DefaultParity = Parity.None;
        private const StopBits DefaultStopBits = StopBits.One;

        private SerialCommandRunner serialCommandRunner;
        /// <summary>
        /// Last weight reported by the scale. It is written by the command completion handler and
        /// read by the ReadingPoller loop.
        /// </summary>
        private decimal weight = 0m;
        private CancellationTokenSource cts;
        private TaskScheduler scheduler;

        public event EventHandler<decimal> WeightChange;
        public event EventHandler WeightReading;

        private int delayReading = 2000;
        private int delayPolling = 200;

        public MettlerToledo(IConfigurationService configurationService)
        {
            var scaleComPort = configurationService.GetValue(SettingNames.DEVICES_SCALEPORT);
            // The configured port is accepted if it matches a listed port name, compared in upper
            // case, or an existing file path. Otherwise construction throws and no port object is
            // made.
            if (SerialPort.GetPortNames().Contains(scaleComPort.ToUpper()) || System.IO.File.Exists(scaleComPort))
            {
                this.comPort = scaleComPort;
                logger.Info($"{deviceName} configured on existing COM port {scaleComPort} - attempting to open");
                sp = new SerialPort(scaleComPort, DefaultBaudRate, DefaultParity, DefaultDataBits, DefaultStopBits);
            }
            else
                throw new Exception($"No available {deviceName}s detected, please connect scanner");
        }


        public override void Start()
        {
            cts = new CancellationTokenSource();
            scheduler = TaskScheduler.Default;

            // Setup below runs only if the port is not already open.
            if (!sp.IsOpen)
            {
                try
                {
                    serialCommandRunner = new SerialCommandRunner(sp);

                    //Open up our port
                    sp.Open();

                    var readWeight = new ReadWeightCommand();
                    readWeight.CommandComplete += ReadWeightCommand_CommandComplete;
                    // The reading command is registered under the name WeightPoller and repeats
                    // every delayPolling milliseconds, read once at this point.
                    var readWeightRunner = new RunnerCommand() { SerialCommand = readWeight, Interval = TimeSpan.FromMilliseconds(delayPolling), LastRun = DateTime.Now };
                    serialCommandRunner.AddRunnerCommand("WeightPoller", readWeightRunner);

                    serialCommandRunner.Start();

                    //Weight complete poller
                    Task.Factory.StartNew(() => { ReadingPoller(); }, cts.Token, TaskCreationOptions.LongRunning, scheduler);
                }
                catch (UnauthorizedAccessException e)
                {
                    logger.Error(e, $"An error has occurred attempting to open the {deviceName} on port: {comPort}");
                }
                catch (Exception e)
                {
                    logger.Error(e, $"An unhandled exception has occurred while attemting to Start the {deviceName}");
                }
            }
        }

        /// <summary>
        /// Failed readings are ignored, so the stored weight keeps its last value.
        /// </summary>
        private void ReadWeightCommand_CommandComplete(object sender, bool success)
        {
            var readWeight = (ReadWeightCommand)sender;
            if (success)
            {
                Console.WriteLine(readWeight.Weight);
                // An equal reading raises nothing. Only a change updates weight and raises
                // WeightChange.
                if (readWeight.Weight != weight)
                {
                    Console.WriteLine(readWeight.Weight.ToString() + "!=" + weight.ToString());
                    weight = readWeight.Weight;
                    OnWeightChanged();
                }
            }
        }

        /// <summary>
        /// Waits for the weight to settle. Each change restarts a timer, and once no change has
        /// been seen for delayReading milliseconds, WeightReading is raised once, and only if the
        /// weight is above zero. Example: the weight goes from 0 to 1.25 and stays there. About
        /// 2000 ms later, checked every 100 ms, WeightReading fires once and not again until the
        /// weight changes.
        /// </summary>
        private void ReadingPoller()
        {
            decimal lastWeight = 0;
            DateTime weighTime = DateTime.MinValue;
            // Starts as true, so nothing is raised until a first change away from zero is seen.
            bool sentWeightreading = true;

            while (!cts.IsCancellationRequested)
            {
                //capture weight changes
                if (weight != lastWeight)
                {
                    lastWeight = weight;
                    weighTime = DateTime.Now;
                    sentWeightreading = false;
                }

                //Have we been static for X Seconds?
                if (!sentWeightreading && weighTime.AddMilliseconds(delayReading) < DateTime.Now)
                {
                    sentWeightreading = true;
                    if (weight > 0)
                        WeightReading?.Invoke(this, EventArgs.Empty);
                }
                // Waits 100 ms between checks, but wakes at once on cancellation.
                cts.Token.WaitHandle.WaitOne(100);
            }
        }

        public override void Stop()
        {
            // Cancelling first ends the ReadingPoller loop. The runner is then stopped before the
            // port is closed.
            cts.Cancel();
            serialCommandRunner.Stop();

            if (sp.IsOpen)
            {
                try
                {
                    sp.Close();
                    logger.Info($"The {deviceName} was successfully stopped");
                }
                catch (UnauthorizedAccessException e)
                {
                    logger.Error(e, $"An error has occurred attempting to close the {deviceName} on port: {comPort}");
                }
                catch (Exception e)
                {
                    logger.Error(e, $"An unhandled exception has occurred while attempting to Stop the {deviceName}");
                }
            }
        }

        public override bool Status()
        {
            // Reports false when no port was configured, and otherwise whether the port is open.
            if (string.IsNullOrEmpty(comPort))
                return false;
            else
                return (sp != null && sp.IsOpen);
        }

        /// <summary>
        /// delayPolling is only read in Start, so a new polling interval applies from the next
        /// Start. delayReading is read on every loop pass, so it applies at once.
        /// </summary>
        public void SetPollingInterval(int interval)
        {
            delayPolling = interval;
        }

        public void SetReadingInterval(int interval)
        {
            delayReading = interval;
        }

        private void OnWeightChanged()
        {
            WeightChange?.Invoke(this, weight);
        }
    }
}
