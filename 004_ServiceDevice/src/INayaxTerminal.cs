/*
 * A payment terminal driven by sale, info and cancel sessions. It raises events for session start,
 * completed sales, soft reboots and card reads, and sends raw bytes over a socket.
 */
using System;

namespace Service.Device
{
    public interface INayaxTerminal : IDevice
    {
        event EventHandler SessionBegin;
        event EventHandler<bool> SaleTransactionCompleted;
        event EventHandler SoftReboot;
        string GetSerialNumber();
        event EventHandler<string> CardRead;
        void SaleSession(decimal amount);
        void InfoSession();
        void CancelSession();
        void OpenSocket();
        void Transmit(byte[] data);
    }
}
