using System;

namespace Service.Device
{
    /// <summary>
    /// Business Logic Layer For the Mock Bill Validator
    /// </summary>
    public class MockBillValidator : DeviceAbstract, IBillValidator
    { 
        /// <summary>
        /// Event to trigger bill inserted
        /// </summary>
        public event EventHandler<BillValidatorEventArgs> BillInserted;
        /// <summary>
        /// Simulate a bill inserted event and return a mock bill object
        /// </summary>
        /// <param name="docType">Type of Document Inserted</param>
        /// <param name="denomination">Bill Denomination</param>
        public void OnBillInserted(string docType = "Bill", int denomination = 1)
        {
            // Raises the same event as real hardware, with a default of a 1-unit bill.
            BillInserted?.Invoke(this, new BillValidatorEventArgs()
            {
                DocumentType = docType,
                Denomination = denomination,
            });
        }
        /// <summary>
        /// Enables bill acceptance
        /// </summary>
        public void EnableAcceptance()
        {
            //Abstraction
        }
        /// <summary>
        /// Disables bill acceptance
        /// </summary>
        public void DisableAcceptance()
        {
            //Abstraction
        }
        /// <summary>
        /// Same manual-entry path as the hardware classes; Int32.Parse throws on non-integer text.
        /// </summary>
        public void CashPayment(string CashAmount)
        {
            if (!string.IsNullOrEmpty(CashAmount))
            {

                logger.Info("Manual Cash Entry: " + CashAmount);

                BillInserted?.Invoke(this, new BillValidatorEventArgs()
                {
                    DocumentType = MPOST.DocumentType.Bill.ToString(),
                    Denomination = Int32.Parse(CashAmount),
                });
            }
            else
            {
                logger.Info("Error - Manual Cash Entry");
            }
        }

        private static readonly NLog.Logger logger = NLog.LogManager.GetCurrentClassLogger();
    }
}
