// Stand-in for the Ingenico RBA SDK (RBA_SDK): only the members the kiosk's card reader classes
// (IngenicoUC285, IngenicoSelf) use. The two classes were written against two SDK versions that
// name messages and parameters differently, so MESSAGE_ID and PARAMETER_ID hold the names of
// both, each with its own value. No terminal answers this stand-in: Connect and ProcessMessage
// report ERR_NOT_CONNECTED, GetParam gives an empty string and no handler is called.
using System;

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
    /// The SDK's entry points.
    /// </summary>
    public static class RBA_API
    {
        /// <summary>
        /// Receives the messages the terminal sends.
        /// </summary>
        public static PinPadMessageHandler pinpadHandler;

        private static ConnectHandler connectHandler;
        private static DisconnectHandler disconnectHandler;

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
        /// Connects to the terminal; ConnectHandler follows on success.
        /// </summary>
        public static ERROR_ID Connect(SETTINGS_COMMUNICATION settings)
        {
            return ERROR_ID.ERR_NOT_CONNECTED;
        }

        public static ERROR_ID Disconnect()
        {
            return ERROR_ID.SUCCESS;
        }

        /// <summary>
        /// Sends a message built from the parameters set before it.
        /// </summary>
        public static ERROR_ID ProcessMessage(MESSAGE_ID msgID)
        {
            return ERROR_ID.ERR_NOT_CONNECTED;
        }

        public static ERROR_ID SetParam(PARAMETER_ID paramID, string value)
        {
            return ERROR_ID.SUCCESS;
        }

        /// <summary>
        /// The value of a parameter from the last message; empty when there is none.
        /// </summary>
        public static string GetParam(PARAMETER_ID paramID)
        {
            return string.Empty;
        }

        /// <summary>
        /// The length of the next tag of a message; 0 when no tag is left.
        /// </summary>
        public static int GetTagParamLen(MESSAGE_ID msgID)
        {
            return 0;
        }

        /// <summary>
        /// Takes the next tag of a message: returns its id and gives its value in data.
        /// </summary>
        public static int GetTagParam(MESSAGE_ID msgID, out byte[] data)
        {
            data = new byte[0];
            return 0;
        }
    }
}
