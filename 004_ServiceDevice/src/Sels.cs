/*
 * Sends a fixed query frame with a 1-second timeout and stores the text of the single reply in
 * result, with no reassembly.
 */
using NLog;
using Service.Device.Helpers;
using System;
using Service.Device.Extensions.UCBCommands;

namespace Service.Device
{
    public class Sels : SerialCommand, iSerialCommand
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public UcbResponse result { get; set; }

        public Sels()
        {
            timeout = 1000;
            command = new byte[] { 0x02, 0x73, 0x65, 0x6c, 0x73, 0x3f, 0x0d, 0x0a };
        }
        public override void Initialize()
        {
            base.Initialize();
            result = new UcbResponse();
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
            try
            {
                // Skips 6 header bytes and drops the last 2, so a 14-byte reply leaves 6 text
                // bytes. A reply under 8 bytes throws and completes with false.
                var result0 = new byte[response.Length - 8];
                Buffer.BlockCopy(response, 6, result0, 0, response.Length - 8);
                var result1 = System.Text.Encoding.ASCII.GetString(result0);

                result = new UcbResponse() { Response = result1 };
                Complete(true);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while running UCB Sels Command");
                Complete(false);
            }
        }
    }
}
