/*
 * Sends a fixed query frame with a 20-second timeout and turns the single reply into three
 * booleans. SetResponse cuts header and trailer bytes, trims whitespace and maps each '1'
 * character to true.
 */
using NLog;
using Service.Device.Helpers;
using System;
using Service.Device.Extensions.UCBCommands;

namespace Service.Device
{
    public class Slaves : SerialCommand, iSerialCommand
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        public SlaveResult result { get; set; }

        public Slaves()
        {
            this.timeout = 20000;
            command = new byte[] { 0x02, 0x73, 0x6c, 0x61, 0x76, 0x65, 0x73, 0x3f, 0x0d, 0x0a };
        }
        public override void Initialize()
        {
            base.Initialize();
            result = new SlaveResult();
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
                // Positions the text does not reach stay false, so "10" gives true, false, false.
                bool[] slaveStatus = new bool[3];
                // Skips 8 header bytes and drops the last 2; a reply under 10 bytes throws and
                // completes with false.
                var result0 = new byte[response.Length - 10];
                Buffer.BlockCopy(response, 8, result0, 0, response.Length - 10);
                var result1 = System.Text.Encoding.ASCII.GetString(result0);
                result1 = result1.Trim();
                // More than three characters after trimming run past slaveStatus, throw and end in
                // Complete(false).
                for (int i = 0; i < result1.Length; i++)
                {
                    slaveStatus[i] = result1[i] == '1';
                }
                result = new SlaveResult()
                {
                    SlaveMachine1 = slaveStatus[0],
                    SlaveMachine2 = slaveStatus[1],
                    SlaveMachine3 = slaveStatus[2],
                    Response = result1,
                };
                Complete(true);
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while running UCB Slaves Command");
                Complete(false);
            }
        }
    }
}
