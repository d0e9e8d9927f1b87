/*
 * Gives the "ClientSource" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("ClientSource")]
    public class ClientSourceLookupData : List<FormsManagerLookupResult> { }
}
