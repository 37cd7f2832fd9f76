/*
 * Sends a frame with one or two ASCII parameters and a 45-second timeout, then follows the device
 * through a series of status replies. Each chunk goes through responseComplete, which assembles
 * frames in buffer and carries any tail after a second STX over in temp. Every complete frame is
 * parsed into result, logged and reported through SellStatusChanged. The command stays open on
 * SELECTION_START_MOTOR_START_MOVING, completes with true on a status in BREAK_STATUSES, and
 * completes with false on anything else.
 */
using NLog;
using Service.Device.Extensions.UCBCommands;
using Service.Device.Helpers;
using System;
using System.Linq;
using System.Text;

namespace Service.Device
{
    public class Sell : SerialCommand, iSerialCommand
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const byte CR = 0x0d;
        public const byte LF = 0x0a;

        /// <summary>
        /// Frame being assembled across chunks; it is cleared once a complete frame has been taken
        /// for parsing.
        /// </summary>
        byte[] buffer;
        /// <summary>
        /// Bytes from a second STX inside a chunk, kept as the start of the next frame.
        /// </summary>
        byte[] temp;

        public SellResult result { get; set; }

        /// <summary>
        /// Raised for every parsed reply, including intermediate ones, with the reply's status.
        /// </summary>
        public event EventHandler<UcbMachineStatus> SellStatusChanged;

        public Sell(object[] objParams)
        {
            this.objParams = objParams;
            this.timeout = 45000;

            // Two or more parameters send the first two with a separator byte between them. With
            // one parameter only objParams[0] is sent, and an empty array throws here.
            if (this.objParams.Length > 1)
            {
                var STATUS = new byte[] { STX, 0x73, 0x65, 0x6c, 0x6c, 0x3b };
                var END = new byte[] { CR, LF };
                var SEPERATOR = new byte[] { 0x3b };
                var code1 = Encoding.ASCII.GetBytes(this.objParams[0].ToString());
                var code2 = Encoding.ASCII.GetBytes(this.objParams[1].ToString());
                var TEST_CMD = STATUS.Concat(code1).Concat(SEPERATOR).Concat(code2).Concat(END).ToArray();
                this.command = TEST_CMD;
            }
            else
            {
                var STATUS = new byte[] { STX, 0x73, 0x65, 0x6c, 0x6c, 0x3b };
                var END = new byte[] { CR, LF };
                var code1 = Encoding.ASCII.GetBytes(this.objParams[0].ToString());
                var TEST_CMD = STATUS.Concat(code1).Concat(END).ToArray();
                this.command = TEST_CMD;
            }
        }

        public override void Initialize()
        {
            base.Initialize();
            result = new SellResult();
        }
        public override void SetResponse(byte[] response)
        {
            // A null reply is treated as a timeout: it is stored and logged, and Complete is not
            // called.
            if (response == null)
            {
                this.response = response;
                logger.Error("Revision Command Timed Out - return null");
                return;
            }
            // A chunk that does not finish a frame returns here with nothing else done, so one
            // reply can span several calls.
            if (responseComplete(response))
            {
                // The assembled frame replaces the chunk, and buffer is cleared so the next frame
                // starts fresh.
                response = buffer;
                buffer = null;
                // Only these statuses end the command as a success; every other status except the
                // motor-start one ends it as a failure.
                UcbMachineStatus[] BREAK_STATUSES =
                    {
                UcbMachineStatus.SELECTION_OK,
                UcbMachineStatus.SELECTION_FAILED,
                UcbMachineStatus.SELECTION_LOCKED,
                UcbMachineStatus.SELECTION_NOT_AVAILABLE,
                UcbMachineStatus.SELECTION_ISUFFICIENT_FUNDS
                };
                this.response = response;
                try
                {
                    // Skips 8 header bytes and drops the last 2, so a 20-byte frame leaves 10 text
                    // bytes. A frame under 10 bytes throws and completes with false.
                    var result0 = new byte[response.Length - 10];
                    Buffer.BlockCopy(response, 8, result0, 0, response.Length - 10);
                    var result1 = System.Text.Encoding.ASCII.GetString(result0);
                    string[] responses = result1.Split(';');

                    // At least three fields are needed, because index 2 is read. Credit falls back
                    // to 0 when empty or not an integer and is stored in hundredths, so "150"
                    // becomes 1.50. The status is the second character of the first field.
                    int credit = 0; if (!string.IsNullOrEmpty(responses[1]) && !Int32.TryParse(responses[1], out credit)) credit = 0;
                    result = new SellResult() { Status = VEUcb.ParseMachineStatus(responses[0]?.Substring(1, 1)), Credit = (decimal)credit / 100 };
                    // SecondaryStatus is set only when the third field contains 'S'; otherwise it
                    // keeps the enum's default value.
                    if (responses[2] != null && responses[2].Contains("S"))
                    {
                        result.SecondaryStatus = VEUcb.ParseMachineStatus(responses[2]?.Substring(1, 1));
                    }
                    // The status digit is the second character of the first field, as for Status.
                    var mainStatus = result.Status;
                    // Two parameters are logged as selection and price; any other count shows the
                    // price as default.
                    string dispENQ = objParams.Length == 2 ? $"Selection:{objParams[0]} Price:{objParams[1]}" : $"Selection: {objParams[0]} Price: Default";
                    logger.Info(string.Join(";", responses) + " - " + dispENQ);
                    // The event fires before Complete for every parsed frame, including the
                    // intermediate motor-start status.
                    SellStatusChanged?.Invoke(this, mainStatus);
                    // The motor-start status leaves the command open, so later frames are still
                    // handled by this instance.
                    if (result.Status != UcbMachineStatus.SELECTION_START_MOTOR_START_MOVING)
                    {
                        if (BREAK_STATUSES.Contains(result.Status))
                            Complete(true);
                        else
                            Complete(false);
                    }
                }
                catch (Exception ex)
                {
                    logger.Error(ex, "An unhandled exception has occurred while running UCB Sell Command");
                    Complete(false);
                }
            }
        }

        /// <summary>
        /// Uses the same assembly rules as Key: it returns true only when buffer holds a whole
        /// frame and keeps the bytes from a mid-chunk STX in temp for the next call. If anything
        /// throws, it logs and returns false.
        /// </summary>
        private bool responseComplete(byte[] message)
        {
            var complete = false;
            try
            {
                if (temp != null)
                {
                    buffer = temp;
                    temp = null;
                }
                // A chunk that starts with STX and ends in ETX or CR LF is a whole frame and
                // replaces whatever was buffered.
                if (message[0] == STX && message.Length > 2)
                {
                    if (message[message.Length - 1] == ETX || message[message.Length - 2] == CR && message[message.Length - 1] == LF)
                    {
                        buffer = message;
                        complete = true;
                        return complete;
                    }
                }
                if (message[0] == STX && buffer == null)
                {
                    buffer = message;
                }
                else if (message.Contains(STX) && buffer != null)
                {
                    var inSTX = Array.IndexOf(message, STX);
                    // For example, 12 buffered bytes plus a 7-byte chunk with STX at index 2 give
                    // a 14-byte frame, and the 5 bytes from the STX on wait in temp.
                    if (inSTX > 0)
                    {
                        var joined = new byte[buffer.Length + inSTX];
                        Buffer.BlockCopy(buffer, 0, joined, 0, buffer.Length);
                        Buffer.BlockCopy(message, 0, joined, buffer.Length, inSTX);
                        buffer = joined;

                        temp = new byte[message.Length - inSTX];
                        Buffer.BlockCopy(message, inSTX, temp, 0, message.Length - inSTX);
                        complete = true;
                        return complete;
                    }
                }
                else if (message[message.Length - 1] == ETX || message.Length > 1 && message[message.Length - 2] == CR && message[message.Length - 1] == LF || message.Length == 1 && message[message.Length - 1] == LF)
                {
                    // Completes on ETX, on CR LF, or on a lone LF whose CR ended the previous
                    // chunk. buffer must be set here, otherwise the exception is caught and false
                    // is returned.
                    var joined = new byte[buffer.Length + message.Length];
                    Buffer.BlockCopy(buffer, 0, joined, 0, buffer.Length);
                    Buffer.BlockCopy(message, 0, joined, buffer.Length, message.Length);
                    buffer = joined;
                    complete = true;
                }
                else
                {
                    // A middle piece is appended and the frame stays open.
                    var joined = new byte[buffer.Length + message.Length];
                    Buffer.BlockCopy(buffer, 0, joined, 0, buffer.Length);
                    Buffer.BlockCopy(message, 0, joined, buffer.Length, message.Length);
                    buffer = joined;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to determine whether the UCB response was complete");
            }

            return complete;
        }
    }
}
