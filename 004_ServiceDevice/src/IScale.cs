/*
 * A scale device that raises weight changes and weight readings; callers set the polling and
 * reading intervals separately.
 */
using System;

namespace Service.Device
{
    public interface IScale : IDevice
    {
        event EventHandler<decimal> WeightChange;
        event EventHandler WeightReading;
        void SetPollingInterval(int interval);
        void SetReadingInterval(int interval);
    }
}
