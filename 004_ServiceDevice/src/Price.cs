/*
 * Sends a query frame with an optional ASCII parameter and parses the single reply into a
 * PriceResult. SetResponse cuts fixed header and trailer bytes and splits the text on ';'. Three
 * fields are read as integer hundredths, and a status code is taken from the third field.
 */
using NLog;
using Service.Device.Extensions.UCBCommands;
using Service.Device.Helpers;
using System;
using System.Linq;

namespace Service.Device
{
    public class Price : SerialCommand, iSerialCommand
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public PriceResult result { get; set; }

        public Price(object[] objParams)
        {
            this.objParams = objParams;
            timeout = 1000;
            // objParams[0] must be non-null; an empty value sends only the prefix and CR LF.
            if (!string.IsNullOrEmpty(this.objParams[0].ToString()))
            {
                var STATUS = new byte[] { 0x02, 0x70, 0x72, 0x69, 0x63, 0x65, 0x3F };
                var END = new byte[] { 0x0D, 0x0A };
                var code = System.Text.Encoding.ASCII.GetBytes(this.objParams[0].ToString());
                var TEST_CMD = STATUS.Concat(code).Concat(END).ToArray();
                this.command = TEST_CMD;
            }
            else
            {
                var TEST_CMD = new byte[] { 0x02, 0x70, 0x72, 0x69, 0x63, 0x65, 0x3F, 0x0D, 0x0A };
                this.command = TEST_CMD;
            }
        }
        public override void Initialize()
        {
            base.Initialize();
            result = new PriceResult() { };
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
                // Skips 7 header bytes and drops the last 2, so a 21-byte reply leaves 12 text
                // bytes. A reply under 9 bytes throws and completes with false.
                var result0 = new byte[response.Length - 9];
                Buffer.BlockCopy(response, 7, result0, 0, response.Length - 9);
                var result1 = System.Text.Encoding.ASCII.GetString(result0);

                //7;0;S00;26

                string[] responses = result1.Split(';');

                // At least four fields are needed, because index 3 is read; fewer throw. Each
                // value falls back to 0 when empty or not an integer. With the sample text, 7
                // becomes 0.07, 0 stays 0 and 26 becomes 0.26.
                int amount = 0; if (!string.IsNullOrEmpty(responses[0]) && !Int32.TryParse(responses[0], out amount)) amount = 0;
                int discounted = 0; if (!string.IsNullOrEmpty(responses[1]) && !Int32.TryParse(responses[1], out discounted)) discounted = 0;
                int credit = 0; if (!string.IsNullOrEmpty(responses[3]) && !Int32.TryParse(responses[3], out credit)) credit = 0;
                result = new PriceResult()
                {
                    Response = result1,
                    Amount = (decimal)amount / 100,
                    Discounted = (decimal)discounted / 100,
                    Credit = (decimal)credit / 100
                };
                // The status code is the second character of the third field, e.g. "0" from "S00".
                // A field shorter than two characters throws and completes with false.
                result.Status = VEUcb.ParseMachineStatus(responses[2]?.Substring(1, 1));
                Complete(true);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while running UCB Price Command");
                Complete(false);
            }
        }
    }
}
