/*
 * Holds a reply's raw text alongside a list of typed events, each paired with a string parameter.
 */
using System.Collections.Generic;

namespace Service.Device
{
    public class EventsResult : IUcbResponse
    {
        public List<UCBEvent> Events { get; set; }
        public string Response { get; set; }
    }

    public class UCBEvent
    {
        public UCBEventTypes Event { get; set; }
        public string Parameter { get; set; }
    }
}
