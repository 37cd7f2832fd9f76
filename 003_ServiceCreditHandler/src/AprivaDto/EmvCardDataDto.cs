/*
 * Models the EMV card data for a charge. It holds the ARQC TLV block in its own nested object,
 * alongside encrypted track 2 data with its KSN, the reader's kernel details and two flags.
 */
using Newtonsoft.Json;

namespace Service.CreditHandler.AprivaDto;

public class EmvCardDataDto
{
    [JsonProperty("arqc_tlv")]
    public ArqcTlvDto? ArqcTlv { get; set; }

    [JsonProperty("cvm_type")]
    public string? CvmType { get; set; }

    /// <summary>
    /// Non-nullable bools such as this one are always serialized, and they default to false when
    /// never set.
    /// </summary>
    [JsonProperty("contactless")]
    public bool Contactless { get; set; }

    [JsonProperty("encrypted_track2_data")]
    public string? EncryptedTrack2Data { get; set; }

    [JsonProperty("encrypted_track_data_ksn")]
    public string? EncryptedTrackDataKsn { get; set; }

    [JsonProperty("magstripe_data")]
    public bool MagstripeData { get; set; }

    [JsonProperty("kernel")]
    public string? Kernel { get; set; }

    [JsonProperty("kernel_hash")]
    public string? KernelHash { get; set; }
}

/// <summary>
/// Splits the TLV data into a nonsensitive string and an encrypted part that carries its own KSN.
/// </summary>
public class ArqcTlvDto
{
    [JsonProperty("nonsensitive_tlv")]
    public string? NonSensitiveTlv { get; set; }

    [JsonProperty("encrypted_sensitive_tlv")]
    public string? EncryptedSensitiveTlv { get; set; }

    [JsonProperty("encrytped_sensitive_ksn")]
    public string? EncryptedSensitiveKsn { get; set; }
}
