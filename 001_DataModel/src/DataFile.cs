using System;

namespace DataModel
{
    /// <summary>
    /// A multi purpose blob (image, video, attachment), keyed by its GUID as text.
    /// </summary>
    public class DataFile
    {
        public string Id { get; set; }
        public byte[] Data { get; set; }
        public DateTime Created { get; set; }
        public DateTime LastAccessed { get; set; }
    }
}
