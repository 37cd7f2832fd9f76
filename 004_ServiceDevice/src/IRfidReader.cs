/*
 * A badge reader that raises BadgeScanned with each RFID entry.
 */
using NLog;

using System;

namespace Service.Device
{
    public interface IRfidReader : IDevice
    {
        event EventHandler<string> BadgeScanned;
        void ScanRFID(string rfidEntry);
    }
}
