// Stand-in for the Ingenico RBA SDK (RBA_SDK): only the members the kiosk's card reader classes
// (IngenicoUC285, IngenicoSelf) use. The two classes were written against two SDK versions that
// name messages and parameters differently, so MESSAGE_ID and PARAMETER_ID hold the names of
// both, each with its own value. The stand-in takes two names with one number (M07_GET_INFO and
// M7_GET_UNIT_INFO, PR_168 and P168_GET_PAY_STATUS) as one, and sends its messages under the
// names of the card request (M23) last made. The terminal is the file named by
// rs232_config.ComPort (a plain file, a FIFO or a pseudo-terminal): each line written to it after
// Connect presents one card, in JSON (see RBA_API.Card).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.Json;
using System.Threading;

namespace RBA_SDK
{
    /// <summary>
    /// Called by the SDK for each message the terminal sends.
    /// </summary>
    public delegate void PinPadMessageHandler(MESSAGE_ID msgID);

    /// <summary>
    /// Called by the SDK when the terminal connects.
    /// </summary>
    public delegate void ConnectHandler();

    /// <summary>
    /// Called by the SDK when the terminal disconnects.
    /// </summary>
    public delegate void DisconnectHandler();

    /// <summary>
    /// Result of an SDK call.
    /// </summary>
    public enum ERROR_ID
    {
        SUCCESS = 0,
        /// <summary>Connect: already connected (name of the Self's SDK version).</summary>
        RETURN__CONNECTED,
        /// <summary>Connect: already connected (name of the UC285's SDK version).</summary>
        ERR_ALREADY_CONNECTED,
        /// <summary>No terminal is connected.</summary>
        ERR_NOT_CONNECTED,
    }

    /// <summary>
    /// Messages to and from the terminal. Names with a two-digit number (M00_, M07_, ...) are the
    /// Self's SDK version, the others the UC285's; M97_REBOOT is both.
    /// </summary>
    public enum MESSAGE_ID
    {
        M0_ABORT,
        M00_CANCEL,
        M7_GET_UNIT_INFO,
        M07_GET_INFO,
        M9_GET_OFFLINE,
        M09_STATUS,
        M11_GET_STATUS,
        M11_STATUS,
        M13_SET_AMOUNT,
        M13_SET_TX_AMOUNT,
        M14_SET_TRANS_CODE,
        M14_SET_TX_TYPE,
        M23_GET_CARD,
        M23_CARD_READ,
        M29_GET_VERSION,
        M29_SEND_EMV_TAGS,
        M33_03_EMV_AUTHORIZATION_REQUEST,
        M61_GET_CRYPTO,
        M61_SECURITY,
        M90_GET_KSN,
        M90_ID_ENCRYPT_TRACK,
        M97_REBOOT,
        M117_EMV_QUICK_CHIP,
    }

    /// <summary>
    /// Parameters read and written with GetParam and SetParam. P... names are the UC285's SDK
    /// version, PR_... names the Self's.
    /// </summary>
    public enum PARAMETER_ID
    {
        // Unit information (M07 / M7)
        P14, P15, P16, P17, P18, P19, P20, P21, P22, P23, P24,
        P27, P28, P29, P30, P31, P32, P33, P34, P35, P36,
        PR_14, PR_15, PR_16, PR_17, PR_18, PR_19, PR_20, PR_21, PR_22, PR_23, PR_24,
        PR_27, PR_28, PR_29, PR_30, PR_31, PR_32, PR_33, PR_34, PR_35, PR_36,

        // Status, amount and transaction type
        P84_STATUS,
        PR_84,
        P94_AMOUNT_TRANS,
        PR_94,
        P97_TRANS_CODE,
        PR_97,

        // Card read prompt and result (M23)
        P100_UI_DISPLAY1_STR,
        P103_UI_OPTION,
        PR_164,
        PR_165,
        PR_167,
        P168_GET_PAY_STATUS,
        PR_168,
        P169_PAY_LAST_INPUT,
        PR_169,
        P170_CLR_T1_BIN,
        PR_170,
        P171_CLR_T2_BIN,
        PR_171,
        P172_CIPHER_TEXT,
        PR_172,

        // Version (M29)
        P207,
        PR_207,
        P210,
        PR_210,

        // Security (M61)
        P321_GEN_CRYPTO,
        PR_321,
        P322_GEN_CRYPTO_MODE,
        PR_322,
        P328_GET_CRYPTO_STATUS,
        PR_328,

        // Encrypted track (M90)
        P465_GET_KSN_MODE,
        PR_465,
        P477_GET_KSN_STATUS,
        PR_477,
        P478_GET_KSN,
        PR_478,
    }

    /// <summary>
    /// Serial settings of a connection.
    /// </summary>
    public struct SETTINGS_RS232
    {
        /// <summary>Port name, for example "COM3".</summary>
        public string ComPort;
        /// <summary>0: use ComPort; otherwise let the SDK look for the terminal.</summary>
        public int AutoDetect;
    }

    /// <summary>
    /// How Connect reaches the terminal.
    /// </summary>
    public class SETTINGS_COMMUNICATION
    {
        /// <summary>1: RS-232 (rs232_config).</summary>
        public int interface_id;
        public SETTINGS_RS232 rs232_config;
    }


    /// <summary>
    /// The SDK's entry points, for one terminal at a time.
    /// </summary>
    public static class RBA_API
    {
        /// <summary>
        /// Receives the messages the terminal sends.
        /// </summary>
        public static PinPadMessageHandler pinpadHandler;

        private static ConnectHandler connectHandler;
        private static DisconnectHandler disconnectHandler;

        /// <summary>
        /// The status (parameter 84) with no card in the reader; "18" while a chip card is in.
        /// </summary>
        private const string Idle = "01";

        /// <summary>
        /// The unit information M07 / M7 gives in parameters 14 to 36; those not listed are "0".
        /// </summary>
        private static readonly Dictionary<int, string> unitInfo = new Dictionary<int, string>
        {
            { 14, "STAND-IN" }, { 15, "RBA STAND-IN" }, { 16, "0000000SI000001" }, { 21, "1.0" }, { 22, "1.0" }, { 27, "00000001" }
        };

        // The connection: the port followed (null when none), the connection's number (a new one
        // ends the previous follower), the parameters by number, the tags of the EMV message, the
        // card request last made and the card presented last.
        private static readonly object sync = new object();
        private static string port;
        private static volatile int connection;
        private static readonly Dictionary<int, string> parameters = new Dictionary<int, string>();
        private static readonly Queue<KeyValuePair<int, byte[]>> tags = new Queue<KeyValuePair<int, byte[]>>();
        private static MESSAGE_ID cardRequest;
        private static Card card;

        /// <summary>
        /// A card, one line of the port, for example
        /// {"entry":"M","track2":"411111******1111=2512101*********","cipher":"..."} or
        /// {"entry":"q","tags":{"9F06":"A0000000031010","9F27":"80","57":"4111111111111111D2512201000F"}}.
        /// </summary>
        private class Card
        {
            /// <summary>
            /// How the card was read (parameter 169): M swipe, C contactless stripe data, q tap,
            /// Q chip. A good tap or chip read is followed by the EMV message with Tags.
            /// </summary>
            public string Entry { get; set; } = "M";

            /// <summary>
            /// The read's status (parameter 168): "0" is a good read.
            /// </summary>
            public string Status { get; set; } = "0";

            /// <summary>
            /// A swipe's masked tracks (parameters 170 and 171) and cipher text (172).
            /// </summary>
            public string Track1 { get; set; } = string.Empty;
            public string Track2 { get; set; } = string.Empty;
            public string Cipher { get; set; } = string.Empty;

            /// <summary>
            /// The security status M61 gives (parameter 328): "11" clear, "4" to "6" encrypted.
            /// </summary>
            public string Crypto { get; set; } = "11";

            /// <summary>
            /// The key transmission block M90 gives (parameter 478); without one M90 reports "1" in 477.
            /// </summary>
            public string Ktb { get; set; } = string.Empty;

            /// <summary>
            /// EMV tags, hex tag to hex value (whole bytes; an empty value ends the tags), sent in
            /// this order.
            /// </summary>
            public Dictionary<string, string> Tags { get; set; } = new Dictionary<string, string>();
        }

        public static ERROR_ID Initialize()
        {
            return ERROR_ID.SUCCESS;
        }

        public static ERROR_ID SetNotifyRbaConnected(ConnectHandler handler)
        {
            connectHandler = handler;
            return ERROR_ID.SUCCESS;
        }

        public static ERROR_ID SetNotifyRbaDisconnected(DisconnectHandler handler)
        {
            disconnectHandler = handler;
            return ERROR_ID.SUCCESS;
        }

        /// <summary>
        /// Connects to the terminal at rs232_config.ComPort, which must exist, and follows it from
        /// its present end; ConnectHandler is called before it returns.
        /// </summary>
        public static ERROR_ID Connect(SETTINGS_COMMUNICATION settings)
        {
            lock (sync)
            {
                if (port != null)
                {
                    return cardRequest == MESSAGE_ID.M23_CARD_READ ? ERROR_ID.RETURN__CONNECTED : ERROR_ID.ERR_ALREADY_CONNECTED;
                }
                string path = settings?.rs232_config.ComPort;
                if (string.IsNullOrEmpty(path) || !File.Exists(path))
                {
                    return ERROR_ID.ERR_NOT_CONNECTED;
                }
                port = path;
                parameters.Clear();
                parameters[84] = Idle;
                tags.Clear();
                cardRequest = MESSAGE_ID.M23_GET_CARD;
                card = new Card();
                int number = ++connection;
                var file = new FileInfo(path);
                long start = ((FileInfo)file.ResolveLinkTarget(true) ?? file).Length;
                new Thread(() => Follow(path, start, number)) { IsBackground = true, Name = "RBA_SDK" }.Start();
            }
            connectHandler?.Invoke();
            return ERROR_ID.SUCCESS;
        }

        public static ERROR_ID Disconnect()
        {
            lock (sync)
            {
                port = null;
                connection++;
            }
            return ERROR_ID.SUCCESS;
        }

        /// <summary>
        /// Sends a message built from the parameters set before it. M07 / M7 gives the unit
        /// information, M29 the version (210), M61 the security status (328: "9" when 321 is "8",
        /// else the card's), M90 the card's key block (477, 478); M97 reboots the terminal, which
        /// calls DisconnectHandler and then ConnectHandler before it returns.
        /// </summary>
        public static ERROR_ID ProcessMessage(MESSAGE_ID msgID)
        {
            lock (sync)
            {
                if (port == null)
                {
                    return ERROR_ID.ERR_NOT_CONNECTED;
                }
                switch (Number(msgID.ToString()))
                {
                    case 7:
                        for (int n = 14; n <= 36; n++)
                        {
                            parameters[n] = unitInfo.TryGetValue(n, out string value) ? value : "0";
                        }
                        break;
                    case 23:
                        cardRequest = msgID;
                        break;
                    case 29:
                        parameters[210] = "STAND-IN";
                        break;
                    case 61:
                        parameters[328] = Get(321) == "8" ? "9" : card.Crypto;
                        break;
                    case 90:
                        parameters[477] = string.IsNullOrEmpty(card.Ktb) ? "1" : "0";
                        parameters[478] = card.Ktb ?? string.Empty;
                        break;
                }
            }
            if (msgID == MESSAGE_ID.M97_REBOOT)
            {
                disconnectHandler?.Invoke();
                connectHandler?.Invoke();
            }
            return ERROR_ID.SUCCESS;
        }

        public static ERROR_ID SetParam(PARAMETER_ID paramID, string value)
        {
            lock (sync)
            {
                parameters[Number(paramID.ToString())] = value ?? string.Empty;
            }
            return ERROR_ID.SUCCESS;
        }

        /// <summary>
        /// The value of a parameter, as the terminal or SetParam left it; empty when there is none.
        /// </summary>
        public static string GetParam(PARAMETER_ID paramID)
        {
            lock (sync)
            {
                return Get(Number(paramID.ToString()));
            }
        }

        /// <summary>
        /// The length of the next tag of a message; 0 when no tag is left.
        /// </summary>
        public static int GetTagParamLen(MESSAGE_ID msgID)
        {
            lock (sync)
            {
                return tags.Count > 0 ? tags.Peek().Value.Length : 0;
            }
        }

        /// <summary>
        /// Takes the next tag of a message: returns its id and gives its value in data.
        /// </summary>
        public static int GetTagParam(MESSAGE_ID msgID, out byte[] data)
        {
            lock (sync)
            {
                var tag = tags.Count > 0 ? tags.Dequeue() : new KeyValuePair<int, byte[]>(0, new byte[0]);
                data = tag.Value;
                return tag.Key;
            }
        }

        /// <summary>
        /// The number in a message or parameter name: M07_GET_INFO and M7_GET_UNIT_INFO give 7,
        /// PR_168 and P168_GET_PAY_STATUS give 168.
        /// </summary>
        private static int Number(string name)
        {
            return int.Parse(new string(name.SkipWhile(c => !char.IsDigit(c)).TakeWhile(char.IsDigit).ToArray()));
        }

        private static string Get(int number)
        {
            return parameters.TryGetValue(number, out string value) ? value : string.Empty;
        }

        /// <summary>
        /// Reads the port, from where it ended at Connect, one card a line until the connection
        /// ends: a plain file as it grows, a FIFO or a pseudo-terminal as it is written.
        /// </summary>
        private static void Follow(string path, long start, int number)
        {
            try
            {
                using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite))
                using (var reader = new StreamReader(stream))
                {
                    if (stream.CanSeek)
                    {
                        stream.Seek(start, SeekOrigin.Begin);
                    }
                    var line = new StringBuilder();
                    while (number == connection)
                    {
                        int c = reader.Read();
                        if (c < 0)
                        {
                            Thread.Sleep(50);
                        }
                        else if (c != '\n')
                        {
                            line.Append((char)c);
                        }
                        else
                        {
                            Present(line.ToString());
                            line.Clear();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"RBA_SDK stand-in: {path} is no longer read: {ex.Message}");
            }
        }

        /// <summary>
        /// Presents a card as a terminal sends it: a chip's insertion (status "18", M09 / M9), the
        /// read (M23), after a good tap or chip read the EMV message (M33_03 / M117) with its
        /// tags, and a chip's removal (M09 / M9). A line or handler that fails is reported on
        /// standard error and the next line is read.
        /// </summary>
        private static void Present(string line)
        {
            if (string.IsNullOrWhiteSpace(line))
            {
                return;
            }
            try
            {
                var read = JsonSerializer.Deserialize<Card>(line, new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
                bool self = cardRequest == MESSAGE_ID.M23_CARD_READ;
                bool chip = read.Entry == "Q";
                lock (sync)
                {
                    card = read;
                    parameters[168] = read.Status ?? string.Empty;
                    parameters[169] = read.Entry ?? string.Empty;
                    parameters[170] = read.Track1 ?? string.Empty;
                    parameters[171] = read.Track2 ?? string.Empty;
                    parameters[172] = read.Cipher ?? string.Empty;
                    tags.Clear();
                    foreach (var tag in read.Tags ?? new Dictionary<string, string>())
                    {
                        tags.Enqueue(new KeyValuePair<int, byte[]>(Convert.ToInt32(tag.Key, 16), Convert.FromHexString(tag.Value)));
                    }
                }
                if (chip)
                {
                    SetStatus("18", self);
                }
                pinpadHandler?.Invoke(self ? MESSAGE_ID.M23_CARD_READ : MESSAGE_ID.M23_GET_CARD);
                if ((chip || read.Entry == "q") && read.Status == "0")
                {
                    pinpadHandler?.Invoke(self ? MESSAGE_ID.M33_03_EMV_AUTHORIZATION_REQUEST : MESSAGE_ID.M117_EMV_QUICK_CHIP);
                }
                if (chip)
                {
                    SetStatus(Idle, self);
                }
            }
            catch (Exception ex)
            {
                Console.Error.WriteLine($"RBA_SDK stand-in: card not presented: {ex}");
            }
        }

        /// <summary>
        /// Sets the status (parameter 84) and sends the status message.
        /// </summary>
        private static void SetStatus(string status, bool self)
        {
            lock (sync)
            {
                parameters[84] = status;
            }
            pinpadHandler?.Invoke(self ? MESSAGE_ID.M09_STATUS : MESSAGE_ID.M9_GET_OFFLINE);
        }
    }
}
