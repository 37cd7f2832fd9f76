/*
 * A payment terminal device exposing serial number, version, offline flag, pending transactions,
 * cellular reception and IP address. It also takes serial commands, runner commands and a command
 * delay, the same members that IUcb declares.
 */
using Service.Device.Helpers;
using System;
using System.Management;

namespace Service.Device
{
    public interface ICastlesTerminal : IDevice
    {
        string SerialNumber { get; set; }
        string Version { get; set; }
        bool Offline { get; set; }
        int PendingTransactions { get; set; }
        int CellularReception { get; set; }
        string IpAddress { get; set; }

        void SubmitCommand(iSerialCommand command);
        void AddRunnerCommand(string name, RunnerCommand command);
        void setCommandDelay(int commandDelayMs);
    }
}
