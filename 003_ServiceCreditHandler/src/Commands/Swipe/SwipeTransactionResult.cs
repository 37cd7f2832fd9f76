namespace Service.CreditHandler.Commands.Swipe
{
    /// <summary>
    /// What the terminal answered to a session or a sale, sent by name in the reply's second field.
    /// TIMEOUT is 0, so a command the terminal has not answered reads TIMEOUT.
    /// </summary>
    public enum SwipeTransactionResult
    {
        TIMEOUT = 0,
        /// <summary>A sale approved.</summary>
        SUCCESS,
        /// <summary>A sale declined.</summary>
        DECLINED,
        /// <summary>A zero sale: the terminal gave back the card it held.</summary>
        CANCELLED,
        /// <summary>A reply the command cannot read.</summary>
        ERROR,
        /// <summary>A session: a card was swiped at the terminal.</summary>
        CARDSWIPE,
        /// <summary>A session: nothing was swiped; the terminal sends its state.</summary>
        HEARTBEAT
    }
}
