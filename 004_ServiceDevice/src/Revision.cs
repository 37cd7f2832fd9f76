/*
 * Requests a revision string and collects reply chunks in receiveBuffer until the data ends in CR
 * LF. The finished reply loses a 5-byte header and the CR LF, then is split on '-'. The last part
 * becomes FirmwareRelease, and the other parts, joined with spaces, become MachineId.
 */
using NLog;
using Service.Device.Extensions.UCBCommands;
using Service.Device.Helpers;
using System;
using System.Collections.Generic;
using System.Linq;

namespace Service.Device
{
    public class Revision : SerialCommand, iSerialCommand
    {
        private static readonly NLog.Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Kept across SetResponse calls so a reply can arrive in pieces; it is cleared as soon as
        /// a CR LF-terminated reply is taken out.
        /// </summary>
        List<byte> receiveBuffer = new List<byte>();

        public RevisionResult result { get; set; }

        public Revision()
        {
            this.timeout = 5000;
            this.command = new byte[] { 0x02, 0x52, 0x45, 0x56, 0x3f, 0x0d, 0x0a };
        }
        public override void Initialize()
        {
            base.Initialize();
            result = new RevisionResult();
        }
        public override void SetResponse(byte[] response)
        {
            if (response == null)
            {
                this.response = response;
                logger.Error("Revision Command Timed Out - return null");
                return;
            }
            try
            {
                receiveBuffer.AddRange(response);
                // Until the last two bytes received are CR LF, the call only accumulates and does
                // not complete.
                if (receiveBuffer.Count >= 2 && receiveBuffer[receiveBuffer.Count - 2] == 0x0d && receiveBuffer[receiveBuffer.Count - 1] == 0x0a)
                {
                    var receivedBytes = receiveBuffer.ToArray();
                    receiveBuffer.Clear();
                    // A terminated reply of 5 bytes or fewer is dropped without calling Complete.
                    if (receivedBytes.Length > 5)
                    {
                        var actualResponse = new byte[receivedBytes.Length - 5];
                        Buffer.BlockCopy(receivedBytes, 5, actualResponse, 0, receivedBytes.Length - 5);
                        var receivedresult = System.Text.Encoding.ASCII.GetString(actualResponse);
                        // Removes the trailing CR LF. Text "A-B-7" yields MachineId "A B" and
                        // FirmwareRelease "7", and text without '-' yields an empty MachineId.
                        receivedresult = receivedresult.Remove(receivedresult.Length - 2);
                        var revSplitted = receivedresult.Split('-');
                        result = new RevisionResult()
                        {
                            Response = receivedresult,
                            MachineId = string.Join(" ", Extensions.UCBCommands.Extensions.SkipLast(revSplitted, 1)),
                            FirmwareRelease = revSplitted.Last()
                        };
                        Complete(true);
                    }
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while running UCB-Revision Command");
                Complete(false);
            }
        }
    }
}
