/*
 * Sends a fixed command with a one-second timeout and reduces the reply to "OK" or "Error" in a
 * UcbResponse. Only the exact three-byte reply 0x02, CR, LF counts as "OK". Any other reply still
 * completes with success but carries "Error".
 */
using NLog;
using System;

namespace Service.Device
{
    public class Escrow : Helpers.SerialCommand, Helpers.iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public UcbResponse result { get; set; }

        public Escrow()
        {
            timeout = 1000;
            //"0x02escrow0x0D0x0A"
            command = new byte[] { 0x02, 0x65, 0x73, 0x63, 0x72, 0x6F, 0x77, 0x0D, 0x0A };
        }

        public override void Initialize()
        {
            base.Initialize();
            result = new UcbResponse();
        }

        public override void SetResponse(byte[] response)
        {
            if (response != null)
            {
                try
                {
                    string returnData = System.Text.Encoding.ASCII.GetString(response);
                    // The whole reply is compared, so any extra or missing byte, even a trailing
                    // one, gives "Error".
                    result = new UcbResponse() { Response = returnData == "\x02\r\n"? "OK" : "Error" };
                    Complete(true);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"An unhandled exception has occurred while running UCB Escrow Command");
                    Complete(false);
                }
            }
            else
            {
                // A null reply is stored and logged as a timeout, and no new result is built.
                this.response = response;
                logger.Error("Escrow Command Timed Out - return null");
            }
        }
    }
}
