/*
 * Sends a fixed query frame with a 20-second timeout and returns the reply as text. SetResponse
 * treats the bytes of one call as the whole reply, with no reassembly.
 */
using NLog;
using Service.Device.Extensions.UCBCommands;
using Service.Device.Helpers;
using System;

namespace Service.Device
{
    public class Read : SerialCommand, iSerialCommand
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public UcbResponse result { get; set; }

        public Read()
        {
            timeout = 20000;
            command = new byte[] { 0x02, 0x72, 0x65, 0x61, 0x64, 0x3f, 0x0D, 0x0A };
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
                // Drops the first and last byte, then removes any STX characters still present, so
                // a 10-byte reply yields up to 8 characters. An empty reply gives a negative
                // length, which throws and completes with false.
                var result0 = new byte[response.Length - 2];
                Buffer.BlockCopy(response, 1, result0, 0, response.Length - 2);
                var result1 = System.Text.Encoding.ASCII.GetString(result0);

                result = new UcbResponse { Response = result1.Replace("\u0002", string.Empty) };
                Complete(true);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while running UCB Read Command");
                Complete(false);
            }
        }
    }
}
