/*
 * Gives the "Roles" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("Roles")]
    public class RolesLookupData : List<FormsManagerLookupResult> { }
}
