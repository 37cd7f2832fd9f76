using System;

namespace DataModel
{
    /// <summary>
    /// A log entry of one call to the back office; repeated attempts share a ReferenceId.
    /// </summary>
    public class Middleware
    {
        public int Id { get; set; }
        public string ReferenceId { get; set; }
        public string Type { get; set; }
        public string Request { get; set; }
        public string Response { get; set; }
        public int Duration { get; set; }
        public int NumAttempts { get; set; }
        public DateTime Created { get; set; }
    }
}
