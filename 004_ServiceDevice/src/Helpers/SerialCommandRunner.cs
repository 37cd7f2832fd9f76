/*
 * Runs commands over one serial port, one at a time. A long-running loop takes the next queued
 * command or, if the queue is empty, one runner command that is due. ExecuteCommand writes the
 * command's bytes and blocks the loop until the command raises CommandComplete. Bytes that arrive
 * on the port go to the current command's SetResponse. Start must run before any command executes;
 * Stop cancels the loop and discards queued and runner commands.
 */
using NLog;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

namespace Service.Device.Helpers
{
    public class SerialCommandRunner
    {
        private NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
        private NLog.Logger serialLogger = NLog.LogManager.GetLogger("serialDebug");

        private SerialPort serialPort;

        /// <summary>
        /// One-shot commands; they are locked on the queue itself because SubmitCommand runs on
        /// caller threads while the loop dequeues.
        /// </summary>
        private Queue<iSerialCommand> commandQueue;
        /// <summary>
        /// Repeating commands keyed by name; TryAdd rejects a name that is already present.
        /// </summary>
        private ConcurrentDictionary<string, RunnerCommand> runners;

        private CancellationTokenSource cts;
        private Task commandRunner;

        /// <summary>
        /// The command in flight; null lets the loop start another, and means incoming bytes have
        /// no receiver.
        /// </summary>
        private iSerialCommand currentCommand;

        /// <summary>
        /// Reset before each write and set by the completion handler or by Stop; the loop thread
        /// waits on it in between.
        /// </summary>
        private AutoResetEvent commandTimeout;
        /// <summary>
        /// Pause between loop passes, 100 ms by default; AddRunnerCommand also checks runner
        /// intervals against it.
        /// </summary>
        private int commandDelayMs;

        public SerialCommandRunner(SerialPort serialPort)
        {
            this.serialPort = serialPort;
            commandQueue = new Queue<iSerialCommand>();
            runners = new ConcurrentDictionary<string, RunnerCommand>();
            commandTimeout = new AutoResetEvent(false);
            commandDelayMs = 100;
            // Writes the port name into the shared comPort variable of the current NLog
            // configuration, so each new runner overwrites it.
            NLog.LogManager.Configuration.Variables["comPort"] = serialPort.PortName;
        }
         
        private void CommandRunner()
        {
            while (!cts.IsCancellationRequested)
            {
                if (currentCommand == null)
                {
                    // Queued commands take priority; runner commands are checked only on passes
                    // where the queue is empty.
                    if (commandQueue.Count > 0)
                    {
                        iSerialCommand command;
                        lock (commandQueue) command = commandQueue.Dequeue();
                        serialLogger.Debug($"CommandRunner => {command.GetType()} Queue {commandQueue.Count}");
                        ExecuteCommand(command);
                    }
                    else
                    {
                        foreach (var runnerCommand in runners)
                        {
                            // Due once LastRun + Interval is in the past; for example, LastRun
                            // 10:00:00 with a 5 s interval is due after 10:00:05, and a default
                            // LastRun is due at once.
                            if (runnerCommand.Value.LastRun.Add(runnerCommand.Value.Interval) < DateTime.Now)
                            {
                                serialLogger.Debug($"CommandRunner => Runner {runnerCommand.Value.SerialCommand.GetType()} {runnerCommand.Value.LastRun}");
                                // Set before running, so the interval counts from the start of
                                // this run, not its end.
                                runnerCommand.Value.LastRun = DateTime.Now;
                                ExecuteCommand(runnerCommand.Value.SerialCommand);
                                // At most one runner runs per pass; other due runners wait for
                                // later passes.
                                break; // exit foreach loop
                            }
                        }
                    }
                }
                // Waits commandDelayMs between passes, or returns early when Stop cancels the
                // token.
                cts.Token.WaitHandle.WaitOne(commandDelayMs);
            }
        }

        public void Start()
        {
            // Subscribed before the loop starts, so the first command's reply is received.
            serialPort.DataReceived += SerialPort_DataReceived;

            cts = new CancellationTokenSource();
            // LongRunning asks for a dedicated thread, because ExecuteCommand blocks this loop for
            // the whole duration of each command.
            commandRunner = new Task((x) => CommandRunner(), cts.Token, TaskCreationOptions.LongRunning);
            commandRunner.Start();
        }

        public void Stop()
        {
            cts.Cancel();

            serialPort.DataReceived -= SerialPort_DataReceived;
            // Setting commandTimeout releases a loop thread blocked in ExecuteCommand so that it
            // can see the cancellation.
            if (currentCommand != null)
            {
                currentCommand.CommandComplete -= CurrentCommand_CommandComplete;
                commandTimeout.Set();
            }
            lock (commandQueue) commandQueue.Clear();
            runners.Clear();
        }

        public void setCommandDelay(int commandDelayMs)
        {
            this.commandDelayMs = commandDelayMs;
        }

        public void SubmitCommand(iSerialCommand command)
        {
            // A command with timeout 0 has no timer to end it, so a new submission ends it as
            // failed to let the loop reach the queue.
            if (currentCommand != null && currentCommand.GetTimeout() == 0)
            {
                currentCommand.Complete(false);
            }

            lock (commandQueue) commandQueue.Enqueue(command);
        }

        public void AddRunnerCommand(string name, RunnerCommand runnerCommand)
        {
            // Only logs; the runner is still added.
            if(runnerCommand.Interval < TimeSpan.FromMilliseconds(commandDelayMs))
            {
                serialLogger.Error($"Runner Command interval too short - needs to be greater than delay");
            }

            if (!runners.TryAdd(name, runnerCommand))
            {
                serialLogger.Error("Error adding runnerCommand " + name);
            }
        }

        public void RemoveRunnerCommand(string name)
        {
            if (!runners.TryRemove(name, out var command))
            {
                serialLogger.Error("Error removing runnerCommand " + name);
            }
        }

        public void ExecuteCommand(iSerialCommand serialCommand)
        {
            if (serialCommand != null)
            {

                currentCommand = serialCommand;
                // Subscribed before Initialize and before the write, so a completion from the
                // timer or an early reply reaches the handler.
                currentCommand.CommandComplete += CurrentCommand_CommandComplete;
                commandTimeout.Reset();
                var command = currentCommand.GetCommand();

                 // Initialize runs before the write, so the old response is cleared and the timer
                 // is armed before any reply can arrive.
                 currentCommand.Initialize();

                if (command != null && command.Length > 0)
                {

                    serialPort.Write(command, 0, command.Length);
                    serialLogger.Debug($"Equipment => Serial: {PrintByteArray(command)} ({command.Length} bytes)");

                }

                 // Blocks the loop thread until the completion handler or Stop sets
                 // commandTimeout.
                 commandTimeout.WaitOne();
            }
            else
            {
                serialLogger.Debug($"Execute Command Error {currentCommand.GetType()} is not null");
            }
        }


        /// <summary>
        /// Runs on whichever thread calls Complete: the timer thread, the DataReceived thread or a
        /// submitting thread. On success it writes the command's acknowledgement bytes, if there
        /// are any. It then detaches itself, releases the loop and clears currentCommand.
        /// </summary>
        private void CurrentCommand_CommandComplete(object sender, bool e)
        {
            if (!e)
            {
                serialLogger.Error($"Command Complete - Failed " + currentCommand.GetType().ToString());
                serialLogger.Debug($"Command Complete - Failed {currentCommand.GetType().ToString()} ({currentCommand.GetTimeout()} ms)");
            }
            else
            {
                serialLogger.Debug($"Command Complete " + currentCommand.GetType().ToString() + " ");
                var acknowledgement = currentCommand.GetAcknowledgement();
                if (acknowledgement != null && acknowledgement.Length > 0)
                { 
                    serialPort.Write(acknowledgement, 0, acknowledgement.Length);
                    serialLogger.Debug($"{currentCommand.GetType().ToString()} Ack: {PrintByteArray(acknowledgement)} ({acknowledgement.Length} bytes)");
                }
            }
            currentCommand.CommandComplete -= CurrentCommand_CommandComplete;
            commandTimeout.Set();
            // Cleared after the Set; the released loop thread waits commandDelayMs before it
            // checks currentCommand again.
            currentCommand = null; 
        }

        /// <summary>
        /// Reads whatever bytes are buffered at the time, which can be part of a reply or more than
        /// one reply, so each command must assemble its own frames. Exceptions are logged and not
        /// rethrown.
        /// </summary>
        private void SerialPort_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            try
            {
                int bytesToRead = serialPort.BytesToRead;
                if (bytesToRead > 0)
                {
                    byte[] buffer = new byte[bytesToRead];
                    serialPort.Read(buffer, 0, bytesToRead);

                    if (currentCommand != null)
                    {
                        serialLogger.Debug($"Serial => Equipment: {currentCommand.GetType().Name} {PrintByteArray(buffer)} ({buffer.Length} bytes)");
                        currentCommand.SetResponse(buffer); // response to current command
                    }
                    else // if no current command - likely board reset
                    {
                        logger.Error($"No command currently receving response: {PrintByteArray(buffer)} ({Encoding.ASCII.GetString(buffer)}) {buffer.Length} bytes");
                    }
                }
            }
            catch (Exception ex)
            {
                serialLogger.Error(ex, "An unhandled exception has occurred");
            }
        }

        /// <summary>
        /// Lowercase two-digit hex joined by spaces; for example, {0x02, 0x0d} gives "02 0d", and
        /// null or an empty array gives an empty string.
        /// </summary>
        public static string PrintByteArray(byte[] bytes)
        {
            if (bytes == null)
            {
                return String.Empty;
            }

            StringBuilder sbBytes = new StringBuilder();
            List<string> listBytes = new List<string>();
            foreach (var b in bytes)
            {
                listBytes.Add(b.ToString("x2"));
            }

            sbBytes.Append(string.Join(" ", listBytes));
            return sbBytes.ToString();
        }
    }
}
