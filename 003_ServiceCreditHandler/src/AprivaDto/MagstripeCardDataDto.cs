/*
 * Carries magstripe track data for a charge. It holds both encrypted forms with their KSN, plain
 * track 1 and track 2 strings, and an EMV fallback flag.
 */
using Newtonsoft.Json;

namespace Service.CreditHandler.AprivaDto;

public class MagstripeCardDataDto
{
    [JsonProperty("encrypted_track2_data")]
    public string? EncryptedTrack2Data { get; set; }

    [JsonProperty("encrypted_combined_track_data")]
    public string? EncryptedCombinedTrackData { get; set; }

    [JsonProperty("track_1_data")]
    public string? Track1Data { get; set; }

    [JsonProperty("track_2_data")]
    public string? Track2Data { get; set; }

    [JsonProperty("encrypted_track_data_ksn")]
    public string? EncryptedTrackDataKsn { get; set; }

    /// <summary>
    /// Always serialized, and false unless it is set.
    /// </summary>
    [JsonProperty("emv_fallback")]
    public bool EmvFallback { get; set; }
}
