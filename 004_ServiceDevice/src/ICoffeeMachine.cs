/*
 * A coffee machine device. A sale is sent with a transaction id and a product, and events report
 * errors, available drinks, power-on, preparation, completed orders and cancelled dispensing.
 */
using System;

namespace Service.Device
{
    public interface ICoffeeMachine : IDevice
    {
        event EventHandler<string[]> CoffeeMachineError;
        event EventHandler<BeverageAvialableSizes[]> CoffeeMachineAvailableDrinks;
        event EventHandler CoffeeMachineIsOn;
        event EventHandler<string> CoffeeOrderComplete;
        event EventHandler<CoffeeOrderResponse> DispensingCancelled;
        event EventHandler CoffeePreapering;

        void SendSaleToCoffeeMachine(string transactionID, EvocaCoffeeProduct evocaCoffeeProduct);
    }
}
