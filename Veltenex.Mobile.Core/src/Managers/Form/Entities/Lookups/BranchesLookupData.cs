/*
 * Gives the "Branch" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("Branch")]
    public class BranchesLookupData : List<FormsManagerLookupResult> { }
}
