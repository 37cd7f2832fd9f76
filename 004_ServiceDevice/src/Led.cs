/*
 * Sends a frame built from a fixed prefix, an optional ASCII parameter and CR LF, then reports
 * whether the device acknowledged it. SetResponse takes the reply in a single call, with no
 * reassembly, and maps it to "OK" or "Error" in result.
 */
using NLog;
using Service.Device.Extensions.UCBCommands;
using Service.Device.Helpers;
using System;
using System.Linq;

namespace Service.Device
{
    public class Led : SerialCommand, iSerialCommand
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();
        public UcbResponse result { get; set; }

        public Led(object[] objParams)
        {
            this.objParams = objParams;
            timeout = 1000;
            // objParams[0] must be non-null; an empty value sends only the prefix followed by CR
            // LF.
            if (!string.IsNullOrEmpty(this.objParams[0].ToString()))
            {
                var STATUS = new byte[] { 0x02, 0x4C, 0x45, 0x44, 0x3B };
                var END = new byte[] { 0x0D, 0x0A };
                var code = System.Text.Encoding.ASCII.GetBytes(this.objParams[0].ToString());
                var TEST_CMD = STATUS.Concat(code).Concat(END).ToArray();
                this.command = TEST_CMD;
            }
            else
            {
                var TEST_CMD = new byte[] { 0x02, 0x4C, 0x45, 0x44, 0x3B, 0x0D, 0x0A };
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
                var result1 = System.Text.Encoding.ASCII.GetString(response);
                // Only a reply of exactly STX, CR, LF counts as "OK"; any other bytes give
                // "Error". Complete(true) is called either way, so success here only means a reply
                // was read.
                result = new UcbResponse { Response = result1 == "\u0002\r\n" ? "OK" : "Error" };
                Complete(true);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while running UCB LED Command");
                Complete(false);
            }
        }
    }
}
