/*
 * Builds a frame from a fixed prefix and two separated ASCII values, chosen by how many parameters
 * were passed, and checks the device's acknowledgement. SetResponse reads the reply in a single
 * call. It sets result to "OK" only when the reply is exactly STX CR LF.
 */
using NLog;
using Service.Device.Extensions.UCBCommands;
using Service.Device.Helpers;
using System;
using System.Linq;
using System.Text;

namespace Service.Device
{
    public class MaxCredit : SerialCommand, iSerialCommand
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public UcbResponse result { get; set; }

        public MaxCredit(object[] objParams)
        {
            this.objParams = objParams;
            this.timeout = 1000;
            // With two parameters both are sent as given; for example, 5 and 200 give the prefix,
            // "5", the separator byte, "200" and then CR LF.
            if (objParams.Length == 2)
            {
                var STATUS = new byte[] { 0x02, 0x4D, 0x41, 0x58, 0x43, 0x52, 0x45, 0x44, 0x49, 0x54, 0x3B };
                var END = new byte[] { 0x0D, 0x0A };
                var SEPERATOR = new byte[] { 0x3B };
                var code1 = Encoding.ASCII.GetBytes(this.objParams[0].ToString());
                var code2 = Encoding.ASCII.GetBytes(this.objParams[1].ToString());
                var TEST_CMD = STATUS.Concat(code1).Concat(SEPERATOR).Concat(code2).Concat(END).ToArray();
                this.command = TEST_CMD;
            }
            else if (objParams.Length == 1)
            {
                var STATUS = new byte[] { 0x02, 0x4D, 0x41, 0x58, 0x43, 0x52, 0x45, 0x44, 0x49, 0x54, 0x3B };
                var END = new byte[] { 0x0D, 0x0A };
                var Test = new byte[] { 0x3B, 0x30 };
                var code1 = Encoding.ASCII.GetBytes(this.objParams[0].ToString());
                var TEST_CMD = STATUS.Concat(code1).Concat(Test).Concat(END).ToArray();
                this.command = TEST_CMD;
            }
            else
            {
                var STATUS = new byte[] { 0x02, 0x4D, 0x41, 0x58, 0x43, 0x52, 0x45, 0x44, 0x49, 0x54, 0x3B };
                var END = new byte[] { 0x0D, 0x0A };
                var Test = new byte[] { 0x3B, 0x30 };
                // With no parameters (or more than two), both values are sent as 0. The prefix
                // already ends in ';', so the payload reads "0;0".
                var TEST_CMD = STATUS.Concat(Test.Skip(1)).Concat(Test).Concat(END).ToArray();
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
                var result1 = Encoding.ASCII.GetString(response);
                // Any reply other than exactly STX CR LF becomes "Error", but Complete(true) is
                // still called in both cases. Only an exception leads to Complete(false).
                result = new UcbResponse() { Response = result1 == "\u0002\r\n" ? "OK" : "Error" };
                Complete(true);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while running UCB MaxCredit Command");
                Complete(false);
            }
        }
    }
}
