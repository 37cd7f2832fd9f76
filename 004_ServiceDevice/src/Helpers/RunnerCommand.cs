/*
 * Pairs a serial command with a repeat interval and the time of its last run.
 */
using System;

namespace Service.Device.Helpers
{
    public class RunnerCommand
    {
        public DateTime LastRun { get; set; }
        public TimeSpan Interval { get; set; }
        public iSerialCommand SerialCommand { get; set;}
    }
}
