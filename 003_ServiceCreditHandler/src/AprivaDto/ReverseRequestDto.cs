using Newtonsoft.Json;

namespace Service.CreditHandler.AprivaDto;
/// <summary>
/// Both values refer back to a charge; HostTransactionId is the one returned in that charge's
/// ChargeReponseDto.
/// </summary>
public class ReverseRequestDto
{
    /// <summary>
    /// (required) - The transaction identifier returned in non-error responses from the charge. 
    /// Unique identifier assigned by the API for the transaction.
    /// </summary>
    [JsonProperty("host_transaction_id")]
    public string? HostTransactionId { get; set; }

    /// <summary>
    /// Required. (recommended length 30 characters or less)
    /// Must be unique per terminal. This is how the API identifies whether or
    /// not the request is a new request unique from all previous requests. If the
    /// request data matches a previous request identifier exactly, then the original
    /// result is returned. If the request data does not match an existing request
    /// identifier, then the request is treated as a brand new charge. 
    /// Because of this uniqueness, this field should not be a constant as that will 
    /// prevent subsequent charges from being submitted.
    /// </summary>
    [JsonProperty("unique_request_id")]
    public string? UniqueRequestId { get; set; }
}
