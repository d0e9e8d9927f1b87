/*
 * Gives the "ClientType" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("ClientType")]
    public class ClientTypeLookupData : List<FormsManagerLookupResult> { }
}
