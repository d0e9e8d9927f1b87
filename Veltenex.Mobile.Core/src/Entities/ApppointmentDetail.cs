// One element of the appointment detail download; its fields are copied onto the stored Appointment of the same Id.
namespace Veltenex.Mobile.Core.Entities;

public class ApppointmentDetail
{
    public Guid Id { get; set; }
    public string Status { get; set; }
    public string Note { get; set; }
    public string ActivityCode { get; set; }
    public string ActivityDesc { get; set; }
    public string Contact { get; set; }
    public string Phone { get; set; }
    public Address Address { get; set; }
    public Schedule Schedule { get; set; }
    public List<string> Attendees { get; set; }
}
