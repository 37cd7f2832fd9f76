/*
 * Base for serial commands with one completion per run. Initialize clears the previous response
 * and arms a timer when timeout is positive. SetResponse or the timer then calls Complete, which
 * acts once per run: it stops the timer, raises CommandComplete with the success flag and releases
 * GetResponse. Derived classes set command, timeout and acknowledgment, usually in their
 * constructors.
 */
using NLog;
using System;
using System.Threading;
using System.Timers;

namespace Service.Device.Helpers
{
    public abstract class SerialCommand
    { 
        private Logger logger = LogManager.GetCurrentClassLogger();
        
        protected object[] objParams;
        
        private System.Timers.Timer timer = new System.Timers.Timer();
        private bool complete = false;

        protected AutoResetEvent completed = new AutoResetEvent(false);
        protected byte[] response;

        protected int timeout;
        protected byte[] command;
        protected byte[] acknowledgment;

        public virtual void Initialize()
        {
            response = null;
            completed.Reset();
            complete = false;

            if (timeout > 0)
            {
                timer.Interval = timeout;
                // Attached here and detached in Complete under the same timeout > 0 test, so each
                // run holds one subscription.
                timer.Elapsed += Timer_Elapsed;
                timer.Start();
            }
        }

        /// <summary>
        /// A timeout ends the command as failed; if a reply has already completed it, the complete
        /// flag makes this call do nothing.
        /// </summary>
        private void Timer_Elapsed(object sender, ElapsedEventArgs e)
        {
            Complete(false);
        }

        public byte[] GetCommand()
        {
            return command;
        }

        public byte[] GetAcknowledgement()
        {
            return acknowledgment;
        }

        public byte[] GetResponse()
        {
            // Blocks until Complete sets the event; with a zero timeout and no reply, nothing sets
            // it.
            completed.WaitOne();
            return response;
        }

        public virtual void SetResponse(byte[] response)
        {
            this.response = response;
            Complete(true);
        }

        public int GetTimeout()
        {
            return timeout;
        }

        public void Complete(bool success)
        {
            if (!complete)
            {
                complete = true;

                if (timeout > 0)
                {
                    timer.Elapsed -= Timer_Elapsed;
                    timer.Stop();
                }

                CommandComplete?.Invoke(this, success);

                completed.Set();
            }
        }

        public event EventHandler<bool> CommandComplete;

        /// <summary>
        /// XOR of all bytes; for example, {0x01, 0x03} gives 0x02, and an empty array gives 0.
        /// </summary>
        public static byte CalculateLRC(byte[] bytes)
        {
            byte crc = 0;

            for (int i = 0; i < bytes.Length; i++)
            {   // XOR
                crc ^= bytes[i];
            }

            return crc;
        }
    }
}
