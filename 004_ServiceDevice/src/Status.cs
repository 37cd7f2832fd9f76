/*
 * Sends STX "status?" CR LF and assembles the reply chunks in responseComplete until a frame ends.
 * SetResponse then parses the frame into a StatusResult and completes the command. The buffer and
 * temp fields carry partial frames between calls, so chunks must be passed in the order they
 * arrived.
 */
using NLog;
using System;
using System.Linq;
using System.Text;
using Service.Device.Helpers;

namespace Service.Device
{
    public class Status : SerialCommand, iSerialCommand
    {
        public const byte STX = 0x02;
        public const byte ETX = 0x03;
        public const byte CR = 0x0D;
        public const byte LF = 0x0A;

        private static Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// The frame assembled so far; it is null between frames.
        /// </summary>
        private byte[] buffer;
        /// <summary>
        /// Bytes from an STX found part-way through a chunk, kept as the start of the next frame.
        /// </summary>
        private byte[] temp;

        public StatusResult result { get; set; }

        public Status()
        {
            timeout = 3000;
            command = new byte[] { STX, (byte)'s', (byte)'t', (byte)'a', (byte)'t', (byte)'u', (byte)'s', (byte)'?', CR, LF };
        }

        public override void Initialize()
        {
            base.Initialize();
            // A fresh, empty result each run, so a failed run does not leave the previous reading.
            result = new StatusResult();
        }

        public override void SetResponse(byte[] response)
        {
            if (response == null)
            {
                // A null response is logged as a timeout and returns without calling Complete.
                this.response = response;
                logger.Error("Status Command Timed Out - return null");
                return;
            }

            try
            {
                if (responseComplete(response))
                {
                    // Switches from the latest chunk to the whole frame assembled in buffer.
                    response = buffer;
                    // Skips the first eight bytes and the final two; for example, a 30-byte frame
                    // yields the 20 bytes at indices 8 to 27.
                    byte[] sc = new byte[response.Length - 10];
                    Buffer.BlockCopy(response, 8, sc, 0, response.Length - 10);
                    string responseString = Encoding.ASCII.GetString(sc);
                    string[] sections = responseString.Split(';');

                    int credit = 0;
                    // Section 1 is credit in cents: "125" becomes 1.25 below, and an empty or
                    // unparsable value gives 0. A reply with fewer than two sections throws, and
                    // the catch ends the command as failed.
                    if (!string.IsNullOrEmpty(sections[1]) && !Int32.TryParse(sections[1], out credit))
                    {
                        credit = 0;
                    }

                    // In section 0 the first character sets DoorOpen when it is '1', and the
                    // second is parsed as a status; for "01" the door is closed and "1" parses
                    // numerically to READY_EXACT_CHANGE.
                    result = new StatusResult {
                            Response = responseString,
                            Status = VEUcb.ParseMachineStatus(sections[0]?.Substring(1, 1)),
                            DoorOpen = sections[0]?.Substring(0,1) == "1",
                            Credit = credit / 100.0m,
                        };

                    for (int i = 2; i < sections.Length; i++)
                    {
                        // Each later section is tagged by a letter, checked in the order F, H, S,
                        // R, so a section holding several letters goes to the first match;
                        // Substring(1) drops the tag, so "F72" sets Temperature to "72".
                        if (sections[i].Contains("F"))
                        {
                            result.Temperature = sections[i]?.Substring(1, sections[i].Length-1);
                        }
                        else if (sections[i].Contains("H"))
                        {
                            result.HealthStatus = VEUcb.ParseHealthStatus(sections[i]?.Substring(1, 1));
                        }
                        else if (sections[i].Contains("S"))
                        {
                            result.MotionSensorStatus = VEUcb.ParseMotionSensorStatus(sections[i]?.Substring(1, 1));
                        }
                        else if (sections[i].Contains("R"))
                        {
                            // "R" plus one character is a cashless status, such as "R0"; anything
                            // longer, such as "R12", is stored as the pending selection "12".
                            if (sections[i].Length == 2)
                            {
                                result.CashlessStatus = VEUcb.ParseMachineStatus(sections[i]?.Substring(1, 1));
                            }
                            else
                            {
                                result.CashlessPendingSelection = sections[i]?.Substring(1, sections[i].Length-1);
                            }
                        }
                    }

                    Complete(true);
                    // Cleared after Complete so the next frame starts empty; any carryover in temp
                    // is kept.
                    buffer = null;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while running UCB Status Command");
                Complete(false);
            }
        }

        private bool responseComplete(byte[] message)
        {
            bool result = false;
            try
            {
                // Carryover from the previous chunk becomes the start of this frame.
                if (temp != null)
                {
                    buffer = temp;
                    temp = null;
                }

                // A chunk that starts with STX, has more than two bytes and ends with ETX or CR LF
                // is a whole frame on its own and replaces any partial buffer.
                if (message[0] == STX
                    && message.Length > 2 &&
                    (
                        message[message.Length - 1] == ETX ||
                        (message[message.Length - 2] == CR && message[message.Length - 1] == LF)
                    )
                )
                {
                    buffer = message;
                    result = true;
                }
                else if (message[0] == STX && buffer == null)
                {
                    buffer = message;
                }
                else if (message.Contains(STX) && buffer != null) // handle multi command carryover
                {
                    var split = Array.IndexOf(message, STX);

                    if (split > 0)
                    {
                        byte[] temp = new byte[buffer.Length + split];
                        Buffer.BlockCopy(buffer, 0, temp, 0, buffer.Length);
                        Buffer.BlockCopy(message, 0, temp, buffer.Length, split);
                        buffer = temp;

                        this.temp = new byte[message.Length - split];
                        Buffer.BlockCopy(message, split, this.temp, 0, message.Length - split);

                        result = true;
                    }
                }
                else if (message[message.Length - 1] == ETX ||                                                              // ETX complete
                    (message.Length > 1 && message[message.Length - 2] == CR && message[message.Length - 1] == LF ||     // CR + LF complete
                    (message.Length == 1 && message[message.Length - 1] == LF)))                                          // LF complete
                {
                    byte[] temp = new byte[buffer.Length + message.Length];
                    Buffer.BlockCopy(buffer, 0, temp, 0, buffer.Length);
                    Buffer.BlockCopy(message, 0, temp, buffer.Length, message.Length);
                    buffer = temp;
                    result = true;
                }
                else
                {
                    // Any other chunk is appended, and the method waits for more.
                    byte[] temp = new byte[buffer.Length + message.Length];
                    Buffer.BlockCopy(buffer, 0, temp, 0, buffer.Length);
                    Buffer.BlockCopy(message, 0, temp, buffer.Length, message.Length);
                    buffer = temp;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, "An unhandled exception has occurred while attempting to determine whether the UCB response was complete");
            }

            return result;
        }

    }
}
