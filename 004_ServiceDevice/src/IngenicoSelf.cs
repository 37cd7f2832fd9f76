/*
 * Drives a card reader through the RBA SDK: it finds the reader's serial port, connects, arms it
 * for card reads and turns the SDK's message callbacks into CardRead and CardReadError events.
 * Start connects, arms swipes and launches a background monitor that polls status, reconnects when
 * status comes back empty and re-arms swipes when status is "00". Every read result arrives
 * through dataHandler, which branches on the message ID: swipe results are decoded and checked
 * against chip service codes, EMV tag streams are assembled into one CardData, and status messages
 * decide when a chip transaction is handed over. The FallBack, chipInsert, chipData, contactless
 * and msd fields carry state between those callbacks, and EnableCardSwipes re-arms the reader and
 * clears the chip state after nearly every outcome.
 */
using Common;
using Service.Configuration;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using RBA_SDK;
using System.IO.Ports;
using NLog;

namespace Service.Device
{
    /// <summary>
    /// Reader adapter exposing swipe, EMV and device-status behaviour; all device I/O goes through
    /// the static RBA_API, so its callbacks are registered on that shared SDK state rather than
    /// held per instance.
    /// </summary>
    public class IngenicoSelf : DeviceAbstract, IMagneticStripeReader, IDevice, IEmvReader
    {
        /// <summary>
        /// Set only once a port is known, in the constructor; Status() reports true whenever it
        /// holds a value, whether or not a connection exists.
        /// </summary>
        private string serialPort;
        /// <summary>
        /// Named logger "ingenicoLog", shared by every instance, so output can be routed apart from
        /// the rest of the service.
        /// </summary>
        private static readonly NLog.Logger ingenicoLogger = NLog.LogManager.GetLogger("ingenicoLog");

        private string manufacturer = "Ingenico";
        private string serialNumber = "0000000UN000000";
        private string mfgSerialNumber = "00000000";
        private const string deviceName = "Ingenico Self";
        private const string deviceId = @"USBVCOM\VID_0B00&PID_00A6";
        private const string deviceId2 = @"USB\VID_0B00&PID_00A6";
        private const int DefaultBaudRate = 115200;
        private const int DefaultDataBits = 8;
        private const Parity DefaultParity = Parity.None;
        private const StopBits DefaultStopBits = StopBits.One;

        public event EventHandler<CardData> CardRead;
        public event EventHandler<CardReadErrorTypes> CardReadError;
        public override event EventHandler<DeviceAlertArgs> DeviceAlert;

        /// <summary>
        /// Fallback state for swipes of chip cards. Chip read failures move it NONE, then
        /// CHIP_FAILED_PREV_SUCCESS, then CHIP_FAILED_PREV_FAILED, where it stays; only a
        /// successful read of type "Q" sets it back to NONE. While it is NONE, swiping a chip card
        /// is refused unless MsrFallbackEnabled is set.
        /// </summary>
        public FallBackStatus FallBack = FallBackStatus.NONE;
        /// <summary>
        /// Service codes that mark a card as chip-capable; a swiped card whose track 2 service code
        /// is in this list is sent to the use-chip or fallback checks.
        /// </summary>
        private List<string> chipServiceCodes = new List<string> { "201", "601" };
        /// <summary>
        /// True between a status "18" notification (logged as a chip insert) and the next
        /// EnableCardSwipes; it decides whether completed EMV data is raised at once (tap) or held
        /// until the card is removed.
        /// </summary>
        private bool chipInsert = false;
        /// <summary>
        /// When true, a chip card swiped while FallBack is NONE is still raised as a CardRead
        /// instead of an MSR_USE_CHIP error.
        /// </summary>
        public bool MsrFallbackEnabled = false;
        /// <summary>
        /// EMV result of an inserted chip card, held here until an M09 status message reports
        /// removal and then raised as CardRead; EnableCardSwipes and a new insert clear it.
        /// </summary>
        private CardData chipData = null;

        private CancellationTokenSource cts;
        private Task StatusMonitor;
        private SETTINGS_COMMUNICATION CommSet;
        /// <summary>
        /// Set on each successful non-swipe read to true for read types "q" and "C"; copied into
        /// the CardData built for the next EMV authorization request.
        /// </summary>
        bool contactless = false;
        /// <summary>
        /// Set through SetMSD; when false a successful read of type "C" is refused with
        /// MSR_READ_FAILURE instead of being decoded like a swipe.
        /// </summary>
        bool msd = false;
        /// <summary>
        /// Maps key prefixes to brands and is matched by StartsWith, taking the first entry in
        /// enumeration order whose key is a prefix. Application IDs are matched against the EMV
        /// AID, the shorter number prefixes against the masked track 2. Example: a masked track 2
        /// beginning "6011" matches "6011" and gives DISCOVER; anything without a match becomes
        /// "UNKNOWN".
        /// </summary>
        private Dictionary<string, string> cardBrandLookup = new Dictionary<string, string>
        {
            {"A0000000031010", "VISA" }, {"A0000000041010", "MASTERCARD" }, {"A0000001523010", "DISCOVER" }, {"A00000002501", "AMERICAN EXPRESS" },
            { "6011", "DISCOVER" }, {"622", "DISCOVER" }, {"64", "DISCOVER" }, {"65", "DISCOVER" }, {"5", "MASTERCARD" }, {"2", "MASTERCARD" }, {"4", "VISA" }, {"34", "AMERICAN EXPRESS" }, {"37", "AMERICAN EXPRESS" }
        };

        /// <summary>
        /// Resolves the COM port and prepares the SDK but does not connect; Start must be called
        /// afterwards. Any failure is logged and rethrown, so an instance is never built without a
        /// port.
        /// </summary>
        public IngenicoSelf(string comPort = "")
        {
            try
            {
                ingenicoLogger.Debug("IngenicoUC285 Instantiated looking for DeviceID = " + deviceId);
                // With no port given, the plug-and-play search on deviceId supplies it; if several
                // readers are found, the first one that reports a non-empty Port wins, and a
                // failed search throws.
                if (string.IsNullOrEmpty(comPort))
                {
                    //Attempt to determine COM Port
                    var devices = DeviceService.FindPnPDevice("DeviceID", deviceId);
                    if (devices.Any())
                    {
                        if (devices.Count > 1)
                        {
                            ingenicoLogger.Warn("Multiple Ingenico Selfs detected, Selecting the first available device from the list");
                        }
                        // Entries without a "Port" key or with an empty value are skipped, so a
                        // listed device without a port ends in the "unable to determine COM port"
                        // exception.
                        var ingenicoSelf = devices.Where(x => x.ContainsKey("Port") && !string.IsNullOrEmpty(x["Port"].ToString())).FirstOrDefault();
                        if (ingenicoSelf != null && ingenicoSelf.TryGetValue("Port", out object value))
                        {
                            comPort = value.ToString();
                            serialPort = comPort;
                        }
                        else
                        {
                            var message = "Ingenico Self detected, unable to determine COM port, please reconnect the device";
                            ingenicoLogger.Debug(message);
                            throw new Exception(message);
                        }
                        ingenicoLogger.Info("Ingenico Self detected on port: " + comPort + ", awaiting Start");
                    }
                    else
                    {
                        var message = "No available Ingenico Self detected, please connect cardreader";
                        ingenicoLogger.Debug(message);
                        throw new Exception(message);
                    }
                }
                else
                {
                    ingenicoLogger.Info("Ingenico Self manually selected comPort: " + comPort + ", awaiting Start");
                }
                // Reached only with a port, because every path without one threw earlier; the SDK
                // is initialized and the callbacks dataHandler, connectHandler and
                // disconnectHandler are registered before Connect can ever run.
                if (!string.IsNullOrEmpty(comPort))
                {
                    RBA_API.Initialize();
                    RBA_API.pinpadHandler = new PinPadMessageHandler(dataHandler);
                    RBA_API.SetNotifyRbaConnected(new ConnectHandler(connectHandler));
                    RBA_API.SetNotifyRbaDisconnected(new DisconnectHandler(disconnectHandler));
                    // CommSet is kept in a field because Connect reuses it on every reconnect from
                    // the status monitor.
                    CommSet = new SETTINGS_COMMUNICATION();
                    CommSet.interface_id = 1;  // COMM_INTERFACE_RS232_V2
                    CommSet.rs232_config.ComPort = comPort;
                    serialPort = comPort;
                }
            }
            catch (Exception ex)
            {
                // Logs with the exception and rethrows it unchanged, so the caller sees the
                // original failure.
                ingenicoLogger.Error(ex, "An unhandled exception has occurred while attempting to setup Ingenico Self");
                throw;
            }
        }
        public string GetManufacturer()
        {
            return manufacturer;
        }

        public string GetSerialNumber()
        {
            return serialNumber;
        }

        public string GetMfgSerialNumber()
        {
            return mfgSerialNumber;
        }
        /// <summary>
        /// Sends the cancel message, which ends any pending read; the reader stays unarmed until
        /// EnableCardSwipes runs again.
        /// </summary>
        public void SetOffline()
        {
            RBA_API.ProcessMessage(MESSAGE_ID.M00_CANCEL);
        }
        /// <summary>
        /// Arms the reader for a swipe-only read with the swipe prompt, then clears chipInsert and
        /// chipData, so any chip result that was still being held is discarded. Called after almost
        /// every read outcome, by the status monitor, by connectHandler and by StopEmv.
        /// </summary>
        public void EnableCardSwipes()
        {
            RBA_API.SetParam(PARAMETER_ID.PR_164, "Please slide Card");
            RBA_API.SetParam(PARAMETER_ID.PR_165, "COD.K3Z");
            RBA_API.SetParam(PARAMETER_ID.PR_167, "M");
            RBA_API.ProcessMessage(MESSAGE_ID.M23_CARD_READ);
            chipInsert = false;
            chipData = null;
        }

        /// <summary>
        /// Sends M11_STATUS and returns the PR_84 value on SUCCESS; on any other result it logs and
        /// returns an empty string, which the status monitor treats as a lost connection.
        /// </summary>
        private string GetStatus()
        {
            string result = string.Empty;
            ERROR_ID ret = RBA_API.ProcessMessage(MESSAGE_ID.M11_STATUS);
            if (ret == ERROR_ID.SUCCESS)
            {
                result = RBA_API.GetParam(PARAMETER_ID.PR_84);
                ingenicoLogger.Debug($@"{deviceName} GetStatus() {ret} => {result}");
            }
            else
            {
                ingenicoLogger.Error($@"{deviceName} GetStatus() returned an Error {ret}");
            }
            return result;
        }

        /// <summary>
        /// Body of the long-running monitor task started by Start. Both waits use the token's wait
        /// handle, so Stop's Cancel wakes the task at once and the loop ends without finishing the
        /// sleep.
        /// </summary>
        private void RunStatusMonitor()
        {
            //give the device a little time to connect
            cts.Token.WaitHandle.WaitOne(new TimeSpan(hours: 0, minutes: 1, seconds: 0));
            // After the one-minute start-up wait, each pass polls status once and then sleeps five
            // minutes.
            while (!cts.IsCancellationRequested)
            {
                var status = GetStatus();
                // Empty status means the M11 request failed, so Connect is tried again; an
                // "already connected" result is only logged.
                if (string.IsNullOrEmpty(status))
                {
                    //possibly disconnected
                    ingenicoLogger.Error("Ingenico Self - Connnection went away, restarting");
                    Connect();
                }
                else if (status == "00")
                {
                    //device is offline, reset
                    ingenicoLogger.Error("Ingenico Self - Status is Offline, re-enable card swipes");
                    EnableCardSwipes();
                }
                // Returns early if cancellation is requested, after which the while condition ends
                // the loop.
                cts.Token.WaitHandle.WaitOne(new TimeSpan(hours: 0, minutes: 5, seconds: 0));
            }
        }
        /// <summary>
        /// Order matters: Connect, then arm swipes, then start the monitor. Exceptions are logged
        /// and not rethrown, so a failed start leaves the instance without a running monitor and
        /// the caller is not told.
        /// </summary>
        public override void Start()
        {
            try
            {
                Connect();
                EnableCardSwipes();
                // A fresh token source is made on each Start; Stop cancels it, which ends that run
                // of the monitor.
                cts = new CancellationTokenSource();
                StatusMonitor = new Task(new Action(() => RunStatusMonitor()), cts.Token, TaskCreationOptions.LongRunning);
                StatusMonitor.Start();
            }
            catch (Exception ex)
            {
                ingenicoLogger.Error(ex, "An unhandled exception has occurred while attempting to Start Ingenico Self");
            }
        }

        /// <summary>
        /// Outcomes are only logged, never thrown; an already-connected result is treated as
        /// harmless, which lets the monitor call this repeatedly.
        /// </summary>
        private void Connect()
        {
            ERROR_ID ret = RBA_API.Connect(CommSet);
            switch (ret)
            {
                case ERROR_ID.SUCCESS:
                    ingenicoLogger.Info("Ingenico Self Connected Successfully");
                    break;
                case ERROR_ID.RETURN__CONNECTED:
                    ingenicoLogger.Error("Ingenico Self Already Connected");
                    break;
                default:
                    ingenicoLogger.Error("Ingenico Self Connection Failed");
                    break;
            }
        }
        /// <summary>
        /// Cancels the monitor first, then sends the cancel message and disconnects; exceptions are
        /// logged and swallowed.
        /// </summary>
        public override void Stop()
        {
            try
            {
                cts.Cancel();
                RBA_API.ProcessMessage(MESSAGE_ID.M00_CANCEL);
                RBA_API.Disconnect();
                ingenicoLogger.Info("The Ingenico Self was successfully stopped");
            }
            catch (Exception ex)
            {
                ingenicoLogger.Error(ex, "An unhandled exception has occurred while attempting to Stop the Ingenico Self");
            }
        }

        /// <summary>
        /// Fills serialNumber and mfgSerialNumber from an M07 info request; until it runs, the
        /// getters return the initial placeholder values.
        /// </summary>
        private void GetSerial()
        {
            RBA_API.ProcessMessage(MESSAGE_ID.M07_GET_INFO);
            mfgSerialNumber = RBA_API.GetParam(PARAMETER_ID.PR_27);
            serialNumber = RBA_API.GetParam(PARAMETER_ID.PR_16);
            ingenicoLogger.Info("GetSerial() - Serial Number:" + serialNumber + " Mfg Serial Number:" + mfgSerialNumber);
        }
        public void RebootTerminal()
        {
            RBA_API.ProcessMessage(MESSAGE_ID.M97_REBOOT);
            ingenicoLogger.Info("RebootTerminal (M97_REBOOT) called");
        }
        /// <summary>
        /// Reports only whether a port was resolved, not whether the reader is connected or
        /// answering.
        /// </summary>
        public override bool Status()
        {
            if (string.IsNullOrEmpty(serialPort))
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Callback the SDK invokes for each device message. M23 carries the outcome of a card
        /// read, M33_03 the EMV tag stream of an authorization request, and M09 status changes used
        /// for chip insertion and removal; any other ID is only logged.
        /// </summary>
        private void dataHandler(MESSAGE_ID msgID)
        {
            CardData emvCardData;
            switch (msgID)
            {
                case MESSAGE_ID.M23_CARD_READ:
                    // Read status "0" means success; the read type decides the branch below, with
                    // "M" and (when msd is on) "C" decoded as swipe data and the others treated as
                    // chip or contactless reads.
                    string readStatus = RBA_API.GetParam(PARAMETER_ID.PR_168);
                    string readType = RBA_API.GetParam(PARAMETER_ID.PR_169);
                    ingenicoLogger.Info("Ingenico iUC285 - Card Read (" + readType + ":" + (readStatus == "0" ? "Success" : "Fail") + ")");
                    if (readStatus == "0")
                    {
                        // Swipe data path: masked tracks come from the reader, and encrypted data
                        // comes either from PR_172 or, when that is empty, from the security
                        // configuration queried below.
                        if (readType.Equals("M") || (msd && readType.Equals("C")))
                        {
                            CardData cardData = new CardData()
                            {
                                Track1Masked = RBA_API.GetParam(PARAMETER_ID.PR_170),
                                Track2Masked = RBA_API.GetParam(PARAMETER_ID.PR_171),
                                Fallback = FallBackStatus.NONE,
                                Contactless = readType.Equals("C")
                            };
                            // A non-empty value is a colon-separated record: part 0 is the key
                            // serial number, part 1 picks which tracks part 3 holds ("1" track 1,
                            // "2" track 2, "4" both).
                            var encTracks = RBA_API.GetParam(PARAMETER_ID.PR_172);
                            if (!string.IsNullOrEmpty(encTracks))
                            {
                                var encTrackParts = encTracks.Split(':');
                                cardData.KeySerialNumber = encTrackParts[0];
                                if (encTrackParts[1] == "1")
                                {
                                    cardData.Track1 = encTrackParts[3];
                                }
                                else if (encTrackParts[1] == "2")
                                {
                                    cardData.Track2 = encTrackParts[3];
                                }
                                else if (encTrackParts[1] == "4")
                                {
                                    // For selector "4" the first 16 characters go to Track1 and
                                    // the rest to Track2; for a 40-character part 3 that is 16 and
                                    // 24 characters.
                                    cardData.Track1 = encTrackParts[3].Substring(0, 16);
                                    cardData.Track2 = encTrackParts[3].Substring(16);
                                }

                                // The masked track 2 gives the brand and the service code, which
                                // meet the same use-chip and fallback checks as a clear swipe.
                                cardData.Brand = cardBrandLookup.Where(x => cardData.Track2Masked.StartsWith(x.Key)).Select(x => x.Value).FirstOrDefault() ?? "UNKNOWN";
                                // Track 2 puts four expiry characters after "=" and then the
                                // three-character service code, so for
                                // "4111111111111111=2512201..." sepIdx is 16 and Substring(21, 3)
                                // gives "201". The length check makes sure all three characters
                                // exist.
                                var sepIdx = cardData.Track2Masked.IndexOf("=");
                                var chipCard = sepIdx > -1 && cardData.Track2Masked.Length >= sepIdx + 8 && chipServiceCodes.Contains(cardData.Track2Masked.Substring(sepIdx + 5, 3));
                                // A chip card swiped with no recorded chip failure and fallback
                                // not enabled is refused; in every other case the card is raised,
                                // carrying the current FallBack state only if it is a chip card.
                                if (chipCard && FallBack == FallBackStatus.NONE && !MsrFallbackEnabled)
                                {
                                    CardReadError?.Invoke(this, CardReadErrorTypes.MSR_USE_CHIP);
                                    ingenicoLogger.Error("CardReadError - MSR use CHIP for transaction");
                                }
                                else
                                {
                                    cardData.Fallback = chipCard ? FallBack : FallBackStatus.NONE;
                                    CardRead?.Invoke(this, cardData);
                                }
                            }
                            else
                            {
                                // With no encrypted tracks in PR_172, the security configuration
                                // is read to find out how track data is protected on this reader.
                                RBA_API.SetParam(PARAMETER_ID.PR_321, "91");// Parameter ID: Read Certificate
                                RBA_API.SetParam(PARAMETER_ID.PR_322, "1");
                                RBA_API.ProcessMessage(MESSAGE_ID.M61_SECURITY);    //Retrieve P2PE Security Configuration
                                var p2peType = RBA_API.GetParam(PARAMETER_ID.PR_328);   //P2PE Type
                                // For these P2PE types an encrypted data block is requested; only
                                // when PR_477 reports "0" does the masked track 2 stand in for
                                // Track2 and the block land in KeyTransmissionBlock.
                                if (p2peType == "4" || p2peType == "5" || p2peType == "6")
                                {
                                    RBA_API.SetParam(PARAMETER_ID.PR_465, "1"); // Encrypt
                                    RBA_API.ProcessMessage(MESSAGE_ID.M90_ID_ENCRYPT_TRACK);    // Retrieve TDES encrypted Data Block
                                    var encResult = RBA_API.GetParam(PARAMETER_ID.PR_477);
                                    if (encResult == "0")
                                    {
                                        cardData.Track2 = cardData.Track2Masked;
                                        cardData.KeyTransmissionBlock = RBA_API.GetParam(PARAMETER_ID.PR_478);
                                    }
                                }
                                // For this type the masked track 2 is used as Track2 directly,
                                // with no data block.
                                if (p2peType == "11")
                                {
                                    cardData.Track2 = cardData.Track2Masked;
                                }
                                // Brand comes from the masked track even when Track2 stayed empty,
                                // so a card is labelled whichever branch follows.
                                cardData.Brand = cardBrandLookup.Where(x => cardData.Track2Masked.StartsWith(x.Key)).Select(x => x.Value).FirstOrDefault() ?? "UNKNOWN";
                                if (!string.IsNullOrEmpty(cardData.Track2))
                                {
                                    var sepIdx = cardData.Track2.IndexOf("=");
                                    if (sepIdx > -1)
                                    {
                                        // Case by case: a chip card with FallBack NONE is raised
                                        // only when MsrFallbackEnabled, otherwise refused with
                                        // MSR_USE_CHIP; a chip card after a chip failure is raised
                                        // carrying FallBack; any other card is raised with
                                        // Fallback left NONE. A track too short for its service
                                        // code raises MSR_READ_FAILURE.
                                        if (cardData.Track2.Length >= sepIdx + 7)
                                        {
                                            var svcCode = cardData.Track2.Substring(sepIdx + 5, 3);
                                            if (FallBack == FallBackStatus.NONE && chipServiceCodes.Contains(svcCode))
                                            {
                                                if (MsrFallbackEnabled)
                                                {
                                                    CardRead?.Invoke(this, cardData);
                                                }
                                                else
                                                {
                                                    CardReadError?.Invoke(this, CardReadErrorTypes.MSR_USE_CHIP);
                                                    ingenicoLogger.Error("CardReadError - MSR use CHIP for transaction");
                                                }
                                            }
                                            else if (chipServiceCodes.Contains(svcCode))
                                            {
                                                cardData.Fallback = FallBack;
                                                ingenicoLogger.Error("CardRead - MSR fallback selected for transaction");
                                                CardRead?.Invoke(this, cardData);
                                            }
                                            else
                                            {
                                                CardRead?.Invoke(this, cardData);
                                            }
                                        }
                                        else
                                        {
                                            CardReadError?.Invoke(this, CardReadErrorTypes.MSR_READ_FAILURE);
                                            ingenicoLogger.Warn($@"CardReadError - Track2 length too small - Length:{sepIdx + 7}");
                                        }
                                    }
                                    else
                                    {
                                        // Without "=" the card is still raised, with the masked
                                        // track wrapped in ";" and "?" sentinels; the log message
                                        // calls these possibly SV cards.
                                        cardData.Track2Masked = ";" + cardData.Track2Masked + "?";
                                        CardRead?.Invoke(this, cardData);
                                        ingenicoLogger.Error("MSR missing '=' separator in Track2 - possibly SV");
                                    }

                                }
                                else
                                {
                                    // An empty Track2 here means neither P2PE branch filled it,
                                    // yet the card is still raised with masked data only.
                                    CardRead?.Invoke(this, cardData);
                                    ingenicoLogger.Error("Missing Track2 - most likely encryption turned off");
                                }
                            }
                            // Runs after every swipe-type read, whichever event was raised, so the
                            // reader is armed again and any held chip state is cleared.
                            EnableCardSwipes();
                        }
                        else
                        {
                            // For chip and contactless read types nothing is raised here; the card
                            // data follows in an M33_03 message, which picks up the contactless
                            // flag set now.
                            contactless = readType.Equals("q") || readType.Equals("C");
                            if (readType.Equals("Q"))
                            {
                                FallBack = FallBackStatus.NONE;
                            }
                            // With msd off, a "C" read has no usable path, so it is refused here
                            // instead of waiting for EMV data.
                            if (!msd && readType.Equals("C"))
                            {
                                //EMV tap only, msr tap attempt
                                CardReadError?.Invoke(this, CardReadErrorTypes.MSR_READ_FAILURE);
                                ingenicoLogger.Error("Card Read Error - MSD Disabled - please use chip/swipe");
                                break;
                            }
                        }
                    }

                    else
                    {
                        // Failed reads re-arm the reader first; the read type then selects the
                        // error. Only "Q" and "S" failures count as chip failures and advance
                        // FallBack toward allowing a swipe.
                        EnableCardSwipes();
                        if (readType.Equals("Q") || readType.Equals("S"))
                        {
                            CardReadError?.Invoke(this, CardReadErrorTypes.EMV_READ_FAILURE);
                            ingenicoLogger.Error("CardReadError - EMV READ FAILURE - Addressing fallback");
                            // The fallback state advances one step per chip failure and stays at
                            // CHIP_FAILED_PREV_FAILED once reached.
                            if (FallBack == FallBackStatus.NONE)
                            {
                                FallBack = FallBackStatus.CHIP_FAILED_PREV_SUCCESS;
                            }
                            else if (FallBack == FallBackStatus.CHIP_FAILED_PREV_SUCCESS)
                            {
                                FallBack = FallBackStatus.CHIP_FAILED_PREV_FAILED;
                            }
                        }
                        else if (readType.Equals("q"))
                        {
                            CardReadError?.Invoke(this, CardReadErrorTypes.EMVCL_READ_FAILURE);
                            ingenicoLogger.Error("CardReadError - EMVCL READ FAILURE");
                        }
                        else if (readType.Equals("M"))
                        {
                            CardReadError?.Invoke(this, CardReadErrorTypes.MSR_READ_FAILURE);
                            ingenicoLogger.Error("CardReadError - MSR READ FAILURE");
                        }
                        else if (readType.Equals("C"))
                        {
                            CardReadError?.Invoke(this, CardReadErrorTypes.MSR_READ_FAILURE);
                            ingenicoLogger.Error("Card Read Error - MSR READ FAILURE");
                        }
                    }
                    break;

                // Builds a single CardData from the tag stream of an EMV authorization request,
                // then decides from the collected control tags whether it is a decline, an error
                // with possible fallback, or a usable read.
                case MESSAGE_ID.M33_03_EMV_AUTHORIZATION_REQUEST:
                    byte[] data = new byte[1];
                    string ExtAuthResponse = string.Empty;
                    string DFName = string.Empty;
                    string TagsList = string.Empty;
                    string DedicatedFileName = string.Empty;
                    string TVR = string.Empty;
                    emvCardData = new CardData() { Contactless = contactless };
                    // Tags are pulled one at a time until the SDK reports a length of zero or
                    // less; each call to GetTagParam returns the next tag ID and fills data with
                    // its value.
                    while (true)
                    {
                        var length = RBA_API.GetTagParamLen(msgID);
                        if (length <= 0)
                        {
                            break;
                        }
                        var tagId = RBA_API.GetTagParam(msgID, out data);
                        var strData = ByteArrayToString(data);

                        // Only tags on this list are copied into EmvTags and logged with their
                        // values; other tags are logged by ID and length only, although the checks
                        // above still read them.
                        var valid_Tags = new List<string>() { "9F40", "9F02", "9F03", "9F26", "82", "50", "9F12", "5F34", "9F36", "9F07",
                        "9F08", "9F09", "8A", "9F34", "9F27", "9F1E", "9F0D", "9F0E", "9F0F", "5F28", "9F39", "FFC6", "FFC7", "FFC8", "9F33",
                        "9F1A", "9F35", "95", "5F2A", "9A", "9B", "9F21", "9C", "9F37", "4F", "9F06", "9F7C", "84", "9F6E", "9F4C", "9F10",
                        "9F5B", "9F41"};
                        // Tags are compared by their hex text from ToString("X2"), which gives at
                        // least two digits, so 0x57 reads "57" and 0x9F02 reads "9F02".
                        if (tagId.ToString("X2") == "57") // Track 2 Masked
                        {
                            emvCardData.Track2Masked = ByteArrayToString(data);
                            // Turns the hex form of tag 57 into swipe-style text: "D" becomes the
                            // "=" separator, "F" padding becomes "?", and a leading ";" is added.
                            // Example: "4111111111111111D2512201F" becomes
                            // ";4111111111111111=2512201?"; a value without an "F" gets "?"
                            // appended by the next line.
                            emvCardData.Track2Masked = $@";{emvCardData.Track2Masked.Replace("D", "=").Replace("F", "?")}";
                            emvCardData.Track2Masked = (emvCardData.Track2Masked.EndsWith("?")) ? emvCardData.Track2Masked : emvCardData.Track2Masked + "?";
                        }

                        if (tagId.ToString("X2") == "FF1F") // Track 2 Encrypted
                        {
                            emvCardData.Track2 = Encoding.ASCII.GetString(data);
                        }
                        if (tagId.ToString("X2") == "FF20") // Track 2 TDEA Ksn
                        {
                            emvCardData.KeyTransmissionBlock = Encoding.ASCII.GetString(data);
                        }
                        // Uses the same colon-separated layout as the PR_172 swipe data; a value
                        // without a colon is taken whole as the key serial number.
                        if (tagId.ToString("X2") == "FF21") // Card Data KSN
                        {
                            var cardDataKsn = Encoding.ASCII.GetString(data);
                            if (cardDataKsn.Contains(':'))
                            {
                                var encTrackParts = cardDataKsn.Split(':');
                                emvCardData.KeySerialNumber = encTrackParts[0];
                                if (encTrackParts[1] == "1")
                                {
                                    emvCardData.Track1 = encTrackParts[3];
                                }
                                else if (encTrackParts[1] == "2")
                                {
                                    emvCardData.Track2 = encTrackParts[3];
                                }
                                else if (encTrackParts[1] == "4")
                                {
                                    emvCardData.Track1 = encTrackParts[3].Substring(0, 16);
                                    emvCardData.Track2 = encTrackParts[3].Substring(16);
                                }
                            }
                            else
                            {
                                emvCardData.KeySerialNumber = cardDataKsn;
                            }
                        }
                        // Values of tags 1003, 1010 and 1012 are kept for the outcome checks after
                        // the loop.
                        if (tagId.ToString("X2") == "1003")
                        {
                            DFName = Encoding.ASCII.GetString(data);
                        }
                        if (tagId.ToString("X2") == "1010") // External Authenticate Response
                        {
                            ExtAuthResponse = Encoding.ASCII.GetString(data);
                        }
                        if (tagId.ToString("X2") == "1012") // TAGS LIST
                        {
                            TagsList = Encoding.ASCII.GetString(data);
                        }
                        if (tagId.ToString("X2") == "84") // Dedicated file name
                        {
                            DedicatedFileName = ByteArrayToString(data);
                        }
                        if (tagId.ToString("X2") == "95") // Terminal Verification Results
                        {
                            TVR = ByteArrayToString(data);
                        }
                        // Tag 50 is read as ASCII text; tag 9F06 is kept as hex and also sets the
                        // brand by matching the AID prefixes in cardBrandLookup.
                        if (valid_Tags.Contains(tagId.ToString("X2")))
                        {
                            if (tagId.ToString("X2") == "50")  // application
                            {
                                emvCardData.Application = Encoding.ASCII.GetString(data);
                            }
                            if (tagId.ToString("X2") == "9F06")  // AID
                            {
                                emvCardData.Aid = ByteArrayToString(data);
                                emvCardData.Brand = cardBrandLookup.Where(x => emvCardData.Aid.StartsWith(x.Key)).Select(x => x.Value).FirstOrDefault() ?? "UNKNOWN";

                            }
                            // Appends tag, length and value as hex text. Example: tag 9F02 with 6
                            // bytes 000000001000 appends "9F0206000000001000".
                            emvCardData.EmvTags += $@"{tagId.ToString("X2")}{length.ToString("X2")}{strData}";    //Store EMV data so we can send it to the host
                        }
                        else
                        {
                            ingenicoLogger.Debug($"{tagId.ToString("X2") } Excluded");
                        }
                        if (valid_Tags.Contains(tagId.ToString("X2")))
                        {
                            ingenicoLogger.Debug("Tag " + tagId.ToString("X2") + " Length = " + length.ToString() + " TagData = " + strData);
                        }
                        else
                        {
                            ingenicoLogger.Debug("Tag " + tagId.ToString("X2") + " Length = " + length.ToString());
                        }
                    }

                    // A tags-list value of "04" is handled as a contactless decline: an error
                    // event and a device alert with the label, masked track, dedicated file name
                    // and TVR, then the reader is re-armed and nothing is raised as a read.
                    if (TagsList.Equals("04"))
                    {
                        ingenicoLogger.Error("Chip Read: Contactless Outcome Decline");
                        CardReadError?.Invoke(this, CardReadErrorTypes.EMVCL_NORMAL_DECLINE);
                        //This isn't an error but for now we will add an notification for it.
                        DeviceAlert?.Invoke(this, new DeviceAlertArgs("Chip Read: Contactless Outcome Decline", "EMV Normal Decline warning: \n Application Label: " + emvCardData.Application + "\n Track 2 Masked: " +
                            emvCardData.Track2Masked + "\n Dedicated File Name: " + DedicatedFileName + "\n Terminal Verification Results: " + TVR));
                        EnableCardSwipes();
                        break;
                    }
                    else if (DFName.Equals("E"))
                    {
                        // DFName "E" marks a confirmation error; only a "CNSUP" response counts as
                        // a chip failure that advances FallBack, while any other response raises
                        // EMVCL_READ_FAILURE.
                        ingenicoLogger.Error("Chip Read: Confirmation Response Error: " + ExtAuthResponse);
                        if (ExtAuthResponse.Equals("CNSUP"))
                        {
                            ingenicoLogger.Error("Chip Read: CARD Not Supported (CNSUP) - msr fallback");
                            CardReadError?.Invoke(this, CardReadErrorTypes.CHIP_FALLBACK_MSR);
                            if (FallBack == FallBackStatus.NONE)
                            {
                                FallBack = FallBackStatus.CHIP_FAILED_PREV_SUCCESS;
                            }
                            else if (FallBack == FallBackStatus.CHIP_FAILED_PREV_SUCCESS)
                            {
                                FallBack = FallBackStatus.CHIP_FAILED_PREV_FAILED;
                            }
                        }
                        else
                        {
                            CardReadError?.Invoke(this, CardReadErrorTypes.EMVCL_READ_FAILURE);
                        }
                        EnableCardSwipes();
                        break;
                    }
                    else
                    {
                        // A tap has no removal step, so its data is raised at once; an inserted
                        // chip's data is held in chipData until the M09 handling below sees the
                        // card removed.
                        if (!chipInsert)
                        {
                            ingenicoLogger.Info("Tap Payment - Sending CardRead");
                            CardRead?.Invoke(this, emvCardData);
                            EnableCardSwipes();
                        }
                        else
                        {
                            chipData = emvCardData;
                        }
                    }
                    break;
                // Status change from the reader: with no insert in progress, status "18" starts an
                // insert and anything else re-arms the reader.
                case MESSAGE_ID.M09_STATUS:
                    var isReady = GetStatus();
                    if (!chipInsert)
                    {
                        // Starting an insert clears chipData, so nothing from an earlier card can
                        // be raised when this one is removed.
                        if (isReady == "18")
                        {
                            ingenicoLogger.Info("Ingenico Self Chip Insert EMV detected");
                            chipInsert = true;
                            chipData = null;
                        }
                        else
                        {
                            ingenicoLogger.Error("Ingenico Self Chip removal outside of EMV - reset reader");
                            EnableCardSwipes();
                        }
                    }
                    // Held chip data is raised on a status message arriving after an insert;
                    // EnableCardSwipes then clears it, so it is raised only once.
                    if (chipData != null)
                    {
                        ingenicoLogger.Info("Ingenico Self Chip Removal with pending transaction detected - sending cardread event");
                        CardRead?.Invoke(this, chipData);
                        EnableCardSwipes();
                    }
                    break;
                default:
                    ingenicoLogger.Debug("Ingenico Self DataHandler sent message ID: " + msgID.ToString());
                    break;
            }
        }
        /// <summary>
        /// Runs on the SDK's connect notification, so serial numbers are refreshed and swipes
        /// re-armed after every reconnect, including those from the status monitor.
        /// </summary>
        private void connectHandler()
        {
            ingenicoLogger.Debug("Ingenico Self Connected Event");
            GetSerial();
            EnableCardSwipes();
        }
        private void disconnectHandler()
        {
            ingenicoLogger.Debug("Ingenico Self Disconnected Event");
        }
        /// <summary>
        /// Formats each byte as two uppercase hex digits; for { 0x9F, 0x02 } it returns "9F02", and
        /// an empty array gives "".
        /// </summary>
        private string ByteArrayToString(byte[] data)
        {
            StringBuilder sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
            {
                sb.AppendFormat("{0:X2}", b);
            }
            return sb.ToString();
        }
        /// <summary>
        /// Requests tag value "259" through M29 and returns the PR_210 reply;
        /// IngenicoSettingVersion does the same with "1".
        /// </summary>
        public string IngenicoVersion()
        {
            RBA_API.SetParam(PARAMETER_ID.PR_207, "259");
            RBA_API.ProcessMessage(MESSAGE_ID.M29_SEND_EMV_TAGS);
            return RBA_API.GetParam(PARAMETER_ID.PR_210);
        }
        public string IngenicoSettingVersion()
        {
            RBA_API.SetParam(PARAMETER_ID.PR_207, "1");
            RBA_API.ProcessMessage(MESSAGE_ID.M29_SEND_EMV_TAGS);
            return RBA_API.GetParam(PARAMETER_ID.PR_210);
        }
        /// <summary>
        /// Same security request as the P2PE check in dataHandler; the raw PR_328 value is returned
        /// unparsed.
        /// </summary>
        public string IngenicoSecurity()
        {
            RBA_API.SetParam(PARAMETER_ID.PR_321, "91");// Parameter ID: Read Certificate
            RBA_API.SetParam(PARAMETER_ID.PR_322, "1");// Just Certificate
            RBA_API.ProcessMessage(MESSAGE_ID.M61_SECURITY);
            return RBA_API.GetParam(PARAMETER_ID.PR_328); ;
        }

        /// <summary>
        /// One M07 info request fills the response parameters, which are then read into a UnitData;
        /// PR_31 and PR_32 are assigned to the ExpressPay v3 and v2 fields respectively.
        /// </summary>
        public UnitData IngenicoHealthData()
        {
            RBA_API.ProcessMessage(MESSAGE_ID.M07_GET_INFO);
            return new UnitData()
            {
                MANUFACTURE = RBA_API.GetParam(PARAMETER_ID.PR_14),
                DEVICE = RBA_API.GetParam(PARAMETER_ID.PR_15),
                UNIT_SERIAL_NUMBER = RBA_API.GetParam(PARAMETER_ID.PR_16),
                RAM_SIZE = RBA_API.GetParam(PARAMETER_ID.PR_17),
                FLASH_SIZE = RBA_API.GetParam(PARAMETER_ID.PR_18),
                DIGITIZER_VERSION = RBA_API.GetParam(PARAMETER_ID.PR_19),
                SECURITY_MODULE_VERSION = RBA_API.GetParam(PARAMETER_ID.PR_20),
                OS_VERSION = RBA_API.GetParam(PARAMETER_ID.PR_21),
                APPLICATION_VERSION = RBA_API.GetParam(PARAMETER_ID.PR_22),
                EFTL_VERSION = RBA_API.GetParam(PARAMETER_ID.PR_23),
                EFTP_VERSION = RBA_API.GetParam(PARAMETER_ID.PR_24),
                MANUFACTURING_SERIAL_NUMBER = RBA_API.GetParam(PARAMETER_ID.PR_27),
                EMV_DC_KERNEL_TYPE = RBA_API.GetParam(PARAMETER_ID.PR_28),
                EMV_ENGINE_KERNEL_TYPE = RBA_API.GetParam(PARAMETER_ID.PR_29),
                CLESS_DISCOVER_KERNEL_TYPE = RBA_API.GetParam(PARAMETER_ID.PR_30),
                CLESS_EXPRESSPAY_V2_KERNEL_TYPE = RBA_API.GetParam(PARAMETER_ID.PR_32),
                CLESS_EXPRESSPAY_V3_KERNEL_TYPE = RBA_API.GetParam(PARAMETER_ID.PR_31),
                CLESS_PAYPASS_V3_KERNEL_TYPE = RBA_API.GetParam(PARAMETER_ID.PR_33),
                CLESS_PAYPASS_V3_APP_TYPE = RBA_API.GetParam(PARAMETER_ID.PR_34),
                CLESS_VISA_PAYWAVE_KERNEL_TYPE = RBA_API.GetParam(PARAMETER_ID.PR_35),
                CLESS_INTERAC_KERNEL_TYPE = RBA_API.GetParam(PARAMETER_ID.PR_36)
            };
        }
        /// <summary>
        /// Returns true only when the PR_328 reply equals "9"; any other reply, including an empty
        /// one, gives false.
        /// </summary>
        public bool IsNFCEnabled()
        {
            RBA_API.SetParam(PARAMETER_ID.PR_321, "8");// Parameter ID: Is NFC Enabled
            RBA_API.SetParam(PARAMETER_ID.PR_322, "1");// Used to return Boolean
            RBA_API.ProcessMessage(MESSAGE_ID.M61_SECURITY);
            return (RBA_API.GetParam(PARAMETER_ID.PR_328) == "9");
        }

        /// <summary>
        /// Sets the amount first, then starts a read with CheckoutText and the wider "MSC"
        /// read-type setting in place of the "M" used by EnableCardSwipes; results still arrive
        /// through dataHandler.
        /// </summary>
        public void StartEmv(decimal amount)
        {
            SetAmount(amount);
            RBA_API.SetParam(PARAMETER_ID.PR_164, CheckoutText);
            RBA_API.SetParam(PARAMETER_ID.PR_167, "MSC");
            RBA_API.ProcessMessage(MESSAGE_ID.M23_CARD_READ);
        }
        /// <summary>
        /// Transaction type is set before the amount; the amount is sent as the integer text
        /// produced by ToIntegerCurrency.
        /// </summary>
        public void SetAmount(decimal amount)
        {
            RBA_API.SetParam(PARAMETER_ID.PR_97, "01");
            RBA_API.ProcessMessage(MESSAGE_ID.M14_SET_TX_TYPE);
            RBA_API.SetParam(PARAMETER_ID.PR_94, amount.ToIntegerCurrency().ToString());
            RBA_API.ProcessMessage(MESSAGE_ID.M13_SET_TX_AMOUNT);
        }
        /// <summary>
        /// Ends an EMV prompt by returning the reader to swipe-only mode, which also drops any held
        /// chip data.
        /// </summary>
        public void StopEmv()
        {
            ingenicoLogger.Info("Ingenico Self StopEmv");
            EnableCardSwipes();
        }
        /// <summary>
        /// Only changes how later "C" reads are treated in dataHandler; nothing is sent to the
        /// device.
        /// </summary>
        public bool SetMSD(bool msd)
        {
            this.msd = msd;
            return this.msd;
        }

        private string cardSwipeText = "Swipe Loyalty Card";
        private string checkoutText = "Insert, Swipe, Tap Card, or Phone";
        /// <summary>
        /// CardSwipeText is stored only here, while CheckoutText is the prompt StartEmv sends to
        /// the reader.
        /// </summary>
        public string CardSwipeText { get => cardSwipeText; set => cardSwipeText = value; }
        public string CheckoutText { get => checkoutText; set => checkoutText = value; }

        /// <summary>
        /// Raises CardRead with the supplied data as given, without touching the device or the
        /// fallback checks.
        /// </summary>
        public void ManualCreditPayment(CardData cardData)
        {
            ingenicoLogger.Info($@"Manual Credit Entry: {cardData}");
            CardRead?.Invoke(this, cardData);
        }
    }
}
