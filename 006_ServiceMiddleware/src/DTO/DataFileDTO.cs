using System;

namespace Service.Middleware
{
    /// <summary>
    /// A file: an event's attachment, or an advertisement's media as GET api/DataFile/{name}
    /// returns it.
    /// </summary>
    public class DataFileDTO
    {
        public Guid DataFileGuid { get; set; }
        public string Filename { get; set; }
        public string MimeType { get; set; }
        public byte[] Data { get; set; }
    }
}
