/*
 * Plain data holder for a server error's name, start time and count.
 */
using System;

namespace Service.Middleware
{
    public class ServerError
    {
        public string ServerErrorName { get; set; }
        public DateTime ServerErrorStartTime { get; set; }
        public int ServerErrorCount { get; set; }
    }
}
