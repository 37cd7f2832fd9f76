/*
 * A card reader device that raises events for cards read and for read errors. It accepts manually
 * entered card data and reports serial numbers, manufacturer, software, setting and security
 * versions, and unit health data.
 */
using NLog;
using System;
using System.IO.Ports;

namespace Service.Device
{
    public interface IMagneticStripeReader : IDevice
    {
        event EventHandler<CardData> CardRead;
        event EventHandler<CardReadErrorTypes> CardReadError;
        string GetSerialNumber();
        string GetMfgSerialNumber();
        string GetManufacturer();
        void ManualCreditPayment(CardData cardData);
        string IngenicoVersion();
        string IngenicoSettingVersion();
        string IngenicoSecurity();
        UnitData IngenicoHealthData();
    }
}
