// Change of an appointment; only the fields set are sent.
namespace Veltenex.Mobile.Core.Entities.Inputs;

public class UpdateAppointment
{
    public Guid Id { get; set; }
    public string Note { get; set; }
    public string ActivityCode { get; set; }
    public string Contact { get; set; }
    public string Phone { get; set; }
    public string Status { get; set; }
}
