namespace Service.Middleware
{
    /// <summary>
    /// The reply to POST api/Provision; apiKey and name are empty until the equipment is activated
    /// with the activation code.
    /// </summary>
    public class ProvisionResponseDTO
    {
        public string activationCode { get; set; }
        public string apiKey { get; set; }
        public string name { get; set; }
    }
}
