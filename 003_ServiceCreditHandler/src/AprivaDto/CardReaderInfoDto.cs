/*
 * Describes a card reader for a JSON request, with each property mapped by Newtonsoft to the
 * snake_case key named in its attribute.
 */
using Newtonsoft.Json;

namespace Service.CreditHandler.AprivaDto;

public class CardReaderInfoDto
{
    [JsonProperty("name")]
    public string? Name { get; set; }

    [JsonProperty("emv_capable")]
    public bool EmvCapable { get; set; }

    [JsonProperty("encrypted_data_profile")]
    public string? EncryptedDataProfile { get; set; }
}
