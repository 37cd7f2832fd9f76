namespace Service.Device
{
    /// <summary>
    /// A fingerprint read by the fingerprint scanner.
    /// </summary>
    public class FingerprintData
    {
    }
}
