/*
 * Contract that SerialCommandRunner drives: it reads the command bytes and timeout, calls
 * Initialize, passes replies to SetResponse and waits on CommandComplete.
 */
using System;

namespace Service.Device.Helpers
{
    public interface iSerialCommand
    {
        void Initialize();
        byte[] GetCommand();
        byte[] GetAcknowledgement();
        byte[] GetResponse();
        void SetResponse(byte[] response);
        int GetTimeout();
        event EventHandler<bool> CommandComplete;
        void Complete(bool success);
    }
}
