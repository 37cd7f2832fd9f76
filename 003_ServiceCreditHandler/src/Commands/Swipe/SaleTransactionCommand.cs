using System;

namespace Service.CreditHandler.Commands.Swipe
{
    /// <summary>
    /// The terminal's answer to a sale.
    /// </summary>
    public class SaleTransactionResult
    {
        /// <summary>SUCCESS when approved; TIMEOUT when the terminal did not answer.</summary>
        public SwipeTransactionResult TransactionResult { get; set; }
        public string CardBrand { get; set; }
        /// <summary>The terminal's system trace audit number of the sale.</summary>
        public string Stan { get; set; }
        /// <summary>The card's last four digits.</summary>
        public string CardNumber { get; set; }
    }

    /// <summary>
    /// Charges the card at the terminal (the one swiped, or one the terminal waits for); a zero
    /// sale makes the terminal give the card back. Waits up to 90 s, below the kiosk's 120 s
    /// minimum for a swipe sale.
    /// Request "sale;&lt;amount in cents&gt;;&lt;item count&gt;"; reply "sale;&lt;SUCCESS|DECLINED|
    /// CANCELLED|TIMEOUT&gt;;&lt;card brand&gt;;&lt;STAN&gt;;&lt;last four digits&gt;".
    /// </summary>
    public class SaleTransactionCommand : TerminalCommand
    {
        public SaleTransactionResult Result { get; private set; } = new SaleTransactionResult();

        public SaleTransactionCommand(decimal total, int itemCount) : base(90000, "sale", (long)decimal.Round(total * 100m), itemCount)
        {
        }

        protected override void Reset()
        {
            Result = new SaleTransactionResult();
        }

        protected override void Parse(string[] fields)
        {
            Result = new SaleTransactionResult
            {
                TransactionResult = Enum.TryParse(Field(fields, 1), out SwipeTransactionResult result) ? result : SwipeTransactionResult.ERROR,
                CardBrand = Field(fields, 2),
                Stan = Field(fields, 3),
                CardNumber = Field(fields, 4)
            };
        }
    }
}
