/*
 * A card reader that starts a session for a cart total and reports whether NFC is enabled.
 */
using System;

namespace Service.Device
{
    public interface IEmvReader : IDevice
    {
        bool IsNFCEnabled();
        void StartEmv(Decimal cartTotal);
        void StopEmv();    
    }
}
