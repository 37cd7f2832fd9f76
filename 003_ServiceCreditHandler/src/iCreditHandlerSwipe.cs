using System;
using Service.Device;

namespace Service.CreditHandler
{
    /// <summary>
    /// A client that drives a Castles card terminal; the service reads its pending count from the
    /// terminal.
    /// </summary>
    public interface iCreditHandlerSwipe
    {
        /// <summary>
        /// Raised when the terminal reads a card.
        /// </summary>
        event EventHandler<CardData> CardSwiped;

        /// <summary>
        /// Reboots the terminal.
        /// </summary>
        void RebootTerminal();

        /// <summary>
        /// Makes the terminal return the card.
        /// </summary>
        void ClearCardSwipe();

        /// <summary>
        /// Tells the terminal that a loyalty barcode was scanned.
        /// </summary>
        void SendLoyaltyBarcode(string barcode);
    }
}
