namespace Service.Middleware
{
    /// <summary>
    /// The equipment's metadata, as POST api/MetadataUpdate/{name} sends it.
    /// </summary>
    public class MetadataDTO
    {
        /// <summary>
        /// The local send time, yyyyMMddHHmmssfff.
        /// </summary>
        public string ID { get; set; }
        public string TeamViewerId { get; set; }
        public string MacAddress { get; set; }
        /// <summary>
        /// The MAC address.
        /// </summary>
        public string Tag { get; set; }
        /// <summary>
        /// The program's file version; empty when it has none.
        /// </summary>
        public string Version { get; set; }
        /// <summary>
        /// The JSON text of the probes' temperatures by probe number; null without a sensor board.
        /// </summary>
        public string Temperatures { get; set; }
    }
}
