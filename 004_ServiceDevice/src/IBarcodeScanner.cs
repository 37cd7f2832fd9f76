/*
 * A device that reports barcodes through the BarcodeScanned event.
 */
using NLog;

using System;

namespace Service.Device
{
    public interface IBarcodeScanner : IDevice
    {
        event EventHandler<string> BarcodeScanned;
        void ScanBarcode(string barcode);
    }
}
