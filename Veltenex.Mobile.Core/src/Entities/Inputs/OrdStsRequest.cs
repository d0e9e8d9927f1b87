// Status change of an order; Lat, Long and GeoAcc only when a location is known.
namespace Veltenex.Mobile.Core.Entities.Inputs;

public class OrdStsRequest
{
    public Guid Id { get; set; }
    public Guid StatusId { get; set; }
    public DateTime RemoteDateTime { get; set; }
    public DateTime StatusDateTime { get; set; }
    public string Lat { get; set; }
    public string Long { get; set; }
    public int? GeoAcc { get; set; }
}
