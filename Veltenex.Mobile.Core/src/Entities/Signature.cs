/*
 * Records a signature: signer, date, time text, description and type.
 */
namespace Veltenex.Mobile.Core.Entities;

public class Signature
{
    public Guid Id { get; set; }
    public string Signer { get; set; }
    public DateTime Date { get; set; }
    public string Time { get; set; }
    public string SigDesc { get; set; }
    public string SigType { get; set; }
}
