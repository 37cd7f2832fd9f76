/*
 * Holds the fields read back from a charge response. Every value is a nullable string, so a key
 * missing from the response leaves its property null.
 */
using Newtonsoft.Json;

namespace Service.CreditHandler.AprivaDto;

public class ChargeReponseDto
{
    /// <summary>
    /// ReverseRequestDto sends this value back under the same key when a charge is reversed.
    /// </summary>
    [JsonProperty("host_transaction_id")]
    public string? HostTransactionId { get; set; }

    [JsonProperty("mid")]
    public string? Mid { get; set; }

    [JsonProperty("response_text")]
    public string? ResponseText { get; set; }

    [JsonProperty("tid")]
    public string? Tid { get; set; }

    [JsonProperty("auth_code")]
    public string? AuthorizationCode { get; set; }

    [JsonProperty("response_code")]
    public string? ResponseCode { get; set; }
}
