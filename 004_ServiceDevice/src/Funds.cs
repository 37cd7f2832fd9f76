/*
 * Reads two amounts from the device with a 15-second timeout, gathering reply chunks until a whole
 * frame has arrived. Each SetResponse call appends its bytes to pending. It returns without
 * completing until the joined data is at least 10 bytes long and ends in CR LF. It then strips 8
 * leading and 2 trailing bytes, splits the text on ';' and turns the first two fields into Cash
 * and Cashless by dividing by 100.
 */
using NLog;
using Service.Device.Helpers;
using System;
using System.IO.Ports;

namespace Service.Device
{
    public class Funds : SerialCommand, iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public FundsResult result { get; set; }
        /// <summary>
        /// Holds the bytes received so far for an unfinished reply. Initialize empties it, so a new
        /// run does not join onto old data.
        /// </summary>
        private byte[] pending = new byte[0];
        public Funds()
        {
            timeout = 15000;
            //"0x02Funds?0x0D0x0A"
            command = new byte[] { 0x02, 0x46, 0x75, 0x6E, 0x64, 0x73, 0x3F, 0x0D, 0x0A };
        }

        public override void Initialize()
        {
            base.Initialize();
            result = new FundsResult();
            pending = new byte[0];
        }

        public override void SetResponse(byte[] response)
        {
            if (response != null)
            {
                byte[] joined = new byte[pending.Length + response.Length];
                Buffer.BlockCopy(pending, 0, joined, 0, pending.Length);
                Buffer.BlockCopy(response, 0, joined, pending.Length, response.Length);
                // Example: a first chunk of 6 bytes is kept in pending. A second chunk of 8 bytes
                // ending in CR LF makes 14 bytes, which pass this check and are parsed.
                if (joined.Length < 10 || joined[joined.Length - 2] != 0x0D || joined[joined.Length - 1] != 0x0A)
                {
                    pending = joined;
                    return;
                }
                pending = new byte[0];
                response = joined;
                try
                {
                    //get the string
                    byte[] newData = new byte[response.Length - 10];
                    Buffer.BlockCopy(response, 8, newData, 0, response.Length - 10);
                    string returnData = System.Text.Encoding.ASCII.GetString(newData);
                    // A reply with no ';' has no split[1], which throws and completes with failure
                    // in the catch.
                    string[] split = returnData.Split(';');

                    int cash = 0;
                    // An empty or non-numeric field counts as 0 rather than failing the command.
                    if (!string.IsNullOrEmpty(split[0]))
                        if (!int.TryParse(split[0], out cash))
                            cash = 0;

                    int cashless = 0;
                    if (!string.IsNullOrEmpty(split[1]))
                        if (!int.TryParse(split[1], out cashless))
                            cashless = 0;


                    // Example: the text "250;1000" gives Cash 2.50 and Cashless 10.00.
                    result = new FundsResult() { Response = returnData, Cash = (decimal)cash / 100, Cashless = (decimal)cashless / 100 };

                    Complete(true);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"An unhandled exception has occurred while running UCB MaxCredit Command");
                    Complete(false);
                }
            }
            else
            {
                this.response = response;
                logger.Error("Revision Command Timed Out - return null");
            }
        }
    }
}
