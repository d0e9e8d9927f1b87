/*
 * Holds a street address and formats it as display text: trimmed street lines joined by spaces,
 * then city, state and zip.
 */
using System.Linq;

namespace Veltenex.Mobile.Core.Entities;

public class Address
{
    public string Address1 { get; set; }
    public string Address2 { get; set; }
    public string Address3 { get; set; }
    public string City { get; set; }
    public string State { get; set; }
    public string Zip { get; set; }

    public string GetFullAddress()
    {
        if (City.IsEmpty() && State.IsEmpty() && Zip.IsEmpty())
        {
            return string.Empty;
        }

        var address = $"{City}, {State} {Zip}";
        var address23 = string.Join(" ", new[] { Address1?.Trim(), Address2?.Trim(), Address3?.Trim() }.Where(s => !s.IsEmpty()));
        if (!address23.IsEmpty())
        {
            // global:: avoids this namespace's System class; lines ' a ', 'b' with c, d, e give 'a
            // b', a newline, then 'c, d e'.
            address = $"{address23}{(global::System.Environment.NewLine)}{address}";
        }

        return address;
    }
}
