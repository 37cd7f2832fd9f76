using System;
using System.Globalization;

namespace Service.CreditHandler.Commands.Swipe
{
    /// <summary>
    /// Listens for the terminal: it answers when a card is swiped, or with a heartbeat when nothing
    /// was swiped for a while. The timeout is 0, so the command waits until the terminal answers or
    /// until another command is submitted, which fails it.
    /// Request "session"; replies "session;CARDSWIPE;&lt;stored-value card number, empty for a bank
    /// card&gt;" and "session;HEARTBEAT;&lt;ACI 1|0&gt;;&lt;max vends&gt;;&lt;max amount in cents&gt;".
    /// </summary>
    public class SessionBeginCommand : TerminalCommand
    {
        public SwipeTransactionResult Result { get; private set; }
        public string StoredValueCardNumber { get; private set; }
        public bool IsAciConnected { get; private set; }
        public int MaxVends { get; private set; }
        public decimal MaxAmount { get; private set; }

        public SessionBeginCommand() : base(0, "session")
        {
        }

        protected override void Reset()
        {
            Result = SwipeTransactionResult.TIMEOUT;
            StoredValueCardNumber = null;
            IsAciConnected = false;
            MaxVends = 0;
            MaxAmount = 0m;
        }

        protected override void Parse(string[] fields)
        {
            Result = Enum.TryParse(Field(fields, 1), out SwipeTransactionResult result) ? result : SwipeTransactionResult.ERROR;
            if (Result == SwipeTransactionResult.CARDSWIPE)
            {
                StoredValueCardNumber = Field(fields, 2);
            }
            else if (Result == SwipeTransactionResult.HEARTBEAT)
            {
                IsAciConnected = Field(fields, 2) == "1";
                MaxVends = int.Parse(Field(fields, 3), NumberStyles.Integer, CultureInfo.InvariantCulture);
                MaxAmount = Cents(Field(fields, 4));
            }
        }
    }
}
