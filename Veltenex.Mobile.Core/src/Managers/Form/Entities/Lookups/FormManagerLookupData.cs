using Newtonsoft.Json;
using Veltenex.Mobile.Core.Entities;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups;

/// <summary>
/// One cached list: Name is the attribute's list name, and Data holds the raw JSON body.
/// </summary>
public class FormManagerLookupData : VeltenexBusinessEntityBase
{
    // Rest API sends this as "id" so stuck with it here
    [JsonProperty("id")]
    public string Name { get; set; }
    public string Data { get; set; }
}
