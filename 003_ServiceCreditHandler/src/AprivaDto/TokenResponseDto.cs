/*
 * Reads a token response. Every field, including the expiry, arrives as a nullable string.
 */
using Newtonsoft.Json;

namespace Service.CreditHandler.AprivaDto;

public class TokenResponseDto
{
    [JsonProperty("access_token")]
    public string? AccesToken { get; set; }

    [JsonProperty("token_type")]
    public string? TokenType { get; set; }

    /// <summary>
    /// Held as a string, so it must be parsed before it can be used as a duration.
    /// </summary>
    [JsonProperty("access_expires_in")]
    public string? AccessExpiresIn { get; set; }

    [JsonProperty("scope")]
    public string? Scope { get; set; }
}
