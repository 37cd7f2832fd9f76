/*
 * Builds the JSON body of a charge: the amount and flags, plus optional nested objects for
 * magstripe data, EMV data, reader info and reported data.
 */
using Newtonsoft.Json;

namespace Service.CreditHandler.AprivaDto;

public class ChargeRequestDto
{
    [JsonProperty("allow_partial_auth")]
    public bool AllowPartialAuth { get; set; }

    /// <summary>
    /// Nullable, so when it is left unset it stays null and, under default Newtonsoft settings, is
    /// written as JSON null rather than false.
    /// </summary>
    [JsonProperty("capture")]
    public bool? Capture { get; set; }

    [JsonProperty("unique_request_id")]
    public string? UniqueRequestId { get; set; }

    /// <summary>
    /// A whole-number int, so it cannot carry a fractional amount.
    /// </summary>
    [JsonProperty("amount")]
    public int Amount { get; set; }

    [JsonProperty("magstripe_card_data")]
    public MagstripeCardDataDto? MagstripeCardData { get; set; }

    [JsonProperty("emv_card_data")]
    public EmvCardDataDto? EmvCardData { get; set; }

    [JsonProperty("card_reader_info")]
    public CardReaderInfoDto? CardReaderInfo { get; set; }

    [JsonProperty("reported_data")]
    public ReportedDataDto? ReportedData { get; set; }
}

public class ReportedDataDto
{
    [JsonProperty("deferred_authorization")]
    public bool? DeferredAuthorization { get; set; }
}
