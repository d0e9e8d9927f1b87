/*
 * Gives the "CoverageType" lookup name to a list of id/name/description rows.
 */
using System.Collections.Generic;

namespace Veltenex.Mobile.Core.Managers.Form.Entities.Lookups
{
    [FormManagerLookupDataAttribute("CoverageType")]
    public class CoverageTypeLookupData : List<FormsManagerLookupResult> { }
}
