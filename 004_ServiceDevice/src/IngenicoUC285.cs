/*
 * Drives a USB card reader through the RBA_API library and turns its callbacks into CardRead and
 * CardReadError events for the rest of the service. The constructor finds the reader's COM port
 * through Plug and Play, registers the connect, disconnect and message handlers, and connects.
 * Start then runs a background monitor that reconnects or re-arms the reader. Each card event
 * comes into dataHandler on the message it answers: M23 for swipes, taps and read failures, M117
 * for chip and contactless EMV tag data, and M9 for chip insert and removal. Most paths finish
 * with EnableCardSwipes, which aborts the current prompt and clears the pending chip state, so
 * every read ends with the reader waiting for the next card.
 */
using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using Common;
using NLog;
using RBA_SDK;
using Service.Configuration;

namespace Service.Device
{
    public class IngenicoUC285 : DeviceAbstract, IMagneticStripeReader, IDevice, IEmvReader
    {
        private static readonly Logger ingenicoLogger = LogManager.GetLogger("ingenicoLog");
        /// <summary>
        /// Set only once a port is known. Status() reports the reader as present when this is
        /// non-empty.
        /// </summary>
        private string serialPort;
        private const string deviceName = "Ingenico iUC285";
        /// <summary>
        /// Matched against the Plug and Play "DeviceID" property when no COM port is passed to the
        /// constructor.
        /// </summary>
        private const string deviceId = @"USBVCOM\VID_0B00&PID_0057";
        private const int DefaultBaudRate = 115200;
        private const int DefaultDataBits = 8;
        private const Parity DefaultParity = Parity.None;
        private const StopBits DefaultStopBits = StopBits.One;
        /// <summary>
        /// True from an M9 message with status "18" until the next EnableCardSwipes. While true,
        /// EMV results are held in chipData rather than raised at once.
        /// </summary>
        private bool chipInsert = false;
        /// <summary>
        /// When false, a swiped card whose service code is listed in chipServiceCodes is refused
        /// with MSR_USE_CHIP while FallBack is still NONE. When true, the swipe is passed on as a
        /// normal read.
        /// </summary>
        public bool MsrFallbackEnabled = false;
        /// <summary>
        /// Chip result waiting for card removal. It is raised as CardRead by the next M9 message,
        /// then cleared by EnableCardSwipes.
        /// </summary>
        private CardData chipData = null;
        /// <summary>
        /// Created in Start and cancelled in Stop. Both the monitor's loop and its waits watch its
        /// token, so cancelling wakes the monitor from a wait and ends its loop.
        /// </summary>
        private CancellationTokenSource cts;
        private Task StatusMonitor;
        /// <summary>
        /// Built once in the constructor and reused by every Connect call, including the reconnects
        /// made by the status monitor.
        /// </summary>
        private SETTINGS_COMMUNICATION CommSet;
        /// <summary>
        /// Set from the card type of the last successful non-swipe M23 message, and copied into the
        /// next M117 result as its Contactless flag.
        /// </summary>
        private bool contactless = false;
        /// <summary>
        /// Decides whether a successful "C" card type is handled as a swipe in the M23 path, or
        /// refused with MSR_READ_FAILURE.
        /// </summary>
        private bool msd = false;
        private string manufacturer = "Ingenico";
        /// <summary>
        /// Placeholder values returned by the getters until GetSerial overwrites them on connect.
        /// </summary>
        private string serialNumber = "0000000UN000000";
        private string mfgSerialNumber = "00000000";
        public event EventHandler<CardData> CardRead;
        public event EventHandler<CardReadErrorTypes> CardReadError;
        public override event EventHandler<DeviceAlertArgs> DeviceAlert;

        /// <summary>
        /// Fallback step. Each chip read failure moves it from NONE to CHIP_FAILED_PREV_SUCCESS,
        /// and then to CHIP_FAILED_PREV_FAILED, where it stays. A successful "Q" read sets it back
        /// to NONE. Swipes copy a non-NONE value into CardData.Fallback.
        /// </summary>
        public FallBackStatus FallBack { get; set; }
        /// <summary>
        /// Service codes, taken from Track 2, that send a swipe into the chip-first check instead
        /// of straight to CardRead.
        /// </summary>
        private List<string> chipServiceCodes = new List<string> { "201", "601" };

        /// <summary>
        /// Holds both EMV AIDs and leading account-number digits. A brand is found by the first key
        /// that the AID or Track 2 starts with, and "UNKNOWN" is used when no key matches. For
        /// example, a Track 2 of ";6011..." matches "6011", while one starting with "4" matches
        /// "4".
        /// </summary>
        private Dictionary<string, string> cardBrandLookup = new Dictionary<string, string>
        {
            { "A0000000031010", "VISA" },
            { "A0000000041010", "MASTERCARD" },
            { "A0000001523010", "DISCOVER" },
            { "A00000002501", "AMERICAN EXPRESS" },
            { "6011", "DISCOVER" },
            { "622", "DISCOVER" },
            { "64", "DISCOVER" },
            { "65", "DISCOVER" },
            { "5", "MASTERCARD" },
            { "2", "MASTERCARD" },
            { "4", "VISA" },
            { "34", "AMERICAN EXPRESS" },
            { "37", "AMERICAN EXPRESS" }
        };

        /// <summary>
        /// Used only to log a readable description of the tag 9F27 value. An unlisted value logs an
        /// empty description.
        /// </summary>
        private Dictionary<string, string> cidLookup = new Dictionary<string, string>
        {
            { "80", "Authorization Request Cryptogram (ARQC) - Advise Go Online" },
            { "40", "Transaction Certificate (TC) - Offline Approval" },
            { "00", "Application Authentication Cryptogram (AAC) - Offline Decline" }
        };
        private string cardSwipeText = "Swipe Loyalty Card";
        /// <summary>
        /// Prompt shown while the reader waits for a swipe. Setting it calls EnableCardSwipes at
        /// once, which aborts any prompt in progress on the device.
        /// </summary>
        public string CardSwipeText
        {
            get
            {
                return cardSwipeText;
            }
            set
            {
                cardSwipeText = value;
                EnableCardSwipes();
            }
        }
        private string checkoutText = "Insert, Swipe, Tap Card, or Phone";
        /// <summary>
        /// Prompt shown by StartEmv. Setting it also calls EnableCardSwipes, so the reader drops
        /// back to swipe-only mode until StartEmv is called again.
        /// </summary>
        public string CheckoutText
        {
            get
            {
                return checkoutText;
            }
            set
            {
                checkoutText = value;
                EnableCardSwipes();
            }
        }

        /// <summary>
        /// With an empty comPort, the port comes from the first Plug and Play match that has a
        /// non-empty "Port". It throws when no device matches, or when none of the matches has a
        /// port. Any exception is logged and rethrown, so a failed setup never yields an instance.
        /// </summary>
        public IngenicoUC285(string comPort = "")
        {
            try
            {
                ingenicoLogger.Debug("IngenicoUC285 Instantiated looking for DeviceID = " + deviceId);
                if (String.IsNullOrEmpty(comPort))
                {
                    List<Dictionary<string, object>> devices = DeviceService.FindPnPDevice("DeviceID", deviceId);
                    if (devices.Any())
                    {
                        if (devices.Count > 1)
                            ingenicoLogger.Warn("Multiple Ingenico iUC285s detected, Selecting the first available device from the list");
                        // Matches without a "Port" key, or with an empty one, are skipped, so a
                        // device listed first without a port does not block a later one that has a
                        // port.
                        var portObject = devices.Where(x => x.ContainsKey("Port") && !String.IsNullOrEmpty(x["Port"].ToString()))?.FirstOrDefault();

                        if (portObject != null && portObject.TryGetValue("Port", out object port))
                        {
                            comPort = port.ToString();
                            serialPort = comPort;
                        }
                        else
                        {
                            string msg = "Ingenico iUC285 detected, unable to determine COM port, please reconnect the device";
                            ingenicoLogger.Debug(msg);
                            throw new Exception(msg);
                        }
                        ingenicoLogger.Info("Ingenico iUC285 detected on port: " + comPort + ", awaiting Start");
                    }
                    else
                    {
                        string msg = "No available Ingenico iUC285 detected, please connect cardreader";
                        ingenicoLogger.Debug(msg);
                        throw new Exception(msg);
                    }
                }
                else
                    ingenicoLogger.Info("Ingenico iUC285 manually selected comPort: " + comPort + ", awaiting Start");

                // Both the found and the passed-in port reach this point. The handlers are
                // registered before Connect so that the connect callback, which reads the serial
                // number and arms the reader, is in place for the first connection.
                if (!String.IsNullOrEmpty(comPort))
                {
                    RBA_API.Initialize();
                    RBA_API.pinpadHandler = new PinPadMessageHandler(dataHandler);
                    RBA_API.SetNotifyRbaConnected(connectHandler);
                    RBA_API.SetNotifyRbaDisconnected(disconnectHandler);

                    // Only the port is chosen here, and the fields set on CommSet are then used by
                    // every later Connect.
                    CommSet = new SETTINGS_COMMUNICATION();
                    CommSet.interface_id = 1;
                    CommSet.rs232_config.AutoDetect = 0;
                    CommSet.rs232_config.ComPort = comPort;
                    serialPort = comPort;

                    // A failed connect is only logged and does not throw, so the constructor can
                    // succeed with the reader still disconnected.
                    Connect();
                }
            }
            catch (Exception ex)
            {
                ingenicoLogger.Error(ex, "An unhandled exception has occurred while attempting to setup Ingenico iUC285");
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
        /// Sends M0_ABORT to stop any prompt in progress on the device. The returned status is not
        /// checked.
        /// </summary>
        public void SetOffline()
        {
            var status = RBA_API.ProcessMessage(MESSAGE_ID.M0_ABORT);
        }

        /// <summary>
        /// Aborts first so that the new prompt replaces the old one, then asks M23 to wait for a
        /// swipe only ("M"). Resetting chipInsert and chipData here means any stored chip result is
        /// dropped once the reader is re-armed.
        /// </summary>
        public void EnableCardSwipes()
        {
            var status2 = RBA_API.ProcessMessage(MESSAGE_ID.M0_ABORT);

            RBA_API.SetParam(PARAMETER_ID.P100_UI_DISPLAY1_STR, CardSwipeText);
            RBA_API.SetParam(PARAMETER_ID.P103_UI_OPTION, "M"); // MSC
            var status = RBA_API.ProcessMessage(MESSAGE_ID.M23_GET_CARD);

            chipInsert = false;
            chipData = null;
        }

        /// <summary>
        /// Returns P84 after a successful M11_GET_STATUS, or an empty string when the request
        /// fails. Callers treat the empty string as a lost connection.
        /// </summary>
        private string GetStatus()
        {
            string payload = String.Empty;
            var status = RBA_API.ProcessMessage(MESSAGE_ID.M11_GET_STATUS);
            if (status == ERROR_ID.SUCCESS)
            {
                payload = RBA_API.GetParam(PARAMETER_ID.P84_STATUS);
                ingenicoLogger.Debug($"{deviceName} GetStatus() {status} => {payload}");
            }
            else
            {
                ingenicoLogger.Error($"{deviceName} GetStatus() returned an Error {status}");
            }
            return payload;
        }

        /// <summary>
        /// Runs on the long-running task made in Start. It waits one minute, then checks the status
        /// every five minutes. An empty status leads to Connect, and "00" leads to re-arming the
        /// reader. A cancel ends the current wait at once and stops the loop.
        /// </summary>
        private void RunStatusMonitor()
        {
            // Sleep 60 seconds before starting the reader status checks
            cts.Token.WaitHandle.WaitOne(new TimeSpan(00, 01, 00));
            while (!cts.IsCancellationRequested)
            {
                string status = GetStatus();
                // The empty string comes from GetStatus when M11 fails.
                if (String.IsNullOrEmpty(status))
                {
                    ingenicoLogger.Error($"Ingenico iUC285 - Connnection went away, restarting");
                    Connect();
                }
                // Offline Status == 00
                else if (status == "00"){
                ingenicoLogger.Error($"Ingenico iUC285 - Status is Offline, re-enable card swipes");
                    EnableCardSwipes();
                }

                // Sleep 5 Minutes to check for device status again
                cts.Token.WaitHandle.WaitOne(new TimeSpan(00, 05, 00));
            }
        }
        /// <summary>
        /// Connect is also called by the constructor, so here it may log "Already Connected".
        /// Errors are logged but not rethrown.
        /// </summary>
        public override void Start()
        {
            try
            {
                Connect();
                cts = new CancellationTokenSource();
                // Passing the token to the Task constructor means a cancel made before
                // StatusMonitor.Start makes that Start throw, and that throw is caught below.
                StatusMonitor = new Task(() => RunStatusMonitor(), cts.Token, TaskCreationOptions.LongRunning);
                StatusMonitor.Start();
            }
            catch (Exception ex)
            {
                ingenicoLogger.Error(ex, "An unhandled exception has occurred while attempting to Start Ingenico iUC285");
            }
        }

        /// <summary>
        /// Maps the result of RBA_API.Connect to a log line only. Nothing is returned or thrown, so
        /// callers cannot tell whether the connect failed.
        /// </summary>
        private void Connect()
        {
            var status = RBA_SDK.RBA_API.Connect(CommSet);
            if (status == ERROR_ID.ERR_ALREADY_CONNECTED)
                ingenicoLogger.Error("Ingenico iUC285 Already Connected");
            else if (status == ERROR_ID.SUCCESS)
                ingenicoLogger.Info("Ingenico iUC285 Connected Successfully");
            else
                ingenicoLogger.Error("Ingenico iUC285 Connection Failed");
        }
        /// <summary>
        /// Cancels the monitor before aborting and disconnecting, so a monitor check that is still
        /// running may meet a disconnected reader and log an error. If Start never ran, cts is null
        /// and the exception from it is caught and logged here.
        /// </summary>
        public override void Stop()
        {
            try
            {
                cts.Cancel();
                var status2 = RBA_API.ProcessMessage(MESSAGE_ID.M0_ABORT);
                RBA_API.Disconnect();
                ingenicoLogger.Info("The Ingenico iUC285 was successfully stopped");

            }
            catch (Exception ex)
            {
                ingenicoLogger.Error(ex, "An unhandled exception has occurred while attempting to Stop the Ingenico iUC285");
            }
        }

        /// <summary>
        /// Runs M7_GET_UNIT_INFO and copies P27 and P16 into the fields used by the serial-number
        /// getters. The message status is not checked, so the fields take whatever GetParam
        /// returns.
        /// </summary>
        private void GetSerial()
        {
            var status = RBA_API.ProcessMessage(MESSAGE_ID.M7_GET_UNIT_INFO);
            mfgSerialNumber = RBA_API.GetParam(PARAMETER_ID.P27);
            serialNumber = RBA_API.GetParam(PARAMETER_ID.P16);
            ingenicoLogger.Info("GetSerial() - Serial Number:" + serialNumber + " Mfg Serial Number:" + mfgSerialNumber);
        }
        /// <summary>
        /// Only sends the reboot message. The disconnect and reconnect that follow come through the
        /// registered handlers.
        /// </summary>
        public void RebootTerminal()
        {
            var status = RBA_API.ProcessMessage(MESSAGE_ID.M97_REBOOT);
            ingenicoLogger.Info("RebootTerminal (M97_REBOOT) called");
        }
        /// <summary>
        /// Reports only that a port was found or given. It does not ask the device anything.
        /// </summary>
        public override bool Status()
        {
            if (String.IsNullOrEmpty(serialPort))
                return false;
            return true;
        }
        /// <summary>
        /// Callback the RBA library calls with the id of a message whose answer is ready. Each case
        /// reads the parameters or tags for that message, raises events, and usually re-arms the
        /// reader.
        /// </summary>
        private void dataHandler(MESSAGE_ID msgID)
        {
            switch (msgID)
            {
                case MESSAGE_ID.M23_GET_CARD:
                    {
                        // P168 is "0" for a successful read, and P169 gives the type letter that
                        // chooses the branch below.
                        var CardStatus = RBA_API.GetParam(PARAMETER_ID.P168_GET_PAY_STATUS);
                        var CardType = RBA_API.GetParam(PARAMETER_ID.P169_PAY_LAST_INPUT);


                        ingenicoLogger.Info("Ingenico iUC285 - Card Read (" + CardType + ":" + (CardStatus == "0" ? "Success" : "Fail") + ")");

                        if(CardStatus == "0")
                        {

                            // Swipe path. This covers "M", and also "C" when msd is true. Every
                            // branch inside it ends at EnableCardSwipes below.
                            if (CardType.Equals("M") || (msd && CardType.Equals("C")))
                            {
                                // card swiped
                                var cardData = new CardData
                                {
                                    Track1Masked = RBA_API.GetParam(PARAMETER_ID.P170_CLR_T1_BIN),
                                    Track2Masked = RBA_API.GetParam(PARAMETER_ID.P171_CLR_T2_BIN),
                                    Fallback = FallBackStatus.NONE,
                                    Contactless = CardType.Equals("C")
                                };
                                // The leading ';' is trimmed so that the account digits can match
                                // the prefix keys, while Track2Masked itself stays unchanged.
                                cardData.Brand = cardBrandLookup.Where(x => cardData.Track2Masked.Trim(new char[] { ';' }).StartsWith(x.Key)).Select(x => x.Value).FirstOrDefault() ?? "UNKNOWN";
                                var temp = RBA_API.GetParam(PARAMETER_ID.P172_CIPHER_TEXT);
                                // A non-empty P172 holds the encrypted swipe data. An empty P172
                                // sends the read to the crypto and KSN requests in the else
                                // branch.
                                if (!String.IsNullOrEmpty(temp))
                                {
                                    // The part in index 1 decides which tracks index 3 fills. For
                                    // type "4", a 48-character block gives Track1 the first 16
                                    // characters and Track2 the other 32.
                                    string[] tarr = temp.Split(':');
                                    cardData.KeySerialNumber = tarr[0]; // <maskedPAN>:<encryptionType>:1:HEXDATABLOCKS....
                                    if (tarr[1] == "1")
                                        cardData.Track1 = tarr[3];
                                    else if (tarr[1] == "2")
                                        cardData.Track2 = tarr[3];
                                    else if (tarr[1] == "4")
                                    {
                                        cardData.Track1 = tarr[3].Substring(0, 16);
                                        cardData.Track2 = tarr[3].Substring(16);
                                    }

                                    // IsNFCEnabled sends its own M61 request and changes the
                                    // crypto parameters as it does so. The service-code check
                                    // below runs only when that request reads "9".
                                    if (IsNFCEnabled())
                                    {
                                        // The service code is the three digits after the
                                        // four-digit expiry that follows '='. For "1234=25122011",
                                        // find is 4, the length 13 is at least 12, and
                                        // Substring(9, 3) gives "201".
                                        int find = cardData.Track2Masked.IndexOf("=");
                                        if (find > -1)
                                        {
                                            // Rejects a Track 2 that is too short to hold an
                                            // expiry and a service code after the '='. Such a read
                                            // gets MSR_READ_FAILURE with no CardRead.
                                            if (cardData.Track2Masked.Length >= (find + 8))
                                            {
                                                var serviceCode = cardData.Track2Masked.Substring(find + 5, 3);
                                                // A chip-capable card swiped before any chip failure
                                                // is refused unless MsrFallbackEnabled is true.
                                                if (FallBack == FallBackStatus.NONE && chipServiceCodes.Contains(serviceCode))
                                                {
                                                    if (!MsrFallbackEnabled)
                                                    {
                                                        CardReadError?.Invoke(this, CardReadErrorTypes.MSR_USE_CHIP);
                                                        ingenicoLogger.Error("CardReadError - MSR use CHIP for transaction");
                                                    }
                                                    else
                                                        CardRead?.Invoke(this, cardData);
                                                }
                                                else if (chipServiceCodes.Contains(serviceCode))
                                                {
                                                    // A chip failure has already been recorded, so the
                                                    // swipe is passed on and marked with the current
                                                    // fallback step.
                                                    cardData.Fallback = FallBack;
                                                    ingenicoLogger.Error("CardRead - MSR fallback selected for transaction");
                                                    CardRead?.Invoke(this, cardData);
                                                }
                                                else
                                                    CardRead?.Invoke(this, cardData); // normal MSR scan
                                            }
                                            else
                                            {
                                                CardReadError?.Invoke(this, CardReadErrorTypes.MSR_READ_FAILURE);
                                                ingenicoLogger.Warn($"CardReadError - Track2 length too small - Length:{find + 8}");
                                            }
                                        }
                                        else
                                        {
                                            // missing "=" separatpr in Track2, likely Stored Value
                                            cardData.Track2Masked = (";" + cardData.Track2Masked + "?");
                                            // With no '=', the masked track is wrapped in ';' and
                                            // '?' and passed on without a service-code check.
                                            CardRead?.Invoke(this, cardData);
                                            ingenicoLogger.Error($"MSR missing '=' separator in Track2 - possibly SV");
                                        }
                                    }
                                    else
                                        CardRead?.Invoke(this, cardData); // normal MSR scan
                                }
                                else
                                {
                                    // With P172 empty, the encrypted form is requested through
                                    // M61, and the P328 status decides which Track2 value is
                                    // filled.
                                    RBA_API.SetParam(PARAMETER_ID.P321_GEN_CRYPTO, "91"); // M169_GET_PAY_CRYPTO => DUKPT
                                    RBA_API.SetParam(PARAMETER_ID.P322_GEN_CRYPTO_MODE, "1"); // CLR TDES, CLR AES, FPE TDES, FPE AES = 1-4
                                    RBA_API.ProcessMessage(MESSAGE_ID.M61_GET_CRYPTO);
                                    var cryptoStatus = RBA_API.GetParam(PARAMETER_ID.P328_GET_CRYPTO_STATUS);
                                    // For these statuses Track2 is filled only when the KSN
                                    // request reports "0". Otherwise Track2 stays empty, and the
                                    // read ends up in the missing-Track2 branch below.
                                    if (cryptoStatus == "4" || cryptoStatus == "5" || cryptoStatus == "6")
                                    {
                                        // E2E
                                        RBA_API.SetParam(PARAMETER_ID.P465_GET_KSN_MODE, "1");
                                        RBA_API.ProcessMessage(MESSAGE_ID.M90_GET_KSN);
                                        if (RBA_API.GetParam(PARAMETER_ID.P477_GET_KSN_STATUS) == "0")
                                        {
                                            cardData.Track2 = cardData.Track2Masked; // KTB is representation
                                            cardData.KeyTransmissionBlock = RBA_API.GetParam(PARAMETER_ID.P478_GET_KSN);
                                        }
                                    }
                                    // For this status the masked track is used as Track2 directly.
                                    if (cryptoStatus == "11")
                                    {
                                        // Clear
                                        cardData.Track2 = cardData.Track2Masked;
                                    }
                                    // This overwrites the brand found above, this time matching
                                    // against Track2Masked without trimming its first character.
                                    cardData.Brand = cardBrandLookup.Where(x => cardData.Track2Masked.StartsWith(x.Key)).Select(x => x.Value).FirstOrDefault() ?? "UNKNOWN";

                                    if (!String.IsNullOrEmpty(cardData.Track2))
                                    {
                                        int find = cardData.Track2.IndexOf("=");
                                        if (find > -1)
                                        {
                                            // Same length rule and service-code decision as in the
                                            // P172 path, but here the check uses Track2, not
                                            // Track2Masked.
                                            if (cardData.Track2.Length >= (find + 8))
                                            {
                                                var serviceCode = cardData.Track2.Substring(find + 5, 3);
                                                // Wrapped before the dispatch, so every event from
                                                // this path carries ";...?". A Track 2 that is too
                                                // short skips this wrap.
                                                cardData.Track2Masked = (";" + cardData.Track2Masked + "?");
                                                if (FallBack == FallBackStatus.NONE && chipServiceCodes.Contains(serviceCode))
                                                {
                                                    if (!MsrFallbackEnabled)
                                                    {
                                                        CardReadError?.Invoke(this, CardReadErrorTypes.MSR_USE_CHIP);
                                                        ingenicoLogger.Error("CardReadError - MSR use CHIP for transaction");
                                                    }
                                                    else
                                                        CardRead?.Invoke(this, cardData);
                                                }
                                                else if (chipServiceCodes.Contains(serviceCode))
                                                {
                                                    cardData.Fallback = FallBack;
                                                    ingenicoLogger.Error("CardRead - MSR fallback selected for transaction");
                                                    CardRead?.Invoke(this, cardData);
                                                }
                                                else
                                                    CardRead?.Invoke(this, cardData); // normal MSR scan
                                            }
                                            else
                                            {
                                                CardReadError?.Invoke(this, CardReadErrorTypes.MSR_READ_FAILURE);
                                                ingenicoLogger.Warn($"CardReadError - Track2 length too small - Length:{find + 8}");
                                            }
                                        }
                                        else
                                        {
                                            // missing "=" separatpr in Track2, likely Stored Value
                                            cardData.Track2Masked = (";" + cardData.Track2Masked + "?");
                                            CardRead?.Invoke(this, cardData);
                                            ingenicoLogger.Error($"MSR missing '=' separator in Track2 - possibly SV");
                                        }

                                    }
                                    else
                                    {
                                        // A read with no Track2 is still passed on, with only its
                                        // masked data.
                                        CardRead?.Invoke(this, cardData);
                                        ingenicoLogger.Error("Missing Track2 - most likely encryption turned off");
                                    }
                                }

                                // Re-arms the reader after every swipe outcome, refused ones
                                // included, which also clears any chip state left pending.
                                EnableCardSwipes();
                            }
                            else
                            {
                                // A successful non-swipe read raises no event here. The card data
                                // comes later in M117, and these fields shape how that message is
                                // handled.
                                contactless = CardType.Equals("q") || CardType.Equals("C");
                                if (CardType.Equals("Q"))
                                    FallBack = FallBackStatus.NONE;

                                // When msd is false, a "C" read is refused here, and the M117 data
                                // that may follow is still handled on its own.
                                if (!msd && CardType.Equals("C"))
                                {
                                    // must tap or swipe when msd is disabled
                                    CardReadError?.Invoke(this, CardReadErrorTypes.MSR_READ_FAILURE);
                                    ingenicoLogger.Error("Card Read Error - MSD Disabled - please use chip/swipe");
                                }
                            }
                        }
                        else
                        {
                            // Re-arms the reader first, then reports the failure by card type. A
                            // type that is not listed is only re-armed and raises no event.
                            EnableCardSwipes();
                            if (CardType.Equals("Q") || CardType.Equals("S"))
                            {
                                CardReadError?.Invoke(this, CardReadErrorTypes.EMV_READ_FAILURE);
                                ingenicoLogger.Error("CardReadError - EMV READ FAILURE - Addressing fallback");

                                // Only "Q" and "S" failures move the fallback step along, and a
                                // failed tap ("q") leaves it unchanged.
                                if (FallBack == FallBackStatus.NONE)
                                    FallBack = FallBackStatus.CHIP_FAILED_PREV_SUCCESS;
                                else if (FallBack == FallBackStatus.CHIP_FAILED_PREV_SUCCESS)
                                    FallBack = FallBackStatus.CHIP_FAILED_PREV_FAILED;
                            }
                            else if (CardType.Equals("q"))
                            {
                                CardReadError?.Invoke(this, CardReadErrorTypes.EMVCL_READ_FAILURE);
                                ingenicoLogger.Error("CardReadError - EMVCL READ FAILURE");
                            }
                            else if (CardType.Equals("M"))
                            {
                                CardReadError?.Invoke(this, CardReadErrorTypes.MSR_READ_FAILURE);
                                ingenicoLogger.Error("CardReadError - MSR READ FAILURE");
                            }
                            else if (CardType.Equals("C"))
                            {
                                CardReadError?.Invoke(this, CardReadErrorTypes.MSR_READ_FAILURE);
                                ingenicoLogger.Error("Card Read Error - MSR READ FAILURE");
                            }
                        }
                    }
                    break;
                case MESSAGE_ID.M117_EMV_QUICK_CHIP:
                    {
                        // Each GetTagParam call replaces this array through its out parameter, so
                        // its starting size does not matter.
                        byte[] emv_record = new byte[1];

                        string step = string.Empty;
                        string step_confirm = string.Empty;
                        string approval_code = string.Empty;
                        string Tag_84 = string.Empty;
                        string Tag_95 = string.Empty;
                        // Contactless comes from the last M23 card type, so it relies on the M23
                        // message arriving before this M117.
                        var emvCardData = new CardData { Contactless = contactless };
                        int dataLength;
                        // Reads tags one at a time until the length reports zero. Every tag is
                        // checked against all the ifs below, so a single tag can fill a field and
                        // also be added to EmvTags.
                        while ((dataLength = RBA_API.GetTagParamLen(msgID)) > 0)
                        {
                            var tagId = RBA_API.GetTagParam(msgID, out emv_record);

                            // Hex text of the raw value, used for EmvTags and for the log.
                            string val = ByteArrayToString(emv_record);
                            // Only listed tags are added to EmvTags, and all other tags are only
                            // logged as excluded.
                            List<string> EmvKeyWhiteList = new List<string>
                            {
                                    "9F40","9F02","9F03","9F26","82","50","9F12","5F34","9F36","9F07","9F08","9F09","8A","9F34", //core
                                    "9F27","9F1E","9F0D","9F0E","9F0F","5F28","9F39", // other core
                                    "FFC6","FFC7","FFC8", // fallback manual entry
                                    "9F33","9F1A","9F35","95","5F2A","9A","9B","9F21","9C","9F37","4F","9F06", // discover
                                    "9F7C","84","9F6E","9F4C","9F10","9F5B","9F41" // response to discover
                             };

                            // Tag ids are compared as upper-case hex text. For example, 0x9F27
                            // gives "9F27" and 0x57 gives "57".
                            if (tagId.ToString("X2") == "57")
                            {
                                emvCardData.Track2Masked = ByteArrayToString(emv_record);
                                // Replace chip 'D' and 'F' and add ';' for Host Track2 format
                                emvCardData.Track2Masked = (";" + emvCardData.Track2Masked.Replace("D","=").Replace("F","?"));
                                // Example: hex "1234D2512201000F" becomes ";1234=2512201000?",
                                // which already ends in '?' and so gets nothing added. A value
                                // without a trailing F gets the '?' added here.
                                emvCardData.Track2Masked = !emvCardData.Track2Masked.EndsWith("?") ? emvCardData.Track2Masked + "?" : emvCardData.Track2Masked;
                            }
                            if (tagId.ToString("X2") == "9F27")
                            {
                                emvCardData.Cid = ByteArrayToString(emv_record);
                                var cidresult = cidLookup.Where(x => emvCardData.Cid.Equals(x.Key)).Select(x => x.Value).FirstOrDefault();
                                ingenicoLogger.Info("CID result: " + emvCardData.Cid + " => " + cidresult);
                            }
                            //Extra Data Points
                            if (tagId.ToString("X2") == "FF1F")
                            {
                                // These tags are read as ASCII text rather than hex, so their
                                // bytes go into the fields unchanged.
                                emvCardData.Track2 = Encoding.ASCII.GetString(emv_record);
                            }
                            if (tagId.ToString("X2") == "FF20")
                            {
                                emvCardData.KeyTransmissionBlock = Encoding.ASCII.GetString(emv_record);
                            }
                            if (tagId.ToString("X2") == "FF21")
                            {
                                // Split the same way as P172 in the swipe path. A value without
                                // ':' is stored whole as KeySerialNumber.
                                var temp = Encoding.ASCII.GetString(emv_record);
                                if (temp.Contains(":"))
                                {
                                    string[] tarr = temp.Split(':');
                                    emvCardData.KeySerialNumber = tarr[0]; // <maskedPAN>:<encryptionType>:1:HEXDATABLOCKS....
                                    if (tarr[1] == "1")
                                        emvCardData.Track1 = tarr[3];
                                    else if (tarr[1] == "2")
                                        emvCardData.Track2 = tarr[3];
                                    else if (tarr[1] == "4")
                                    {
                                        emvCardData.Track1 = tarr[3].Substring(0, 16);
                                        emvCardData.Track2 = tarr[3].Substring(16);
                                    }
                                }
                                else
                                    emvCardData.KeySerialNumber = temp;
                            }

                            // The confirm step, approval code and step value are collected here
                            // and decide the outcome once the loop ends.
                            if (tagId.ToString("X2") == "1003")
                            {
                                step_confirm = Encoding.ASCII.GetString(emv_record);
                            }
                            if (tagId.ToString("X2") == "1010")
                            {
                                approval_code = Encoding.ASCII.GetString(emv_record);
                            }
                            if (tagId.ToString("X2") == "1012")
                            {
                                step = Encoding.ASCII.GetString(emv_record);
                            }
                            // The value of tag 84 is shown in the decline alert under "Dedicated
                            // File Name".
                            if (tagId.ToString("X2") == "84")
                            {
                                Tag_84 = ByteArrayToString(emv_record);
                            }
                            if (tagId.ToString("X2") == "95")
                            {
                                Tag_95 = ByteArrayToString(emv_record);
                            }
                            // Tags 50 and 9F06 also fill Application, Aid and Brand before being
                            // added to EmvTags.
                            if (EmvKeyWhiteList.Contains(tagId.ToString("X2")))
                            {
                                if (tagId.ToString("X2") == "50")
                                {
                                    emvCardData.Application = Encoding.ASCII.GetString(emv_record);
                                }
                                if (tagId.ToString("X2") == "9F06")
                                {
                                    emvCardData.Aid = ByteArrayToString(emv_record);
                                    emvCardData.Brand = cardBrandLookup.Where(x => emvCardData.Aid.StartsWith(x.Key)).Select(x => x.Value).FirstOrDefault() ?? "UNKNOWN";

                                    // The fixed tag data is added before 9F06 itself, and only for
                                    // a contactless read matched to this brand.
                                    if (emvCardData.Brand == "DISCOVER" && contactless)
                                    {
                                        // Add Required bitmask for discover outcome dependency
                                        emvCardData.EmvTags += "9F6E081001004000000000";
                                    }
                                }
                                // Each tag is added as id, length and value in hex. For example,
                                // tag 0x9F27 with one byte 0x80 adds "9F270180".
                                emvCardData.EmvTags += tagId.ToString("X2") + dataLength.ToString("X2") + val;
                            }
                            else
                                ingenicoLogger.Debug(tagId.ToString("X2") + " Excluded");

                            ingenicoLogger.Debug("Tag " + tagId.ToString("X2") + " Length = " + dataLength.ToString() + " TagData = " + val);
                        }

                        //agent discretion
                        if (step.Equals("04"))// Contactless Outcome Decline
                        {
                            // The outcomes are checked in this order: a step of "04", then a
                            // confirm step of "E", then a CID of "00", and only after those the
                            // read is passed on. Each refusal re-arms the reader.
                            ingenicoLogger.Error("Chip Read: Contactless Outcome Decline");
                            CardReadError?.Invoke(this, CardReadErrorTypes.EMVCL_NORMAL_DECLINE);
                            DeviceAlert?.Invoke(this, new DeviceAlertArgs($"Chip Read: Contactless Outcome Decline", $"EMV Normal Decline warning: \n Application Label: {emvCardData.Application}\n Track 2 Masked: {emvCardData.Track2Masked}\n Dedicated File Name: {Tag_84}\n Terminal Verification Results: {Tag_95}"));
                            EnableCardSwipes();
                        }
                        else if (step_confirm.Equals("E"))
                        {
                            // A CNSUP code is handled like a failed chip read: it raises
                            // CHIP_FALLBACK_MSR and moves the fallback step along. Any other code
                            // raises EMVCL_READ_FAILURE.
                            ingenicoLogger.Error("Chip Read: Confirmation Response Error: " + approval_code);
                            if (approval_code.Equals("CNSUP"))
                            {
                                ingenicoLogger.Error("Chip Read: CARD Not Supported (CNSUP) - msr fallback");
                                CardReadError?.Invoke(this, CardReadErrorTypes.CHIP_FALLBACK_MSR);
                                if (FallBack == FallBackStatus.NONE)
                                    FallBack = FallBackStatus.CHIP_FAILED_PREV_SUCCESS;
                                else if (FallBack == FallBackStatus.CHIP_FAILED_PREV_SUCCESS)
                                    FallBack = FallBackStatus.CHIP_FAILED_PREV_FAILED;
                            }
                            else
                            {
                                CardReadError?.Invoke(this, CardReadErrorTypes.EMVCL_READ_FAILURE);
                            }
                            EnableCardSwipes();
                        }
                        else if (emvCardData.Cid == "00")
                        {
                            // agent discretion
                            CardReadError?.Invoke(this, CardReadErrorTypes.EMV_CID_AAC);
                            // A CID of "00" is reported as EMV_CID_AAC, and no CardRead is raised.
                            EnableCardSwipes();
                        }
                        else
                        {
                            // A tap has no insert before it, so its data goes out at once. An
                            // inserted chip's data waits in chipData until the M9 message for its
                            // removal.
                            if (!chipInsert)
                            {
                                ingenicoLogger.Info("Tap Payment - Sending CardRead");
                                CardRead?.Invoke(this, emvCardData);
                                EnableCardSwipes();
                            }
                            else
                                chipData = emvCardData;
                        }
                    }
                    break;
                case MESSAGE_ID.M9_GET_OFFLINE:
                    {
                        // The status is read before the checks, because "18" is what tells an
                        // insert apart from another M9.
                        string status = GetStatus();
                        // While chipInsert is false, this M9 is taken as an insert when the status
                        // is "18", and otherwise the reader is re-armed. Once chipInsert is true
                        // this block is skipped, so the next M9 only checks chipData.
                        if (!chipInsert)
                        {
                           // chip inserted;
                           if (status == "18")
                            {
                                ingenicoLogger.Info("Ingenico iUC285 Chip Insert EMV detected");
                                chipInsert = true;
                                chipData = null;
                            }
                            else
                            {
                                ingenicoLogger.Error("Ingenico iUC285 Chip removal outside of EMV - reset reader");
                                EnableCardSwipes();
                            }
                        }
                        // Raises the stored chip result on removal. EnableCardSwipes then clears
                        // chipInsert and chipData, so the same result is never raised twice.
                        if (chipData != null)
                        {
                            ingenicoLogger.Info("Ingenico iUC285 Chip Removal with pending transaction detected - sending cardread event");
                            CardRead?.Invoke(this, chipData);
                            EnableCardSwipes();
                        }
                    }
                    break;
                default:
                    ingenicoLogger.Debug("Ingenico iUC285 DataHandler sent message ID: " + msgID.ToString());
                    break;
            }
        }
        /// <summary>
        /// Called by RBA_API on each connection, including reconnects from the monitor, so the
        /// serial is re-read and the reader is re-armed each time.
        /// </summary>
        private void connectHandler()
        {
            ingenicoLogger.Debug("Ingenico iUC285 Connected Event");
            GetSerial();
            EnableCardSwipes();
        }
        private void disconnectHandler()
        {
            ingenicoLogger.Debug("Ingenico iUC285 Disconnected Event");
        }
        /// <summary>
        /// Two upper-case hex digits per byte, for example {0x9F, 0x06} becomes "9F06". An empty
        /// array gives an empty string.
        /// </summary>
        private string ByteArrayToString(byte[] data)
        {
            var sb = new StringBuilder(data.Length * 2);
            foreach (byte b in data)
                sb.AppendFormat("{0:X2}", b);
            return sb.ToString();
        }
        /// <summary>
        /// Both version getters send M29 with a different P207 value and return P210. They share
        /// these parameters, so two calls must not overlap.
        /// </summary>
        public string IngenicoVersion()
        {
            RBA_API.SetParam(PARAMETER_ID.P207, "252");
            var status = RBA_API.ProcessMessage(MESSAGE_ID.M29_GET_VERSION);
            return RBA_API.GetParam(PARAMETER_ID.P210);
        }
        public string IngenicoSettingVersion()
        {
            RBA_API.SetParam(PARAMETER_ID.P207, "1");
            var status = RBA_API.ProcessMessage(MESSAGE_ID.M29_GET_VERSION);
            return RBA_API.GetParam(PARAMETER_ID.P210);
        }
        /// <summary>
        /// Uses the same crypto request as the swipe path and returns the raw P328 status. It
        /// leaves P321 and P322 set as shown, for later M61 calls.
        /// </summary>
        public string IngenicoSecurity()
        {
            RBA_API.SetParam(PARAMETER_ID.P321_GEN_CRYPTO, "91"); // M169_GET_PAY_CRYPTO => DUKPT
            RBA_API.SetParam(PARAMETER_ID.P322_GEN_CRYPTO_MODE, "1"); // CLR TDES, CLR AES, FPE TDES, FPE AES = 1-4
            var status = RBA_API.ProcessMessage(MESSAGE_ID.M61_GET_CRYPTO);
            return RBA_API.GetParam(PARAMETER_ID.P328_GET_CRYPTO_STATUS);
        }
        /// <summary>
        /// Copies each field of one M7_GET_UNIT_INFO answer into UnitData. The message status is
        /// not checked.
        /// </summary>
        public UnitData IngenicoHealthData()
        {
            // GETUNINFO
            var status = RBA_API.ProcessMessage(MESSAGE_ID.M7_GET_UNIT_INFO);

            UnitData unitData = new UnitData();
            unitData.MANUFACTURE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P14);
            unitData.DEVICE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P15);
            unitData.UNIT_SERIAL_NUMBER = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P16);
            unitData.RAM_SIZE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P17);
            unitData.FLASH_SIZE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P18);
            unitData.DIGITIZER_VERSION = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P19);
            unitData.SECURITY_MODULE_VERSION = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P20);
            unitData.OS_VERSION = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P21);
            unitData.APPLICATION_VERSION = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P22);
            unitData.EFTL_VERSION = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P23);
            unitData.EFTP_VERSION = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P24);
            unitData.MANUFACTURING_SERIAL_NUMBER = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P27);

            unitData.EMV_DC_KERNEL_TYPE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P28);
            unitData.EMV_ENGINE_KERNEL_TYPE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P29);
            unitData.CLESS_DISCOVER_KERNEL_TYPE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P30);
            unitData.CLESS_EXPRESSPAY_V2_KERNEL_TYPE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P32);
            unitData.CLESS_EXPRESSPAY_V3_KERNEL_TYPE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P31);
            unitData.CLESS_PAYPASS_V3_KERNEL_TYPE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P33);
            unitData.CLESS_PAYPASS_V3_APP_TYPE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P34);
            unitData.CLESS_VISA_PAYWAVE_KERNEL_TYPE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P35);
            unitData.CLESS_INTERAC_KERNEL_TYPE = RBA_API.GetParam(RBA_SDK.PARAMETER_ID.P36);

            return unitData;
        }
        /// <summary>
        /// This call changes P321 and P322 on the device, so any later M61 call must set them
        /// again, as the swipe path and IngenicoSecurity do.
        /// </summary>
        public bool IsNFCEnabled()
        {
            // disable magstripe encryption to verify track 2 masked
            RBA_API.SetParam(PARAMETER_ID.P321_GEN_CRYPTO, "8"); // CLR
            RBA_API.SetParam(PARAMETER_ID.P322_GEN_CRYPTO_MODE, "1");
            RBA_API.ProcessMessage(MESSAGE_ID.M61_GET_CRYPTO);
            var cryptoStatus = RBA_API.GetParam(PARAMETER_ID.P328_GET_CRYPTO_STATUS);

            return cryptoStatus == "9";
        }
        /// <summary>
        /// Sets the amount and transaction code first, then prompts with CheckoutText and waits for
        /// any of swipe, chip or tap ("MSC"), rather than the swipe-only "M" of EnableCardSwipes.
        /// </summary>
        public void StartEmv(decimal amount)
        {
            SetAmount(amount);
            RBA_API.SetParam(PARAMETER_ID.P100_UI_DISPLAY1_STR, CheckoutText);
            RBA_API.SetParam(PARAMETER_ID.P103_UI_OPTION, "MSC"); // MSC
            RBA_API.ProcessMessage(MESSAGE_ID.M23_GET_CARD);
        }
        /// <summary>
        /// Sends the transaction code and then the amount, each through its own message, before the
        /// card prompt that StartEmv shows.
        /// </summary>
        public void SetAmount(decimal amount)
        {
            var amountStr = "100";
            // Amounts of 0.1 or less, including zero and negative amounts, are sent as "100".
            // Larger amounts are converted with ToIntegerCurrency.
            if (amount != 0 && amount > 0.1M)
                amountStr = amount.ToIntegerCurrency().ToString();

            RBA_API.SetParam(PARAMETER_ID.P97_TRANS_CODE, "01"); // Sale Only => must be set for M23_GET_CARD to return "C"
            RBA_API.ProcessMessage(MESSAGE_ID.M14_SET_TRANS_CODE);
            RBA_API.SetParam(PARAMETER_ID.P94_AMOUNT_TRANS, amountStr);
            RBA_API.ProcessMessage(MESSAGE_ID.M13_SET_AMOUNT);
        }
        /// <summary>
        /// Ends an EMV prompt by going back to swipe-only mode, which also drops any chip result
        /// still waiting.
        /// </summary>
        public void StopEmv()
        {
            ingenicoLogger.Info("Ingenico iUC285 StopEmv");
            EnableCardSwipes();
        }

        /// <summary>
        /// Passes card data entered by hand straight to CardRead subscribers, as if a reader had
        /// produced it.
        /// </summary>
        public void ManualCreditPayment(CardData cardData)
        {
            ingenicoLogger.Info($"Manual Credit Entry: {cardData}");
            CardRead?.Invoke(this, cardData);
        }
    }
}
