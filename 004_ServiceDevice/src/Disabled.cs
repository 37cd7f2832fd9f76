/*
 * Sends a fixed query with a one-second timeout and stores the text of the reply in a UcbResponse.
 * SetResponse skips the first 10 bytes and the last 2, decodes the middle as ASCII and completes
 * with success, or completes with failure if that throws.
 */
using NLog;
using System;

namespace Service.Device
{
    public class Disabled : Helpers.SerialCommand, Helpers.iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public UcbResponse result { get; set; }

        public Disabled()
        {
            timeout = 1000;
            //"0x02disabled?0x0D0x0A"
            command = new byte[] { 0x02, 0x64, 0x69, 0x73, 0x61, 0x62, 0x6C, 0x65, 0x64, 0x3F, 0x0D, 0x0A };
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
                    // Example: a 15-byte reply keeps bytes 10 to 12, three characters. A reply
                    // under 12 bytes gives a negative array size and ends in the catch.
                    byte[] newData = new byte[response.Length - 12];
                    Buffer.BlockCopy(response, 10, newData, 0, response.Length - 12);
                    string returnData = System.Text.Encoding.ASCII.GetString(newData);
                    result = new UcbResponse() { Response = returnData };
                    Complete(true);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"An unhandled exception has occurred while running UCB Disabled Command");
                    Complete(false);
                }
            }
            else
            {
                // A null reply is stored and logged as a timeout, and no new result is built.
                this.response = response;
                logger.Error("Disabled Command Timed Out - return null");
            }
        }
    }
}
