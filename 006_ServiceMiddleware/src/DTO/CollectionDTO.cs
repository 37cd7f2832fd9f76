using System;
using System.Collections.Generic;

namespace Service.Middleware
{
    /// <summary>
    /// A cash collection, as POST api/cash/{name} sends it: the bills collected at one time.
    /// </summary>
    public class CollectionDTO
    {
        /// <summary>
        /// The collection time in Unix seconds.
        /// </summary>
        public string TransactionId { get; set; }
        public DateTimeOffset CollectionDateOffset { get; set; }
        public List<CollectionDenominationDTO> Denominations { get; set; }
    }
}
