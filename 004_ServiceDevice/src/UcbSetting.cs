/*
 * Sends a two-value frame made of STX, the first parameter, a separator byte, the second parameter
 * and CR LF, with no fixed command word. SetResponse cuts the header and trailer off the single
 * reply and stores its text in result.
 */
using NLog;
using Service.Device.Extensions.UCBCommands;
using Service.Device.Helpers;
using System;
using System.Linq;
using System.Text;

namespace Service.Device
{
    public class UcbSetting : SerialCommand, iSerialCommand
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public UcbResponse result { get; set; }

        public UcbSetting(object[] objParams)
        {
            this.objParams = objParams;
            this.timeout = 1000;
            var STATUS = new byte[] { 0x02 };
            var END = new byte[] { 0x0D, 0x0A };
            var SEPERATOR = new byte[] { 0x3B };
            // Both objParams[0] and objParams[1] are read, so fewer than two parameters throw
            // here. For example, "A" and "1" give a 6-byte frame.
            var code1 = Encoding.ASCII.GetBytes(this.objParams[0].ToString());
            var code2 = Encoding.ASCII.GetBytes(this.objParams[1].ToString());
            var TEST_CMD = STATUS.Concat(code1).Concat(SEPERATOR).Concat(code2).Concat(END).ToArray();
            this.command = TEST_CMD;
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
                // Skips 8 header bytes and drops the last 2, so a 15-byte reply leaves 5 text
                // bytes. A reply under 10 bytes throws and completes with false.
                var result0 = new byte[response.Length - 10];
                Buffer.BlockCopy(response, 8, result0, 0, response.Length - 10);
                var result1 = System.Text.Encoding.ASCII.GetString(result0);
                result = new UcbResponse { Response = result1 };
                logger.Info($"{result}----- ");
                Complete(true);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while running UCB Name Command");
                Complete(false);
            }
        }
    }
}
