/*
 * A control board device that takes serial commands and repeating runner commands, sets the delay
 * between them and raises CommandComplete.
 */
using Service.Device.Helpers;
using System;
using System.IO.Ports;

namespace Service.Device
{
    public interface IUcb : IDevice
    {
        void SubmitCommand(iSerialCommand command);
        void AddRunnerCommand(string name, RunnerCommand command);
        void setCommandDelay(int commandDelayMs);
        event EventHandler<bool> CommandComplete;
    }
}
