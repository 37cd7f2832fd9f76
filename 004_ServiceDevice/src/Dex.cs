/*
 * Sends a fixed command through the serial command framework with a 20-second timeout, and turns
 * the reply into a UcbResponse. SetResponse drops the first and last byte of the reply, decodes
 * the rest as ASCII and completes with success. Any exception while doing that completes with
 * failure instead.
 */
using Newtonsoft.Json;
using NLog;
using Service.Device.Helpers;
using System;
using System.IO.Ports;

namespace Service.Device
{
    public class Dex : SerialCommand, iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public UcbResponse result { get; set; }

        public Dex()
        {
            timeout = 20000;
            command = new byte[] { 0x02, 0x44, 0x45, 0x58, 0x3F, 0x0D, 0x0A };
        }

        public override void Initialize()
        {
            base.Initialize();
            // Resets result to an empty UcbResponse, so a value left from an earlier reply is
            // cleared.
            result = new UcbResponse();
        }

        public override void SetResponse(byte[] response)
        {
            if (response != null)
            {

                try
                {

                    // Example: a 10-byte reply keeps bytes 1 to 8. A reply shorter than two bytes
                    // gives a negative array size, which throws and ends in the catch below.
                    byte[] newData = new byte[response.Length - 2];
                    Buffer.BlockCopy(response, 1, newData, 0, response.Length - 2);
                    string returnData = System.Text.Encoding.ASCII.GetString(newData);

                    result = new UcbResponse() { Response = returnData };

                    Complete(true);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"An unhandled exception has occurred while running UCB DEX Command");
                    Complete(false);
                }
            }
            else
            {
                // A null reply is stored and logged as a timeout, and no new result is built.
                this.response = response;
                logger.Error("Dex Command Timed Out - return null");
            }
        }
    }
}
