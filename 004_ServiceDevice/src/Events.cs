/*
 * Sends a fixed query with a one-second timeout and stores the reply text in an EventsResult.
 * SetResponse drops the first 8 and last 2 bytes, decodes the rest as ASCII into Response and
 * completes. The Events list of the result is not filled here.
 */
using NLog;
using System;

namespace Service.Device
{
    public class Events : Helpers.SerialCommand, Helpers.iSerialCommand
    {
        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        public EventsResult result { get; set; }

        public Events()
        {
            timeout = 1000;
            //"0x02events?0x0D0x0A"
            command = new byte[] { 0x02, 0x65, 0x76, 0x65, 0x6E, 0x74, 0x73, 0x3F, 0x0D, 0x0A };
        }

        public override void Initialize()
        {
            base.Initialize();
            result = new EventsResult();
        }

        public override void SetResponse(byte[] response)
        {
            if (response != null)
            {
                try
                {
                    //get the string
                    byte[] newData = new byte[response.Length - 10];
                    // Example: a 14-byte reply keeps bytes 8 to 11. A reply shorter than 10 bytes
                    // gives a negative array size and ends in the catch with failure.
                    Buffer.BlockCopy(response, 8, newData, 0, response.Length - 10);
                    string returnData = System.Text.Encoding.ASCII.GetString(newData);
                    result = new EventsResult() { Response = returnData };

                    Complete(true);
                }
                catch (Exception ex)
                {
                    logger.Error(ex, $"An unhandled exception has occurred while running UCB Events Command");
                    Complete(false);
                }
            }
            else
            {
                // A null reply is stored and logged as a timeout, and no new result is built.
                this.response = response;
                logger.Error("Events Command Timed Out - return null");
            }
        }
    }
}
