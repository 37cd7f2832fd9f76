namespace Service.Middleware
{
    /// <summary>
    /// The equipment's request for an API key, as POST api/Provision sends it.
    /// </summary>
    public class ProvisionRequestDTO
    {
        public int equipmentTypeId { get; set; }
        public string teamViewerId { get; set; }
        /// <summary>
        /// The MAC address.
        /// </summary>
        public string tag { get; set; }
    }
}
