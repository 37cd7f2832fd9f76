using NLog;
using Service.Device.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;

namespace Service.CreditHandler.Commands
{
    /// <summary>
    /// A command to the Castles UPT1000 payment terminal, submitted through the terminal's
    /// SerialCommandRunner and framed as the UCB's commands are. The request is STX (0x02), ASCII
    /// text and CR LF; the text is the command's name followed by its fields, each after a ';'
    /// ("sale;1250;2"). The terminal's reply is framed the same way and starts with the command's
    /// name ("sale;SUCCESS;VISA;000123;1111"). Amounts are in cents.
    /// </summary>
    /// <remarks>
    /// A reply may arrive in several chunks; they are gathered until CR LF. A frame that does not
    /// start with the command's name is skipped: it is a late reply to a command that was cut short
    /// (the session listener, which SubmitCommand fails). The first frame with the name is parsed
    /// by the command and completes it.
    /// </remarks>
    public abstract class TerminalCommand : SerialCommand, iSerialCommand
    {
        public const byte STX = 0x02;
        public const byte CR = 0x0D;
        public const byte LF = 0x0A;

        private static readonly Logger logger = LogManager.GetCurrentClassLogger();

        /// <summary>
        /// Chunks received since the command was written, until a frame ends in CR LF.
        /// </summary>
        private readonly List<byte> receiveBuffer = new List<byte>();

        /// <summary>
        /// The command's name: the first field of its request and of the terminal's reply.
        /// </summary>
        public string Name { get; private set; }

        /// <summary>
        /// Builds the request frame from the name and the fields, written invariantly.
        /// </summary>
        /// <param name="timeout">Milliseconds to wait for the reply; 0 waits until another command is submitted</param>
        /// <param name="name">The command's name</param>
        /// <param name="objParams">The request's fields</param>
        protected TerminalCommand(int timeout, string name, params object[] objParams)
        {
            this.timeout = timeout;
            this.objParams = objParams;
            Name = name;
            string text = string.Join(";", new[] { name }.Concat(objParams.Select(x => Convert.ToString(x, CultureInfo.InvariantCulture))));
            command = new byte[] { STX }.Concat(Encoding.ASCII.GetBytes(text)).Concat(new byte[] { CR, LF }).ToArray();
        }

        public override void Initialize()
        {
            base.Initialize();
            receiveBuffer.Clear();
            Reset();
        }

        public override void SetResponse(byte[] response)
        {
            if (response == null)
            {
                this.response = response;
                logger.Error($"{GetType().Name} Timed Out - return null");
                return;
            }

            try
            {
                receiveBuffer.AddRange(response);
                int end;
                while ((end = FindEnd()) >= 0)
                {
                    byte[] frame = receiveBuffer.Take(end + 2).ToArray();
                    receiveBuffer.RemoveRange(0, end + 2);
                    int start = Array.LastIndexOf(frame, STX);
                    string[] fields = start < 0 ? new string[] { string.Empty } : Encoding.ASCII.GetString(frame, start + 1, frame.Length - start - 3).Split(';');
                    if (fields[0] != Name)
                    {
                        logger.Warn($"{GetType().Name} - skipped a reply that is not to {Name}: {Encoding.ASCII.GetString(frame).Trim()}");
                        continue;
                    }

                    this.response = frame;
                    Parse(fields);
                    Complete(true);
                    return;
                }
            }
            catch (Exception ex)
            {
                logger.Error(ex, $"An unhandled exception has occurred while running the UPT1000 {Name} command");
                Complete(false);
            }
        }

        /// <summary>
        /// Reads the reply's fields (the name is fields[0]) into the command's result.
        /// </summary>
        protected abstract void Parse(string[] fields);

        /// <summary>
        /// Clears the result before the command is written again.
        /// </summary>
        protected virtual void Reset()
        {
        }

        /// <summary>
        /// The field at the index, or an empty string when the reply is shorter.
        /// </summary>
        protected static string Field(string[] fields, int index)
        {
            return index < fields.Length ? fields[index] : string.Empty;
        }

        /// <summary>
        /// An amount in cents ("1250") as a decimal amount (12.50).
        /// </summary>
        protected static decimal Cents(string field)
        {
            return decimal.Parse(field, NumberStyles.Integer, CultureInfo.InvariantCulture) / 100m;
        }

        private int FindEnd()
        {
            for (int i = 0; i + 1 < receiveBuffer.Count; i++)
            {
                if (receiveBuffer[i] == CR && receiveBuffer[i + 1] == LF)
                {
                    return i;
                }
            }
            return -1;
        }
    }
}
