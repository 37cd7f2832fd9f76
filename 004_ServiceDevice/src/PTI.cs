/*
 * Drives a serial bill acceptor through MPOST.Acceptor and presents it as an IBillValidator.
 * Construction resolves a serial port from configuration or from a Plug and Play search, throwing
 * when none is found. It then creates the acceptor and wires status handlers that log and, for
 * jams, cheat events and cash box changes, raise DeviceAlert. Start attaches the stacked-document
 * handler and opens the port, and Stop detaches it and closes the port. Stacked bills and manual
 * CashPayment entries both surface as BillInserted. Acceptance can be enabled only once Start has
 * connected, and each enable re-sends the allowed denominations.
 */
using MPOST;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Service.Configuration;
using Service.Configuration.Enums;

namespace Service.Device
{
    /// <summary>
    /// Business Logic Layer for MEI bill acceptors
    /// </summary>
    public class PTI : DeviceAbstract, IBillValidator
    {
        /// <summary>
        /// Name prefixed to each log message of this class.
        /// </summary>
        private const string deviceName = "PTI Bill Validator";
        /// <summary>
        /// Exists whenever the constructor returns. Start and Stop use it without a null test;
        /// Status and the acceptance methods test it.
        /// </summary>
        private MPOST.Acceptor validator;
        private CancellationTokenSource cts = new CancellationTokenSource();
        /// <summary>
        /// Port passed to Open. It is assigned only in the constructor.
        /// </summary>
        private string serialPort;
        /// <summary>
        /// Event handler to process Detected BillInserted Event
        /// MEI API's do not have a polling function, so we must detect the inserted event
        /// and generate the Enable once the Inhibit event is hit for a bill
        /// After both Inhibit and Enabled event are detected, the Stack Event is then detected
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        public event EventHandler<BillValidatorEventArgs> BillInserted;
        /// <summary>
        /// Event raised when the device reports an alert
        /// </summary>
        public override event EventHandler<DeviceAlertArgs> DeviceAlert;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="configurationService">Configuration Service</param>
        public PTI(IConfigurationService configurationService)
        {
            // Check if device is configured to use defined port
            var configPort = configurationService.GetValue(SettingNames.DEVICES_BILLVALIDATORPORT);
            // Alert if devices port is configured
            if (!string.IsNullOrEmpty(configPort))
            {
                // A configured port wins, and no device search runs. The port is first used when
                // Start calls Open.
                serialPort = configPort;
                logger.Info($"PTI Bill Validator configured to use port: {serialPort}, awaiting Start");
            }
            else
            {
                // Looks for Plug and Play devices whose DeviceID matches the fixed USB ID. Every
                // result is a property dictionary that may hold a "Port" entry.
                var devices = DeviceService.FindPnPDevice("DeviceID", "USB\\VID_0BED&PID_1101");

                if (devices.Any())
                {
                    // Several matches produce only a warning; one is still chosen below.
                    if (devices.Count > 1)
                    {
                        logger.Warn("Multiple PTI Bill Validators detected, Selecting the first available device from the list");
                    }

                    // Picks the first listed match with a non-empty Port, skipping matches that
                    // have none. With three matches where only the third reports a port, the third
                    // is used.
                    var connectedDevice = devices.Where(x => x.ContainsKey("Port") && !string.IsNullOrEmpty(x["Port"].ToString())).FirstOrDefault();

                    // Null here means no match had a usable port. TryGetValue guards the read of
                    // portValue.
                    if (connectedDevice != null && connectedDevice.TryGetValue("Port", out object portValue))
                    {
                        serialPort = portValue.ToString();
                        logger.Info($"PTI Bill Validator detected on port: {serialPort}, awaiting Start");
                    }
                    else
                    {
                        // Thrown out of the constructor. BillValidator.Factory catches
                        // construction failures and returns MockBillValidator instead.
                        throw new Exception("PTI Bill Validator detected, unable to determine COM port, please reconnect the device");
                    }
                }
                else
                {
                    // No device matched at all. This path also throws, and the factory falls back
                    // to the mock.
                    throw new Exception("No available PTI Bill Validator detected, please connect scanner");
                }
            }
            // Each path above sets a non-empty port or throws, so construction that returns always
            // creates the acceptor.
            if (!string.IsNullOrEmpty(serialPort)) 
            {
                validator = new MPOST.Acceptor();

                // Attached once for the object's lifetime. Start and Stop manage only the
                // stacked-document subscription.
                validator.OnConnected += Validator_OnConnected;
                validator.OnDisconnected += Validator_OnDisconnected;
                validator.OnCashBoxRemoved += Validator_OnCashBoxRemoved;
                validator.OnCashBoxAttached += Validator_OnCashBoxAttached;
                validator.OnCashBoxCleanlinessDetected += Validator_OnCashBoxCleanlinessDetected;
                validator.OnFailureDetected += Validator_OnFailureDetected;
                validator.OnFailureCleared += Validator_OnFailureCleared;
                validator.OnCheated += Validator_OnCheated;
                validator.OnJamDetected += Validator_OnJamDetected;
                validator.OnJamCleared += Validator_OnJamCleared;
                validator.OnStackerFull += Validator_OnStackerFull;
                validator.OnStackerFullCleared += Validator_OnStackerFullCleared;
                validator.OnRejected += Validator_OnRejected;
                validator.OnReturned += Validator_OnReturned;
            }
        }

        /// <summary>
        /// Stacker full and stacker cleared are only logged, with no DeviceAlert raised for either.
        /// </summary>
        private void Validator_OnStackerFullCleared(object sender, EventArgs e)
        {
            logger.Error($"{deviceName} has cleared the Bill Stacker full event");
        }

        private void Validator_OnStackerFull(object sender, EventArgs e)
        {
            logger.Error($"{deviceName} has detected the Bill Stacker is full");
        }

        private void Validator_OnJamCleared(object sender, EventArgs e)
        {
            logger.Error($"{deviceName} has detected a Jammed Bill Cleared");
        }

        private void Validator_OnJamDetected(object sender, EventArgs e)
        {
            // Raised before the log line. Alert names are "JammedBillDetected", "Cheated",
            // "CashBoxAttached" and "CashBoxRemoved", each paired with an empty second argument.
            DeviceAlert?.Invoke(this, new DeviceAlertArgs("JammedBillDetected", ""));
            logger.Error($"{deviceName} has detected a Jammed Bill");
        }

        private void Validator_OnFailureCleared(object sender, EventArgs e)
        {
            logger.Error($"{deviceName} has cleared a detected failure");
        }

        /// <summary>
        /// A detected failure is only logged.
        /// </summary>
        private void Validator_OnFailureDetected(object sender, EventArgs e)
        {
            logger.Error($"{deviceName} has detected a failure");
        }

        private void Validator_OnCheated(object sender, EventArgs e)
        {
            DeviceAlert?.Invoke(this, new DeviceAlertArgs("Cheated", ""));
            logger.Error($"{deviceName} has detected a Cheated event");
        }


        /// <summary>
        /// The cleanliness arguments are ignored, and the event is logged at Info level.
        /// </summary>
        private void Validator_OnCashBoxCleanlinessDetected(object sender, MPOST.CashBoxCleanlinessEventArgs e)
        {
            logger.Info($"{deviceName} has detected a Cash Box Cleanliness issue");
        }

        private void Validator_OnCashBoxAttached(object sender, EventArgs e)
        {
            DeviceAlert?.Invoke(this, new DeviceAlertArgs("CashBoxAttached", ""));
            logger.Info($"{deviceName} has had its Cash Box Attached");
        }

        private void Validator_OnCashBoxRemoved(object sender, EventArgs e)
        {
            DeviceAlert?.Invoke(this, new DeviceAlertArgs("CashBoxRemoved", ""));
            logger.Info($"{deviceName} has had its Cash Box Removed");
        }

        /// <summary>
        /// Only logged. The port stays as it is until Start runs again while Connected reads false.
        /// </summary>
        private void Validator_OnDisconnected(object sender, EventArgs e)
        {
            logger.Warn($"{deviceName} has been disconnected");
        }
        /// <summary>
        /// The sender is cast to the acceptor. AutoStack is applied on each connection, so it
        /// survives reconnects, and no explicit stack call is made anywhere in this class.
        /// </summary>
        private void Validator_OnConnected(object sender, EventArgs e)
        {
            MPOST.Acceptor targetDevice = (MPOST.Acceptor)sender;
            targetDevice.AutoStack = true;
            logger.Info($"{deviceName} (SN#: {targetDevice.DeviceSerialNumber}) connected, enabling AutoStack");
        }



        /// <summary>
        /// Rejected and returned bills only log, so no BillInserted and no amount is produced for
        /// them.
        /// </summary>
        private void Validator_OnRejected(object sender, EventArgs e)
        {
            logger.Warn($"{deviceName} rejected a bill");
        }
        private void Validator_OnReturned(object sender, EventArgs e)
        {
            logger.Warn($"{deviceName} returned a bill");
        }


        /// <summary>
        /// Required method, Starts the device
        /// </summary>
        public override void Start()
        {
            // The handler is removed before being added, so calling Start twice without Stop
            // keeps a single subscription.
            validator.OnStackedWithDocInfo -= Validator_OnStackedWithDocInfo;
            validator.OnStackedWithDocInfo += Validator_OnStackedWithDocInfo;

            // Skips Open when already connected, so a second Start only renews the stacked
            // subscription.
            if (!validator.Connected)
            {
                try
                {
                    // Failures are swallowed after logging. Start does not signal them; Status and
                    // the log are the only indication.
                    validator.Open(serialPort);
                    logger.Info($"{deviceName} Started Successfully on port: {serialPort}");
                }
                catch (UnauthorizedAccessException e)
                {
                    // Logged with the port name. Other exception types fall to the generic handler
                    // below.
                    logger.Error(e, $"An error has occurred attempting to open the {deviceName} on port: {serialPort}");
                }
                catch (Exception e)
                {
                    logger.Error(e, $"An unhandled exception has occurred while attempting to start {deviceName}");
                }
            }
        }
        /// <summary>
        /// Takes DocType and Bill from the acceptor at event time rather than from e. The int cast
        /// drops any fraction: 100.0 becomes 100, and 0.5 would become 0.
        /// </summary>
        public void Validator_OnStackedWithDocInfo(object sender, EventArgs e)
        {
            // Invoked before logging. A subscriber exception skips the log line and goes back to
            // the acceptor's event raise.
            BillInserted?.Invoke(this, new BillValidatorEventArgs
            {
                DocumentType = this.validator.DocType.ToString(),
                Denomination = (int)this.validator.Bill.Value,
            });
            logger.Info($"{deviceName} {this.validator.DocType.ToString()} Inserted, Denomination: {(int)(this.validator.Bill.Value)}");
        }

        /// <summary>
        /// Required method, Stops the device
        /// </summary>
        public override void Stop()
        {
            // Detaching comes first, so no stacked events are forwarded afterwards, whether or not
            // the device is connected or Close succeeds.
            validator.OnStackedWithDocInfo -= Validator_OnStackedWithDocInfo;

            // A disconnected device is left as it is after the handler is detached.
            if (validator.Connected)
            {
                try
                {
                    validator.Close();
                    logger.Info($"{deviceName} was successfully stopped");
                }
                catch (Exception e)
                {
                    logger.Error(e, $"An unhandled exception has occurred while attempting to stop the {deviceName}");
                }
            }
        }
        /// <summary>
        /// Required method, Checks if the device is available
        /// </summary>
        /// <returns>Connection status</returns>
        public override bool Status()
        {
            // Stays false when no acceptor exists; otherwise it mirrors Connected.
            bool status = false;

            if (validator != null)
            {
                status = validator.Connected;
            }

            return status;
        }
        /// <summary>
        /// Enable bill acceptance on the device
        /// </summary>
        public void EnableAcceptance()
        {
            // Requires a connected acceptor. Without one, this branch is skipped and the method
            // only logs.
            if (this.validator != null && validator.Connected)
            {
                this.validator.EnableAcceptance = true;
                // The denomination flags are re-sent after acceptance is turned on, on every
                // enable.
                this.SetBillValueEnables();
                logger.Info($"Enabled Bill Acceptance on {deviceName}");
            }
            else
            {
                logger.Error($"No instance of {deviceName} has been initialized");
            }
        }
        /// <summary>
        /// Disable bill acceptance on the device
        /// </summary>
        public void DisableAcceptance()
        {
            if (this.validator != null && validator.Connected)
            {
                // The denomination flags are not changed when acceptance is disabled.
                this.validator.EnableAcceptance = false;
                logger.Info($"Disabled Bill Acceptance on {deviceName}");
            }
            else
            {
                logger.Error($"No instance of {deviceName} has been initialized");
            }
        }
        /// <summary>
        /// Configures the allowed bill' Accepted by the device
        /// </summary>
        public void SetBillValueEnables()
        {
            try
            {
                // Whole-unit allowed values. Matching uses exact double equality, so 50.0 is
                // allowed and 25.0 is not.
                List<double> allowedBillValues = new List<double>() { 1.00, 5.00, 10.00, 20.00, 50.00, 100.00 };
                string valueText = "Bill Values: ";
                // Flags are positional, one per entry of BillValues in the same order.
                bool[] values = new bool[this.validator.BillValues.Length];
                MPOST.Bill[] billValues = this.validator.BillValues;

                for (int index = 0; index < billValues.Length; index++)
                {
                    // BillValues of 1, 5, 10 and 200 give flags true, true, true and false.
                    values[index] = allowedBillValues.Contains(billValues[index].Value) ? true : false;
                }

                // Produces log text like "$1:True $200:False ".
                for (int index = 0; index < values.Count(); index++)
                {
                    valueText += $"${billValues[index]?.Value}:{values[index].ToString()} ";
                }

                logger.Info($"{deviceName} Setting allowed bill values to: {valueText}");
                // Exceptions here or while reading BillValues are logged and not rethrown, so
                // EnableAcceptance still logs that acceptance was enabled.
                this.validator.SetBillValueEnables(ref values);
            }
            catch (Exception e)
            {
                logger.Error(e, "An unhandled exception has occurred");
            }
        }
        /// <summary>
        /// Manually triggers a BillInserted event
        /// </summary>
        /// <param name="CashAmount">Cash bill values in whole numbers</param>
        public void CashPayment(string CashAmount)
        {
            // Null or empty input only logs an error message. Non-integer text such as "10.50"
            // makes Int32.Parse throw FormatException, and out-of-range text throws
            // OverflowException; neither is caught here.
            if (!string.IsNullOrEmpty(CashAmount))
            {

                logger.Info("Manual Cash Entry: " + CashAmount);

                // Uses the same "Bill" document type and the same event as a real stacked bill, so
                // subscribers get identical arguments either way.
                BillInserted?.Invoke(this, new BillValidatorEventArgs()
                {
                    DocumentType = MPOST.DocumentType.Bill.ToString(),
                    Denomination = Int32.Parse(CashAmount),
                });
            }
            else
            {
                logger.Info("Error - Manual Cash Entry");
            }
        }

        /// <summary>
        /// Static logger shared across all instances.
        /// </summary>
        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
