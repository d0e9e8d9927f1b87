namespace Veltenex.Mobile.Core.Entities;

public class SignatureType : VeltenexBusinessEntityBase
{
    public string SigType { get; set; }
    public string SigDesc { get; set; }

    // Disclaimer shown above the signature pad; may be null.
    public string Msg { get; set; }
}
