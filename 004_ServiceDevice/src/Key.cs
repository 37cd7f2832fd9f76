/*
 * Builds a command frame from a fixed prefix, an optional ASCII parameter and a CR LF terminator,
 * then rebuilds the device's reply from however many chunks reach SetResponse. Each chunk goes to
 * responseComplete, which gathers bytes in buffer. When a chunk also carries the start of the next
 * frame, that tail is kept in temp so the next call starts from it. Once a frame is whole,
 * SetResponse cuts off fixed header and trailer bytes, stores the ASCII text in result and calls
 * Complete(true). Initialize resets result to an empty UcbResponse.
 */
using NLog;
using System;
using System.Linq;
using System.Text;
using Service.Device.Extensions.UCBCommands;
using Service.Device.Helpers;

namespace Service.Device
{
    public class Key : SerialCommand, iSerialCommand
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const byte CR = 0x0d;
        public const byte LF = 0x0a;

        /// <summary>
        /// Reply frame being assembled across calls; it is set back to null after a complete frame
        /// has been parsed.
        /// </summary>
        byte[] buffer;
        /// <summary>
        /// Bytes from a second STX found inside a chunk; the next responseComplete call moves them
        /// into buffer as the start of the next frame.
        /// </summary>
        byte[] temp;
        public UcbResponse result { get; set; }

        public Key(object[] objParams)
        {
            this.objParams = objParams;
            this.timeout = 3000;
            // objParams[0] must exist and be non-null, because ToString is called on it; an empty
            // value selects the bare frame with no parameter bytes.
            if (!string.IsNullOrEmpty(this.objParams[0].ToString()))
            {
                var STATUS = new byte[] { STX, 0x6b, 0x65, 0x79, 0x3b };
                var END = new byte[] { CR, LF };
                var code = Encoding.ASCII.GetBytes(this.objParams[0].ToString());
                // For a parameter "12" the frame is the five prefix bytes, the two ASCII digits
                // and CR LF, nine bytes in all.
                var TEST_CMD = STATUS.Concat(code).Concat(END).ToArray();
                this.command = TEST_CMD;
            }
            else
            {
                var TEST_CMD = new byte[] { STX, 0x6b, 0x65, 0x79, 0x3b, CR, LF };
                this.command = TEST_CMD;
            }
        }
        public override void Initialize()
        {
            base.Initialize();
            result = new UcbResponse();
        }
        public override void SetResponse(byte[] response)
        {
            // A null reply is treated as a timeout: it is stored and logged, but Complete is not
            // called here.
            if (response == null)
            {
                this.response = response;
                logger.Error("Key Command Timed Out - return null");
                return;
            }
            try
            {
                if (responseComplete(response))
                {
                    // The assembled frame in buffer replaces the chunk that was passed in.
                    response = buffer;
                    // Drops the first 9 and the last 2 bytes, so a 15-byte frame yields the 4
                    // bytes at indexes 9 to 12. A frame under 11 bytes gives a negative size,
                    // which throws and ends in Complete(false).
                    var result0 = new byte[response.Length - 11];
                    System.Buffer.BlockCopy(response, 9, result0, 0, response.Length - 11);
                    var result1 = Encoding.ASCII.GetString(result0);
                    result = new UcbResponse() { Response = result1 };
                    Complete(true);
                    buffer = null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while running UCB Key Command");
                Complete(false);
            }
        }
        /// <summary>
        /// Returns true only when buffer holds a whole frame. It logs its own exceptions and
        /// returns false in that case.
        /// </summary>
        private bool responseComplete(byte[] message)
        {
            var complete = false;
            try
            {
                // A tail saved by the previous call becomes the start of the current frame.
                if (temp != null)
                {
                    buffer = temp;
                    temp = null;
                }
                // A chunk that starts with STX and ends with ETX or CR LF is a whole frame by
                // itself and replaces anything buffered.
                if (message[0] == STX && message.Length > 2)
                {
                    if (message[message.Length - 1] == ETX || message[message.Length - 2] == CR && message[message.Length - 1] == LF)
                    {
                        buffer = message;
                        complete = true;
                        return complete;
                    }
                }
                // A chunk starting with STX while nothing is buffered opens a new frame, and
                // complete stays false.
                if (message[0] == STX && buffer == null)
                {
                    buffer = message;
                }
                else if (message.Contains(STX) && buffer != null)
                {
                    var inSTX = Array.IndexOf(message, STX);
                    // Only an STX after index 0 splits the chunk. When STX is at index 0 and data
                    // is already buffered, no branch runs and false is returned without storing
                    // the chunk.
                    if (inSTX > 0)
                    {
                        // For example, 6 buffered bytes plus a 5-byte chunk with STX at index 3
                        // give a 9-byte frame, and the last 2 bytes go to temp.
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
                    // A chunk that ends the frame is appended and completes it; this includes a
                    // lone LF whose CR came in the previous chunk. buffer must already be set
                    // here, otherwise the exception is caught and false is returned.
                    var joined = new byte[buffer.Length + message.Length];
                    Buffer.BlockCopy(buffer, 0, joined, 0, buffer.Length);
                    Buffer.BlockCopy(message, 0, joined, buffer.Length, message.Length);
                    buffer = joined;
                    complete = true;
                }
                else
                {
                    // Any other chunk is a middle piece; it is appended and the frame stays open.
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
