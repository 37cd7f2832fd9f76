using System;

namespace Service.Middleware
{
    /// <summary>
    /// An equipment alert, as POST api/events/{name} sends them.
    /// </summary>
    public class EventDTO
    {
        public DateTimeOffset EventTimeOffset { get; set; }
        public string Subject { get; set; }
        public string Body { get; set; }
        public SaleDTO Sale { get; set; }
        public DataFileDTO[] Attachments { get; set; }
    }
}
