/*
 * Reads a weight from a serial scale. ReadWeightCommand sends the single byte 0x57 and collects
 * the reply chunks passed to SetResponse until ResponseComplete sees a full frame. A full frame
 * whose second byte is not 0x2e is parsed as an ASCII decimal into Weight. A parse failure or a
 * 0x2e reply ends the command as failed.
 */
using System.Linq;
using System.Text;
using NLog;
using Service.Device.Helpers;


namespace Service.Device.Extensions.MettlerToledo
{
    public static class MettlerToledoExtension
    {
        private static NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        /// <summary>
        /// A reply counts as complete only when it has at least four bytes, starts with 0x02 and
        /// ends with 0x0d; null or shorter arrays return false.
        /// </summary>
        public static bool ResponseComplete(this byte[] response)
        {
            return response != null && response.Length >= 4 && response[0] == 0x02 && response[response.Length - 1] == 0x0d;
        }
    }

    public class ReadWeightCommand : SerialCommand, iSerialCommand
    {
        private static Logger logger = LogManager.GetCurrentClassLogger();

        public decimal Weight { get; set; }

        public ReadWeightCommand()
        {
            // Three seconds for the whole reply, counted by the base timer from Initialize.
            timeout = 3000;
            command = new byte[] { 0x57 };
        }

        public override void Initialize()
        {
            base.Initialize();
            // Reset each run so that a failed or timed-out read leaves Weight at 0 rather than the
            // previous reading.
            Weight = 0;
        }

        public override void SetResponse(byte[] response)
        {
            // The base Initialize sets response to null, so the first chunk starts a new reply and
            // later chunks are appended to it.
            if (this.response == null)
            {
                this.response = response;
            }
            else
            {
                this.response = this.response.Concat(response).ToArray<byte>();
            }

            if (this.response.ResponseComplete())
            {
                if (this.response[1] != 0x2e) // 46 == '.' -- invalid command error response from MTX
                {
                    decimal weight;
                    // Drops the first and last byte (the 0x02 and 0x0d checked above) and parses
                    // the rest; for example, 02 '1' '.' '2' '5' 0d parses the string "1.25" as
                    // 1.25.
                    if (decimal.TryParse(Encoding.ASCII.GetString(this.response.Skip(1).Take(this.response.Length - 2).ToArray<byte>()), out weight))
                    {
                        Weight = weight;
                        Complete(true);
                    }
                    else
                    {
                        logger.Error("ReadWeight Command - value parse failure");
                        Complete(false);
                    }
                }
                else
                {
                    logger.Error("ReadWeight Command - invalid command error");
                    Complete(false);
                }
            }
            else
            {
                // A reply split across reads waits for its next chunk; the timeout ends a reply
                // that never completes.
                logger.Debug("ReadWeight Command - waiting for the rest of the response");
            }
        }
    }
}
