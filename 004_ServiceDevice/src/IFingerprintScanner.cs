/*
 * A device that raises FingerprintScanned with the data from each scan.
 */
using NLog;
using System;

namespace Service.Device
{
    public interface IFingerprintScanner : IDevice
    {
        event EventHandler<FingerprintData> FingerprintScanned;
    }
}
