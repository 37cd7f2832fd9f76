using System;

namespace Common
{
    public static class CurrencyExtensions
    {
        /// <summary>
        /// The amount in cents, for example 1.25 gives 125.
        /// </summary>
        public static long ToIntegerCurrency(this decimal amount)
        {
            return (long)Math.Round(amount * 100, MidpointRounding.AwayFromZero);
        }
    }
}
