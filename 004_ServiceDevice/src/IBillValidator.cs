/*
 * A device that reports inserted bills, can switch bill acceptance on or off, and takes cash
 * payments.
 */
using System;

namespace Service.Device
{
    public interface IBillValidator : IDevice
    {
        event EventHandler<BillValidatorEventArgs> BillInserted;
        void EnableAcceptance();
        void DisableAcceptance();
        void CashPayment(string CashAmount);
    }
}
