using System;

namespace DataModel
{
    /// <summary>
    /// A usage counter (network usage by key) over a timeframe.
    /// </summary>
    public class Stats
    {
        public int Id { get; set; }
        public string Key { get; set; }
        public string Value { get; set; }
        public TimeframeTypes Timeframe { get; set; }
        public DateTime? Created { get; set; }
    }
}
