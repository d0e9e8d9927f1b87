namespace Veltenex.Mobile.Core.Entities;

public class SignatureType : VeltenexBusinessEntityBase
{
    public string SigType { get; set; }
    public string SigDesc { get; set; }

    /// <summary>
    /// Disclaimer shown above the signature pad; may be null.
    /// </summary>
    public string Msg { get; set; }
}
